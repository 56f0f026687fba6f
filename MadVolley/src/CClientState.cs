/*
 * Mirrors one player's state for network play. Each Update call reads the hero pick and its
 * validation from the hero selection menu while that menu is the current state. When the player is
 * a local gamer whose hero exists, it then copies the hero's position, velocity and state and the
 * controller's stick and action inputs. The current menu index is recorded on every call. For
 * other players Update writes no hero fields, so those keep whatever values they already hold.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

using SoulEngine.Tools;

namespace MadVolley
{
    public class CClientState
    {
        public bool m_bOnGround = true;

        public NetworkMachine m_Machine;

        public Vector2 m_v2Velocity = Vector2.Zero;
        public Vector2 m_v2Position = Vector2.Zero;

        public int m_iPlayerIndex;

        public int m_iHeroChosen;
        public bool m_bValidPerso;

        public float m_fInputX;
        public float m_fInputY;

        public bool m_bActionPressed;
        public bool m_bActionHold;

        public bool m_bLoadingComplete;
        public int m_iCurrentMenu;

        public float m_fStunGauge;

        public bool m_bPowerLaunched;
        public bool m_bOnWall;
        public bool m_bGrabbed;

        public bool m_bBallCatched;

        public float m_fGrabbedNormalX;

        public CBitArray m_baMissiles = new CBitArray();

        public bool m_bMissileLaunched;

        public bool m_bPowerSuccess;

        public EHeroState m_eState;

        public void Update()
        {
            if (CGame.m_StateMachine.GetStateCurrentIndex() == (int)EMenuIndex.MENU_HERO_SELECTION)
            {
                CMenuStateHeroSelection menu = (CMenuStateHeroSelection)CGame.m_StateMachine.GetStateCurrent();
                m_iHeroChosen = menu.GetHeroChosen(m_iPlayerIndex);
                m_bValidPerso = menu.IsHeroValidation(m_iPlayerIndex);
            }

            // The count check keeps the index inside CGame.m_lHero, which may hold fewer heroes
            // than there are players; a null slot is skipped as well.
            if (m_iPlayerIndex < CGame.m_lHero.Count && CGame.m_lHero[m_iPlayerIndex] != null)
            {
                CHero theHero = CGame.m_lHero[m_iPlayerIndex];
                CHeroController heroController = theHero.GetHeroController();

                if (CGame.IsLocalGamer(m_iPlayerIndex))
                {
                    m_v2Position = theHero.GetPosition();
                    m_v2Velocity = theHero.GetVelocity();
                    m_eState = theHero.GetState();

                    // Without a controller the four input fields keep their values from the
                    // previous call.
                    if (heroController != null)
                    {
                        m_fInputX = heroController.GetInputX();
                        m_fInputY = heroController.GetInputY();
                        m_bActionPressed = heroController.GetActionButtonPressed();
                        m_bActionHold = heroController.GetActionButtonHold();
                    }
                }
            }

            // Read after the hero block, so it reflects the state current at the end of this call.
            m_iCurrentMenu = CGame.m_StateMachine.GetStateCurrentIndex();
        }
    }
}
