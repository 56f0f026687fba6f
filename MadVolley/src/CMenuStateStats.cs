/*
 * Menu screen that shows the lifetime statistics kept by CSaveManager. Enter builds a background
 * panel holding a title label and one multi-line stats label, then shows the back prompt. If the
 * profile had not finished loading on entry, Update polls CSaveManager each frame and rebuilds the
 * text once loading is done. Exit plays the back sound, unloads the panel and hides the back
 * prompt.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Core;
using SoulEngine.Game;

namespace MadVolley
{
  public class CMenuStateStats : CMenuState
  {
    ////////////////
    // Variables

    protected CUIPanel m_PanelStats;
    /// <summary>
    /// Multi-line label with the player name and six counters; rewritten once the profile has
    /// loaded.
    /// </summary>
    protected CUILabel m_LabelStats;
    protected CUILabel m_LabelTitle;
    /// <summary>
    /// Profile-loaded flag cached at Enter; while it is false, Update keeps polling CSaveManager.
    /// </summary>
    protected bool m_bProfilLoaded;

    /// <summary>
    /// Enter the state
    /// </summary>
    public override void Enter()
    {
      base.Enter();

      // The flag is taken before the text is built, so the counters shown at first may predate the
      // profile load; Update refreshes them later.
      m_bProfilLoaded = CSaveManager.GetInstance().m_bProfileLoaded;

      CGame.m_GraphicManager.SetColorClear(Color.Black);

      Vector2 v2Size = new Vector2(2.0f, 2.0f);
      Vector2 v2Pos = new Vector2(0.0f, 0.0f);
      // Background panel of size 2 by 2 centred at the origin; both labels are added to it.
      m_PanelStats = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));
      m_PanelStats.SetPosition(v2Pos);
      m_PanelStats.SetSize(v2Size);
      m_PanelStats.SetVisible(true);

      // Title
      v2Size = new Vector2(0.2f, 0.2f);
      v2Pos = new Vector2(0.0f, 0.8f);
      m_LabelTitle = new CUILabel();
      m_LabelTitle.SetColor(Color.White);
      m_LabelTitle.SetPosition(v2Pos);
      m_LabelTitle.SetSize(v2Size);
      m_LabelTitle.SetText(CLocalization.GetLocText(ELocText.TitleStats));
      // Font index 3, placed at y 0.8 above the stats label at the origin.
      m_LabelTitle.SetFontIndex(3);
      m_LabelTitle.SetVisible(true);
      m_PanelStats.AddObject(m_LabelTitle);

      // Stat
      v2Size = new Vector2(1.0f, 1.0f);
      v2Pos = new Vector2(0.0f, 0.0f);
      m_LabelStats = new CUILabel();
      m_LabelStats.SetColor(Color.White);
      m_LabelStats.SetPosition(v2Pos);
      m_LabelStats.SetSize(v2Size);

      CSaveManager SaveManager = CSaveManager.GetInstance();

      string sText = "";
      // The name line needs player 0 to be signed in, meaning a signed-in index other than -1;
      // otherwise the fixed text Player 1 is used.
      if (CProfileManager.GetPlayerSignedInIndex(CProfileManager.GetPlayerIndex(0)) != -1)
      {
        sText += CLocalization.GetLocText(ELocText.Name);
        sText += string.Format(" : {0}\n", CProfileManager.GetPlayerName(0));
      }
      else
      {
        sText += string.Format("Player 1\n");
      }
      sText += CLocalization.GetLocText(ELocText.Games);
      // Each counter becomes a line of the form localized label, colon, value. The same block is
      // repeated in Update, so a new counter must be added in both places.
      sText += string.Format(" : {0}\n", SaveManager.m_ui32GameNb.ToString());
      sText += CLocalization.GetLocText(ELocText.GamesWon);
      sText += string.Format(" : {0}\n", SaveManager.m_ui32VictoryNb.ToString());
      sText += CLocalization.GetLocText(ELocText.GamesLost);
      sText += string.Format(" : {0}\n", SaveManager.m_ui32DefeatNb.ToString());
      sText += CLocalization.GetLocText(ELocText.PointsWon);
      sText += string.Format(" : {0}\n", SaveManager.m_ui32PointWonNb.ToString());
      sText += CLocalization.GetLocText(ELocText.StoryFinished);
      sText += string.Format(" : {0}\n", SaveManager.m_ui32StoryNb.ToString());
      sText += CLocalization.GetLocText(ELocText.TournamentWon);
      sText += string.Format(" : {0}\n", SaveManager.m_ui32TournamentNb.ToString());
      m_LabelStats.SetText(sText);

      m_LabelStats.SetVisible(true);
      m_PanelStats.AddObject(m_LabelStats);

      // Shows the back prompt, which Exit hides.
      CMenuStateMachine.DisplayBack();
    }

    /// <summary>
    /// Update the state
    /// </summary>
    public override CState Update(CTimeManager a_Time)
    {
      // Polling happens only while the profile is not loaded; after the first success the text is
      // never rebuilt again.
      if (!m_bProfilLoaded)
      {
        m_bProfilLoaded = CSaveManager.GetInstance().m_bProfileLoaded;
        if (m_bProfilLoaded)
        {
          string sText = "";
          if (CProfileManager.GetPlayerSignedInIndex(CProfileManager.GetPlayerIndex(0)) != -1)
          {
            sText += CLocalization.GetLocText(ELocText.Name);
            sText += string.Format(" : {0}\n", CProfileManager.GetPlayerName(0));
          }
          else
          {
            sText += string.Format("Player 1\n");
          }
          CSaveManager SaveManager = CSaveManager.GetInstance();
          sText += CLocalization.GetLocText(ELocText.Games);
          sText += string.Format(" : {0}\n", SaveManager.m_ui32GameNb.ToString());
          sText += CLocalization.GetLocText(ELocText.GamesWon);
          sText += string.Format(" : {0}\n", SaveManager.m_ui32VictoryNb.ToString());
          sText += CLocalization.GetLocText(ELocText.GamesLost);
          sText += string.Format(" : {0}\n", SaveManager.m_ui32DefeatNb.ToString());
          sText += CLocalization.GetLocText(ELocText.PointsWon);
          sText += string.Format(" : {0}\n", SaveManager.m_ui32PointWonNb.ToString());
          sText += CLocalization.GetLocText(ELocText.StoryFinished);
          sText += string.Format(" : {0}\n", SaveManager.m_ui32StoryNb.ToString());
          sText += CLocalization.GetLocText(ELocText.TournamentWon);
          sText += string.Format(" : {0}\n", SaveManager.m_ui32TournamentNb.ToString());
          m_LabelStats.SetText(sText);
        }
      }
 
      // The panel is updated with the frame delta before the base state decides the next state.
      m_PanelStats.Update(a_Time.m_fDeltaTime);

      return base.Update(a_Time);
    }

    /// <summary>
    /// Exit 
    /// </summary>
    public override void Exit()
    {
      base.Exit();

      // The back sound plays on every exit. The panel is then unloaded and the back prompt hidden,
      // pairing with DisplayBack in Enter.
      CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_BACK);

      m_PanelStats.Unload();

      CMenuStateMachine.HideBack();
    }
  }
}
