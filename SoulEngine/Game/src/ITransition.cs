/*
 * Condition polled by CState.Update; true from Verify selects its target state.
 */
namespace SoulEngine.Game
{
    public interface ITransition
    {
        bool Verify();
    };
}
