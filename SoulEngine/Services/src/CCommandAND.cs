/*
 * Combines two commands into one that is active only while both report active. Update forwards the
 * frame time to the first command and then the second, so each refreshes its own input before
 * IsActivated is read. When the first is inactive, the second is not queried.
 */
using Microsoft.Xna.Framework;

namespace SoulEngine.Services
{
    public class CCommandAND : ICommand
    {
        protected ICommand m_CommandFirst;
        protected ICommand m_CommandSecond;

        public CCommandAND(ICommand a_CommandFirst, ICommand a_CommandSecond)
        {
            m_CommandFirst = a_CommandFirst;
            m_CommandSecond = a_CommandSecond;
        }

        public ICommand GetCommandFirst()
        {
            return m_CommandFirst;
        }

        public ICommand GetCommandSecond()
        {
            return m_CommandSecond;
        }

        public void Update(GameTime a_GameTime)
        {
            m_CommandFirst.Update(a_GameTime);
            m_CommandSecond.Update(a_GameTime);
        }

        public bool IsActivated()
        {
            return ( m_CommandFirst.IsActivated() && m_CommandSecond.IsActivated() );
        }
    }
}
