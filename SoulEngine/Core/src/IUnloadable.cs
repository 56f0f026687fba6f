/*
 * Declares a single parameterless Unload operation for implementers to provide.
 */
namespace SoulEngine.Core
{
    public interface IUnloadable
    {
        void Unload();
    }
}
