/*
 * Shows the mini-game selection menu: a panel with a title, a description label and one button per
 * mini-game, built anew on each Enter and unloaded on Exit. Each Update first refreshes which
 * buttons trial mode disables, then clears the highlight, moves the selection on up/down input,
 * and highlights the new entry while updating its description. Back returns to the start menu.
 * Accept on an enabled entry creates the matching game mode and goes to the mini-games loading
 * state, while accept on a disabled entry only plays an error sound.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine;
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Services;

namespace MadVolley
{
  // -----------------------------------------------------------------------------
  //  Name        : CMenuStateMiniGames
  //  Description : -
  // -----------------------------------------------------------------------------
  public class CMenuStateMiniGames : CMenuState
  {
    // Variables
    protected CUIPanel                 m_PanelMiniGames;
    /// <summary>
    /// Sized by MINI_GAME_NUMBER, so it holds one button per mini-game (five); LoadMenu fills every
    /// slot before any other method indexes it.
    /// </summary>
    protected CUIButton[]              m_aButtonMiniGames       = new CUIButton[(int)EMiniGamesIndex.MINI_GAME_NUMBER];
    /// <summary>
    /// Index of the highlighted entry, kept within 0 to MINI_GAME_NUMBER - 1 by the wrap-around in
    /// UpdateSelection.
    /// </summary>
    protected EMiniGamesIndex          m_eMiniGameIndex;
    protected CUILabel                 m_LabelTitle;
    protected CUILabel                 m_LabelDesc;

    // Enum
    protected enum EMiniGamesIndex
    {
      /// <summary>
      /// Values serve as button indices from top to bottom and as offsets from MiniGameBonusDesc
      /// for the description text, so their order must match both.
      /// </summary>
      MINI_GAME_BONUS,
      MINI_GAME_MISSILE,
      MINI_GAME_STAMINA,
      MINI_GAME_ARKANOID,
      MINI_GAME_BASKET,

      /// <summary>
      /// Must stay last, because it is the count used for the array size and for the modulo wrap
      /// when moving down.
      /// </summary>
      MINI_GAME_NUMBER
    }

    // -------------------------------------------------------------------------
    //  Name        : Enter
    //  Description : -
    // -------------------------------------------------------------------------
    public override void Enter()
    {
      base.Enter();
      // LoadMenu must run before the next lines, since it creates the buttons they index.
      LoadMenu();
      // Selection starts on the first entry every time the menu is entered, matching the
      // description LoadMenu shows by default.
      m_eMiniGameIndex = EMiniGamesIndex.MINI_GAME_BONUS;
      m_aButtonMiniGames[(int)m_eMiniGameIndex].SetState(EButtonState.BUTTON_STATE_OVER);
      CMenuStateMachine.DisplayAcceptAndBack();
    }

    // -------------------------------------------------------------------------
    //  Name        : Update
    //  Description : -
    // -------------------------------------------------------------------------
    public override CState Update(CTimeManager a_Time)
    {
      // Order matters: the old entry is reset to normal before the index moves; otherwise it would
      // keep its highlight once the new entry is set to over.
      UpdateTrialMode();
      ManageDeselection();
      UpdateSelection();
      ManageSelection();

      CInputManager inputMgr = CGame.m_InputManager;
      // Only the controller of profile slot 0 drives this menu.
      PlayerIndex playerIndex = CProfileManager.GetPlayerIndex(0);

      if (inputMgr.GetInput(EInputVolley.BACK, playerIndex).IsPressed())
      {
        CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_BACK);
        return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_START];
      }
      else if (inputMgr.GetInput(EInputVolley.ACCEPT, playerIndex).IsPressed())
      {
        // In trial mode every entry but the first is disabled, so only the first can start a game.
        if (m_aButtonMiniGames[(int)m_eMiniGameIndex].GetDisabled() == false)
        {
          CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
          // InitGame must run before the state change, so the game mode is set before the loading
          // screen runs.
          InitGame();
          CProfileManager.UpdatePresenceMode(PresenceMode.PlayingMinigame);
          return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_MINI_GAMES_LOADING];
        }
        else
        {
          CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_WRONG);
        }
      }

      // The panel and its children are updated after input is handled, and only when the state is
      // not being left this frame.
      m_PanelMiniGames.Update(a_Time.m_fDeltaTime);

      return base.Update(a_Time);
    }

    // -------------------------------------------------------------------------
    //  Name        : Exit
    //  Description : -
    // -------------------------------------------------------------------------
    public override void Exit()
    {
      base.Exit();
      m_PanelMiniGames.Unload();
      CMenuStateMachine.HideAcceptAndBack();
    }

    // -------------------------------------------------------------------------
    //  Name        : ManageDeselection
    //  Description : -
    // -------------------------------------------------------------------------
    public void ManageDeselection()
    {
      m_aButtonMiniGames[(int)m_eMiniGameIndex].SetState(EButtonState.BUTTON_STATE_NORMAL);
    }

    // -------------------------------------------------------------------------
    //  Name        : ManageSelection
    //  Description : -
    // -------------------------------------------------------------------------
    public void ManageSelection()
    {
      m_aButtonMiniGames[(int)m_eMiniGameIndex].SetState(EButtonState.BUTTON_STATE_OVER);
      // Picks the description by offsetting MiniGameBonusDesc by the index; for example,
      // MINI_GAME_STAMINA (2) yields MiniGameBonusDesc + 2.
      m_LabelDesc.SetText(CLocalization.GetLocText(ELocText.MiniGameBonusDesc + (int)m_eMiniGameIndex));
    }

    // -------------------------------------------------------------------------
    //  Name        : UpdateSelection
    //  Description : Update for keyboard/joypad index selection
    // -------------------------------------------------------------------------
    public bool UpdateSelection()
    {
      CInputManager inputMgr = CGame.m_InputManager;
      PlayerIndex playerIndex = CProfileManager.GetPlayerIndex(0);

      if (inputMgr.GetCommand(ECommandVolley.DOWN, playerIndex).IsActivated())
      {
        // Moving down wraps around: from MINI_GAME_BASKET (4), (4 + 1) % 5 = 0 gives
        // MINI_GAME_BONUS.
        m_eMiniGameIndex = (EMiniGamesIndex)(((int)m_eMiniGameIndex + 1) % (int)EMiniGamesIndex.MINI_GAME_NUMBER);
        CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
      }
      else if (inputMgr.GetCommand(ECommandVolley.UP, playerIndex).IsActivated())
      {
        // Moving up from the first entry wraps to the last by naming MINI_GAME_BASKET directly, so
        // a game added after it needs this line changed too.
        if (m_eMiniGameIndex == EMiniGamesIndex.MINI_GAME_BONUS)
        {
          m_eMiniGameIndex = EMiniGamesIndex.MINI_GAME_BASKET;
        }
        else
        {
          m_eMiniGameIndex--;
        }
        CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
      }

      return false;
    }

    // -------------------------------------------------------------------------
    //  Name        : LoadMenu
    //  Description : -
    // -------------------------------------------------------------------------
    public void LoadMenu()
    {
      // Rebuilds every UI object from scratch; because Exit unloads the panel, each Enter gets
      // fresh controls.
      CGame.m_GraphicManager.SetColorClear(Color.Black);

      m_PanelMiniGames = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));
      m_PanelMiniGames.SetPosition(Vector2.Zero);
      m_PanelMiniGames.SetSize(new Vector2(2.0f, 2.0f));
      m_PanelMiniGames.SetVisible(true);

      m_LabelTitle = new CUILabel();
      m_LabelTitle.SetColor(Color.White);
      m_LabelTitle.SetPosition(new Vector2(0.0f, 0.8f));
      m_LabelTitle.SetSize(new Vector2(0.2f, 0.2f));
      m_LabelTitle.SetText(CLocalization.GetLocText(ELocText.TitleMiniGame));
      m_LabelTitle.SetFontIndex(3);
      m_LabelTitle.SetVisible(true);
      m_PanelMiniGames.AddObject(m_LabelTitle);

      m_LabelDesc = new CUILabel();
      m_LabelDesc.SetColor(Color.White);
      m_LabelDesc.SetPosition(new Vector2(0.0f, -0.7f));
      m_LabelDesc.SetSize(new Vector2(0.1f, 0.14f));
      // Starts on the first game's description, which matches the starting selection set in Enter.
      m_LabelDesc.SetText(CLocalization.GetLocText(ELocText.MiniGameBonusDesc));
      m_LabelDesc.SetFontIndex(0);
      m_LabelDesc.SetVisible(true);
      m_PanelMiniGames.AddObject(m_LabelDesc);

      uint uiButtonNumber = (uint)m_aButtonMiniGames.Length;

      for (uint uiCpt = 0; uiCpt < uiButtonNumber; uiCpt++)
      {
        m_aButtonMiniGames[uiCpt] = new CUIButtonDynamic(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),
                                                  CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver),
                                                  CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));
        // Stacks the buttons 0.25 apart from the top: y = 0.5, 0.25, 0, -0.25 and -0.5 for indices
        // 0 to 4.
        m_aButtonMiniGames[uiCpt].SetPosition(new Vector2(0.0f, 0.5f - 0.25f * uiCpt));
        m_aButtonMiniGames[uiCpt].SetSize(new Vector2(0.8f, 0.15f));
        m_aButtonMiniGames[uiCpt].SetColor(Color.Black);
        m_aButtonMiniGames[uiCpt].SetVisible(true);
        m_aButtonMiniGames[uiCpt].SetState(EButtonState.BUTTON_STATE_NORMAL);
        // Applies the same trial rule as UpdateTrialMode at build time, so the first frame already
        // shows the right disabled state.
        m_aButtonMiniGames[uiCpt].SetDisabled(uiCpt != 0 && CGame.GetIsTrialMode());

        string CurrentText = "";

        // Button labels are mapped explicitly per index rather than by offset; an index with no
        // case here would get empty text.
        switch (uiCpt)
        {
        case (uint)EMiniGamesIndex.MINI_GAME_BONUS:
          CurrentText += CLocalization.GetLocText(ELocText.MiniGameBonus);
          break;

        case (uint)EMiniGamesIndex.MINI_GAME_MISSILE:
          CurrentText += CLocalization.GetLocText(ELocText.MiniGameMissiles);
          break;

        case (uint)EMiniGamesIndex.MINI_GAME_STAMINA:
          CurrentText += CLocalization.GetLocText(ELocText.MiniGameStamina);
          break;

        case (uint)EMiniGamesIndex.MINI_GAME_ARKANOID:
          CurrentText += CLocalization.GetLocText(ELocText.MiniGameArkanoid);
          break;

        case (uint)EMiniGamesIndex.MINI_GAME_BASKET:
          CurrentText += CLocalization.GetLocText(ELocText.MiniGameBasket);
          break;
        }

        m_aButtonMiniGames[uiCpt].SetText(CurrentText);
        m_PanelMiniGames.AddObject(m_aButtonMiniGames[uiCpt]);
      }
    }

    // -------------------------------------------------------------------------
    //  Name        : InitGame
    //  Description : Create a game
    // -------------------------------------------------------------------------
    private void InitGame()
    {
      // A game mode is only created when no ball exists in slot 0; otherwise the current mode is
      // kept, and the state still moves to the loading screen.
      if (CGame.m_aBall[0] == null)
      {
        IGameMode gameMode;

        // Maps each menu entry to a game-mode class; the default branch is not reached for valid
        // indices and falls back to the stamina game.
        switch (m_eMiniGameIndex)
        {
        case EMiniGamesIndex.MINI_GAME_BONUS:
          gameMode = new CMiniGameAim();
          break;
        case EMiniGamesIndex.MINI_GAME_MISSILE:
          gameMode = new CMiniGameJuggle();
          break;
        case EMiniGamesIndex.MINI_GAME_STAMINA:
          gameMode = new CMiniGameStamina();
          break;
        case EMiniGamesIndex.MINI_GAME_ARKANOID:
          gameMode = new CMiniGameArkanoid();
          break;
        case EMiniGamesIndex.MINI_GAME_BASKET:
          gameMode = new CMiniGameBasket();
          break;
        default:
          gameMode = new CMiniGameStamina();
          break;
        }

        // Slot 0 gets the classic hero before the mode is installed, and the game config is then
        // marked as a mini-game session.
        CGame.m_aeHeroIndex[0] = EHero.HERO_CLASSIC;
        CGame.SetCurrentGameMode(gameMode);
        CGame.m_GameMgr.GetGameConfig().SetGameModeIndex(EGameModeIndex.GAME_MODE_MINI_GAMES);
      }
    }

    // -------------------------------------------------------------------------
    //  Name        : UpdateTrialMode
    //  Description : Updates button disabled or not
    // -------------------------------------------------------------------------
    protected void UpdateTrialMode()
    {
      bool trialMode = CGame.GetIsTrialMode();
      uint uiNumButtons = (uint)m_aButtonMiniGames.Length;
      for (uint uiButton = 0; uiButton < uiNumButtons; ++uiButton)
      {
        // Runs every frame, so a change in trial status while the menu is open enables or disables
        // entries at once; button 0 is never disabled.
        m_aButtonMiniGames[uiButton].SetDisabled(uiButton == 0 ? false : trialMode);
      }
    }

  }
}
