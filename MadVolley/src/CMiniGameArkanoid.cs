/*
 * Runs a brick-breaker mini game on the volleyball engine. CreateGameMode builds the static walls,
 * the reusable bonus missile, one hero, the beach field and a gauge of spare balls, so it must run
 * before StartMiniGame, which resets the counters and builds a two-by-eight grid of blocs. Each
 * update, the grid is refilled once every line is cleared, and any falling bonus is moved. Blocs
 * report their destruction through BlocDestroyed, which can release the bonus, and a collision
 * with the bonus scores it. Each ReInit call counts one lost ball and ends the game on the fifth.
 */
using SoulEngine.Core;
using SoulEngine.Services;
using SoulEngine.Graphic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Game;
using SoulEngine.Tools;


namespace MadVolley
{
    public class CMiniGameArkanoid : CMiniGame, IOwner, IBlocOwner
    {

        /// <summary>
        /// Five balls in total: the gauge shows the four spares, and the game finishes when
        /// m_iNbBallLost reaches this value.
        /// </summary>
        protected const int ARKANOID_NB_MAX_BALL = 5;
        protected const int ARKANOID_NB_LINES = 2;
        protected const int ARKANOID_NB_COLUMNS = 8;

        /// <summary>
        /// Indexed [line, column] and filled only by StartMiniGame, so LineCompleted, ResetLine,
        /// UpdateMiniGame and Unload all need it to have run first.
        /// </summary>
        protected CBloc[,] m_aBlocs = new CBloc[ARKANOID_NB_LINES, ARKANOID_NB_COLUMNS];
        /// <summary>
        /// One missile is reused for every bonus, so at most one bonus falls at a time.
        /// </summary>
        protected CMissile m_MissileBonus= new CMissile();

        protected int m_iNbBallLost = 0;
        /// <summary>
        /// Counts full clears of the grid and raises the chance that refilled blocs get two lives.
        /// </summary>
        protected int m_iNbRefills = 0;

        protected CUIIntGauge m_Gauge;

        protected CSoundInstance m_SoundBonus;

        public override void CreateGameMode()
        {
            base.CreateGameMode();

            // The floor collides with both ball and hero and is also published as
            // CGame.m_BottomCollisionForm.
            CRectangle _BottomForm;
            float _fXCenter = 0.0f;

            _BottomForm = new CRectangle();
            _BottomForm.m_fHeight = 0.5f;
            _BottomForm.m_fWidth = 17.5f;
            _BottomForm.m_v2Position.X = _fXCenter; 
            _BottomForm.m_v2Position.Y = 0.25f;
            SoulEngine.Game.CYellowPages.GetServiceCollision().RegisterFormStatic(_BottomForm);
            _BottomForm.SetFormType((uint)EFormType.Wall);
            _BottomForm.SetFormCollideWithType((uint)(EFormType.Ball | EFormType.Hero));
            CGame.m_BottomCollisionForm = _BottomForm;
            m_lForms.Add(_BottomForm);

            CRectangle _LeftForm;
            _LeftForm = new CRectangle();
            // Each side has two walls: the inner one at x = ±8 stops only the ball, and the outer
            // one at x = ±8.65 stops only the hero, so the hero can move slightly past the ball's
            // limits.
            _LeftForm.m_fHeight = 100;
            _LeftForm.m_fWidth = 0.5f;
            _LeftForm.m_v2Position.X = -8.0f;
            _LeftForm.m_v2Position.Y = 50.0f;
            SoulEngine.Game.CYellowPages.GetServiceCollision().RegisterFormStatic(_LeftForm);
            _LeftForm.SetFormType((uint)EFormType.Wall);
            _LeftForm.SetFormCollideWithType((uint)EFormType.Ball);
            m_lForms.Add(_LeftForm);

            CRectangle _LeftFormLimit;
            _LeftFormLimit = new CRectangle();
            _LeftFormLimit.m_fHeight = 100;
            _LeftFormLimit.m_fWidth = 0.5f;
            _LeftFormLimit.m_v2Position.X = -8.65f;
            _LeftFormLimit.m_v2Position.Y = 50.0f;
            SoulEngine.Game.CYellowPages.GetServiceCollision().RegisterFormStatic(_LeftFormLimit);
            _LeftFormLimit.SetFormType((uint)EFormType.Wall);
            _LeftFormLimit.SetFormCollideWithType((uint)EFormType.Hero);
            m_lForms.Add(_LeftFormLimit);
												
            CRectangle _RightForm;
            _RightForm = new CRectangle();
            _RightForm.m_fHeight = 100;
            _RightForm.m_fWidth = 0.5f;
            _RightForm.m_v2Position.X = 8.0f;
            _RightForm.m_v2Position.Y = 50.0f;
            SoulEngine.Game.CYellowPages.GetServiceCollision().RegisterFormStatic(_RightForm);
            _RightForm.SetFormType((uint)EFormType.Wall);
            _RightForm.SetFormCollideWithType((uint)EFormType.Ball);
            m_lForms.Add(_RightForm);

            CRectangle _RightFormLimit;
            _RightFormLimit = new CRectangle();
            _RightFormLimit.m_fHeight = 100;
            _RightFormLimit.m_fWidth = 0.5f;
            _RightFormLimit.m_v2Position.X = 8.65f;
            _RightFormLimit.m_v2Position.Y = 50.0f;
            SoulEngine.Game.CYellowPages.GetServiceCollision().RegisterFormStatic(_RightFormLimit);
            _RightFormLimit.SetFormType((uint)EFormType.Wall);
            _RightFormLimit.SetFormCollideWithType((uint)EFormType.Hero);
            m_lForms.Add(_RightFormLimit);

            // The bonus is a star sprite with fire particles that fade from green to white,
            // attached to its own scene node at the origin.
            m_MissileBonus.SetOwner(this);
            m_MissileBonus.SetMissilePath("Sprites/FX/Star");
            m_MissileBonus.SetMass(0.3f);
            CSceneNode _mSceneNode = new CSceneNode();
            _mSceneNode.AttachObjectMovable(m_MissileBonus);
            _mSceneNode.SetPosition(new Vector3(0, 0, 0));
            _mSceneNode.SetScale(1.0f);
            CGame.m_SceneTree.AttachChild(_mSceneNode);
            m_MissileBonus.Start();
            m_MissileBonus.CreateFireParticleLong();
            var aux = m_MissileBonus.GetParticlesFire().GetSettings();
            aux.cInitialColor = Color.Green;
            aux.cFinalColor = Color.White;
            m_MissileBonus.LoadSound(-1, 40, -1);

            CGame.GetInstance().CreateHeros(1);

            CGame.m_GameMgr.GetGameStats().Initialize();

            CField field = null;

            field = new CFieldBeach();            
            field.CreateField(CGame.m_GraphicManager, CGame.m_FXManager, CGame.m_SceneTree, false);
            CGame.SetCurrentField(field);

            // Uses the field's ball texture, so the field must exist first; four icons match the
            // four spare balls.
            m_Gauge = new CUIIntGauge(field.GetBallTexture(), 4);
            // The height is multiplied by the screen ratio so the icon proportions do not depend
            // on the screen's aspect ratio.
            m_Gauge.SetSize(new Vector2(0.07f, 0.07f * CGame.GetScreenRatio())); 
            m_Gauge.SetPosition(new Vector2(-0.9f, 0.9f), new Vector2(0.08f, 0.0f));
            m_Gauge.SetVisible(true);

            m_SoundBonus = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.Bonus), null);
        }


        protected override void StartMiniGame()
        {
            base.StartMiniGame();


            // Reset on every start so that the ball count and the refill difficulty begin fresh.
            m_iNbBallLost = 0;
            m_iNbRefills = 0;

            // The ball in play is not shown, so the gauge starts at 5 - 1 = 4.
            m_Gauge.SetValue(ARKANOID_NB_MAX_BALL - 1);

            CBall _Ball = CGame.m_aBall[0];
            
            //Initialize ball position
            Vector2 _v2BallPosition = new Vector2(0.0f, 4.35f);
            // This is the same start position that ReInit uses after a lost ball.
            _Ball.SetPosition(_v2BallPosition);

            CBloc _Bloc;

            // One texture is loaded and shared by all sixteen blocs.
            Texture2D _Bloc_Texture = CGraphicManager.GetInstance().GetContentManager().Load<Texture2D>("Sprites/FX/Bloc");

            for(int i = 0; i < ARKANOID_NB_LINES; i++)
            {
                for(int j = 0; j < ARKANOID_NB_COLUMNS; j++)
                {
                    // New blocs are created and registered as updatable on each start, then stored
                    // in the grid.
                    _Bloc = new CBloc(this, _Bloc_Texture);
                    _Bloc.SetLife(1);

                    CGame.m_GameMgr.RegisterUpdatable(_Bloc);

                    int _BlockIndex = j;
                    if(_BlockIndex >= 4)
                    {
                        _BlockIndex++;
                    }

                    CSceneNode _SceneNode = new CSceneNode();
                    _SceneNode.AttachObjectMovable(_Bloc);
                    _SceneNode.SetPosition(new Vector3(-4 + _BlockIndex * 1.0f, 8 - i * 1.0f, 0));
                    _SceneNode.SetScale(1.0f);					   
                    CGame.m_SceneTree.AttachChild(_SceneNode);
                    _Bloc.Start();

                    m_aBlocs[i, j] = _Bloc;
                }
            }
        }

        protected override void UpdateMiniGame(CTimeManager a_Time)
        {
            base.UpdateMiniGame(a_Time);

            // Touch counters on the hero and the manager are cleared on every update, so touches
            // never build up across frames.
            CGame.m_lHero[0].ResetNbTouch();
            CGame.m_GameMgr.ResetNbTouch();

            m_Gauge.Update(a_Time.m_fDeltaTime);

            int _NbLinesCompleted = 0;

            for(uint i = 0; i < ARKANOID_NB_LINES; i++)
            {
                if(LineCompleted(i))
                {
                    _NbLinesCompleted++;
                }
            }

            // The grid is refilled only when every line is empty; m_iNbRefills is incremented
            // before ResetLine, so the first refill already uses a 20% chance of two-life blocs.
            if(_NbLinesCompleted == ARKANOID_NB_LINES)
            {
                m_iPoints += 10;

                m_iNbRefills++;

                for(uint i = 0; i < ARKANOID_NB_LINES; i++)
                {
                    ResetLine(i);
                }
            }

            if(m_MissileBonus.IsAlive())
            {
                m_MissileBonus.Update(a_Time);

                // A bonus that falls to y = 0.5 or below without being caught is removed.
                if(m_MissileBonus.GetPosition().Y <= 0.5f)
                {
                    m_MissileBonus.KillMissile(true);
                }
            }
        }

        /// <summary>
        /// Called by a bloc when it is destroyed; each destroyed bloc scores one point.
        /// </summary>
        public void BlocDestroyed(CBloc a_Bloc)
        {
            m_iPoints++;

            const int _MAX_RANDOM = 6;
            int rand = CRandom.GetRandomInt(_MAX_RANDOM);

            // A bonus is dropped from the bloc's position only when the random draw is 0 and no
            // bonus is already alive.
            if(rand == 0 && !m_MissileBonus.IsAlive())
            {
                m_MissileBonus.Initialize(
                    this,
                    new Vector2(a_Bloc.GetSceneNode().GetPosition().X, a_Bloc.GetSceneNode().GetPosition().Y),
                    -1.0f,
                    (uint)EFormType.Hero);

                m_MissileBonus.SetAlive(true);
            }
        }

        /// <summary>
        /// Handles collisions reported to this owner; any pair that involves the bonus form adds 5
        /// points, kills the bonus and plays the bonus sound.
        /// </summary>
        public void ManageCollision(CCollisionList a_ColList, bool a_bDynamic)
        {
            CCollisionList _ColList = a_ColList;
            foreach(CCollision2D _Col in _ColList)
            {
                CCollisionParameters _InfoCol;
                _Col.ComputeCollisionParameters(out _InfoCol);

                if(m_MissileBonus.GetForm() == _Col.GetFormFirst() || m_MissileBonus.GetForm() == _Col.GetFormSecond())
                {
                    m_iPoints += 5;
                    m_MissileBonus.KillMissile(true);
                    m_SoundBonus.Play();
                }
            }
        }

        /// <summary>
        /// Puts ball 0 back at its start position and counts the loss; on the fifth loss the game
        /// is marked finished, and otherwise the gauge shows the spares left, for example 4 - 1 = 3
        /// after the first loss.
        /// </summary>
        public override void ReInit()
        {
            CGame.m_aBall[0].ReInit();
            Vector2 _v2BallPosition = new Vector2(0.0f, 4.35f);
            CGame.m_aBall[0].SetPosition(_v2BallPosition);

            m_iNbBallLost++;

            if( m_iNbBallLost >= ARKANOID_NB_MAX_BALL)
            {
                m_bFinished = true;
            }
            else
            {
                m_Gauge.SetValue(ARKANOID_NB_MAX_BALL - 1 - m_iNbBallLost);

            }
        }

        /// <summary>
        /// A line counts as completed when none of its eight blocs is alive.
        /// </summary>
        public bool LineCompleted(uint a_ui32Line)
        {
            for(int i = 0; i < ARKANOID_NB_COLUMNS; i++)
            {
                if(m_aBlocs[a_ui32Line, i].IsAlive())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The two-life chance rises by 20 per refill: 20 on the first, 40 on the second, and
        /// _RandMax reaches 100 on the fifth, which makes every draw below 100 give two lives.
        /// </summary>
        public void ResetLine(uint a_ui32Line)
        {
            int _RandMax = 20 * m_iNbRefills;

            for(int i = 0; i < ARKANOID_NB_COLUMNS; i++)
            {
                m_aBlocs[a_ui32Line, i].SetIsAlive(true);
                if(CRandom.GetRandomInt(100) < _RandMax)
                {
                    m_aBlocs[a_ui32Line, i].SetLife(2);
                }
                else
                {
                    m_aBlocs[a_ui32Line, i].SetLife(1);
                }
            }
        }

        /// <summary>
        /// Stops, deactivates and unloads every bloc in the grid, then releases the gauge, the
        /// sound and the bonus missile.
        /// </summary>
        public override void Unload()
        {
            base.Unload();

            m_SoundBonus.Unload();
            
            m_Gauge.Unload();
            for(int i = 0; i < ARKANOID_NB_LINES; i++)
            {
                for(int j = 0; j < ARKANOID_NB_COLUMNS; j++)
                {
                    CBloc _Bloc = m_aBlocs[i, j];
                    _Bloc.Stop();
                    _Bloc.SetIsAlive(false);
                    _Bloc.Unload();
                }
            }
            m_MissileBonus.Unload();
        }

        public override void ShowGame()
        {
            base.ShowGame();
            // The gauge is shown and hidden together with the game.
            m_Gauge.SetVisible(true);
        }

        public override void HideGame()
        {
            base.HideGame();
            m_Gauge.SetVisible(false);
        }

        public override bool NeedEndOfPointFade()
        {
            // True while fewer than four balls have been lost, so a loss count of 0 to 3 asks for
            // the fade and 4 or more does not.
            return m_iNbBallLost < ARKANOID_NB_MAX_BALL - 1;
        }
    }
}
