/*
 * Recognizes a two-step sequence: the combination is active when the second command fires while a
 * time window opened by the first is still running. Update refreshes both children, counts the
 * window down in seconds, and reopens it to full length on every update on which the first command
 * is active.
 */
using Microsoft.Xna.Framework;

namespace SoulEngine.Services
{
    public class CCommandSuite : ICommand
    {
        protected ICommand m_CommandFirst;
        protected ICommand m_CommandSecond;

        protected bool m_bFirstIsActivated;

        /// <summary>
        /// The window length is in seconds, since Update subtracts elapsed milliseconds times
        /// 0.001.
        /// </summary>
        protected float m_BetweenCommandsDuration;
        protected float m_BetweenCommandsTime;

        public CCommandSuite(ICommand a_CommandFirst, ICommand a_CommandSecond, float a_BetweenCommandsDuration)
        {
            m_CommandFirst = a_CommandFirst;
            m_CommandSecond = a_CommandSecond;

            m_BetweenCommandsDuration = a_BetweenCommandsDuration;
        }

        public ICommand GetCommandFirst()
        {
            return m_CommandFirst;
        }

        public ICommand GetCommandSecond()
        {
            return m_CommandSecond;
        }

        public void Initialize()
        {
            // Clears any running window; the window length given to the constructor is kept.
            m_BetweenCommandsTime = 0.0f;
            m_bFirstIsActivated = false;
        }

        public void Update(GameTime a_GameTime)
        {
            m_CommandFirst.Update(a_GameTime);
            m_CommandSecond.Update(a_GameTime);

            if (m_BetweenCommandsTime > 0.0f)
            {
                m_BetweenCommandsTime -= a_GameTime.ElapsedGameTime.Milliseconds * 0.001f;
            }

            // While the first command stays active, the window keeps restarting, so it only starts
            // to run out once the first command stops.
            if (m_CommandFirst.IsActivated())
            {
                m_bFirstIsActivated = true;
                m_BetweenCommandsTime = m_BetweenCommandsDuration;
            }
            else if (m_BetweenCommandsTime <= 0.0f)
            {
                m_bFirstIsActivated = false;
            }

        }

        public bool IsActivated()
        {
            // Example: with a 0.5 s window and 20 ms frames, the second command must fire on the
            // same update as the first or within about 25 updates after the first was last active.
            return (m_bFirstIsActivated == true && m_BetweenCommandsTime > 0.0f && m_CommandSecond.IsActivated() == true);
        }
    }
}
