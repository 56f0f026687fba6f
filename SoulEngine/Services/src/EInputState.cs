/*
 * Four states: NONE is 0, then PRESSED 1, HOLD 2, RELEASED 3.
 */
namespace SoulEngine.Services
{
    public enum EInputState
    {
        NONE = 0,
        PRESSED,
        HOLD,
        RELEASED
    }
}
