/*
 * Combines two commands so that the pair counts as activated when either one is, while Update
 * passes the game time to both so each keeps its own state current.
 */
namespace SoulEngine.Services
{
    public class CCommandOR : ICommand
    {
        protected ICommand m_CommandFirst;
        protected ICommand m_CommandSecond;

        public CCommandOR(ICommand a_CommandFirst, ICommand a_CommandSecond)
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

        public void Update(Microsoft.Xna.Framework.GameTime a_GameTime)
        {
            m_CommandFirst.Update(a_GameTime);
            m_CommandSecond.Update(a_GameTime);
        }

        /// <summary>
        /// Short-circuit OR: the second command is not queried once the first reports it is active.
        /// </summary>
        public bool IsActivated()
        {
            return m_CommandFirst.IsActivated() || m_CommandSecond.IsActivated();
        }
    }
}
