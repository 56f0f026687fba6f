/*
 * Builds a state transition that passes while a given volley input is pressed for a player slot.
 * CProfileManager maps the slot to a player index before the input is read.
 */
using SoulEngine.Core;
using SoulEngine.Game;

namespace MadVolley
{
    public class CTransitionButton : ITransition
    {
        protected int m_iPlayerIndex;
        protected EInputVolley m_eInput;

        public CTransitionButton(EInputVolley a_eInput, int a_iPlyerIndex)
            : base()
        {
            m_eInput = a_eInput;
            m_iPlayerIndex = a_iPlyerIndex;
        }

        public bool Verify()
        {
            CInputManager lInput = CGame.m_InputManager;
            return lInput.GetInput(m_eInput, CProfileManager.GetPlayerIndex(m_iPlayerIndex)).IsPressed();
        }
    }
}
