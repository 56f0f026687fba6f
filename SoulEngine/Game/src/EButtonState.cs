/*
 * Lists the button states; CUIButtonDynamic reacts only to BUTTON_STATE_PRESSED, advancing its
 * caption when a button enters it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoulEngine.Core;
using SoulEngine.Services;
using SoulEngine.Graphic;

namespace SoulEngine.Game
{   
    public enum EButtonState
    {
        BUTTON_STATE_NORMAL,
        BUTTON_STATE_OVER,
        BUTTON_STATE_PRESSED,
        BUTTON_STATE_HOLD,
        BUTTON_STATE_RELEASE,
    };
}
