/*
 * Menu state whose virtual button-index accessors report index 0 and discard sets unless
 * overridden.
 */
using SoulEngine.Game;

namespace MadVolley
{
    public class CMenuState : CState
    {
        public virtual int GetButtonCurrentIndex()
        {
            return 0;
        }
        public virtual void SetButtonCurrentIndex(int a_iIndex)
        {

        }
    }
}
