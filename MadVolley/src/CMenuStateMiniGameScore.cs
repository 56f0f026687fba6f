/*
 * Shows the high-score table after a mini game and offers restart or quit. Enter stops sound and
 * heroes, maps the finished mini game's runtime type to a table index and inserts the score with
 * SaveScore. It then saves the table and builds the labels, highlighting the slot that SaveScore
 * returned. Update moves the selection between the two buttons. Restart resets the game, and
 * InitGame rebuilds a fresh mode of the same type from m_ui32MiniGameType; quit or back resets the
 * game and returns to the start menu.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;
using SoulEngine.Tools;


namespace MadVolley
{
    public class CMenuStateMiniGameScore : CMenuState 
    {
        /// <summary>
        /// Number of ranked rows kept per mini game; SaveScore also returns this value to mean the
        /// score did not make the table.
        /// </summary>
        protected const int MIN_GAMES_NB_BEST_SCORE = 5;

        /// <summary>
        /// Six slots: rows 0 to 4 hold the table, and slot 5 holds the player's own row, shown only
        /// when the score did not place.
        /// </summary>
        protected CUILabel[] m_aLabelName = new CUILabel[6];
        protected CUILabel[] m_aLabelScore = new CUILabel[6];

        protected CUIButton[] m_aButton = new CUIButton[2];
        protected CUIPanel m_PanelScore;
        protected CUILabel m_LabelTitle;

        /// <summary>
        /// Currently selected button, used directly as the index into m_aButton.
        /// </summary>
        protected EMiniGamesScoreButtonIndex m_eButton;

        protected enum EMiniGamesScoreButtonIndex
        {
            RESTART = 0,
            QUIT,

            NUMBER
        };
  
        /// <summary>
        /// Row of the save manager's score and name tables for the current mini game (0 aim up to 4
        /// basket), and also the type InitGame recreates on restart.
        /// </summary>
        protected uint m_ui32MiniGameType;
        /// <summary>
        /// Rank the new score took, with 0 as the top, or MIN_GAMES_NB_BEST_SCORE when it did not
        /// place.
        /// </summary>
        protected uint m_ui32Place = 0;

        public override void Enter()
        {
            base.Enter();

            CYellowPages.GetServiceAudio().StopAllSound();
            CGame.m_GraphicManager.SetColorClear(Color.Black);

            // Panel
            Vector2 pos = new Vector2(0f, 0f);
            Vector2 size = new Vector2(2f, 2f);

            m_PanelScore = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));
            m_PanelScore.SetPosition(pos);
            m_PanelScore.SetSize(size);
            m_PanelScore.SetVisible(true);
   
            // 1. initialize buttons
            for (int i = 0; i < 2; i++)
            {
                m_aButton[i] = new CUIButtonDynamic(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),
                                                    CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver),
                                                    CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));
                m_aButton[i].SetSize(new Vector2(0.8f, 0.15f));
                m_aButton[i].SetColor(Color.Black);
                m_aButton[i].SetVisible(true);
                m_aButton[i].SetState(EButtonState.BUTTON_STATE_NORMAL);

                string buttonText = "";

                switch (i)
                {
                    case 0:
                        // Restart sits on the right (x 0.5) and quit on the left (x -0.5), both on
                        // the bottom row at y -0.9.
                        m_aButton[i].SetPosition(new Vector2(0.5f, -0.9f));
                        buttonText += CLocalization.GetLocText(ELocText.PauseRestart);
                        break;
                    case 1:
                        m_aButton[i].SetPosition(new Vector2(-0.5f, -0.9f));
                        buttonText += CLocalization.GetLocText(ELocText.PauseQuit);
                        break;
                }

                m_aButton[i].SetText(buttonText);
                m_PanelScore.AddObject(m_aButton[i]);
            }

            // 2. Update menu selection
            m_eButton = EMiniGamesScoreButtonIndex.RESTART;
            m_aButton[(int)m_eButton].SetState(EButtonState.BUTTON_STATE_OVER);

            // Calls Stop on every hero in the shared list before the score is read.
            foreach (CHero hero in CGame.m_lHero)
            {
                hero.Stop();
            }

            // The cast requires the current mode to be a mini game; the score is converted to
            // unsigned before it is compared with the table.
            CMiniGame game = (CMiniGame)CGame.GetCurrentGameMode();
            uint score = (uint)game.GetScore();

            // The index chosen here must match the mapping in InitGame: 0 aim, 1 juggle, 2
            // stamina, 3 arkanoid, 4 basket.
            if (game is CMiniGameAim)
            {
                m_ui32MiniGameType = 0;
                m_ui32Place = SaveScore(0, score);
            }
            else if (game is CMiniGameJuggle)
            {
                m_ui32MiniGameType = 1;
                m_ui32Place = SaveScore(1, score);
            }
            else if (game is CMiniGameStamina)
            {
                m_ui32MiniGameType = 2;
                m_ui32Place = SaveScore(2, score);
            }
            else if (game is CMiniGameArkanoid)
            {
                m_ui32MiniGameType = 3;
                m_ui32Place = SaveScore(3, score);
            }
            else if (game is CMiniGameBasket)
            {
                m_ui32MiniGameType = 4;
                m_ui32Place = SaveScore(4, score);
            }

            // Saved right after SaveScore has changed the table in the save manager.
            CSaveManager.GetInstance().SaveHighScore();

            // Needs m_ui32MiniGameType and m_ui32Place set above, to pick the table row and the
            // highlighted line.
            CreateLabels();

        }

        public override CState Update(CTimeManager a_Time)
        {
            // As in the other menus, the old button is cleared before the index moves and the new
            // one is highlighted after.
            ManageDeselection();
            UpdateSelection();
            ManageSelection();
            
            m_PanelScore.Update(a_Time.m_fDeltaTime);

            CInputManager inputMgr = CGame.m_InputManager;
            
            if (inputMgr.GetInput(EInputVolley.ACCEPT, CProfileManager.GetPlayerIndex(0)).IsPressed())
            {
                // Restart resets the game, then builds and starts a new mode of the same mini game
                // before switching to the game state.
                if(m_eButton == EMiniGamesScoreButtonIndex.RESTART)
                {
                    CGame.ResetGame();
                    InitGame();
                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_GAME];
                }
                else
                {
                    CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_BACK);
                    CGame.ResetGame();
                    CMenuSoundManager.GetInstance().PlayMusic();
                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_START];
                }
            }

            else if (inputMgr.GetInput(EInputVolley.BACK, CProfileManager.GetPlayerIndex(0)).IsPressed())
            {
                // Back acts like choosing quit, whichever button is selected.
                CGame.ResetGame();
                CMenuSoundManager.GetInstance().PlayMusic();
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_BACK);
                return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_START];
            }

            return base.Update(a_Time);
        }
        public override void Exit()
        {
            base.Exit();
            m_PanelScore.Unload();
            CMenuStateMachine.HideAcceptAndBack();
        }
        public void ManageDeselection()
        {
            m_aButton[(int)m_eButton].SetState(EButtonState.BUTTON_STATE_NORMAL);
        }
        public void ManageSelection()
        {
            m_aButton[(int)m_eButton].SetState(EButtonState.BUTTON_STATE_OVER);
        }
        public bool UpdateSelection()
        {
            
            CInputManager inputMgr = CGame.m_InputManager;
            
            if (inputMgr.GetCommand(ECommandVolley.RIGHT, CProfileManager.GetPlayerIndex(0)).IsActivated())
            {
                // With only two buttons, both right and left toggle: (0 + 1) % 2 = 1 and (1 + 1) %
                // 2 = 0.
                m_eButton = ((EMiniGamesScoreButtonIndex)(((int)m_eButton + 1) % 2));
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }
            else if (inputMgr.GetCommand(ECommandVolley.LEFT, CProfileManager.GetPlayerIndex(0)).IsActivated())
            {
                // Left from RESTART (0) wraps to QUIT, the only other entry.
                if (m_eButton == 0)
                {
                    m_eButton = EMiniGamesScoreButtonIndex.QUIT;
                }
                else
                {
                    m_eButton = ((EMiniGamesScoreButtonIndex)((int)m_eButton - 1));
                }


                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE); 
            }
            return false;
        }

        private void CreateLabels()
        {
            // This larger size is used only for the title; each row below overwrites it.
            Vector2 sizeLabel = new Vector2(1.0f, 0.2f);
            Color color = Color.White;

            // Title label
            m_LabelTitle = new CUILabel();
            m_LabelTitle.SetPosition(new Vector2(0.0f, 0.8f));
            m_LabelTitle.SetSize(sizeLabel);
            m_LabelTitle.SetVisible(true);
            m_LabelTitle.SetColor(Color.White);            
            m_LabelTitle.SetText("Scores");
            m_LabelTitle.SetFontIndex((int)Font.Title);
            m_PanelScore.AddObject(m_LabelTitle);


            CSaveManager manager = CSaveManager.GetInstance();
            string text;
            // Rows sit 0.2 apart: y = 0.5, 0.3, 0.1, -0.1 and -0.3 for ranks 0 to 4.
            for (int i = 0; i < (int)MIN_GAMES_NB_BEST_SCORE; ++i)
            {
                // The rank the new score took is drawn in red and slightly taller (0.18 against
                // 0.14); when m_ui32Place is 5, no row matches.
                if (m_ui32Place == i)
                {
                    color = Color.Red;
                    sizeLabel = new Vector2(0.5f, 0.18f);
                }
                else
                {
                    color = Color.White;
                    sizeLabel = new Vector2(0.5f, 0.14f);
                }

                // --- Name ---
                CUILabel labelName = new CUILabel();
                labelName.SetPosition(new Vector2(-0.3f, 0.5f - 0.2f * i));
                labelName.SetVisible(true);
                labelName.SetColor(color);
                labelName.SetSize(sizeLabel);
                
                text = String.Format("{0}", manager.m_aaui32MiniGameName[m_ui32MiniGameType, i]);
                labelName.SetText(text);

                m_aLabelName[i] = labelName;
                m_PanelScore.AddObject(labelName);

                // --- Score ---
                CUILabel labelScore = new CUILabel();
                labelScore.SetPosition(new Vector2(0.3f, 0.5f - 0.2f * i));
                labelScore.SetVisible(true);
                labelScore.SetColor(color);
                labelScore.SetSize(sizeLabel);

                
                text = String.Format("{0}", manager.m_aaui32MiniGameScore[m_ui32MiniGameType, i].ToString());
                labelScore.SetText(text);

                m_aLabelScore[i] = labelScore;
                m_PanelScore.AddObject(labelScore);
            }

            // A score that missed the table is still shown, as a sixth red row at y -0.5 below the
            // ranked rows. It carries the player's name and the score read again from the current
            // mode.
            if (m_ui32Place >= MIN_GAMES_NB_BEST_SCORE)
            {
                sizeLabel = new Vector2(0.5f, 0.18f);
                color = Color.Red;

                CMiniGame game = (CMiniGame)CGame.GetCurrentGameMode();
                uint score = (uint)game.GetScore();

                string playerName = "";
                playerName += String.Format("{0}", CProfileManager.GetPlayerName(0));

                // --- Name ---
                CUILabel labelName = new CUILabel();
                labelName.SetPosition(new Vector2(-0.3f, -0.5f));
                labelName.SetVisible(true);
                labelName.SetColor(color);
                labelName.SetSize(sizeLabel);
                
                text = String.Format("{0}", playerName);
                labelName.SetText(text);

                m_aLabelName[5] = labelName;
                m_PanelScore.AddObject(labelName);

                // --- Score ---
                CUILabel labelScore = new CUILabel();
                labelScore.SetPosition(new Vector2(0.3f, -0.5f));
                labelScore.SetVisible(true);
                labelScore.SetColor(color);
                labelScore.SetSize(sizeLabel);


                text = String.Format("{0}", score.ToString());
                labelScore.SetText(text);

                m_aLabelScore[5] = labelScore;
                m_PanelScore.AddObject(labelScore);
            }

        }

        /// <summary>
        /// Inserts a score into one mini game's five-row table and returns the rank it took. The
        /// rank is 5 minus the number of stored scores it strictly beats. That count is the
        /// insertion slot as long as the table is ordered highest first, an order this insertion
        /// keeps. Example: with 100, 80, 60, 40, 20, a score of 70 beats three, so its rank is 2.
        /// Rows 3 and 4 take 60 and 40, 20 drops off, and 70 goes to row 2. A tie ranks below the
        /// equal score; beating nothing returns 5 and changes nothing.
        /// </summary>
        private uint SaveScore(uint a_ui32MiniGameIndex, uint a_ui32Score)
        {
            CSaveManager manager = CSaveManager.GetInstance();
            uint ui32Replace = (uint)MIN_GAMES_NB_BEST_SCORE;

            for (uint i = 0; i < (uint)MIN_GAMES_NB_BEST_SCORE; ++i)
            {
                if (a_ui32Score > manager.m_aaui32MiniGameScore[a_ui32MiniGameIndex, i])
                {
                    ui32Replace--;
                }
            }

            if (ui32Replace < (uint)MIN_GAMES_NB_BEST_SCORE)
            {
                // Shifts rows down from the bottom up, copying row i-1 into row i. The last row's
                // entry is discarded, and row ui32Replace is freed without overwriting a value
                // that has not yet moved.
                for (int i = (int)MIN_GAMES_NB_BEST_SCORE - 1; i > ui32Replace; --i)
                {
                    manager.m_aaui32MiniGameScore[a_ui32MiniGameIndex, i] = manager.m_aaui32MiniGameScore[a_ui32MiniGameIndex, i - 1];
                    manager.m_aaui32MiniGameName[a_ui32MiniGameIndex, i] = manager.m_aaui32MiniGameName[a_ui32MiniGameIndex, i - 1];
                }

                manager.m_aaui32MiniGameScore[(int)a_ui32MiniGameIndex, (int)ui32Replace] = a_ui32Score;

                string playerName = "";
                playerName += String.Format("{0}", CProfileManager.GetPlayerName(0));
                // The name stored with the score comes from profile 0, the same player whose input
                // drives this menu.
                manager.m_aaui32MiniGameName[a_ui32MiniGameIndex, ui32Replace] = playerName;
            }

            return ui32Replace;
        }

        private void InitGame()
        {
            IGameMode gameMode;

            // Types 0 to 3 map as in Enter; any other value, including 4, builds the basket game.
            if (m_ui32MiniGameType == 0)
            {
                gameMode = (IGameMode)new CMiniGameAim();
            }
            else if (m_ui32MiniGameType == 1)
            {
                gameMode = (IGameMode)new CMiniGameJuggle();
            }
            else if (m_ui32MiniGameType == 2)
            {
                gameMode = (IGameMode)new CMiniGameStamina();
            }
            else if (m_ui32MiniGameType == 3)
            {
                gameMode = (IGameMode)new CMiniGameArkanoid();
            }
            else
            {
                gameMode = (IGameMode)new CMiniGameBasket();
            }

            // The first player's hero is set to the classic hero for the restarted mini game.
            CGame.m_aeHeroIndex[0] = EHero.HERO_CLASSIC;

            // The mode is created and started before it is registered as current, and only then is
            // the config marked as a mini-game mode.
            gameMode.CreateGameMode();
            gameMode.Start();
            CGame.SetCurrentGameMode(gameMode);
            CGame.m_GameMgr.GetGameConfig().SetGameModeIndex(EGameModeIndex.GAME_MODE_MINI_GAMES);
        }
    }
}
