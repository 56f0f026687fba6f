/*
 * A juggling mini-game in which one hero keeps a single ball up while missiles fall from above the
 * screen. Points come from ball touches and from catching a bonus star. CreateGameMode builds the
 * walls, hero, field, missile pool, bonus star, gauge and explosion emitter once. StartMiniGame
 * and ReInit reset the throw timers and the difficulty ramp, and ReInit also counts a lost ball.
 * UpdateMiniGame moves live missiles and throws new ones while the ball is moving. ManageCollision
 * turns missile and star contacts into points, explosions and missile reactions.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;
using SoulEngine.Services;
using SoulEngine.Tools;
using System.Collections.Generic;

namespace MadVolley
{
    public class CMiniGameJuggle:CMiniGame,IOwner
    {
        /// <summary>
        /// Fixed pool of MISSILE_NB_MAX_MISSILES missiles, filled once in CreateGameMode.
        /// ThrowMissile revives a dead entry instead of allocating, so at most five are alive at
        /// once, and a throw spawns nothing when all five are alive.
        /// </summary>
        protected List<CMissile> m_lMissiles = new List<CMissile>();
        /// <summary>
        /// Number of balls that may be lost. The gauge starts at this minus one (2 icons), and
        /// ReInit sets m_bFinished when m_iNbBallLost reaches it.
        /// </summary>
        protected const int MISSILE_NB_MAX_BALL = 3;
        protected const int MISSILE_NB_MAX_MISSILES = 5;
        /// <summary>
        /// The throw interval starts at MAX and drops by STEP on each throw while it is still above
        /// MIN. For example 3.0, 2.8, … 0.6, then 0.4, where it stops, so the floor ends just below
        /// MIN after 13 throws.
        /// </summary>
        protected const float MISSILE_TIMER_MIN = 0.5f;
        protected const float MISSILE_TIMER_MAX = 3.0f;
        protected const float MISSILE_TIMER_STEP = 0.2f;
        /// <summary>
        /// Fall speed starts at 0.3 and grows by 0.1 on each throw while below MAX, so even the
        /// first missile falls at 0.4. Growth stops after roughly 17 throws.
        /// </summary>
        protected const float MISSILE_VELOCITY_Y_MIN = 300.0f / 1000.0f;
        protected const float MISSILE_VELOCITY_Y_MAX = 2.0f;
        protected const float MISSILE_VELOCITY_Y_STEP = 0.1f;
        /// <summary>
        /// The bonus star is thrown every 10 seconds at a fixed fall speed that the missile ramp
        /// does not affect.
        /// </summary>
        protected const float MISSILE_BONUS_TIMER = 10f;
        protected const float MISSILE_BONUS_VELOCITY_Y = 1.0f;
        protected CMissile m_MissileBonus = new CMissile();
        /// <summary>
        /// Countdown to the next missile throw. ThrowMissile reloads it from
        /// m_fThrowMissileDuration, which holds the current, shrinking interval.
        /// </summary>
        protected float m_fThrowMissileTimer;
        protected float m_fThrowMissileDuration;
        protected float m_fMissileSpeed;
        protected float m_fThrowMissileBonusTimer;
        /// <summary>
        /// Balls lost since StartMiniGame. It drives the gauge, the finish flag and
        /// NeedEndOfPointFade.
        /// </summary>
        protected int m_iNbBallLost;

        protected CUIIntGauge m_Gauge;

        /// <summary>
        /// Cached once in CreateGameMode and used as the spawn height for missiles and the star.
        /// </summary>
        protected float m_fScreenHeight;

        protected CSoundInstance m_SoundBonus;

        protected CParticleEmitter m_Explosion;

        public override void CreateGameMode()
        {
            base.CreateGameMode();

            float fPositionX = 0;
            //collision field
            CRectangle MyRectangle = new CRectangle();
            // Floor strip that stops both hero and ball. It is also published as
            // CGame.m_BottomCollisionForm.
            MyRectangle.m_fHeight = 0.5f;
            MyRectangle.m_fWidth = 17.5f;
            MyRectangle.m_v2Position.X = fPositionX;
            MyRectangle.m_v2Position.Y = 0.25f;
            CYellowPages.GetServiceCollision().RegisterFormStatic(MyRectangle);
            MyRectangle.SetFormType((int)EFormType.Wall);
            MyRectangle.SetFormCollideWithType((int)(EFormType.Hero | EFormType.Ball));
            CGame.m_BottomCollisionForm = MyRectangle;
            m_lForms.Add(MyRectangle);

            // Side walls come in two pairs. The inner pair at ±8 stops only the ball, and the
            // outer pair at ±8.65 stops only the hero, so the hero can move 0.65 further out than
            // the ball.
            CRectangle oLeftRectangle = new CRectangle();
            oLeftRectangle.m_fHeight = 100;
            oLeftRectangle.m_fWidth = 0.5f;
            oLeftRectangle.m_v2Position.X = (0) - 8;
            oLeftRectangle.m_v2Position.Y = 50;
            CYellowPages.GetServiceCollision().RegisterFormStatic(oLeftRectangle);
            oLeftRectangle.SetFormType((int)EFormType.Wall);
            oLeftRectangle.SetFormCollideWithType((int)EFormType.Ball);
            m_lForms.Add(oLeftRectangle);

            CRectangle oLeftRectangleReal = new CRectangle();
            oLeftRectangleReal.m_fHeight = 100;
            oLeftRectangleReal.m_fWidth = 0.5f;
            oLeftRectangleReal.m_v2Position.X = (0) - 8.65f;
            oLeftRectangleReal.m_v2Position.Y = 50;
            CYellowPages.GetServiceCollision().RegisterFormStatic(oLeftRectangleReal);
            oLeftRectangleReal.SetFormType((int)EFormType.Wall);
            oLeftRectangleReal.SetFormCollideWithType((int)EFormType.Hero);
            m_lForms.Add(oLeftRectangleReal);

            CRectangle oRightRectangle = new CRectangle();
            oRightRectangle.m_fHeight = 100;
            oRightRectangle.m_fWidth = 0.5f;
            oRightRectangle.m_v2Position.X = (0) + 8;
            oRightRectangle.m_v2Position.Y = 50;
            CYellowPages.GetServiceCollision().RegisterFormStatic(oRightRectangle);
            oRightRectangle.SetFormType((int)EFormType.Wall);
            oRightRectangle.SetFormCollideWithType((int)EFormType.Ball);
            m_lForms.Add(oRightRectangle);

            CRectangle oRightRectangleReal = new CRectangle();
            oRightRectangleReal.m_fHeight = 100;
            oRightRectangleReal.m_fWidth = 0.5f;
            oRightRectangleReal.m_v2Position.X = (0) + 8.65f;
            oRightRectangleReal.m_v2Position.Y = 50;
            CYellowPages.GetServiceCollision().RegisterFormStatic(oRightRectangleReal);
            oRightRectangleReal.SetFormType((int)EFormType.Wall);
            oRightRectangleReal.SetFormCollideWithType((int)EFormType.Hero);
            m_lForms.Add(oRightRectangleReal);

            // The hero must exist before the missile loop below, which reads CGame.m_lHero[0].
            CGame.GetInstance().CreateHeros(1);

            CGame.m_GameMgr.GetGameStats().Initialize();

            CField oField = null;
            // The field is created before the gauge because the gauge uses its ball texture.
            oField = new CFieldBeach();
            oField.CreateField(CGame.m_GraphicManager, CGame.m_FXManager, CGame.m_SceneTree, false);
            CGame.SetCurrentField(oField);

            // Each missile gets its own scene node attached to the scene tree, and its hit sound
            // is loaded here once rather than on each start.
            for(int i = 0;i < MISSILE_NB_MAX_MISSILES;i++)
            {
                CMissile MyMissile = new CMissile();

                MyMissile.SetTargetShadow(true);
                MyMissile.SetOwner(CGame.m_lHero[0]);
                MyMissile.SetMass(MISSILE_VELOCITY_Y_MIN);
                CSceneNode MyNodeMissile = new CSceneNode();
                MyNodeMissile.AttachObjectMovable(MyMissile);
                MyNodeMissile.SetPosition(new Vector3(0, 0, 0));
                MyNodeMissile.SetScale(1.0f);

                CGame.m_SceneTree.AttachChild(MyNodeMissile);

                MyMissile.LoadSound(-1, -1, (int)EContentSound.BlocHit);

                m_lMissiles.Add(MyMissile);
            }

            // The bonus star is owned by this game object, which implements IOwner, rather than by
            // the hero.
            m_MissileBonus.SetOwner(this);
            m_MissileBonus.SetMissilePath("Sprites/FX/Star");
            m_MissileBonus.SetMass(MISSILE_VELOCITY_Y_MIN);

            CSceneNode MyNodeMissileBonus = new CSceneNode();
            MyNodeMissileBonus.AttachObjectMovable(m_MissileBonus);
            MyNodeMissileBonus.SetPosition(new Vector3(0, 0, 0));
            MyNodeMissileBonus.SetScale(1.0f);

            CGame.m_SceneTree.AttachChild(MyNodeMissileBonus);

            // Shows MISSILE_NB_MAX_BALL - 1 = 2 spare-ball icons, and ReInit counts them down.
            m_Gauge = new CUIIntGauge(oField.GetBallTexture(), MISSILE_NB_MAX_BALL - 1);
            m_Gauge.SetSize(new Vector2(0.07f, 0.07f * CGame.GetScreenRatio()));
            m_Gauge.SetPosition(new Vector2(-0.9f, 0.9f), new Vector2(0.08f, 0));
            m_Gauge.SetVisible(true);

            m_fScreenHeight = CGame.GetVisibleScreenHeight();

            m_SoundBonus = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.Bonus), null);

            // Explosion emitter with one particle per impulse, 0.2 s life, fixed size 2 and no
            // speed or acceleration. It gives a short static flash where a missile dies.
            m_Explosion = CGame.m_FXManager.CreateParticleEmitter(5, CGame.m_SceneTree, "Sprites/FX/explosion", 16, false);
            CParticleEmitterSettings settings = m_Explosion.GetSettings();
            settings.cInitialColor = Color.White;
            settings.cFinalColor = Color.White;
            settings.iNbParticle = 1;
            settings.fEmittionGape = 0.03f;
            settings.fMaxLife = 0.2f;
            settings.fMaxLifeBias = 0;
            settings.v3InitialDir = new Vector3(0, 0, 0);
            settings.v3InitialDirBias = new Vector3(1, 1, 0);
            settings.fInitialSpeed = 0;
            settings.fInitialSpeedBias = 0;
            settings.v3InitialAcc = new Vector3(0, 0, 0);
            settings.v2InitialSize = new Vector2(2, 2);
            settings.v2FinalSize = new Vector2(2, 2);
            settings.v3EmissionBox = new Vector3(0, 0, 0);
            settings.fFinalRotationSpeed = 0;
        }

        protected override void StartMiniGame()
        {
            base.StartMiniGame();

            // Resets the difficulty ramp. The first throw needs 3 s of countdown, and it only
            // happens once the ball has velocity.
            m_fThrowMissileTimer = MISSILE_TIMER_MAX;
            m_fThrowMissileDuration = MISSILE_TIMER_MAX;
            m_fMissileSpeed = MISSILE_VELOCITY_Y_MIN;
            m_fThrowMissileBonusTimer = MISSILE_BONUS_TIMER;
            m_iNbBallLost = 0;

            foreach (CMissile missile in m_lMissiles)
            {
                // Start and fire particles run on every game start, while the nodes and sounds
                // come from CreateGameMode.
                missile.Start();
                missile.CreateFireParticleNormal();
            }

            m_MissileBonus.Start();
            m_MissileBonus.CreateFireParticleNormal();
            m_MissileBonus.LoadSound(-1, (int)EContentSound.Bonus, -1);

            // Tints the star's fire green fading to white, which sets it apart from ordinary
            // missiles.
            CParticleEmitterSettings settings = m_MissileBonus.GetParticlesFire().GetSettings();
            settings.cInitialColor = Color.Green;
            settings.cFinalColor = Color.White;

            m_Gauge.SetValue(MISSILE_NB_MAX_BALL - 1);

            // Same start position that ReInit uses after a lost ball.
            Vector2 v2BallPosition = new Vector2(0, 4.35f);
            CGame.m_aBall[0].SetPosition(v2BallPosition);
        }

        protected override void UpdateMiniGame(CTimeManager a_Time)
        {
            base.UpdateMiniGame(a_Time);

            // Touches since the last frame become one point each, then both touch counters are
            // cleared so no touch is counted twice.
            m_iPoints += CGame.m_GameMgr.GetTeamBallTouch();
            CGame.m_lHero[0].ResetNbTouch();
            CGame.m_GameMgr.ResetNbTouch();

            foreach (CMissile missile in m_lMissiles)
            {
                if(missile.IsAlive() == true)
                {
                    missile.Update(a_Time);

                    // A missile that falls to y 0.5 or lower explodes and dies, which frees its
                    // pool slot for ThrowMissile.
                    if (missile.GetPosition().Y <= 0.5f)
                    {
                        m_Explosion.Impulse(missile.GetSceneNode().GetMatrixWorld());
                        missile.KillMissile(true);
                    }
                }
            }

            if (m_MissileBonus.IsAlive() == true)
            {
                m_MissileBonus.Update(a_Time);

                // The star dies silently at the same height, with no explosion.
                if (m_MissileBonus.GetPosition().Y <= 0.5f)
                {
                    m_MissileBonus.KillMissile(true);
                }
            }

            // The countdown keeps running while the ball is still, so a throw fires on the first
            // frame the ball moves. ThrowMissile reloads the timer, so only one missile is thrown
            // per frame.
            m_fThrowMissileTimer -= a_Time.m_fDeltaTime;
            if (m_fThrowMissileTimer <= 0 && CGame.m_aBall[0].GetVelocity() != Vector2.Zero)
            {
                ThrowMissile();
            }

            m_fThrowMissileBonusTimer -= a_Time.m_fDeltaTime;
            // Same pattern as the missile timer, and ThrowMissileBonus resets this one to 10 s.
            if (m_fThrowMissileBonusTimer <= 0 && CGame.m_aBall[0].GetVelocity() != Vector2.Zero)
            {
                ThrowMissileBonus();
            }

            m_Gauge.Update(a_Time.m_fDeltaTime);
        }

        public override void Unload()
        {
            base.Unload();

            m_SoundBonus.Unload();

            m_Gauge.Unload();

            foreach (CMissile missile in m_lMissiles)
            {
                missile.Unload();
            }

            m_MissileBonus.Unload();

            m_Explosion.Unload();
        }

        protected void ThrowMissile()
        {
            // The ramp advances on every call, even when no pool slot is free, so difficulty keeps
            // rising while all missiles are airborne.
            if (m_fThrowMissileDuration > MISSILE_TIMER_MIN)
            {
                m_fThrowMissileDuration -= MISSILE_TIMER_STEP;
            }
            m_fThrowMissileTimer = m_fThrowMissileDuration;

            if (m_fMissileSpeed < MISSILE_VELOCITY_Y_MAX)
            {
                m_fMissileSpeed += MISSILE_VELOCITY_Y_STEP;
            }

            foreach (CMissile missile in m_lMissiles)
            {
                if (missile.IsAlive() == false)
                {
                    // Spawns at a random x scaled by 7.75 (half of 15.5), 5 units above the
                    // visible height. The negative speed makes it fall, and it collides with both
                    // hero and ball.
                    missile.Initialize(this, new Vector2(CRandom.GetRandomAround0() * 15.5f * 0.5f, m_fScreenHeight + 5.0f), -m_fMissileSpeed, (int)(EFormType.Hero | EFormType.Ball));
                    missile.SetAlive(true);
                    break;
                }
            }
        }

        protected void ThrowMissileBonus()
        {
            // The timer restarts even if the star is still alive, and in that case no second star
            // is thrown.
            m_fThrowMissileBonusTimer = MISSILE_BONUS_TIMER;

            if (m_MissileBonus.IsAlive() == false)
            {
                // The star spawns exactly at the visible height and can only be hit by the hero.
                m_MissileBonus.Initialize(this, new Vector2(CRandom.GetRandomAround0() * 15.5f * 0.5f, m_fScreenHeight), -MISSILE_BONUS_VELOCITY_Y, (int)EFormType.Hero);
                m_MissileBonus.SetAlive(true);
            }
        }

        public  void ManageCollision(CCollisionList a_ColList, bool a_bDynamic)
        {
            // Handles each collision in the list on its own. The star is checked first: a hit
            // gives 5 points, kills the star and plays the bonus sound.
            foreach (CCollision2D oCol in a_ColList)
            {
                CCollisionParameters Parameters;
                oCol.ComputeCollisionParameters(out Parameters);
                CCollisionParameters2D MyParameters = (CCollisionParameters2D)Parameters;
                CHeroClassic MyHeroColliding = (CHeroClassic)CGame.m_lHero[0];

                if (m_MissileBonus.GetForm() == oCol.GetFormFirst() || m_MissileBonus.GetForm() == oCol.GetFormSecond())
                {
                    m_iPoints += 5;
                    m_MissileBonus.KillMissile(true);

                    m_SoundBonus.Play();
                }
                else foreach (CMissile missile in m_lMissiles)
                {
                    if (missile.GetForm() == oCol.GetFormFirst() || missile.GetForm() == oCol.GetFormSecond())
                    {
                        m_Explosion.Impulse(missile.GetSceneNode().GetMatrixWorld());
                        missile.MissileCollision(a_ColList);
                        break;
                    }
                }
            }
        }

        public override void ReInit()
        {
            // Puts the ball back at its start position and resets the ramp to its starting values,
            // as StartMiniGame does.
            CGame.m_aBall[0].ReInit();

            Vector2 v2BallPosition = new Vector2(0, 4.35f);
            CGame.m_aBall[0].SetPosition(v2BallPosition);

            m_fThrowMissileTimer = MISSILE_TIMER_MAX;
            m_fThrowMissileDuration = MISSILE_TIMER_MAX;
            m_fMissileSpeed = MISSILE_VELOCITY_Y_MIN;
            m_fThrowMissileBonusTimer = MISSILE_BONUS_TIMER;

            // Counts a lost ball. First loss: gauge goes to 1. Second: gauge goes to 0. Third: 3
            // >= 3, so m_bFinished is set and the gauge is left at 0.
            ++m_iNbBallLost;
            if (m_iNbBallLost >= MISSILE_NB_MAX_BALL)
            {
                m_bFinished = true;
            }
            else
            {
                m_Gauge.SetValue(MISSILE_NB_MAX_BALL - 1 - m_iNbBallLost);
            }

            // All missiles and the star are killed with false, unlike the true used for hits and
            // floor deaths.
            foreach (CMissile missile in m_lMissiles)
            {
                missile.KillMissile(false);
            }
            m_MissileBonus.KillMissile(false);
        }

        public override void ShowGame()
        {
            base.ShowGame();
            m_Gauge.SetVisible(true);
        }

        public override void HideGame()
        {
            base.HideGame();
            m_Gauge.SetVisible(false);
        }

        public override bool NeedEndOfPointFade()
        {
            // True only while fewer than two balls are lost. After the first loss 1 < 2 gives
            // true, and after the second 2 < 2 gives false.
            return m_iNbBallLost < (MISSILE_NB_MAX_BALL - 1);
        }

        public Vector2 GetCollidingFormVelocity(IForm a_Form)
        {
            // Returns the velocity of the pool missile that owns the given form. Any other form,
            // including the star's, gets Vector2.Zero.
            foreach(CMissile missile in m_lMissiles)
            {
                if(missile.GetForm() == a_Form)
                {
                    return missile.GetVelocity();
                }
            }

            return Vector2.Zero;
        }
    }
}
