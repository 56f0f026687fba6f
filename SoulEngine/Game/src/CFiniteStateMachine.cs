/*
 * Runs one active CState at a time. Initialize enters the first state. Each Update then asks the
 * current state for its successor, and when a different object comes back, ChangeState exits the
 * old state and enters the new one.
 */
using System.Collections.Generic;
using SoulEngine.Core;

namespace SoulEngine.Game
{
    public class CFiniteStateMachine : IUpdatable
    {
        protected CState m_StateCurrent;

        protected List<CState> m_vStates = new List<CState>();

        public void Start() {}

        public void Update(CTimeManager a_Time)
        {
            // Initialize must have run first; until then m_StateCurrent is null and this call
            // throws NullReferenceException.
            CState l_State = m_StateCurrent.Update(a_Time);

            // The comparison is by reference, so a state that returns itself means stay, and its
            // Exit and Enter are not run again.
            if (l_State != m_StateCurrent)
            {
                ChangeState(l_State);
            }
        }

        public void Stop() {}
        public void Pause() {}
        public void Resume() {}

        #region getters/setters

        public CState GetStateCurrent()
        {
            return m_StateCurrent;
        }

        #endregion

        public void AddState(CState a_State)
        {
            m_vStates.Add(a_State);
        }

        public void RemoveState(CState a_State)
        {
            m_vStates.Remove(a_State);
        }
    
        public void Initialize(CState a_State)
        {
            m_StateCurrent = a_State;
            m_StateCurrent.Enter();
        }

        public void ChangeState(CState a_State)
        {
            // Exit runs on the old state before the field is replaced, so the old state always
            // finishes before the new one enters.
            m_StateCurrent.Exit();

            m_StateCurrent = a_State;

            m_StateCurrent.Enter();
        }
    };
}
