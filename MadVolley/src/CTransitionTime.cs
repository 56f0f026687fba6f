/*
 * Counts down a set duration of game time from Initialize and reports true once it has elapsed.
 */
using SoulEngine.Game;


namespace MadVolley
{
    public class CTransitionTime : ITransition
    {
        protected float m_fDuration;
        protected float m_fTimer;

        public CTransitionTime(float a_fDuration)
        {
            m_fDuration = a_fDuration;
        }

        public void Initialize()
        {
            m_fTimer = m_fDuration;
        }

        public bool Verify()
        {
            // Initialize must run first; a duration of zero or less passes on the first call.
            m_fTimer -= CGame.m_TimeManager.m_fDeltaTime;
            return (m_fTimer <= 0.0f);
        }
    }
}
