/*
 * A state keeps an ordered list of outgoing transitions, each pairing a target state with an
 * ITransition condition. Update checks the conditions in the order they were added and returns the
 * first target whose Verify is true, or the state itself. Enter and Exit are empty hooks for
 * subclasses.
 */
using System.Collections.Generic;
using SoulEngine.Core;

namespace SoulEngine.Game
{
    public class CState
    {
        protected class CTransitionState
        {
            public CState m_State;

            public ITransition m_Transition;
        
            public CTransitionState(CState a_State, ITransition a_Transition)
            {
                m_State = a_State;
                
                m_Transition = a_Transition;
            }
        };
    
        protected List<CTransitionState> m_vTransitions = new List<CTransitionState>();

        public void AddTransition(CState a_State, ITransition a_Transition)
        {
            CTransitionState l_Transition = new CTransitionState(a_State, a_Transition);

            m_vTransitions.Add(l_Transition);
        }

        public void RemoveTransition(CState a_State)
        {
            // Only the first entry pointing at a_State is removed; returning at once keeps the
            // foreach from going on over the list it has just changed.
            foreach (CTransitionState l_Transition in m_vTransitions)
            {
                if (l_Transition.m_State == a_State)
                {
                    m_vTransitions.Remove(l_Transition);
                    return;
                }
            }
        }
    
        public virtual void Enter() {}
    

        public virtual CState Update(CTimeManager a_Time)
        {
            // Addition order is priority: when several conditions hold at once, the earliest added
            // transition wins.
            foreach (CTransitionState l_Transition in m_vTransitions)
            {
                if (l_Transition.m_Transition.Verify())
                {
                    return l_Transition.m_State;
                }
            }

            return this;
        }

        public virtual void Exit() {}
    };
}
