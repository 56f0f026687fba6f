using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;
using SoulEngine.Services;

namespace MadVolley
{
    /// <summary>
    /// When the player wants to play a mini game
    /// </summary>
    public class CMiniGame : IGameMode, IUnloadable
    {
        #region Member Variables

        /// <summary>
        /// How much time has passed since the kickoff in seconds
        /// </summary>
        protected float m_fTimer;

        /// <summary>
        /// Number of points gained
        /// </summary>
        protected int m_iPoints;

        /// <summary>
        /// True if the game is finished
        /// </summary>
        protected bool m_bFinished;

        /// <summary>
        /// Static collision forms registered by the game mode
        /// </summary>
        protected List<IForm> m_lForms = new List<IForm>();

        #endregion // Member Variables

        #region Member Variables GFX

        /// <summary>
        /// The 2DText that displays the Score
        /// </summary>
        protected CText2D m_Text2DScorePoint;

        /// <summary>
        /// The 2D point text's background
        /// </summary>
        protected CRenderable2DQuad m_ScoreBackground;

        /// <summary>
        /// The previous score
        /// </summary>
        protected int m_iPreviousScore;

        #endregion // Member Variables GFX

        #region Methods

        /// <summary>
        /// Creates the game Mode
        /// </summary>
        public virtual void CreateGameMode()
        {
            m_Text2DScorePoint = new CText2D();
            m_Text2DScorePoint.SetPosition(new Vector2(0, 0.8f));
            m_Text2DScorePoint.SetSize(new Vector2(0.2f, 0.2f));
            m_Text2DScorePoint.SetColor(Color.DarkBlue);
            m_Text2DScorePoint.SetText("0");
            m_Text2DScorePoint.SetVisible(false);
            m_Text2DScorePoint.SetFontIndex(2);
            m_Text2DScorePoint.SetAlign(CText2D.ETextAlign.Center);
            CGame.m_Text2DManager.RegisterText2D(m_Text2DScorePoint);

            CGraphicManager graphicManager = CGraphicManager.GetInstance();
            // Background
            m_ScoreBackground = graphicManager.Create2DQuad(
                                    new Vector2(-0.11f, 0.75f),
                                    new Vector2(0.1f, 0.12f),
                                    "Sprites/Interface/score");
            // Both score visuals start hidden and are shown only by ShowGame.
            m_ScoreBackground.SetVisibility(false);
        }

        /// <summary>
        /// Starts the mini game
        /// </summary>
        public void Start()
        {
            // Start the field
            CGame.m_CurrentField.Start();

            // Start the hero
            foreach (CHero hero in CGame.m_lHero)
            {
                hero.Start();
            }

            // Start the Ball
            CGame.m_aBall[0].Start();

            // Start the Mini game
            StartMiniGame();

            // Set after StartMiniGame so the first Update always pushes the score text, because no
            // real score can equal -1.
            m_iPreviousScore = -1;
        }

        /// <summary>
        /// Show the game
        /// </summary>
        public virtual void ShowGame()
        {
            m_Text2DScorePoint.SetVisible(true);
            m_ScoreBackground.SetVisibility(true);
        }

        /// <summary>
        /// Hide the game
        /// </summary>
        public virtual void HideGame()
        {
            m_Text2DScorePoint.SetVisible(false);
            m_ScoreBackground.SetVisibility(false);
        }

        /// <summary>
        /// Updates the game mode
        /// </summary>
        /// <param name="a_Time">Time Manager</param>
        public void Update(CTimeManager a_Time)
        {
            // Once finished, neither the score display nor the mini game logic advances.
            if (m_bFinished)
            {
                return;
            }

            // The label is rebuilt only when the score changes, so text layout is not redone every
            // frame.
            int iScore = m_iPoints;
            if (m_iPreviousScore != iScore)
            {
                m_iPreviousScore = iScore;
                m_Text2DScorePoint.SetText(iScore.ToString());
            }
            // The background follows the measured text size every frame, so it grows as the score
            // gains digits. For example, a text size of 0.1 by 0.2 gives (0.11, 0.16) / 0.92,
            // about 0.12 by 0.17.
            Vector2 v2ScorePointSize = m_Text2DScorePoint.GetRealTextSize();
            v2ScorePointSize.X += 0.01f;
            v2ScorePointSize.Y -= 0.04f;
            v2ScorePointSize /= 0.92f;
            m_ScoreBackground.SetSize(v2ScorePointSize);
            // The background is re-centred at X 0 each frame, slightly above the text at 0.8,
            // overriding the position given at creation.
            m_ScoreBackground.SetPosition(new Vector2(0, 0.805f));

            // Update the Mini game
            UpdateMiniGame(a_Time);
        }

        /// <summary>
        /// Stops the game mode
        /// </summary>
        public void Stop()
        {
            // Unregister forms
            foreach (IForm form in m_lForms)
            {
                // Every static form added to m_lForms during creation must be unregistered here,
                // or it stays in the collision service after the mode stops.
                CYellowPages.GetServiceCollision().UnregisterFormStatic(form);
            }

            // Clear Text
            m_Text2DScorePoint.Unload();

            // Clear the point background
            m_ScoreBackground.Unload();
        }

        /// <summary>
        /// Reinit of the game mode
        /// </summary>
        public virtual void ReInit()
        {
        }

        /// <summary>
        /// Unloads the game mode
        /// </summary>
        public virtual void Unload()
        {
        }

        /// <summary>
        /// Starts the mini game
        /// </summary>
        protected virtual void StartMiniGame()
        {
            m_fTimer = 0;
            m_iPoints = 0;
            m_bFinished = false;
        }

        /// <summary>
        /// Updates the mini game
        /// </summary>
        /// <param name="a_Time">Time manager</param>
        protected virtual void UpdateMiniGame(CTimeManager a_Time)
        {
            // Elapsed time accumulates from the value StartMiniGame set, in the time manager's
            // delta units.
            m_fTimer += a_Time.m_fDeltaTime;
        }

        /// <summary>
        /// Adds a point
        /// </summary>
        /// <param name="a_eScoringTeam">Team adding the point</param>
        public void AddPoint(Team a_eScoringTeam) 
        {
        }

        /// <summary>
        /// Indicates if the game is over
        /// </summary>
        /// <returns>True if game has finished</returns>
        public bool IsGameOver()
        {
            return m_bFinished;
        }

        /// <summary>
        /// Get the score
        /// </summary>
        /// <returns>The current score</returns>
        public int GetScore()
        {
            return m_iPoints;
        }

        /// <summary>
        /// Need the fade at the end of the point.
        /// </summary>
        public virtual bool NeedEndOfPointFade()
        {
            // Defaults to fading at the end of each point; derived modes may turn it off.
            return true;
        }

        #endregion // Methods
    }
}
