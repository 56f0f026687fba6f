/*
 * Passes a transition once a countdown expires or a given input is pressed, whichever comes first.
 */
using SoulEngine.Services;
using SoulEngine.Game;

namespace MadVolley
{
    public class CTransitionTimeOrButton : ITransition 
    {
        protected float m_fDuration;
        protected float m_fTimer;
        protected CInput m_Input;
        public CTransitionTimeOrButton(float a_fDuration, CInput a_Input)
        {
            m_fDuration = a_fDuration;
            m_Input = a_Input;
        }
        public void Initialize()
        {
            // Must run before Verify; an unset timer is 0, so Verify would pass at once.
            m_fTimer = m_fDuration;
        }
        public bool Verify()
        {
            // Each call spends one frame's delta time, so the countdown assumes one call per
            // frame.
            m_fTimer -= CGame.m_TimeManager.m_fDeltaTime;
            return m_fTimer <= 0 || m_Input.IsPressed();
        }
    }
}
