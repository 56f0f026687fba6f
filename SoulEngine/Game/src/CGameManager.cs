/*
 * Holds one static CGameManager and a CScheduler, and forwards each lifecycle call (Start, Update,
 * Stop, Pause, Resume) and each registration change to that scheduler, so registered objects are
 * driven through the object GetInstance returns.
 */
using SoulEngine.Core;

namespace SoulEngine.Game {
    /// <summary>
    /// This is the entry point of the game
    /// </summary>
    public class CGameManager : IUpdatable {
        /// <summary>
        /// Created during type initialization, so GetInstance returns this same object on every
        /// call.
        /// </summary>
        private static readonly CGameManager    m_Instance = new CGameManager();
        private                 CScheduler      m_Scheduler = new CScheduler();
        
        public virtual void     Start() { 
            m_Scheduler.Start();
        }
        
        public virtual void     Update(CTimeManager a_Time) { 
            m_Scheduler.Update(a_Time);
        }
        
        public virtual void     Stop() { 
            m_Scheduler.Stop();
        }
        
        public virtual void     Pause() { 
            m_Scheduler.Pause();
        }
        
        public virtual void     Resume() { 
            m_Scheduler.Resume();
        }

        public static CGameManager GetInstance() {
            return m_Instance;
        }

        public void RegisterUpdatable(IUpdatable a_Updatable) {
            m_Scheduler.RegisterUpdatable( a_Updatable );
        }

        public void UnregisterUpdatable(IUpdatable a_Updatable) {
            m_Scheduler.UnregisterUpdatable( a_Updatable );
        }
    }

}
