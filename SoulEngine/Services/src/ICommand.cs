using Microsoft.Xna.Framework;

namespace SoulEngine.Services
{
    /// <summary>
    /// An input condition, updated once per frame, that is either activated or not.
    /// </summary>
    public interface ICommand
    {
        void Update(GameTime a_GameTime);
        bool IsActivated();
    }
}
