/*
 * Basket shooting mini-game. CreateGameMode builds the floor and side walls, two small round rim
 * shapes and the basket sprite, one hero on the beach field, a gauge of balls left, two extra
 * balls and two particle emitters. StartMiniGame resets the throw timer and the loss count and
 * parks all three balls below the field. Each UpdateMiniGame scores a point for every launched
 * ball that falls through the basket height right of the left rim. It then throws the lowest free
 * ball from the left whenever the timer expires, shortening the interval each time. BallHitGround
 * parks a ball and counts it lost; the game finishes once ten are lost and none is in flight.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoulEngine;

using SoulEngine.Core;
using SoulEngine.Tools;
using SoulEngine.Services;
using SoulEngine.Graphic;
using SoulEngine.Game;

namespace MadVolley
{
    public class CMiniGameBasket : CMiniGame, IOwner
    {
        /// <summary>
        /// Ten grounded balls end the game; the gauge starts at 9 and counts down the balls still
        /// allowed to drop.
        /// </summary>
        protected const int BASKET_NB_MAX_BALL = 10;
        protected const float BASKET_BASKET_HEIGHT = 4.2f;
        protected const float BASKET_BASKET_WIDTH = 4.2f;
        protected const float BASKET_POS_X = 5.65f;
        protected const float BASKET_POS_Y = 4.35f;
        /// <summary>
        /// Throw speed ranges used by TrowBall: horizontal 4 to 6 and vertical 6 to 9.
        /// </summary>
        protected const float BASKET_DIR_X_MIN = 4.0f;
        protected const float BASKET_DIR_X_MAX = 6.0f;
        protected const float BASKET_DIR_Y_MIN = 6.0f;
        protected const float BASKET_DIR_Y_MAX = 9.0f;
        /// <summary>
        /// Throw timing: the first throw comes 2 s after start. The interval starts at 5 s and is
        /// cut by 0.15 s per throw while it is above 1 s. Traced: 4.85, 4.7, and so on down to 1.1,
        /// then one more step to about 0.95, where it stays.
        /// </summary>
        protected const float BASKET_THROW_BALL_TIME_MIN = 1.0f;
        protected const float BASKET_THROW_BALL_TIME_MAX = 5.0f;
        protected const float BASKET_THROW_BALL_TIME_STEP = 0.15f;
        protected const float BASKET_THROW_BALL_TIME_FIRST = 2.0f;

        protected CRenderable3D m_Renderable;
        protected CRenderable3D m_RenderableBack;

        protected CRound m_ShapeBasket;
        protected CRound m_ShapeBasket2;

        protected CParticleEmitter m_ParticlesSuccess;
        protected CParticleEmitter m_ParticlesBallOnGround;

        /// <summary>
        /// Seconds left until the next throw. It can stay at or below zero while all three balls
        /// are in flight, so the next ball goes up on the first frame one is free.
        /// </summary>
        protected float m_fTrowBallTimer;

        /// <summary>
        /// Current throw interval, shrinking toward the minimum with each throw.
        /// </summary>
        protected float m_fTrowBallDuration;

        /// <summary>
        /// Each ball's position from the previous frame, used to detect a downward crossing of the
        /// basket height.
        /// </summary>
        protected Vector2[] m_v2PreviousBallPos = new Vector2[3];

        /// <summary>
        /// Balls that have hit the ground since the start; it keeps counting past the limit.
        /// </summary>
        protected int m_iNbBallLost;

        protected CUIIntGauge m_Gauge;

        protected CSoundInstance m_SoundBonusCatched;
        protected CSoundInstance m_BallPop;

        public override void CreateGameMode()
        {
            base.CreateGameMode();

            float posX = 0.0f;
            // The floor is 17.5 wide and 0.5 high, collides with heroes and balls, and is also
            // published as CGame.m_BottomCollisionForm.
            CRectangle shape = new CRectangle();
            shape.m_fHeight = 0.5f;
            shape.m_fWidth = 17.5f;
            shape.m_v2Position = new Vector2(posX, 0.25f);
            CYellowPages.GetServiceCollision().RegisterFormStatic(shape);
            shape.SetFormType((uint)EFormType.Wall);
            shape.SetFormCollideWithType((uint)(EFormType.Hero | EFormType.Ball | EFormType.Ball));
            CGame.m_BottomCollisionForm = shape;

            m_lForms.Add(shape);

            // I : Left Wall
            shape = new CRectangle();
            // Inner walls at x = ±8 stop only the hero and outer walls at ±8.65 stop only balls,
            // so balls can travel 0.65 beyond where the hero can go.
            shape.m_fHeight = 100.0f;
            shape.m_fWidth = 0.5f;
            shape.m_v2Position = new Vector2(-8.0f, 50.0f);
            CYellowPages.GetServiceCollision().RegisterFormStatic(shape);
            shape.SetFormType((uint)EFormType.Wall);
            shape.SetFormCollideWithType((uint)EFormType.Hero);
            m_lForms.Add(shape);

            // II : Left Wall 2
            shape = new CRectangle();
            shape.m_fHeight = 100.0f;
            shape.m_fWidth = 0.5f;
            shape.m_v2Position = new Vector2(-8.65f, 50.0f);
            CYellowPages.GetServiceCollision().RegisterFormStatic(shape);
            shape.SetFormType((uint)EFormType.Wall);
            shape.SetFormCollideWithType((uint)EFormType.Ball);
            m_lForms.Add(shape);

            // III : Right Wall
            shape = new CRectangle();
            shape.m_fHeight = 100.0f;
            shape.m_fWidth = 0.5f;
            shape.m_v2Position = new Vector2(8.0f, 50.0f);
            CYellowPages.GetServiceCollision().RegisterFormStatic(shape);
            shape.SetFormType((uint)EFormType.Wall);
            shape.SetFormCollideWithType((uint)EFormType.Hero);
            m_lForms.Add(shape);

            // IV : Right Wall 2
            shape = new CRectangle();
            shape.m_fHeight = 100.0f;
            shape.m_fWidth = 0.5f;
            shape.m_v2Position = new Vector2(8.65f, 50.0f);
            CYellowPages.GetServiceCollision().RegisterFormStatic(shape);
            shape.SetFormType((uint)EFormType.Wall);
            shape.SetFormCollideWithType((uint)EFormType.Ball);
            m_lForms.Add(shape);

            // Basket //

            CSceneNode sceneParents = new CSceneNode();
            sceneParents.SetMatrix(Matrix.Identity);
            sceneParents.SetPosition(new Vector3(0.0f, 0.0f, 0.0f));
            sceneParents.SetScale(1.0f);
            CGame.m_SceneTree.AttachChild(sceneParents);

            // The basket centre is at (5.65, 4.35); the rim shapes and the scoring height derive
            // from it.
            Vector3 v3Position = new Vector3(BASKET_POS_X, BASKET_POS_Y, 0.0f);

            // Shape Basket 1
            m_ShapeBasket = new CRound();
            CYellowPages.GetServiceCollision().RegisterFormDynamic(m_ShapeBasket);
            m_ShapeBasket.SetOwner(this);
            m_ShapeBasket.SetFormType((uint)EFormType.Wall);
            m_ShapeBasket.SetFormCollideWithType((uint)(EFormType.Hero | EFormType.Ball));
            // Left rim: 5.65 - 2.1 + 0.4 = 3.95, radius 0.1. Its x also sets the left bound for
            // scoring in UpdateMiniGame.
            m_ShapeBasket.m_v2Position = new Vector2(v3Position.X - (BASKET_BASKET_WIDTH / 2.0f) + 0.4f, v3Position.Y);
            m_ShapeBasket.m_fRadius = 0.1f;
            m_ShapeBasket.SetAwake(true);

            // Shape Basket 2
            m_ShapeBasket2 = new CRound();
            CYellowPages.GetServiceCollision().RegisterFormDynamic(m_ShapeBasket2);
            m_ShapeBasket2.SetOwner(this);
            m_ShapeBasket2.SetFormType((uint)EFormType.Wall);
            m_ShapeBasket2.SetFormCollideWithType((uint)(EFormType.Hero | EFormType.Ball));
            // Right rim: 5.65 + 2.1 - 0.25 = 7.5, radius 0.2.
            m_ShapeBasket2.m_v2Position = new Vector2(v3Position.X + (BASKET_BASKET_WIDTH / 2.0f) - 0.25f, v3Position.Y);
            m_ShapeBasket2.m_fRadius = 0.2f;
            m_ShapeBasket2.SetAwake(true);

            // Render Basket 1
            Texture2D textureBasket = CGame.m_LevelContent.Load<Texture2D>("Sprites/Field/basket");
            m_Renderable = CGame.m_GraphicManager.Create3DRectangle(
                BASKET_BASKET_WIDTH,
                BASKET_BASKET_HEIGHT,
                sceneParents,
                textureBasket);
            m_Renderable.SetPriority(EGraphicPriority.Front);

            Matrix matrix = Matrix.Identity;
            // Forward and Up lie almost along -Z and +Y with a slight tilt; the translation puts
            // the sprite at the basket centre.
            matrix.Forward = new Vector3(0.0f, -0.01f, -0.99f);
            matrix.Up = new Vector3(0.0f, 0.99f, -0.01f);
            matrix.Translation = v3Position;

            m_Renderable.GetSceneNode().SetMatrix(matrix);

            m_SoundBonusCatched = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.Bonus), null);
            m_BallPop = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.HitBall5), null);

            // Only one hero is created; UpdateMiniGame resets touches on hero 0.
            CGame.GetInstance().CreateHeros(1);
            CGame.m_GameMgr.GetGameStats().Initialize();

            CField field = null;
            field = new CFieldBeach();
            field.CreateField(CGame.m_GraphicManager, CGame.m_FXManager, CGame.m_SceneTree, false);

            CGame.SetCurrentField(field);

            // Gauge capacity is 9, matching the value StartMiniGame sets.
            m_Gauge = new CUIIntGauge(field.GetBallTexture(), BASKET_NB_MAX_BALL - 1);
            m_Gauge.SetSize(new Vector2(0.07f, 0.07f * CGame.GetScreenRatio()));
            m_Gauge.SetPosition(new Vector2(-0.9f, 0.9f), new Vector2(0.08f, 0.0f));
            m_Gauge.SetVisible(true);

            // Only slots 1 and 2 are built here, and Unload frees only those. Slot 0 is used by
            // every three-ball loop, so it must already hold a ball.
            for (int ballIndex = 1; ballIndex < 3; ++ballIndex)
            {
                // Create each balls
                CGame.m_aBall[ballIndex] = new CBall();
                CGame.m_GameMgr.RegisterUpdatable(CGame.m_aBall[ballIndex]);

                CSceneNode sceneBall = new CSceneNode(); // create a scenenode this sceneNode is attached to this ball
                sceneBall.AttachObjectMovable(CGame.m_aBall[ballIndex]);    // Link scene node & ball
                sceneBall.SetPosition(new Vector3(0.0f, 0.0f, 0.0f));
                sceneBall.SetScale(1.0f);
                CGame.m_SceneTree.AttachChild(sceneBall);

                CGame.m_aBall[ballIndex].Start();
                CGame.m_aBall[ballIndex].ReInit();
            }

            // Particles
            m_ParticlesSuccess = CGame.m_FXManager.CreateParticleEmitter(5, CGame.m_SceneTree, "Sprites/FX/Star");
            CParticleEmitterSettings settings = m_ParticlesSuccess.GetSettings();
            settings.cInitialColor = Color.Yellow;
            settings.cFinalColor = Color.Yellow;
            settings.cFinalColor.A = 0;
            settings.iNbParticle = 5;
            settings.fEmittionGape = 0.1f;
            settings.fMaxLife = 0.7f;

            settings.v3InitialDir = new Vector3(0.0f, 0.0f, 0.0f);
            settings.v3InitialDirBias = new Vector3(1.0f, 1.0f, 0.0f);

            settings.fInitialSpeed = 2.0f;
            settings.fInitialSpeedBias = 1.0f;

            settings.v3InitialAcc = new Vector3(0.0f, 0.0f, 0.0f);

            settings.v2InitialSize = new Vector2(1.0f, 1.0f);
            settings.v2FinalSize = new Vector2(2.0f, 2.0f);

            settings.v3EmissionBox = new Vector3(0.0f, 0.0f, 0.0f);

            settings.fInitialRotationSpeed = 0.0f;
            settings.fFinalRotationSpeed = 0.0f;


            // Grey puffs fading out, burst where a ball lands.
            m_ParticlesBallOnGround = CGame.m_FXManager.CreateParticleEmitter(5, CGame.m_SceneTree, "Sprites/FX/Particle");
            settings = m_ParticlesBallOnGround.GetSettings();
            settings.cInitialColor = Color.Gray;
            settings.cFinalColor = Color.Gray;
            settings.cFinalColor.A = 0;
            settings.iNbParticle = 5;
            settings.fEmittionGape = 0.1f;
            settings.fMaxLife = 0.7f;

            settings.v3InitialDir = new Vector3(0.0f, 0.0f, 0.0f);
            settings.v3InitialDirBias = new Vector3(1.0f, 1.0f, 0.0f);

            settings.fInitialSpeed = 1.0f;
            settings.fInitialSpeedBias = 0.5f;

            settings.v3InitialAcc = new Vector3(0.0f, 0.0f, 0.0f);

            settings.v2InitialSize = new Vector2(1.5f, 1.5f);
            settings.v2FinalSize = new Vector2(2.0f, 2.0f);

            settings.v3EmissionBox = new Vector3(0.0f, 0.0f, 0.0f);

            settings.fInitialRotationSpeed = 0.0f;
            settings.fFinalRotationSpeed = 0.0f;
        }

    protected override void StartMiniGame()
        {
            base.StartMiniGame();

            // The interval starts at the maximum, but the first throw waits only 2 s.
            m_fTrowBallDuration = BASKET_THROW_BALL_TIME_MAX;
            m_fTrowBallTimer = BASKET_THROW_BALL_TIME_FIRST;

            m_iNbBallLost = 0;
            // With no losses yet, the gauge shows 9.
            m_Gauge.SetValue(BASKET_NB_MAX_BALL - 1);

            // All three balls are parked below the field at y = -10 so none can score or count as
            // lost at start, each at its own x: balls parked on one spot collide with each other.
            for (int ballIndex = 0; ballIndex < 3; ++ballIndex)
            {
                CGame.m_aBall[ballIndex].SetPosition(new Vector2(2.0f * ballIndex, -10.0f));
                m_v2PreviousBallPos[ballIndex] = CGame.m_aBall[ballIndex].GetPosition();
            }
        }

        public override void ReInit()
        {

        }

        public void BallHitGround(CBall a_Ball)
        {
            a_Ball.SetLaunched(false);
            // The ball is parked at the same x = 2 * index spot StartMiniGame uses. A ball not
            // found in the array gets index -1 and is parked at x = -2.
            a_Ball.SetPosition(new Vector2(2.0f * System.Array.IndexOf(CGame.m_aBall, a_Ball), -10.0f));

            Matrix matScene = a_Ball.GetSceneNode().GetMatrix();
            m_ParticlesBallOnGround.Impulse(matScene);

            m_BallPop.Play();

            // The loss counts even past the limit, so later losses of balls still in flight only
            // push the count higher.
            ++m_iNbBallLost;


            if (m_iNbBallLost >= BASKET_NB_MAX_BALL)
            {
                // After the tenth loss the game ends only once no ball is still launched.
                // Otherwise the last ball in flight ends it when it lands here or scores in
                // UpdateMiniGame.
                bool ballRemainLaunched = false;
                for (int currentBall = 0; currentBall < 3; ++currentBall)
                {
                    if (CGame.m_aBall[currentBall].GetLaunched())
                    {
                        ballRemainLaunched = true;
                    }
                }

                if (!ballRemainLaunched)
                {
                    m_bFinished = true;
                }
            }
            else
            {
                // For example, 3 losses show 6. On the tenth loss this branch is skipped, so the
                // gauge stays at the 0 set on the ninth.
                m_Gauge.SetValue(BASKET_NB_MAX_BALL - 1 - m_iNbBallLost);
            }
        }

        protected void SetInitialBallPos(int a_iBallIndex)
        {
            // Throw start: x = -2.1 - 4.65 = -6.75, inside the left hero wall, at the basket
            // height of 4.35.
            Vector2 ballPosition = new Vector2(-(BASKET_BASKET_WIDTH / 2.0f) - 4.65f, BASKET_POS_Y);

            CGame.m_aBall[a_iBallIndex].SetPosition(ballPosition);
        }

        protected override void UpdateMiniGame(CTimeManager a_Time)
        {
            base.UpdateMiniGame(a_Time);

            // Touch counts are cleared every frame so none accumulate during this mini-game.
            CGame.m_lHero[0].ResetNbTouch();
            CGame.m_GameMgr.ResetNbTouch();

            for (int ballIndex = 0; ballIndex < 3; ++ballIndex)
            {
                CBall ball1 = CGame.m_aBall[ballIndex];

                // A point needs a launched ball that was at or above 4.35 last frame and right of
                // the left rim x plus the ball radius, and is below 4.35 now. With a radius of
                // 0.3, previous (5.0, 4.4) and current (5.1, 4.3) score, while a previous x of 4.1
                // does not, being under 4.25.
                if (ball1.GetLaunched()
                    && m_v2PreviousBallPos[ballIndex].Y >= BASKET_POS_Y
                    && m_v2PreviousBallPos[ballIndex].X > (m_ShapeBasket.m_v2Position.X + ball1.GetRadius())
                    && ball1.GetPosition().Y < BASKET_POS_Y)
                {
                    ++m_iPoints;

                    m_SoundBonusCatched.Play();

                    Matrix matScene = CGame.m_aBall[ballIndex].GetSceneNode().GetMatrix();
                    m_ParticlesSuccess.Impulse(matScene);

                    // The scored ball is parked and unlaunched, so it counts neither as lost nor
                    // as in flight, and the next TrowBall can reuse it.
                    CGame.m_aBall[ballIndex].ReInit();
                    CGame.m_aBall[ballIndex].SetPosition(new Vector2(2.0f * ballIndex, -10.0f));
                    CGame.m_aBall[ballIndex].SetLaunched(false);

                    // This check is repeated here because the last ball in flight after the tenth
                    // loss may score instead of landing.
                    if (m_iNbBallLost >= BASKET_NB_MAX_BALL)
                    {
                        bool ballRemainLaunched = false;
                        for (int currentBall = 0; currentBall < 3; ++currentBall)
                        {
                            if (CGame.m_aBall[currentBall].GetLaunched())
                            {
                                ballRemainLaunched = true;
                                break;
                            }
                        }

                        if (!ballRemainLaunched)
                        {
                            m_bFinished = true;
                        }
                    }
                }

                // The position is stored after any scoring, so a parked ball's previous y of -10
                // cannot score on the next frame.
                m_v2PreviousBallPos[ballIndex] = CGame.m_aBall[ballIndex].GetPosition();
            }

            m_fTrowBallTimer -= a_Time.m_fDeltaTime;

            // No new throws are made after the tenth loss.
            if (m_fTrowBallTimer <= 0.0f && m_iNbBallLost < BASKET_NB_MAX_BALL)
            {
                TrowBall();
            }

            m_Gauge.Update(a_Time.m_fDeltaTime);
        }

        public void ManageCollision(CCollisionList a_ColList, bool a_bDynamic)
        {
            if (a_bDynamic && a_ColList.Count > 0 && !CGame.m_GameMgr.IsEndOfPoint())
            {
                CCollision2D collision2D = (CCollision2D)a_ColList[0];
                CCollisionParameters param;
                collision2D.ComputeCollisionParameters(out param);

                CCollisionParameters2D collision2DParam = (CCollisionParameters2D)param;
            }
        }

        protected void TrowBall()
        {
            // Throws the lowest-index ball that is not launched. If all three are in flight
            // nothing happens and the timer stays expired.
            for (int ballIndex = 0; ballIndex < 3; ++ballIndex)
            {
                if (!CGame.m_aBall[ballIndex].GetLaunched())
                {
                    CBall ball = CGame.m_aBall[ballIndex];
                    ball.ReInit();
                    SetInitialBallPos(ballIndex);

                    ballIndex = ++ballIndex % 3;

                    // Each component is min + r * (max - min) with r from CRandom.GetRandom(); r =
                    // 0.5 gives (5, 7.5).
                    float initialSpeedX = CRandom.GetRandom() * (BASKET_DIR_X_MAX - BASKET_DIR_X_MIN) + BASKET_DIR_X_MIN;
                    float initialSpeedY = CRandom.GetRandom() * (BASKET_DIR_Y_MAX - BASKET_DIR_Y_MIN) + BASKET_DIR_Y_MIN;

                    Vector2 speed = new Vector2(initialSpeedX, initialSpeedY);
                    ball.SetLaunched(true);
                    ball.SetVelocity(speed);
                    CGame.m_GameMgr.ResetBallCollision();

                    m_Renderable.SetVisibility(true);

                    if (m_fTrowBallDuration > BASKET_THROW_BALL_TIME_MIN)
                    {
                        m_fTrowBallDuration -= BASKET_THROW_BALL_TIME_STEP;
                    }

                    // The timer is set after the interval shrinks, so the second throw follows
                    // 4.85 s after the first.
                    m_fTrowBallTimer = m_fTrowBallDuration;

                    return;
                }
            }
        }

        public override void Unload()
        {
            base.Unload();

            m_SoundBonusCatched.Unload();
            m_BallPop.Unload();

            m_Gauge.Unload();

            // The rim shapes were registered as dynamic forms, so they are unregistered the same
            // way.
            CYellowPages.GetServiceCollision().UnregisterFormDynamic(m_ShapeBasket);
            CYellowPages.GetServiceCollision().UnregisterFormDynamic(m_ShapeBasket2);

            m_Renderable.Unload();

            m_ParticlesSuccess.Unload();
            m_ParticlesBallOnGround.Unload();

            // Destroy balls
            for (int ballIndex = 1; ballIndex < 3; ++ballIndex)
            {
                // Slots 1 and 2 are stopped, unloaded and set to null, mirroring CreateGameMode;
                // slot 0 is kept.
                CGame.m_aBall[ballIndex].Stop();
                CGame.m_aBall[ballIndex].Unload();

                CGame.m_aBall[ballIndex] = null;
            }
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

        /// <summary>
        /// No fade is run at the end of a point in this mini-game.
        /// </summary>
        public override bool NeedEndOfPointFade()
        {
            return false;
        }
    }
}
