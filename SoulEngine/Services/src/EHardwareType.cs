/*
 * Two hardware kinds: KEYBOARD has value 0 and PAD value 1.
 */
namespace SoulEngine.Services
{
    public enum EHardwareType
    {
        KEYBOARD = 0,
        PAD
    }
}
