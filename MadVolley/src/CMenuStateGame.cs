using SoulEngine.Core;
using SoulEngine.Game;

namespace MadVolley
{
    /// <summary>
    /// Match screen. While it is current, CGame.Update runs the heroes, ball, AI, collisions and
    /// scene; this state adds the game mode and field updates and shows the mode's HUD. It leaves
    /// for Pause on the PAUSE input, and when the mode is over for the mini-game scores or the
    /// game over screen. Online, only the host leaves by itself: a client asks the host for the
    /// pause and follows the host's menu index.
    /// </summary>
    public class CMenuStateGame : CMenuState
    {
        public override void Enter()
        {
            base.Enter();

            // Exit hides the HUD, so a match resumed from Pause shows it again.
            if (CGame.m_CurrentGameMode != null)
            {
                CGame.m_CurrentGameMode.ShowGame();
            }

            // Exit pauses the sounds on the way to Pause. Pause resumes them itself, but not on
            // the host when a client ends the pause. Only paused sounds are touched.
            CYellowPages.GetServiceAudio().ResumeAllSound();
        }

        public override CState Update(CTimeManager a_Time)
        {
            IGameMode GameMode = CGame.m_CurrentGameMode;

            if (GameMode == null)
            {
                return base.Update(a_Time);
            }

            // Frozen under the system guide, like the gameplay in CGame.Update.
            if (!Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
            {
                GameMode.Update(a_Time);

                if (CGame.m_CurrentField != null)
                {
                    CGame.m_CurrentField.Update(a_Time);
                }
            }

            if (CGame.m_InputManager.GetInput(EInputVolley.PAUSE, CProfileManager.GetPlayerIndex(0)).IsPressed())
            {
                if (CGame.IsClient())
                {
                    // The host switches every machine to Pause when it reads this flag; Pause
                    // clears it.
                    CNetworkManager.GetInstance().SetWantPause(true);
                }
                else
                {
                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_PAUSE];
                }
            }

            if (!CGame.IsClient() && GameMode.IsGameOver())
            {
                if (GameMode is CMiniGame)
                {
                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_MINI_GAMES_SCORES];
                }

                return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_GAME_OVER];
            }

            return base.Update(a_Time);
        }

        /// <summary>
        /// The game mode stays loaded: Pause comes back here, and the result screens read the
        /// scores before they reset the game. Sounds are paused on the way to Pause; Enter or
        /// Pause resumes them, and Quit stops them.
        /// </summary>
        public override void Exit()
        {
            base.Exit();

            if (CGame.m_CurrentGameMode != null)
            {
                CGame.m_CurrentGameMode.HideGame();
            }

            if (CGame.m_StateMachine.GetStateNext() is CMenuStatePause)
            {
                CYellowPages.GetServiceAudio().PauseAllSound();
            }
        }
    }
}
