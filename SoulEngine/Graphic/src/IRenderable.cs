#region using region.

using SoulEngine.Core;
#endregion

namespace SoulEngine.Graphic
{
    /// <summary>
    /// interface for renderable object.
    /// </summary>
    public interface IRenderable :IDrawable, IUnloadable
    {
        /// <summary>
        /// Load must be called before the object is used, as Create3DRectangle does.
        /// </summary>
        void Load();
        bool IsVisible();
        void SetVisibility(bool a_bIsVisible);
    }
}
