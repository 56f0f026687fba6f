/*
 * Keeps a list of IUpdatable objects and relays each lifecycle call to every one of them, in
 * registration order.
 */
using System.Collections.Generic;
using SoulEngine.Core;

namespace SoulEngine.Game {

    /// <summary>
    /// This class is the class that manages the updates of the different elements in the engine.
    /// </summary>
    public class CScheduler : IUpdatable {
        /// <summary>
        /// List order is call order; adding or removing entries from inside one of these callbacks
        /// changes the list during the running foreach, which throws InvalidOperationException.
        /// </summary>
        private     List<IUpdatable>    m_vUpdatables = new List<IUpdatable>();

        public void Start() {
            foreach( IUpdatable Updatable in m_vUpdatables ) {
                Updatable.Start();
            }
        }
        
        public void Update(CTimeManager a_Time) {
            foreach( IUpdatable Updatable in m_vUpdatables ) {
                Updatable.Update( a_Time );
            }
        }
        
        public void Stop() {
            foreach( IUpdatable Updatable in m_vUpdatables ) {
                Updatable.Stop();
            }
        }
        
        public void Pause() {
            foreach( IUpdatable Updatable in m_vUpdatables ) {
                Updatable.Pause();
            }
        }
        
        public void Resume() {
            foreach( IUpdatable Updatable in m_vUpdatables ) {
                Updatable.Resume();
            }
        }
        
        public void RegisterUpdatable( IUpdatable a_Updatable ) {
            // List.Add keeps duplicates, so an object registered twice is called twice per pass.
            m_vUpdatables.Add( a_Updatable );   
        }

        public void UnregisterUpdatable( IUpdatable a_Updatable ) {
            // Removes only the first matching entry and does nothing if the object is absent.
            m_vUpdatables.Remove( a_Updatable );   
        }
    }

}
