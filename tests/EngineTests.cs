/*
 * Tests two engine pieces. One checks that the collision service reports two overlapping dynamic
 * rounds to their owners only when each round's type and collide-with mask agree. The other checks
 * that a finite state machine moves to the next state once its transition verifies. Collide
 * registers rounds with the service and always unregisters them, so later tests start without
 * them. Test parallelization is turned off for the assembly.
 */
using Microsoft.Xna.Framework;
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MadVolley.Tests
{
    public class EngineTests
    {
        private class COwnerProbe : IOwner
        {
            public int m_iHits;

            public void ManageCollision(CCollisionList a_CollisionList, bool a_bDynamic)
            {
                // Adds the size of each reported list, so a test sees how many collisions reached
                // this owner, not just whether one did.
                m_iHits += a_CollisionList.Count;
            }
        }

        private static CRound MakeRound(COwnerProbe a_Owner, float a_fX, uint a_uiType, uint a_uiCollideWith)
        {
            CRound round = new CRound();
            // Rounds lie on the x axis with radius 1, so two of them overlap when their x values
            // differ by less than 2.
            round.m_v2Position = new Vector2(a_fX, 0.0f);
            round.m_fRadius = 1.0f;
            round.SetOwner(a_Owner);
            round.SetFormType(a_uiType);
            round.SetFormCollideWithType(a_uiCollideWith);
            return round;
        }

        private static int Collide(CRound a_First, CRound a_Second)
        {
            CServiceCollision service = CServiceCollision.GetInstance();
            service.RegisterFormDynamic(a_First);
            service.RegisterFormDynamic(a_Second);
            try
            {
                service.ComputeAllCollision();
            }
            finally
            {
                // Unregistering in finally removes both rounds even when ComputeAllCollision
                // throws.
                service.UnregisterFormDynamic(a_First);
                service.UnregisterFormDynamic(a_Second);
            }
            // Only the first owner's count is returned; the caller checks the second owner itself.
            return ((COwnerProbe)a_First.GetOwner()).m_iHits;
        }

        [Fact]
        public void OverlappingRoundsReachTheirOwnersOnlyWhenTheMasksAgree()
        {
            COwnerProbe first = new COwnerProbe(), second = new COwnerProbe();
            // Centres 0 and 1.5 are 1.5 apart, under the radius sum of 2, and types 1 and 2 match
            // the masks 2 and 1.
            Assert.Equal(1, Collide(MakeRound(first, 0.0f, 1, 2), MakeRound(second, 1.5f, 2, 1)));
            Assert.Equal(1, second.m_iHits);

            // Apart, or with one mask that does not name the other's type, nothing is reported.
            Assert.Equal(0, Collide(MakeRound(new COwnerProbe(), 0.0f, 1, 2), MakeRound(new COwnerProbe(), 2.5f, 2, 1)));
            // Only the second round's mask changes, to 4 instead of 1.
            Assert.Equal(0, Collide(MakeRound(new COwnerProbe(), 0.0f, 1, 2), MakeRound(new COwnerProbe(), 1.5f, 2, 4)));
        }

        private class CFlagTransition : ITransition
        {
            public bool m_bFlag;

            public bool Verify()
            {
                return m_bFlag;
            }
        }

        [Fact]
        public void StateMachineChangesStateWhenItsTransitionVerifies()
        {
            CState first = new CState(), second = new CState();
            CFlagTransition transition = new CFlagTransition();
            first.AddTransition(second, transition);
            CFiniteStateMachine machine = new CFiniteStateMachine();
            machine.Initialize(first);
            CTimeManager time = new CTimeManager();
            time.Start();

            // The flag is still false, so this Update must keep the first state.
            machine.Update(time);
            Assert.Same(first, machine.GetStateCurrent());

            transition.m_bFlag = true;
            machine.Update(time);
            Assert.Same(second, machine.GetStateCurrent());
        }
    }
}
