/*
 * Drives one computer-controlled hero by writing movement, jump and action inputs into its
 * controller on every Update. Each frame it predicts a target ball position with
 * ComputeBallPosition and checks whether that point lies in its zone with GetBallPlayable. It then
 * walks to a serve spot or to the predicted point and jumps when height and velocity tests pass;
 * ManagePower follows and chooses a per-hero power test. ComputeNextAction rolls an aiming error
 * and a service type from the level; it runs at Reinit and each time the hero becomes the last to
 * touch the ball. At level 1 it dereferences m_Hero, so SetHero must come before Start.
 */
using System;
using SoulEngine.Core;
using SoulEngine.Graphic;
using SoulEngine.Tools;
using Microsoft.Xna.Framework;
using SoulEngine.Game;

namespace MadVolley
{
    public class CAIPlayer : IUpdatable
    {
        /// <summary>
        /// Compared against m_fPointStartTimer, which grows by m_fRealDeltaTime; until it is
        /// reached, a ball not yet launched is never playable.
        /// </summary>
        protected const float AI_START_TIME = 1.0f;

        /// <summary>
        /// Error mode for the next play. ComputeBallPosition shifts the target X by 0.4 for the
        /// Approximative values and by 1.1 for the Miss values, and Normal_NoJump blocks every jump
        /// test in Update and UpdateSpyBehavior.
        /// </summary>
        protected enum AIAction
        {
            Normal = 0,
            Normal_NoJump,
            Approximative_Left,
            Approximative_Right,
            Miss_Left,
            Miss_Right,
        }

        /// <summary>
        /// Zone the hero covers. With the limit at 3.875 from X = 0, Front plays between that limit
        /// and 0, Back plays beyond it, and Normal plays its whole half.
        /// </summary>
        public enum AIPosition
        {
            Normal = 0,
            Front,
            Back
        }

        /// <summary>
        /// Selects the serve window offsets used in Update: Low and Indirect move the hero to
        /// different distances from the unlaunched ball.
        /// </summary>
        protected enum AIServiceType
        {
            Normal = 0,
            Low,
            Indirect
        }


        /// <summary>
        /// 0 and 1 select the error tables in ComputeNextAction, and any other value falls through
        /// to its service-only branch. In story mode the value is replaced on each roll.
        /// </summary>
        protected int m_iLevel;
        protected CHero m_Hero;

        /// <summary>
        /// Target computed each Update by ComputeBallPosition and shared with GetBallPlayable,
        /// UpdateSpyBehavior, EvaluatePowerJump and the bar support block.
        /// </summary>
        protected Vector2 m_v2BallPos;

        protected float m_fPointStartTimer;

        protected AIAction m_eNextAction;


        /// <summary>
        /// Holds whether the previous frame already saw this hero as the last collision owner, so a
        /// run of touches by the same hero triggers only one new roll.
        /// </summary>
        protected bool m_bLastOnetoTouchTheBall;

        /// <summary>
        /// Grows by scaled delta only while CanUsePower is true, and is reset on each power use;
        /// EvaluatePowerTarzan also reads it directly.
        /// </summary>
        protected float m_fCanUsePowerTimer;
        /// <summary>
        /// Random delay, CRandom.GetRandom() times 10, that the camera, canon, spy and wind tests
        /// wait for after the last use.
        /// </summary>
        protected float m_fMinNoUsePowerTimer;

        protected AIPosition m_ePosition;
        /// <summary>
        /// When true, GetBallPlayable rejects an unlaunched ball, so this AI never walks to serve.
        /// </summary>
        protected bool m_bPlayerTeamate;

        protected AIServiceType m_eNextService;

        /// <summary>
        /// Camera inversion seen on the previous frame; Update compares it with the current one to
        /// act only on the frame the view flips.
        /// </summary>
        protected bool m_bCameraInversed;


        /// <summary>
        /// Full reset for a new match. It clears the position and teammate flag, so SetPosition and
        /// SetPlayerTeamate must be called after it.
        /// </summary>
        public void Start()
        {
            Reinit();

            m_fCanUsePowerTimer = 0.0f;
            // A fresh random wait means the first timed power is not available immediately.
            m_fMinNoUsePowerTimer = CRandom.GetRandom() * 10.0f;

            m_bPlayerTeamate = false;

            m_ePosition = AIPosition.Normal;

            m_eNextService = AIServiceType.Normal;
        }

        /// <summary>
        /// Per-point reset: it restarts the start timer and rolls a new action and service through
        /// ComputeNextAction.
        /// </summary>
        public void Reinit()
        {
            m_fPointStartTimer = 0.0f;

            m_bCameraInversed = false;

            ComputeNextAction();

            m_bLastOnetoTouchTheBall = false;
        }

        public void Update(CTimeManager a_Time)
        {
            // Returns before clearing inputs, so the controller keeps whatever was written on the
            // last unlocked frame.
            if (CGame.m_GameMgr.IsHeroLocked())
            {
                return;
            }

            CBall ball = CGame.m_aBall[0];

            // Uses the real delta, unlike ManagePower, which uses m_fDeltaTime.
            m_fPointStartTimer += a_Time.m_fRealDeltaTime;

            CHeroController ctrl = m_Hero.GetHeroController();
            Vector2 v2HeroPos = m_Hero.GetPosition();

            Vector2 v2BallPosition = ball.GetPosition();
            Vector2 v2BallVelocity = ball.GetVelocity();


            // Rolls a new action only on the first frame this hero becomes the last collision
            // owner. The flag drops again as soon as another owner is reported.
            if (!m_bLastOnetoTouchTheBall && CGame.m_GameMgr.GetLastBallCollisionOwner() == m_Hero)
            {
                ComputeNextAction();

                m_bLastOnetoTouchTheBall = true;
            }
            else if (CGame.m_GameMgr.GetLastBallCollisionOwner() != m_Hero)
            {
                m_bLastOnetoTouchTheBall = false;
            }


            // The view is treated as upside down when the camera's up vector has a negative Y. On
            // the frame it flips, a Normal action becomes Approximative_Left when GetRandomInt(4)
            // returns 3 and Approximative_Right when it returns 2; any other result keeps Normal.
            bool inversed = CYellowPages.GetServiceCamera().GetCameraViewMatrix().Up.Y < 0.0f;
            if (inversed && !m_bCameraInversed && m_eNextAction == AIAction.Normal)
            {
                int iRand = (int)CRandom.GetRandomInt(4);
                if (iRand == 3)
                {
                    m_eNextAction = AIAction.Approximative_Left;
                }
                else if (iRand == 2)
                {
                    m_eNextAction = AIAction.Approximative_Right;
                }
            }

            m_bCameraInversed = inversed;


            // Computed before any movement decision, using the action chosen above, so a change of
            // error takes effect on this same frame.
            m_v2BallPos = ComputeBallPosition(v2BallPosition, v2BallVelocity);


            Team team = m_Hero.GetTeam();

            // Both axes are zeroed each frame, so any branch that sets nothing leaves the hero
            // standing still.
            ctrl.SetInputY(0.0f);
            ctrl.SetInputX(0.0f);

            // A hero whose GetTeam returns Team.Number is steered by UpdateSpyBehavior, which
            // works from GetRealTeam instead.
            if (team == Team.Number)
            {
                UpdateSpyBehavior(a_Time);
            }
            else if (team == Team.Team_Left)
            {
                if (GetBallPlayable(team, m_v2BallPos.X))
                {
                    // mouvement pour serve
                    if (!ball.GetLaunched())
                    {
                        // Serve window: the hero settles with X between ball X minus fTargetMin
                        // and ball X minus fTargetMax, then jumps. For a ball at -5 the windows
                        // are [-5.54, -5.315] for Normal, [-5.72, -5.495] for Low and [-5.09,
                        // -4.865] for Indirect; the last lets the hero stand slightly net-side of
                        // the ball.
                        float fTargetMin = 0.54f;
                        float fTargetMax = 0.315f;
                        if (m_eNextService == AIServiceType.Low)
                        {
                            fTargetMin = 0.87f - 0.15f;
                            fTargetMax = 0.66f - 0.165f;
                        }
                        else 
                        if (m_eNextService == AIServiceType.Indirect)
                        {
                            fTargetMin = 0.18f - 0.09f;
                            fTargetMax = 0.0f - 0.135f;
                        }


                        // Outside the window it walks toward it on X only. Inside it, X input is
                        // zero and Y input 1 requests a jump.
                        if (v2HeroPos.X < (m_v2BallPos.X - fTargetMin))
                        {
                            ctrl.SetInputX(1.0f);
                        }
                        else if (v2HeroPos.X > (m_v2BallPos.X - fTargetMax))
                        {
                            ctrl.SetInputX(-1.0f);
                        }
                        else
                        {
                            ctrl.SetInputX(0.0f);
                            ctrl.SetInputY(1.0f);
                        }
                    }
                    else
                    {
                        // In a rally the hero holds still while the target X lies between hero X +
                        // 0.225 and hero X + 0.3375. For example, with the hero at -3 it stays for
                        // a target in [-2.775, -2.6625] and walks right for a target at -2.5.
                        if (m_v2BallPos.X > (v2HeroPos.X + 0.3375f))
                        {
                            ctrl.SetInputX(1.0f);
                        }
                        else if (m_v2BallPos.X < (v2HeroPos.X + 0.225f))
                        {
                            ctrl.SetInputX(-1.0f);
                        }
                        else
                        {
                            ctrl.SetInputX(0.0f);
                        }

                        // Extra jump gate: a canon hero needs a squared X gap under 0.1, an |dx|
                        // of about 0.316. A time-power hero that is the current time stopper needs
                        // |dx| < 1, and all other heroes pass.
                        bool bTargetOk = true;
                        if (m_Hero is CHeroCanon)
                        {
                            bTargetOk = (v2HeroPos.X - m_v2BallPos.X) * (v2HeroPos.X - m_v2BallPos.X) < 0.1f;
                        }
                        else if (m_Hero.GetPower() == EPower.Time && CGame.GetTimeStopper() == m_Hero)
                        {
                            bTargetOk = Math.Abs(v2HeroPos.X - m_v2BallPos.X) < 1f;
                        }

                        // Jumps only when the predicted Y is below hero Y + 8.7, the real ball is
                        // above 3.2625, the ball's vertical speed is under 1.0875, and the action
                        // is not Normal_NoJump.
                        if (bTargetOk && 
                            m_v2BallPos.Y < (8.7f + v2HeroPos.Y) && v2BallPosition.Y > 2.47f + 0.7925f && v2BallVelocity.Y < 1.0875f && m_eNextAction != AIAction.Normal_NoJump)
                        {
                            ctrl.SetInputY(1.0f);
                        }
                    }
                }
                else if (m_ePosition == AIPosition.Front)
                {
                    // When the ball is outside its zone, a Front hero left of -2.325 walks right.
                    // Past that point it gets no X input.
                    if (v2HeroPos.X < (-0.6f - 1.725f))
                    {
                        ctrl.SetInputX(1.0f);
                    }
                }
                else if (m_ePosition == AIPosition.Back)
                {
                    // A Back hero right of -5.425 walks left to fall back behind the Front zone
                    // limit.
                    if (v2HeroPos.X > (-2.8f - 2.625f))
                    {
                        ctrl.SetInputX(-1.0f);
                    }
                }
            }
            else
            {
                // Right-side mirror of the branch above: every offset is applied in the opposite
                // direction.
                if (GetBallPlayable(team, m_v2BallPos.X))
                {
                    // mouvement pour serve
                    if (!ball.GetLaunched())
                    {
                        float fTargetMin = 0.54f;
                        float fTargetMax = 0.315f;
                        if (m_eNextService == AIServiceType.Low)
                        {
                            fTargetMin = 0.87f - 0.15f;
                            fTargetMax = 0.66f - 0.165f;
                        }
                        else
                        if (m_eNextService == AIServiceType.Indirect)
                        {
                            fTargetMin = 0.18f - 0.09f;
                            fTargetMax = 0.0f - 0.135f;
                        }

                        // Right-side serve window: the hero stays with X between ball X +
                        // fTargetMax and ball X + fTargetMin. For a ball at 5 in Normal service
                        // that is [5.315, 5.54].
                        if (v2HeroPos.X >(m_v2BallPos.X + fTargetMin))
                        {
                            ctrl.SetInputX(-1.0f);
                        }
                        else if (v2HeroPos.X < (m_v2BallPos.X + fTargetMax))
                        {
                            ctrl.SetInputX(1.0f);
                        }
                        else
                        {
                            ctrl.SetInputX(0.0f);
                            ctrl.SetInputY(1.0f);
                        }
                    }
                    else
                    {
                        // Holds still while the target X is in [hero X - 0.3375, hero X - 0.225],
                        // which keeps the ball on the hero's net side.
                        if (m_v2BallPos.X > (v2HeroPos.X - 0.225f))
                        {
                            ctrl.SetInputX(1.0f);
                        }
                        else if (m_v2BallPos.X < (v2HeroPos.X - 0.3375f))
                        {
                            ctrl.SetInputX(-1.0f);
                        }
                        else
                        {
                            ctrl.SetInputX(0.0f);
                        }

                        // Unlike the left side, only the canon distance test is applied here.
                        bool bTargetOk = true;
                        if (m_Hero is CHeroCanon)
                        {
                            bTargetOk = (v2HeroPos.X - m_v2BallPos.X) * (v2HeroPos.X - m_v2BallPos.X) < 0.1f;
                        }

                        if (bTargetOk && 
                            m_v2BallPos.Y < (8.7f + v2HeroPos.Y) && v2BallPosition.Y > 2.47f + 0.7925f && v2BallVelocity.Y < 1.0875f && m_eNextAction != AIAction.Normal_NoJump)
                        {
                            ctrl.SetInputY(1.0f);
                        }
                    }
                }
                else if (m_ePosition == AIPosition.Front)
                {
                    // A Front hero right of 2.325 walks left toward the net.
                    if (v2HeroPos.X > (0.6f + 1.725f))
                    {
                        ctrl.SetInputX(-1.0f);
                    }
                }
                else if (m_ePosition == AIPosition.Back)
                {
                    // A Back hero left of 5.425 walks right.
                    if (v2HeroPos.X < (2.8f + 2.625f))
                    {
                        ctrl.SetInputX(1.0f);
                    }
                }
            }


            // powers management ========================================================
            ManagePower(a_Time);


            // ==== support AI : temporaire ========================================================
            if (CGame.GetHeroType(m_Hero.GetHeroIndex()) == EHero.HERO_TIME && a_Time.m_fTimeScale == 0.0f && m_Hero.GetPosition().Y >= ball.GetPosition().Y)
            {
                // While time is frozen and the time hero is at or above the ball's height, it
                // steps away from the ball horizontally. Within 1.5 on the right it goes right,
                // and within 1.5 on the left it goes left. This comes after ManagePower and
                // overrides the X input chosen above.
                if (m_Hero.GetPosition().X >= CGame.m_aBall[0].GetPosition().X && m_Hero.GetPosition().X < CGame.m_aBall[0].GetPosition().X + 1.5f)
                {
                    ctrl.SetInputX(1.0f);
                }
                else if (m_Hero.GetPosition().X < CGame.m_aBall[0].GetPosition().X && m_Hero.GetPosition().X >= CGame.m_aBall[0].GetPosition().X - 1.5f)
                {
                    ctrl.SetInputX(-1.0f);
                }
            }


            // ==== support AI : temporaire ========================================================
            if (CGame.GetHeroType(m_Hero.GetHeroIndex()) == EHero.HERO_BAR)
            {
                // Once the bar power is running, the hero presses action again while the predicted
                // ball is higher than hero Y plus ball radius plus hero height. This runs after
                // ManagePower, whose reset to false would otherwise erase it.
                if (m_Hero.GetPowerLaunched() && m_v2BallPos.Y > m_Hero.GetPosition().Y + ball.GetRadius() + m_Hero.GetHeight())
                {
                    m_Hero.GetHeroController().SetActionButtonPressed(true);
                }
            }

            // ==== support AI : temporaire ========================================================
            if (CGame.GetHeroType(m_Hero.GetHeroIndex()) == EHero.HERO_SPY && m_Hero.GetTeam() == Team.Number)
            {
                // While the spy's GetTeam is Team.Number, it presses action as soon as the real
                // ball is on its real team's half: X < 0 for left and X > 0 for right.
                Team realTeam = m_Hero.GetRealTeam();
                if (realTeam == Team.Team_Left)
                {
                    if (ball.GetPosition().X < 0.0f)
                    {
                        ctrl.SetActionButtonPressed(true);
                    }
                }
                else
                {
                    if (ball.GetPosition().X > 0.0f)
                    {
                        ctrl.SetActionButtonPressed(true);
                    }
                }
            }

            // ==== support AI : temporaire ========================================================
            if (CGame.GetHeroType(m_Hero.GetHeroIndex()) == EHero.HERO_TARZAN)
            {
                // The cast depends on the hero type check above. While holding the ball, a
                // left-side Tarzan walks right while X < -1 and jumps while X > -3, so between -3
                // and -1 it does both; the right side mirrors this.
                CHeroTarzan heroTarzan = (CHeroTarzan)m_Hero;
                if (heroTarzan.IsBallCatched())
                {
                    Team realTeam = m_Hero.GetRealTeam();
                    if (realTeam == Team.Team_Left)
                    {
                        if (v2HeroPos.X < -1.0f)
                        {
                            ctrl.SetInputX(1.0f);
                        }
                        if (v2HeroPos.X > -3.0f)
                        {
                            ctrl.SetInputY(1.0f);
                        }
                    }
                    else
                    {
                        if (v2HeroPos.X > 1.0f)
                        {
                            ctrl.SetInputX(-1.0f);
                        }
                        if (v2HeroPos.X < 3.0f)
                        {
                            ctrl.SetInputY(1.0f);
                        }
                    }

                    // Presses action when grabbed, or when it is within 3 of X = 0, above 4.35 and
                    // moving upward.
                    if (heroTarzan.IsGrabbed() || (v2HeroPos.X > -3.0f && v2HeroPos.X < 3.0f && v2HeroPos.Y > 4.35f && heroTarzan.GetVelocity(null).Y > 0.0f))
                    {
                        ctrl.SetActionButtonPressed(true);
                    }
                }
            }
        }

        /// <summary>
        /// No work on stop, pause or resume; state is only reset through Start and Reinit.
        /// </summary>
        public void Stop()
        {
        }
        public void Pause()
        {
        }
        public void Resume()
        {
        }


        /// <summary>
        /// Decides whether the target X is in this AI's zone. It splits each half at 3.875 from X =
        /// 0 for Front and Back, and the time stopper ignores zones. X = 0 exactly is rejected by
        /// every zone.
        /// </summary>
        protected bool GetBallPlayable(Team a_eTeam, float a_fBallX)
        {
            // During the first AI_START_TIME of a point, or for a player's teammate, an unlaunched
            // ball is rejected, so there is no walk to serve. A launched ball skips this gate.
            if (m_bPlayerTeamate || m_fPointStartTimer < AI_START_TIME)
            {
                if (!CGame.m_aBall[0].GetLaunched())
                {
                    return false;
                }
            }

            if (a_eTeam == Team.Team_Left)
            {
                if (CGame.GetTimeStopper() == m_Hero)
                {
                    return a_fBallX < 0.0f;
                }

                if (m_ePosition == AIPosition.Back)
                {
                    // Back covers X <= -3.875 and Front covers (-3.875, 0), so a target at exactly
                    // -3.875 belongs to Back only.
                    return a_fBallX <= -(0.5f + 3.15f + 0.225f);
                }
                else if (m_ePosition == AIPosition.Front)
                {
                    return a_fBallX < 0.0f && a_fBallX > -(0.5f + 3.15f + 0.225f);
                }
                else
                {
                    return a_fBallX < 0.0f;
                }
            }
            else
            {
                if (CGame.GetTimeStopper() == m_Hero)
                {
                    return a_fBallX > 0.0f;
                }

                if (m_ePosition == AIPosition.Back)
                {
                    return a_fBallX >= (0.5f + 3.15f + 0.225f);
                }
                else if (m_ePosition == AIPosition.Front)
                {
                    return a_fBallX > 0.0f && a_fBallX < (0.5f + 3.15f + 0.225f);
                }
                else
                {
                    return a_fBallX > 0.0f;
                }
            }
        }


        /// <summary>
        /// Only read by ComputeNextAction, so a new level applies from the next roll.
        /// </summary>
        public void SetLevel(int a_iLevel)
        {
            m_iLevel = a_iLevel;
        }

        public void SetHero(CHero a_Hero)
        {
            m_Hero = a_Hero;
        }

        public CHero GetHero() { return m_Hero; }


        /// <summary>
        /// Clears the action button every call, then presses it only if the hero type's test
        /// approves. Unknown hero types never use a power.
        /// </summary>
        private void ManagePower(CTimeManager a_Time)
        {
            m_Hero.GetHeroController().SetActionButtonPressed(false);
            if (m_Hero.CanUsePower())
            {
                // Uses scaled delta, so this timer does not advance while m_fTimeScale is zero.
                m_fCanUsePowerTimer += a_Time.m_fDeltaTime;

                bool bUsePower = false;
                EHero eHeroType = CGame.GetHeroType(m_Hero.GetHeroIndex());
                switch (eHeroType)
                {
                    case EHero.HERO_BLOBBY:
                        bUsePower = EvaluatePowerJump(a_Time);
                        break;
                    case EHero.HERO_BAR:
                        bUsePower = EvaluatePowerSmash(a_Time);
                        break;
                    case EHero.HERO_CAMERA:
                        bUsePower = EvaluatePowerCamera(a_Time);
                        break;
                    case EHero.HERO_CANON:
                        bUsePower = EvaluatePowerCanon(a_Time);
                        break;
                    case EHero.HERO_SPY:
                        bUsePower = EvaluatePowerSpy(a_Time);
                        break;
                    case EHero.HERO_TARZAN:
                        bUsePower = EvaluatePowerTarzan(a_Time);
                        break;
                    case EHero.HERO_TIME:
                        bUsePower = EvaluatePowerTime(a_Time);
                        if (bUsePower)
                        {
                            // After a time stop is triggered the AI aims without error, matching
                            // ComputeNextAction, which leaves the action Normal for the time
                            // stopper.
                            m_eNextAction = AIAction.Normal;
                        }
                        break;
                    case EHero.HERO_WIND:
                        bUsePower = EvaluatePowerWind(a_Time);
                        break;
                }

                if (bUsePower)
                {
                    // Each use restarts the wait with a new random delay. Only the camera, canon,
                    // spy and wind tests check it; Tarzan compares the timer against its own limit
                    // of 15.
                    m_fCanUsePowerTimer = 0.0f;
                    m_fMinNoUsePowerTimer = CRandom.GetRandom() * 10.0f;

                    m_Hero.GetHeroController().SetActionButtonPressed(true);
                }
            }
        }

        /// <summary>
        /// Fires only for a launched ball on the hero's own half, judged by GetTeam. The predicted
        /// Y must be in (4.35, 10.44) and more than 3 above the hero, the real Y above 4.785 and
        /// more than 3 above the hero, and the vertical speed below 1.0875.
        /// </summary>
        protected bool EvaluatePowerJump(CTimeManager a_Time)
        {
            Vector2 v2BallPos = CGame.m_aBall[0].GetPosition();
            Vector2 v2BallVelocity = CGame.m_aBall[0].GetVelocity();
            Vector2 v2HeroPos = m_Hero.GetPosition();

            bool bBallIsInFrontOfPlayer = (v2BallPos.X < 0.0f && m_Hero.GetTeam() == Team.Team_Left) || (v2BallPos.X > 0.0f && m_Hero.GetTeam() == Team.Team_Right);

            if (CGame.m_aBall[0].GetLaunched())
            {
                // use power only if ball is at the net (and for the team)
                if (bBallIsInFrontOfPlayer &&
                    m_v2BallPos.Y < 10.44f && m_v2BallPos.Y > 4.35f &&
                    m_v2BallPos.Y > (v2HeroPos.Y + 3.0f) && v2BallPos.Y > 4.785f && v2BallPos.Y > (v2HeroPos.Y + 3.0f) &&
                    v2BallVelocity.Y < 1.0875f)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the real team. It refuses while the hero is further toward the net than the ball,
        /// then requires CanSmashBall from the bar hero; ManagePower only calls this for HERO_BAR,
        /// so the cast matches.
        /// </summary>
        protected bool EvaluatePowerSmash(CTimeManager a_Time)
        {
            Team realTeam = m_Hero.GetRealTeam();
            
            float ballPosX = CGame.m_aBall[0].GetPosition().X;
            float heroPosX = m_Hero.GetPosition().X;
            if ((realTeam == Team.Team_Left && heroPosX > ballPosX) ||
                (realTeam == Team.Team_Right && heroPosX < ballPosX))
            {
                // le power c'est forward, mais on ne peut smasher en anticipé (il est très tôt !!)
                return false;
            }

            bool collisionPossible = ((CHeroBar)m_Hero).CanSmashBall(CGame.m_aBall[0]);

            if (collisionPossible)
            {
                // Smashes at once when the hero is at height 4 or more and within 3.5 of X = 0.
                if (m_Hero.GetPosition().Y >= 4.0f && m_Hero.GetPosition().X < 3.5f && m_Hero.GetPosition().X > -3.5f)
                {
                    return true;
                }

                // attendre la 3eme touche ? : si ce n'est pas le smasher, si la ball approche du heros
                else if (CGame.m_GameMgr.GetLastBallCollisionTeam() == realTeam && CGame.m_GameMgr.GetTeamBallTouch() == 2)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// After the random wait, it fires when its own team touched last at least once and the
        /// ball is already on or past X = 0 toward the other half. X = 0 counts for both teams.
        /// </summary>
        protected bool EvaluatePowerCamera(CTimeManager a_Time)
        {
            if (m_fCanUsePowerTimer >= m_fMinNoUsePowerTimer)
            {
                if (CGame.m_GameMgr.GetLastBallCollisionTeam() == m_Hero.GetTeam() && CGame.m_GameMgr.GetTeamBallTouch() > 0)
                {
                    if (m_Hero.GetTeam() == Team.Team_Left)
                    {
                        if (CGame.m_aBall[0].GetPosition().X >= 0.0f)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (CGame.m_aBall[0].GetPosition().X <= 0.0f)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Has the same wait and last-touch test as the camera, with no check on ball position.
        /// </summary>
        protected bool EvaluatePowerCanon(CTimeManager a_Time)
        {
            if (m_fCanUsePowerTimer >= m_fMinNoUsePowerTimer)
            {
                if (CGame.m_GameMgr.GetLastBallCollisionTeam() == m_Hero.GetTeam() && CGame.m_GameMgr.GetTeamBallTouch() > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same test as EvaluatePowerCamera and EvaluatePowerWind.
        /// </summary>
        protected bool EvaluatePowerSpy(CTimeManager a_Time)
        {
            if (m_fCanUsePowerTimer >= m_fMinNoUsePowerTimer)
            {
                if (CGame.m_GameMgr.GetLastBallCollisionTeam() == m_Hero.GetTeam() && CGame.m_GameMgr.GetTeamBallTouch() > 0)
                {
                    if (m_Hero.GetTeam() == Team.Team_Left)
                    {
                        if (CGame.m_aBall[0].GetPosition().X >= 0.0f)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (CGame.m_aBall[0].GetPosition().X <= 0.0f)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Fires within 2.2 of the ball when any of these hold: the ball is below 2, the ball is
        /// below the hero, the ball's external X force has the same sign as hero X, or the timer
        /// has passed 15. For example, a hero at (-4, 1) and ball at (-3, 2.5) are 1.80 apart, so
        /// the tests are checked.
        /// </summary>
        protected bool EvaluatePowerTarzan(CTimeManager a_Time)
        {
            Vector2 ballPos = CGame.m_aBall[0].GetPosition();
            Vector2 heroPos = m_Hero.GetPosition();
            Vector2 v2Diff =  heroPos - ballPos;
            float fDiffLen = v2Diff.Length();
            const float fPower_Distance = 2.2f;
            if (fDiffLen < fPower_Distance)
            {
                if (ballPos.Y < 2.0f || ballPos.Y < heroPos.Y || CGame.m_aBall[0].GetExternForce().X * heroPos.X > 0.0f || m_fCanUsePowerTimer > 15.0f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only looks at a ball on its own half. It fires when the ball is below 3 regardless of
        /// distance, or when it is below 4 and at least 4 away on X. For example, a hero at -6 and
        /// a ball at (-1.5, 3.5) give dx = 4.5, so it fires.
        /// </summary>
        protected bool EvaluatePowerTime(CTimeManager a_Time)
        {
            const float fPower_Distance = 4.0f;
            const float fPower_Height = 4.0f;

            const float fMinYToAvoidPower = 3.0f;

            float ballPosX = CGame.m_aBall[0].GetPosition().X;
            const float fDistHeight = fPower_Height;

            if (m_Hero.GetTeam() == Team.Team_Left)
            {
                if (ballPosX <= 0.0f)
                {
                    float bally = CGame.m_aBall[0].GetPosition().Y;
                    float dX = m_Hero.GetPosition().X - ballPosX;
                    if (dX < 0.0f)
                    {
                        dX = -dX;
                    }

                    if ((dX >= fPower_Distance && bally < fDistHeight) || bally <= fMinYToAvoidPower)
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (ballPosX >= 0.0f)
                {
                    float bally = CGame.m_aBall[0].GetPosition().Y;
                    float dX = m_Hero.GetPosition().X - ballPosX;
                    if (dX < 0.0f)
                    {
                        dX = -dX;
                    }

                    if ((dX >= fPower_Distance && bally < fDistHeight) || bally <= fMinYToAvoidPower)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same test as EvaluatePowerCamera.
        /// </summary>
        protected bool EvaluatePowerWind(CTimeManager a_Time)
        {
            if (m_fCanUsePowerTimer >= m_fMinNoUsePowerTimer)
            {
                if (CGame.m_GameMgr.GetLastBallCollisionTeam() == m_Hero.GetTeam() && CGame.m_GameMgr.GetTeamBallTouch() > 0)
                {
                    if (m_Hero.GetTeam() == Team.Team_Left)
                    {
                        if (CGame.m_aBall[0].GetPosition().X >= 0.0f)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (CGame.m_aBall[0].GetPosition().X <= 0.0f)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Steering for a hero whose GetTeam is Team.Number. Update has already cleared its inputs,
        /// and it acts only when the target is in (0, 6.2) for real left or (-6.2, 0) for real
        /// right, on the far side of X = 0 from the real team.
        /// </summary>
        protected void UpdateSpyBehavior(CTimeManager a_Time)
        {
            CBall ball = CGame.m_aBall[0];

            Team realTeam = m_Hero.GetRealTeam();
            CHeroController ctrl = m_Hero.GetHeroController();
            Vector2 v2HeroPos = m_Hero.GetPosition();

            Vector2 v2BallPosition = ball.GetPosition();
            Vector2 v2BallVelocity = ball.GetVelocity();

            if (realTeam == Team.Team_Left)
            {
                if (m_v2BallPos.X > 0.0f && m_v2BallPos.X < 6.2f)
                {
                    // mouvement pour serve
                    if (!ball.GetLaunched())
                    {
                        // Serve window: it stays while the target X is in [hero X + 0.225, hero X
                        // + 0.45], then jumps.
                        if (m_v2BallPos.X < (v2HeroPos.X + 0.225f))
                        {
                            ctrl.SetInputX(-1.0f);
                        }
                        else if (m_v2BallPos.X > (v2HeroPos.X + 0.45f))
                        {
                            ctrl.SetInputX(1.0f);
                        }
                        else
                        {
                            ctrl.SetInputX(0.0f);
                            ctrl.SetInputY(1.0f);
                        }
                    }
                    else
                    {
                        if (m_v2BallPos.X > (v2HeroPos.X + 0.3375f))
                        {
                            ctrl.SetInputX(1.0f);
                        }
                        else if (m_v2BallPos.X < (v2HeroPos.X + 0.225f))
                        {
                            ctrl.SetInputX(-1.0f);
                        }
                        else
                        {
                            ctrl.SetInputX(0.0f);
                        }

                        // On this side the jump height limit is the fixed value 5.22, not an
                        // offset from hero Y, and there is no canon or time gate.
                        if (m_v2BallPos.Y < (2.52f + 2.7f) && v2BallPosition.Y > (2.47f + 0.7925f) && v2BallVelocity.Y < 1.0875f && m_eNextAction != AIAction.Normal_NoJump)
                        {
                            ctrl.SetInputY(1.0f);
                        }
                    }
                }
            }
            else
            {
                if (m_v2BallPos.X < 0.0f && m_v2BallPos.X > -6.2f)
                {
                    // mouvement pour serve
                    if (!ball.GetLaunched())
                    {
                        // Mirror serve window: it stays while the target X is in [hero X - 0.45,
                        // hero X - 0.225].
                        if (m_v2BallPos.X > (v2HeroPos.X - 0.225f))
                        {
                            ctrl.SetInputX(1.0f);
                        }
                        else if (m_v2BallPos.X < (v2HeroPos.X - 0.45f))
                        {
                            ctrl.SetInputX(-1.0f);
                        }
                        else
                        {
                            ctrl.SetInputX(0.0f);
                            ctrl.SetInputY(1.0f);
                        }
                    }
                    else
                    {
                        if (m_v2BallPos.X > (v2HeroPos.X - 0.225f))
                        {
                            ctrl.SetInputX(1.0f);
                        }
                        else if (m_v2BallPos.X < (v2HeroPos.X - 0.3375f))
                        {
                            ctrl.SetInputX(-1.0f);
                        }
                        else
                        {
                            ctrl.SetInputX(0.0f);
                        }

                        // This side uses the same hero-relative height limit of 8.7 as Update.
                        if (m_v2BallPos.Y < (8.7f + v2HeroPos.Y) && v2BallPosition.Y > (2.47f + 0.7925f) && v2BallVelocity.Y < 1.0875f && m_eNextAction != AIAction.Normal_NoJump)
                        {
                            ctrl.SetInputY(1.0f);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Extrapolates the ball along its current velocity, adds the error offset for
        /// m_eNextAction, then reflects the result off the side walls and the net. It keeps no
        /// state other than reading m_Hero and m_eNextAction.
        /// </summary>
        protected Vector2 ComputeBallPosition(Vector2 a_v2BallPos, Vector2 a_v2BallVelocity)
        {
            Vector2 v2TargetPos = a_v2BallPos;

            float fLength = a_v2BallVelocity.Length();
            if (m_Hero is CHeroCanon)
            {
                // Canon prediction: height above the hero, divided by (11 - vy) when vy < 10,
                // scales the velocity. With ball Y 6, hero Y 1 and radius 0.5, the height is 4.05;
                // with vy = -3 it becomes 4.05 / 14 ≈ 0.29, so velocity (2, -3) shifts the target
                // by about (0.58, -0.87). The divisor stays above 1.
                float heightToUse = v2TargetPos.Y - m_Hero.GetPosition().Y - 0.45f - m_Hero.GetRadius();
                if (a_v2BallVelocity.Y < 10.0f)
                {
                    heightToUse /= (11.0f - a_v2BallVelocity.Y);
                }

                v2TargetPos += a_v2BallVelocity * heightToUse;
            }
            else
            {
                Vector2 heroBallVect = a_v2BallPos - m_Hero.GetPosition();
                float fHeroSize = m_Hero.GetRadius();
                if (m_Hero is CHeroBar)
                {
                    fHeroSize = 0.8f;
                }
                // Other heroes use the gap left after subtracting 0.45 plus hero size, divided by
                // speed, as a time. A gap of 3 with radius 0.55 leaves 2.0, and at speed 4 that
                // gives a time of 0.5. A hero already that close gets a negative time, which
                // projects backward.
                float toTravel = heroBallVect.Length() - (0.45f + fHeroSize);
                float time = 0.0f;
                // A stationary ball gives time 0, so the target is the ball itself.
                if (fLength != 0.0f)
                {
                    time = toTravel / fLength;
                }

                v2TargetPos += a_v2BallVelocity * time;
            }

            // approximation de l'IA
            if (fLength != 0.0f)
            {
                // Error offsets apply only to a moving ball, so an unlaunched serve ball is
                // targeted exactly.
                if (m_eNextAction == AIAction.Miss_Left)
                {
                    v2TargetPos.X -= 1.1f;
                }
                else if (m_eNextAction == AIAction.Miss_Right)
                {
                    v2TargetPos.X += 1.1f;
                }
                else if (m_eNextAction == AIAction.Approximative_Right)
                {
                    v2TargetPos.X += 0.4f;
                }
                else if (m_eNextAction == AIAction.Approximative_Left)
                {
                    v2TargetPos.X -= 0.4f;
                }
            }

            // pour les rebonds
            const float fTerrainBorderX = 0.5f + 6.8f;
            // Reflects once off walls at ±7.3: a target at 8 becomes 8 - 2 × 0.7 = 6.6. A target
            // far enough out can still land beyond the opposite wall.
            float fMinBorderLim = -fTerrainBorderX;
            float fMaxBorderLim = fTerrainBorderX;
            if (v2TargetPos.X < fMinBorderLim)
            {
                v2TargetPos.X += 2.0f * (fMinBorderLim - v2TargetPos.X);
            }
            else if (v2TargetPos.X > fMaxBorderLim)
            {
                v2TargetPos.X -= 2.0f * (v2TargetPos.X - fMaxBorderLim);
            }

            // Below 4.35, a prediction that crosses the net band from one side is mirrored back
            // about ±0.45. A ball at -2 with a target at 0.5 becomes -0.45 - 0.95 = -1.4.
            if (v2TargetPos.Y < 3.15f + 1.2f)
            {
                if (v2TargetPos.X > -0.45f && a_v2BallPos.X < -0.45f)
                {
                    v2TargetPos.X = -0.45f - (v2TargetPos.X + 0.45f);
                }
                else if (v2TargetPos.X < 0.45f && a_v2BallPos.X > 0.45f)
                {
                    v2TargetPos.X = 0.45f - (v2TargetPos.X - 0.45f);
                }
            }

            return v2TargetPos;
        }

        /// <summary>
        /// Resets to a Normal action and Normal service, then rolls new ones from the level. Called
        /// from Reinit and from Update on a new touch.
        /// </summary>
        protected void ComputeNextAction()
        {
            float fRand = CRandom.GetRandom();

            m_eNextAction = AIAction.Normal;
            m_eNextService = AIServiceType.Normal;

            int iLevel = m_iLevel;
            // In story mode the level is re-rolled from the heroes left to kill. For 4 a roll
            // below 1 gives level 0; for 3 a roll below 0.3 gives level 0. For 2 or other counts
            // the chance is 0, needing a roll below 0, and otherwise level 1. For 1 a roll below
            // 0.2 gives level 2, and for 0 a roll below 0.5 does.
            if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_STORY)
            {
                UInt32 iNbHeroToKill = CGame.m_GameMgr.GetStoryManager().GetNbHeroToKill();
                float fLocalLevelRand = SoulEngine.Tools.CRandom.GetRandom();

                float fLocalLevelChance = 0.0f;
                switch (iNbHeroToKill)
                {
                    case 4:
                        fLocalLevelChance = -1.0f;
                        break;
                    case 3:
                        fLocalLevelChance = -0.3f;
                        break;
                    case 2:
                        fLocalLevelChance = 0.0f;
                        break;
                    case 1:
                        fLocalLevelChance = 0.2f;
                        break;
                    case 0:
                        fLocalLevelChance = 0.5f;
                        break;
                }

                if (fLocalLevelChance > 0.0f)
                {
                    if (fLocalLevelRand < fLocalLevelChance)
                    {
                        iLevel = 2;
                    }
                    else
                    {
                        iLevel = 1;
                    }
                }
                else
                {
                    if (fLocalLevelRand < -fLocalLevelChance)
                    {
                        iLevel = 0;
                    }
                    else
                    {
                        iLevel = 1;
                    }
                }

            }

            // The time stopper returns after the reset, so it keeps a Normal action and a Normal
            // service.
            if (CGame.GetTimeStopper() == m_Hero)
            {
                return;
            }


            // Level 0 bands on fRand: above 0.9 Miss_Right, (0.8, 0.9] Miss_Left, (0.6, 0.8]
            // Approximative_Left, (0.5, 0.6] Approximative_Right, (0.25, 0.5] Normal_NoJump,
            // otherwise Normal. The service is never changed.
            if (iLevel == 0) // baby
            {
                if (fRand > 0.9f)
                {
                    m_eNextAction = AIAction.Miss_Right;
                }
                else if (fRand > 0.8f)
                {
                    m_eNextAction = AIAction.Miss_Left;
                }
                else if (fRand > 0.6f)
                {
                    m_eNextAction = AIAction.Approximative_Left;
                }
                else if (fRand > 0.5f)
                {
                    m_eNextAction = AIAction.Approximative_Right;
                }
                else if (fRand > 0.25f)
                {
                    m_eNextAction = AIAction.Normal_NoJump;
                }
            }
            else if (iLevel == 1) // normal
            {
                // difficulty bonus dependant on actor's result
                float fDifficultyBonus = 0.0f;

                // Assumes the current game mode is a CNormalMode; the cast fails otherwise.
                int iTeamLeftPoints = (int)((CNormalMode)CGame.GetCurrentGameMode()).GetNbPoints(Team.Team_Left);
                int iTeamRightPoints = (int)((CNormalMode)CGame.GetCurrentGameMode()).GetNbPoints(Team.Team_Right);

                if (m_Hero.GetRealTeam() == Team.Team_Left)
                {
                    // The lead is divided by 5 and zeroed when the opponent has more than 5
                    // points. It is capped at 1, and deficits under 5 points become 0. For
                    // example, 8 to 3 gives 1 and a bonus of 0.5, which lowers every threshold by
                    // 0.5, so errors become more likely.
                    float fResultDif = (iTeamLeftPoints - iTeamRightPoints) / 5.0f;
                    if (iTeamRightPoints > 5 && fResultDif > 0.0f)
                    {
                        fResultDif = 0.0f;
                    }
                    
                    if (fResultDif > 1.0f)
                    {
                        fResultDif = 1.0f;
                    }
                    else if (fResultDif < 0.0f && fResultDif > -1.0f)
                    {
                        // Deficits of 5 or more points are kept unclamped. At 2 to 12 the value is
                        // -2 and the bonus -1, which lifts the first threshold to 1.98, so errors
                        // become rarer.
                        fResultDif = 0.0f;
                    }

                    fDifficultyBonus = fResultDif * 0.5f;
                }
                else
                {
                    float fResultDif = (iTeamRightPoints - iTeamLeftPoints) / 5.0f;
                    if (iTeamLeftPoints > 5 && fResultDif > 0.0f)
                    {
                        fResultDif = 0.0f;
                    }

                    if (fResultDif > 1.0f)
                    {
                        fResultDif = 1.0f;
                    }
                    else if (fResultDif < 0.0f && fResultDif > -1.0f)
                    {
                        fResultDif = 0.0f;
                    }

                    fDifficultyBonus = fResultDif * 0.5f;
                }


                // Same band order as level 0 with narrower bands (0.98, 0.94, 0.9, 0.85, 0.82),
                // each shifted down by the bonus.
                if (fRand > 0.98f - fDifficultyBonus)
                {
                    m_eNextAction = AIAction.Miss_Right;
                }
                else if (fRand > 0.94f - fDifficultyBonus)
                {
                    m_eNextAction = AIAction.Miss_Left;
                }
                else if (fRand > 0.9f - fDifficultyBonus)
                {
                    m_eNextAction = AIAction.Approximative_Left;
                }
                else if (fRand > 0.85f - fDifficultyBonus)
                {
                    m_eNextAction = AIAction.Approximative_Right;
                }
                else if (fRand > 0.82f - fDifficultyBonus)
                {
                    m_eNextAction = AIAction.Normal_NoJump;
                }

                // A GetRandomInt(10) result above 6 picks a Low serve.
                int iServiceChance = (int)CRandom.GetRandomInt(10);
                if (iServiceChance > 6)
                {
                    m_eNextService = AIServiceType.Low;
                }
            }
            else
            {
                //serve low 
                int iServiceChance = (int)CRandom.GetRandomInt(10);
                // Any other level makes no aiming error. Above 6 it serves Indirect, 4 to 6 it
                // serves Low, and otherwise Normal.
                if (iServiceChance > 6)
                {
                    m_eNextService = AIServiceType.Indirect;
                }
                else
                {
                    if (iServiceChance > 3)
                    {
                        m_eNextService = AIServiceType.Low;
                    }
                }
            }
        }


        /// <summary>
        /// Start resets this to Normal, so it must be called after Start.
        /// </summary>
        public void SetPosition(AIPosition a_ePosition)
        {
            m_ePosition = a_ePosition;
        }

        /// <summary>
        /// Start clears this flag, so it must be set after Start.
        /// </summary>
        public void SetPlayerTeamate(bool a_bVal) { m_bPlayerTeamate = a_bVal; }
    }
}
