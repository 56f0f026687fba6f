/*
 * A one-player mini game in which a computer-driven figure on the right side of the net keeps
 * returning the ball, and the score grows each time the figure touches a ball that a player team
 * touched last. CreateGameMode builds the court's static collision forms, a dynamic round form for
 * the figure, three particle emitters, one hero and a beach field; it must run before
 * StartMiniGame, which switches on the emitters. Each frame UpdateMiniGame either chases a
 * predicted ball position or drifts on an idle loop, then moves the round form and halo to match.
 * The collision service calls ManageCollision on contact, which scores and calls HitBall to choose
 * the new ball velocity. The flags m_bReachingBall and m_bCantReach, with m_fStaminaTimer, decide
 * which movement runs.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;
using SoulEngine.Services;
using SoulEngine.Tools;

namespace MadVolley
{
    /// <summary>
    /// The dark hero bounces the ball with its stamina to get points
    /// </summary>
    public class CMiniGameStamina : CMiniGame, IOwner
    {
        #region Member Variables

        /// <summary>
        /// Min score to be able to smash the ball close to horizontal
        /// </summary>
        protected const int DARK_HERO_MIN_SCORE_FOR_SMASH = 10;

        /// <summary>
        /// The score step between maximum and minimum smash
        /// </summary>
        protected const int DARK_HERO_MAX_SCORE_FOR_SMASH = 40;

        /// <summary>
        /// Maximum of direction.Y to be able to smash
        /// </summary>
        protected const float DARK_HERO_MAX_ANGLE_FOR_SMASH = 0.15f;

        /// <summary>
        /// Speed of the ball in case of smash
        /// </summary>
        protected const float DARK_HERO_SMASH_SPEED = 15.0f;
        
        /// <summary>
        /// Dark Hero radius
        /// </summary>
        protected const float DARK_HERO_RADIUS = 0.30f;

        /// <summary>
        /// Maximum Speed of dark hero's move
        /// </summary>
        protected const float DARK_HERO_MAX_SPEED = 10.0f;

        /// <summary>
        /// Speed until center of zone
        /// </summary>
        protected const float DARK_HERO_RETURN_SPEED = 7.5f;

        /// <summary>
        /// Speed of the ball when hit by the dark hero without smash
        /// </summary>
        protected const float DARK_HERO_HIT_SPEED = 12.0f;

        /// <summary>
        /// Dark Hero collision form
        /// </summary>
        protected CRound m_Round;

        /// <summary>
        /// Dark Hero Front Halo
        /// </summary>
        protected CParticleEmitter m_ParticlesFront;

        /// <summary>
        /// Dark Hero Back Halo
        /// </summary>
        protected CParticleEmitter m_ParticlesBack;

        /// <summary>
        /// Particles for hit
        /// </summary>
        protected CParticleEmitter m_ParticlesHit;

        /// <summary>
        /// Dark hero position
        /// </summary>
        protected Vector3 m_v3DarkHeroPos;

        /// <summary>
        /// Dark hero center position
        /// </summary>
        protected Vector3 m_v3DarkHeroCenterPos;

        /// <summary>
        /// Dark hero position movement timer
        /// </summary>
        protected float m_fStaminaTimer;

        /// <summary>
        /// Indicate if dark hero is going to try to reach the ball
        /// </summary>
        protected bool m_bReachingBall;

        /// <summary>
        /// Indicate if dark hero can't reach the ball
        /// </summary>
        protected bool m_bCantReach;

        #endregion // Member Variables

        #region Methods

        /// <summary>
        /// Create the Game mode
        /// </summary>
        public override void CreateGameMode()
        {
            // The base call creates the score text and its background before the court is built.
            base.CreateGameMode();

            // Every form below uses this X, so the net column sits at X = 0 and each wall pair is
            // mirrored around it.
            float fDarkHero2XPosition = 0.0f;
            float fHeroesHeight = 4.35f;

            // A small round of radius 0.1 at height 4.25 caps the top of the net form below it.
            CRound netFormRoundP2 = new CRound();
            netFormRoundP2.m_fRadius = 0.1f;
            netFormRoundP2.m_v2Position.X = fDarkHero2XPosition;
            netFormRoundP2.m_v2Position.Y = fHeroesHeight - 0.1f;
            netFormRoundP2.SetFormType(4);
            netFormRoundP2.SetFormCollideWithType(1);
            CYellowPages.GetServiceCollision().RegisterFormStatic(netFormRoundP2);
            m_lForms.Add(netFormRoundP2);

            // This rectangle is 4.35 high and centered at 2.075, so it spans from -0.1 up to 4.25
            // and meets the round cap.
            CRectangle netFormRectangle = new CRectangle();
            netFormRectangle.m_fHeight = fHeroesHeight;
            netFormRectangle.m_fWidth = 0.2f;
            netFormRectangle.m_v2Position.X = fDarkHero2XPosition;
            netFormRectangle.m_v2Position.Y = fHeroesHeight * 0.5f - 0.1f;
            CYellowPages.GetServiceCollision().RegisterFormStatic(netFormRectangle);
            netFormRectangle.SetFormType(4);
            netFormRectangle.SetFormCollideWithType(1);
            m_lForms.Add(netFormRectangle);

            // This rectangle is 8.7 high and centered at 4.35, so it spans from 0 to 8.7 and uses
            // a different collide-with type than the lower net forms.
            CRectangle netFormRectangleP2 = new CRectangle();
            netFormRectangleP2.m_fHeight = 2.0f * fHeroesHeight;
            netFormRectangleP2.m_fWidth = 0.2f;
            netFormRectangleP2.m_v2Position.X = fDarkHero2XPosition;
            netFormRectangleP2.m_v2Position.Y = fHeroesHeight;
            CYellowPages.GetServiceCollision().RegisterFormStatic(netFormRectangleP2);
            netFormRectangleP2.SetFormType(4);
            netFormRectangleP2.SetFormCollideWithType(2);
            m_lForms.Add(netFormRectangleP2);

            // Bottom Form
            CRectangle bottomForm = new CRectangle();
            // At 0.5 high and centered at 0.25, the floor's top edge is at Y = 0.5, the same
            // height UpdateMiniGame uses to snap the figure under a low ball.
            bottomForm.m_fHeight = 0.5f;
            bottomForm.m_fWidth = 17.5f;
            bottomForm.m_v2Position.X = fDarkHero2XPosition;
            bottomForm.m_v2Position.Y = 0.25f;
            CYellowPages.GetServiceCollision().RegisterFormStatic(bottomForm);
            bottomForm.SetFormType(4);
            bottomForm.SetFormCollideWithType(11);
            // The floor is also published on CGame so code elsewhere can reach it.
            CGame.m_BottomCollisionForm = bottomForm;
            // Every static form goes into m_lForms so the base Stop can unregister it.
            m_lForms.Add(bottomForm);

            // Add a Wall ForEach Player
            CRectangle wallFormP1 = new CRectangle();
            // Each side has two walls: one at X = ±8 and one set 0.65 further out with a different
            // collide-with type.
            wallFormP1.m_fHeight = 100.0f;
            wallFormP1.m_fWidth = 0.5f;
            wallFormP1.m_v2Position.X = -8.0f;
            wallFormP1.m_v2Position.Y = 50.0f;
            CYellowPages.GetServiceCollision().RegisterFormStatic(wallFormP1);
            wallFormP1.SetFormType(4);
            wallFormP1.SetFormCollideWithType(1);
            m_lForms.Add(wallFormP1);

            CRectangle wallFormBallP1 = new CRectangle();
            wallFormBallP1.m_fHeight = 100.0f;
            wallFormBallP1.m_fWidth = 0.5f;
            wallFormBallP1.m_v2Position.X = -8.0f - 0.65f;
            wallFormBallP1.m_v2Position.Y = 50.0f;
            CYellowPages.GetServiceCollision().RegisterFormStatic(wallFormBallP1);
            wallFormBallP1.SetFormType(4);
            wallFormBallP1.SetFormCollideWithType(2);
            m_lForms.Add(wallFormBallP1);

            CRectangle wallFormP2 = new CRectangle();
            wallFormP2.m_fHeight = 100.0f;
            wallFormP2.m_fWidth = 0.5f;
            wallFormP2.m_v2Position.X = 8.0f;
            wallFormP2.m_v2Position.Y = 50.0f;
            CYellowPages.GetServiceCollision().RegisterFormStatic(wallFormP2);
            wallFormP2.SetFormType(4);
            wallFormP2.SetFormCollideWithType(1);
            m_lForms.Add(wallFormP2);

            CRectangle wallFormBallP2 = new CRectangle();
            wallFormBallP2.m_fHeight = 100.0f;
            wallFormBallP2.m_fWidth = 0.5f;
            wallFormBallP2.m_v2Position.X = 8.0f + 0.65f;
            wallFormBallP2.m_v2Position.Y = 50.0f;
            CYellowPages.GetServiceCollision().RegisterFormStatic(wallFormBallP2);
            wallFormBallP2.SetFormType(4);
            wallFormBallP2.SetFormCollideWithType(2);
            m_lForms.Add(wallFormBallP2);

            // Create Dark Hero collision
            m_Round = new CRound();
            // The round is dynamic because UpdateMiniGame moves it every frame; unlike the static
            // forms, Unload unregisters it, not Stop.
            CYellowPages.GetServiceCollision().RegisterFormDynamic(m_Round);
            // Setting this instance as owner routes collisions of the round to ManageCollision.
            m_Round.SetOwner(this);
            m_Round.SetFormType(1);
            m_Round.SetFormCollideWithType(1);
            m_Round.m_fRadius = DARK_HERO_RADIUS;

            CSceneNode mainNode = new CSceneNode();
            mainNode.SetMatrix(Matrix.Identity);
            mainNode.SetPosition(new Vector3(0, 0, 0));
            mainNode.SetScale(1.0f);
            CGame.m_SceneTree.AttachChild(mainNode);

            // Create particles
            m_ParticlesBack = CGame.m_FXManager.CreateParticleEmitter(
                15,
                CGame.m_SceneTree,
                "Sprites/FX/DarkHero");
            // The back halo is gray and shrinks from 0.6 to 0.315; the black front halo below
            // starts at 0.495 and ends at 0.21, so it stays inside the gray one.
            CParticleEmitterSettings particleEmitterSettings = m_ParticlesBack.GetSettings();
            particleEmitterSettings.cInitialColor = new Color(150, 150, 150, 255);
            particleEmitterSettings.cFinalColor = particleEmitterSettings.cInitialColor;
            particleEmitterSettings.iNbParticle = 1;
            particleEmitterSettings.fEmittionGape = 0.01f;
            particleEmitterSettings.fMaxLife = DARK_HERO_MAX_ANGLE_FOR_SMASH;
            particleEmitterSettings.fInitialSpeed = 0.0f;
            particleEmitterSettings.fInitialSpeedBias = 0.0f;
            particleEmitterSettings.v3InitialAcc = new Vector3(0, 0, 0);
            particleEmitterSettings.v2InitialSize = new Vector2(0.6f, 0.6f);
            particleEmitterSettings.v2FinalSize = new Vector2(0.315f, 0.315f);
            particleEmitterSettings.v3EmissionBox = new Vector3(0, 0, 0);
            particleEmitterSettings.fInitialRotationSpeed = 0.0f;
            particleEmitterSettings.fFinalRotationSpeed = 0.0f;

            m_ParticlesFront = CGame.m_FXManager.CreateParticleEmitter(
                15,
                CGame.m_SceneTree,
                "Sprites/FX/DarkHero");
            particleEmitterSettings = m_ParticlesFront.GetSettings();
            particleEmitterSettings.cInitialColor = Color.Black;
            particleEmitterSettings.cFinalColor = particleEmitterSettings.cInitialColor;
            particleEmitterSettings.iNbParticle = 1;
            particleEmitterSettings.fEmittionGape = 0.01f;
            particleEmitterSettings.fMaxLife = DARK_HERO_MAX_ANGLE_FOR_SMASH;;
            particleEmitterSettings.fInitialSpeed = 0.0f;
            particleEmitterSettings.fInitialSpeedBias = 0.0f;
            particleEmitterSettings.v3InitialAcc = new Vector3(0, 0, 0);
            particleEmitterSettings.v2InitialSize = new Vector2(0.6f * 0.825f, 0.6f * 0.825f);
            particleEmitterSettings.v2FinalSize = new Vector2(0.21f, 0.21f);
            particleEmitterSettings.v3EmissionBox = new Vector3(0, 0, 0);
            particleEmitterSettings.fInitialRotationSpeed = 0.0f;
            particleEmitterSettings.fFinalRotationSpeed = 0.0f;

            // The hit burst emits 5 white particles with a spread bias in X and Y and a downward
            // acceleration, shrinking from 0.4 to 0.2 (0.3 × 100 / 75 and 0.3 × 50 / 75).
            m_ParticlesHit = CGame.m_FXManager.CreateParticleEmitter(
                5,
                CGame.m_SceneTree,
                "Sprites/FX/DarkHeroDrop");
            particleEmitterSettings = m_ParticlesHit.GetSettings();
            particleEmitterSettings.cInitialColor = Color.White;
            particleEmitterSettings.cFinalColor = particleEmitterSettings.cInitialColor;
            particleEmitterSettings.iNbParticle = 5;
            particleEmitterSettings.fEmittionGape = 0.01f;
            particleEmitterSettings.fMaxLife = DARK_HERO_RADIUS;
            particleEmitterSettings.v3InitialDir = Vector3.Zero;
            particleEmitterSettings.v3InitialDirBias = new Vector3(1, 1, 0);
            particleEmitterSettings.fInitialSpeed = 3.0f;
            particleEmitterSettings.fInitialSpeedBias = 1.0f;
            particleEmitterSettings.v3InitialAcc = new Vector3(0, -1, 0);
            particleEmitterSettings.v2InitialSize = new Vector2(DARK_HERO_RADIUS * 100.0f / 75.0f, DARK_HERO_RADIUS * 100.0f / 75.0f);
            particleEmitterSettings.v2FinalSize = new Vector2(DARK_HERO_RADIUS * 50 / 75.0f, DARK_HERO_RADIUS * 50 / 75.0f);
            particleEmitterSettings.v3EmissionBox = new Vector3(0, 0, 0);

            // One hero is created for the single player.
            CGame.GetInstance().CreateHeros(1);
            CGame.m_GameMgr.GetGameStats().Initialize();

            // Create Default Field
            CField newField = null;
            newField = new CFieldBeach();

            newField.CreateField(CGame.m_GraphicManager, CGame.m_FXManager, CGame.m_SceneTree, true);
            CGame.SetCurrentField(newField);
        }

        /// <summary>
        /// Starts the mini game
        /// </summary>
        protected override void StartMiniGame()
        {
            // The base call zeroes the timer and points and clears m_bFinished.
            base.StartMiniGame();

            // The figure starts at X = 3.875, mirroring the ball's reset X of -3.875 in ReInit;
            // UpdateMiniGame returns the figure to this same point.
            m_v3DarkHeroPos = new Vector3(3.875f, 3.00f, 0.0f);
            m_v3DarkHeroCenterPos = m_v3DarkHeroPos;

            m_ParticlesFront.ActivateEmitter(true);
            m_ParticlesBack.ActivateEmitter(true);

            // Clearing both flags and the timer starts the figure in its return-or-idle branch.
            m_fStaminaTimer = 0.0f;
            m_bReachingBall = false;
            m_bCantReach = false;
        }

        /// <summary>
        /// Reinit of the game mode
        /// </summary>
        public override void ReInit()
        {
            // Puts the ball back on the player's side at (-3.875, 3.915).
            CGame.m_aBall[0].ReInit();
            Vector2 v2BallPosition = Vector2.Zero;
            v2BallPosition.X = -3.875f;
            v2BallPosition.Y = 3.915f;
            CGame.m_aBall[0].SetPosition(v2BallPosition);
            // Re-centers the idle loop on wherever the figure stands now.
            m_v3DarkHeroCenterPos = m_v3DarkHeroPos;
            // A finished game makes the base Update return early, so the figure freezes until
            // StartMiniGame clears the flag.
            m_bFinished = true;
        }

        /// <summary>
        /// Indicates if dark hero needs to reach the ball
        /// </summary>
        /// <returns>True if dark hero needs to reach the ball</returns>
        protected bool NeedReachBall()
        {
            // True once the ball's center has gone past -radius, so a ball touching the net line
            // from the left already counts, and only while the point is still being played.
            return (CGame.m_aBall[0].GetPosition().X > -CGame.m_aBall[0].GetRadius()
                && !CGame.m_GameMgr.IsEndOfPoint());
        }

        /// <summary>
        /// Indicates if dark hero can reach the ball
        /// </summary>
        /// <returns>True if dark hero can reach the ball</returns>
        protected bool GetCanReachBall()
        {
            // Decides whether m_bCantReach may be cleared after a hit; returns false only while
            // the ball is on the right of the net above net height and, if falling, would come
            // down on the left of the net.
            Vector2 v2BallPosition = CGame.m_aBall[0].GetPosition();
            Vector2 v2BallVelocity = CGame.m_aBall[0].GetVelocity();

            // Ball has been already hitted
            if ((CGame.m_GameMgr.GetTeamBallTouch() != 0))
            {
                return true;
            }

            // Ball is behind dark hero
            if (v2BallPosition.X < -CGame.m_aBall[0].GetRadius())
            {
                return true;
            }

            // Ball is above net
            if (v2BallPosition.X > 0.0f)
            {
                // A ball on the right side below 4.35, the net's height, has nowhere left to go
                // but the figure's half.
                if (v2BallPosition.Y < 4.35f)
                {
                    return true;
                }

                // If we are going down
                if (v2BallVelocity.Y < 0.0f)
                {
                    // Compute the time ball needs to reach the net
                    float fBallRadius = CGame.m_aBall[0].GetRadius();
                    // Time for the ball's bottom to fall to net height, e.g. Y = 6, radius 0.2,
                    // falling at 2 gives -(6 - 4.35 - 0.2) / -2 = 0.725 s; the velocity is
                    // negative here, so the time is positive.
                    float fTimeToReachNet = -(v2BallPosition.Y - 4.35f - fBallRadius) / v2BallVelocity.Y;
                    // The straight-line X at that moment, with no gravity, tells whether the ball
                    // clears the net to the left or drops on the right.
                    if ((v2BallPosition.X + v2BallVelocity.X * fTimeToReachNet) > 0.0f)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Updates the mini game
        /// </summary>
        /// <param name="a_Time">Time manager</param>
        protected override void UpdateMiniGame(CTimeManager a_Time)
        {
            // The base call advances m_fTimer.
            base.UpdateMiniGame(a_Time);

            // The figure aims at a predicted ball position, not at the ball itself.
            Vector2 v2BallPosition = ComputeBallPosition(CGame.m_aBall[0].GetPosition(), CGame.m_aBall[0].GetVelocity());

            // Manage Dark Hero movement
            if (m_bReachingBall)
            {
                Vector3 v3BallPosition = Vector3.Zero;
                v3BallPosition.X = v2BallPosition.X;
                v3BallPosition.Y = v2BallPosition.Y;
                v3BallPosition.Z = 0.0f;

                // The figure moves at up to 10 units per second straight toward the prediction.
                Vector3 v3Direction = v3BallPosition - m_v3DarkHeroPos;
                v3Direction.Normalize();
                m_v3DarkHeroPos += v3Direction * DARK_HERO_MAX_SPEED * a_Time.m_fDeltaTime;

                // Hit the ball
                float fBallRadius = CGame.m_aBall[0].GetRadius();
                // When the prediction is at or below 0.5 + 2 × radius, just above the floor top,
                // the figure snaps under the predicted ball, 0.15 below its bottom, so the contact
                // happens before the ball lands.
                if ((v3BallPosition.Y <= 0.5f + 2.0f * fBallRadius) )
                {
                    m_v3DarkHeroPos.X = v3BallPosition.X;
                    m_v3DarkHeroPos.Y = v3BallPosition.Y - fBallRadius - DARK_HERO_MAX_ANGLE_FOR_SMASH;
                }

                // The chase stops once the ball is back left of the net or the point has ended.
                if (!NeedReachBall())
                {
                    m_bReachingBall = false;
                }
            }
            else
            {
                // Out of a chase the figure first walks back to its start point (3.875, 3).
                Vector3 v3PlayerPosition = new Vector3(3.875f, 3f, 0.0f);
                Vector3 v3DirReturnToCenter = v3PlayerPosition - m_v3DarkHeroPos;
                // The return runs only while the stamina timer is still 0, that is right after a
                // start or a chase, and only while more than 1 unit away; the center follows the
                // figure so the idle loop begins where the return stops.
                if ((m_fStaminaTimer == 0.0f) && (v3DirReturnToCenter.Length() > 1.0f))
                {
                    v3DirReturnToCenter.Normalize();
                    m_v3DarkHeroPos += v3DirReturnToCenter * DARK_HERO_RETURN_SPEED * a_Time.m_fDeltaTime;
                    m_v3DarkHeroCenterPos = m_v3DarkHeroPos;
                }
                else
                {
                    // Update Position
                    m_fStaminaTimer += a_Time.m_fDeltaTime;
                    // The idle loop is a figure eight around the center with a period of 2 s, e.g.
                    // at t = 0.25 the offset is (+0.707, -0.5), and at t = 0.5 it is (+1, 0).
                    m_v3DarkHeroPos.X = m_v3DarkHeroCenterPos.X + (float)Math.Sin(m_fStaminaTimer * Math.PI);
                    m_v3DarkHeroPos.Y = m_v3DarkHeroCenterPos.Y - 0.5f * (float)Math.Sin(2.0f * m_fStaminaTimer * Math.PI);
                    // After a hit the figure may not chase again until GetCanReachBall allows it,
                    // so it does not go after the ball it has just sent.
                    if (m_bCantReach)
                    {
                        if (GetCanReachBall())
                        {
                            m_bCantReach = false;
                        }
                    }
                    else if (NeedReachBall())
                    {
                        m_bReachingBall = true;
                        // Resetting the timer makes the figure walk back home after the chase
                        // ends.
                        m_fStaminaTimer = 0.0f;
                    }
                }
            }

            // Update particles
            m_ParticlesFront.SetPosition(m_v3DarkHeroPos);
            // Both halos follow the figure, which has no other visual.
            m_ParticlesBack.SetPosition(m_v3DarkHeroPos);

            // The round form moves to the figure's position, and its move is that position minus
            // where the form was before.
            Vector2 v2OldPosition = Vector2.Zero;
            Vector2 v2NewPosition = m_Round.m_v2Position;
            v2OldPosition.X = m_v3DarkHeroPos.X;
            v2OldPosition.Y = m_v3DarkHeroPos.Y;
            m_Round.m_v2Position = v2OldPosition;
            m_Round.m_v2Move = v2OldPosition - v2NewPosition;
        }

        /// <summary>
        /// Manages collision with dark hero
        /// </summary>
        /// <param name="a_ColList">Collision list</param>
        /// <param name="a_bDynamic">Is the collision dynamic ?</param>
        public void ManageCollision(CCollisionList a_ColList, bool a_bDynamic)
        {
            // Only dynamic collisions are handled; static ones are ignored.
            if (a_bDynamic)
            {
                foreach (CCollision2D col2D in a_ColList)
                {
                    // Work out the collision parameters
                    CCollision2D coll2D = col2D;
                    CCollisionParameters pParameters;
                    coll2D.ComputeCollisionParameters(out pParameters);
                    CCollisionParameters2D pParameters2D = pParameters as CCollisionParameters2D;

                    IForm other;
                    // Work out which collision we are interested in
                    if (coll2D.GetFormFirst() == m_Round)
                    {
                        // Whichever side of the pair is not the figure's round is the other form.
                        other = coll2D.GetFormSecond();
                    }
                    else
                    {
                        other = coll2D.GetFormFirst();
                    }

                    // Process only ball
                    if (other.GetOwner() is CBall)
                    {
                        // Stats point for player
                        if (CGame.m_GameMgr.GetTeamBallTouch() > 0)
                        {
                            // A point is scored only when GetTeamBallTouch reports a team touch
                            // above 0, before HitBall resets the ball collision state.
                            m_iPoints++;
                        }

                        HitBall();
                    }
                }
            }
        }

        /// <summary>
        /// Hit the ball
        /// </summary>
        protected void HitBall()
        {
            // Sets the ball's new velocity from where it sits relative to the figure, then fires
            // the hit particles.
            CBall ball = CGame.m_aBall[0];

            CGame.m_GameMgr.ResetBallCollision();
            m_bReachingBall = false;
            // Blocks the next chase until GetCanReachBall allows one, and re-centers the idle loop
            // on the contact point.
            m_bCantReach = true;
            m_v3DarkHeroCenterPos = m_v3DarkHeroPos;
            Vector2 v2BallPosition = ball.GetPosition();
            Vector3 v3Dir = Vector3.Zero;
            v3Dir.X = v2BallPosition.X - m_v3DarkHeroPos.X;
            v3Dir.Y = v2BallPosition.Y - m_v3DarkHeroPos.Y;
            v3Dir.Z = 0.0f;

            // The square root of 2 divided by 2, used for 45-degree directions.
            float fSqrtTwoDividedByTwo = 0.707107f;

            Vector2 v2BallVelocity;
            // A ball on the right of the figure is sent up and to the right at 45 degrees with
            // speed 12, that is (8.49, 8.49).
            if (v3Dir.X > 0.0f)
            {
                v2BallVelocity = new Vector2(DARK_HERO_HIT_SPEED * fSqrtTwoDividedByTwo, DARK_HERO_HIT_SPEED * fSqrtTwoDividedByTwo);
            }
            else
            {
                Vector2 v2BallDirection = Vector2.Zero;
                // Aims toward the point (0, 6.35), two units above the net top.
                Vector2 v2TargetDirection = new Vector2(0, 4.35f + 2.0f);
                v2TargetDirection -= v2BallPosition;
                float fBallPlayerRatio;

                // The lowest allowed Y of the direction falls with the score: 0.707 at 0 points,
                // about -0.146 at 10, -1.0 at 20, and stays -1.0 above that.
                if (m_iPoints > 20)
                {
                    fBallPlayerRatio = -1.0f;
                }
                else
                {
                    fBallPlayerRatio = fSqrtTwoDividedByTwo - (1.0f + fSqrtTwoDividedByTwo) * m_iPoints / 20.0f;
                }

                if (v2TargetDirection != Vector2.Zero)
                {
                    v2TargetDirection.Normalize();
                    // A target below the allowed Y is replaced by the unit vector with that Y
                    // pointing left.
                    if (v2TargetDirection.Y < fBallPlayerRatio )
                    {
                        v2TargetDirection.Y = fBallPlayerRatio;
                        // e.g. at 10 points the floor is -0.146, giving X = -sqrt(1 - 0.0214) ≈
                        // -0.989.
                        v2TargetDirection.X = -(float)Math.Sqrt(1.0f - fBallPlayerRatio * fBallPlayerRatio);
                    }
                }
                else
                {
                    // Used when the ball sits exactly on the aim point, where the direction cannot
                    // be normalized.
                    v2TargetDirection = new Vector2(-fSqrtTwoDividedByTwo, fSqrtTwoDividedByTwo);
                }

                // A direction already at 45 degrees or steeper is kept as is.
                if (v2TargetDirection.Y >= fSqrtTwoDividedByTwo)
                {
                    v2BallDirection = v2TargetDirection;
                }
                else
                {
                    // Otherwise Y is moved a random fraction of the way from the target Y toward
                    // 0.707, and X is rebuilt leftward so the vector keeps unit length.
                    v2BallDirection.Y = v2TargetDirection.Y + CRandom.GetRandom() * (fSqrtTwoDividedByTwo - v2TargetDirection.Y);
                    v2BallDirection.X = -(float)Math.Sqrt(1.0f - v2BallDirection.Y * v2BallDirection.Y);
                }

                // A smash needs more than 10 points, a direction lower than 0.15 in Y, and a
                // random draw from GetRandomInt(40) below the score, so the draw passes more
                // easily as the score grows.
                if ((m_iPoints > DARK_HERO_MIN_SCORE_FOR_SMASH) && (v2BallDirection.Y < DARK_HERO_MAX_ANGLE_FOR_SMASH)
                    && (CRandom.GetRandomInt(DARK_HERO_MAX_SCORE_FOR_SMASH) < m_iPoints))
                {
                    // A smash sends the ball at 15 instead of 12 and adds speed particles and a
                    // camera shake.
                    v2BallVelocity = v2BallDirection * DARK_HERO_SMASH_SPEED;
                    ball.ActivateSpeedParticles();
                    CGame.StartQuakeCamera();
                }
                else
                {
                    v2BallVelocity = v2BallDirection * DARK_HERO_HIT_SPEED;
                }
            }

            ball.SetVelocity(v2BallVelocity);

            // The burst starts from the front halo's world position moved halfway toward the ball.
            Matrix mat4Particle = m_ParticlesFront.GetSceneNode().GetMatrixWorld();
            Vector3 v3PositionParticle = mat4Particle.Translation;
            v3PositionParticle += 0.5f * v3Dir;
            mat4Particle.Translation = v3PositionParticle;
            m_ParticlesHit.Impulse(mat4Particle);
        }

        /// <summary>
        /// Unloads the game mode
        /// </summary>
        public override void Unload()
        {
            // Call base
            base.Unload();

            // Destroy particles
            m_ParticlesFront.Unload();
            // All three emitters created in CreateGameMode are released here.
            m_ParticlesBack.Unload();
            m_ParticlesHit.Unload();

            // Unregister the dark hero collision
            CYellowPages.GetServiceCollision().UnregisterFormDynamic(m_Round);
        }

        /// <summary>
        /// Computes the real ball movement, with the speed and the possible impacts
        /// </summary>
        /// <param name="a_v2BallPos">Ball's position</param>
        /// <param name="a_v2BallVelocity">Ball's velocity</param>
        /// <returns>The real ball position</returns>
        protected Vector2 ComputeBallPosition(Vector2 a_v2BallPos, Vector2 a_v2BallVelocity)
        {
            // Predicts where the ball will be when it reaches the figure, using straight-line
            // motion with no gravity.
            Vector2 v2PositionTemp = a_v2BallPos;
            float fLenVelocity = a_v2BallVelocity.Length();
            Vector2 v2Distance = a_v2BallPos - m_Round.GetPosition();
            // The travel time is the distance from the figure's round minus 0.75, divided by the
            // ball speed; inside 0.75 the time is negative and the estimate steps back along the
            // velocity.
            float fDistance = v2Distance.Length() - 0.75f;
            float fTime;
            if (fLenVelocity != 0)
            {
                fTime = fDistance / fLenVelocity;
            }
            else
            {
                // A ball at rest is predicted to stay where it is.
                fTime = 0;
            }

            v2PositionTemp += a_v2BallVelocity * fTime;

            float fMinX, fMaxX;

            // A prediction past X = ±7.3 is mirrored back inside, e.g. 8.0 becomes 7.3 - 0.7 =
            // 6.6.
            fMinX = -7.3f;
            fMaxX = 7.3f;

            // X
            if (v2PositionTemp.X < fMinX)
            {
                v2PositionTemp.X = v2PositionTemp.X + 2.0f * (fMinX - v2PositionTemp.X);
            }
            else if (v2PositionTemp.X > fMaxX)
            {
                v2PositionTemp.X = v2PositionTemp.X - 2.0f * (v2PositionTemp.X - fMaxX);
            }

            // Below the net's height of 4.35, a prediction that crosses the ±0.45 band around the
            // net from outside is mirrored back, e.g. from -1 to 0.2 gives -0.45 - 0.65 = -1.1.
            if (v2PositionTemp.Y < 4.35f)
            {
                if (v2PositionTemp.X > -0.45f && a_v2BallPos.X < -0.45f)
                {
                    v2PositionTemp.X = -0.45f - (v2PositionTemp.X + 0.45f);
                }
                else if (v2PositionTemp.X < 0.45f && a_v2BallPos.X > 0.45f)
                {
                    v2PositionTemp.X = 0.45f - (v2PositionTemp.X - 0.45f);
                }
            }

            return v2PositionTemp;
        }

        /// <summary>
        /// Need the fade at the end of the point.
        /// </summary>
        public override bool NeedEndOfPointFade()
        {
            // This mode skips the end-of-point fade that the base mode requests.
            return false;
        }

        #endregion // Methods
    }
}
