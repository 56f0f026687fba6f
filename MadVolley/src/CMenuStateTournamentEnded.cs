/*
 * End-of-tournament screen. Enter builds a background panel, the winner's victory animation, a cup
 * sprite, a name label and a congratulation label. Outside simple mode it also shows the partner,
 * who is the tournament hero one index below the winner. When a winner is human, Enter adds one to
 * the saved tournament count. Update advances the animations and the panel. Exit unloads what
 * Enter created, plays the accept sound and restarts the menu music. Update and Exit read
 * IsModeSimple again, so the mode must not change while this state is active.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoulEngine.Services;
using SoulEngine.Game;
using SoulEngine.Graphic;
using SoulEngine.Core;

namespace MadVolley
{
    public class CMenuStateTournamentEnded : CMenuState
    {
        protected CUIPanel m_PanelStory;

        protected CRenderable2DQuad m_QuadPlayer;
        protected CRenderable2DQuad m_QuadPlayer2;
        protected CRenderable2DQuad m_QuadCup;

        protected CTextureAnimation m_Animation;
        protected CTextureAnimation m_Animation2;

        protected CUILabel m_LabelBravo;
        protected CUILabel m_LabelName;

        public override void Enter()
        {
            base.Enter();

            CTournamentManager tournamentManager = CGame.m_GameMgr.GetTournamentManager();

            Vector2 v2Pos = new Vector2(0.0f, 0.0f);
            Vector2 v2Size = new Vector2(2.0f, 2.0f);
            m_PanelStory = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));
            m_PanelStory.SetPosition(v2Pos);
            m_PanelStory.SetSize(v2Size);
            m_PanelStory.SetVisible(true);

            // Win display

            v2Size = new Vector2(0.4f, 0.4f * CGame.GetScreenRatio());

            CTournamentHero theHero = tournamentManager.GetWinner();

            v2Pos.Y = -0.3f;
            m_QuadPlayer = CGraphicManager.GetInstance().Create2DQuad(v2Pos, v2Size, (Texture2D)null);
            m_QuadPlayer.SetVisibility(true);

            if (!tournamentManager.IsModeSimple())
            {
                // The partner quad sits 0.3 to the left of the winner's, at the same height.
                m_QuadPlayer2 = CGraphicManager.GetInstance().Create2DQuad(v2Pos - new Vector2(0.3f, 0.0f), v2Size, (Texture2D)null);
                m_QuadPlayer2.SetVisibility(true);
            }

            v2Pos.X = 0.2f;
            v2Pos.Y = -0.1f;
            v2Size = new Vector2(0.4f, 0.4f * CGame.GetScreenRatio());

            m_QuadCup = CGraphicManager.GetInstance().Create2DQuad(v2Pos, v2Size, "Sprites/Menu/Tournament/cup");
            m_QuadCup.SetVisibility(true);

            // Layer depth orders the cup against the overlapping player quads.
            m_QuadCup.SetLayerDepth(0.4f);

            m_Animation = new CTextureAnimation();

            CMenuStateMachine.CreateVictoryTextureAnimation(theHero.m_eHero, m_Animation);

            m_Animation.StartAnimation(m_QuadPlayer);

            if (!tournamentManager.IsModeSimple())
            {
                m_Animation2 = new CTextureAnimation();

                // The partner is the tournament hero at the winner's index minus one; for example,
                // winner index 3 gives hero 2.
                CMenuStateMachine.CreateVictoryTextureAnimation(tournamentManager.GetTournamentHero(tournamentManager.GetWinnerIndex() - 1).m_eHero, m_Animation2);

                m_Animation2.StartAnimation(m_QuadPlayer2);
            }

            // Width stays 0.4 from the cup size; only the label height changes.
            v2Size.Y = 0.6f;

            m_LabelName = new CUILabel();
            m_LabelName.SetColor(Color.White);
            m_LabelName.SetPosition(new Vector2(0.0f, 0.7f));
            m_LabelName.SetSize(v2Size);

            String strName = "";
            // AI heroes are named from the hero name table by hero type, and humans by the name of
            // their gamer.
            if (theHero.m_bAI)
            {
                strName = strName + CHero.g_aszHeroNames[(int)theHero.m_eHero];
            }
            else
            {
                strName = strName + CGame.m_lPlayerName[theHero.m_iGamerIndex];
            }

            m_LabelName.SetText(strName);

            m_LabelName.SetVisible(true);

            m_PanelStory.AddObject(m_LabelName);


            if (!tournamentManager.IsModeSimple())
            {
                // The partner's name is appended to the label text already set, giving for example
                // "A & B".
                strName = m_LabelName.GetText();
                CTournamentHero theSecondHero = tournamentManager.GetTournamentHero(tournamentManager.GetWinnerIndex() - 1);
                if (theSecondHero.m_bAI)
                {
                    strName = strName + " & " + CHero.g_aszHeroNames[(int)theSecondHero.m_eHero];
                }
                else
                {
                    strName = strName + " & " + CGame.m_lPlayerName[theSecondHero.m_iGamerIndex];
                }
                m_LabelName.SetText(strName);
            }

            v2Size.Y = 0.2f;

            m_LabelBravo = new CUILabel();
            m_LabelBravo.SetColor(Color.White);
            m_LabelBravo.SetPosition(new Vector2(0.0f, 0.4f));
            m_LabelBravo.SetSize(v2Size);

            strName = "";
            strName = strName + CLocalization.GetLocText(ELocText.WonTournament);
            m_LabelBravo.SetText(strName);

            m_LabelBravo.SetVisible(true);

            m_PanelStory.AddObject(m_LabelBravo);

            // The else branch counts a human partner only when the winner is AI, so a team of two
            // humans still adds one.
            if (!theHero.m_bAI)
            {
                CSaveManager.GetInstance().IncrementTournament();
            }
            else if(!tournamentManager.IsModeSimple() && !tournamentManager.GetTournamentHero(tournamentManager.GetWinnerIndex() - 1).m_bAI)
            {
                CSaveManager.GetInstance().IncrementTournament();
            }

            CGame.m_GraphicManager.SetColorClear(Color.Black);

            CMenuStateMachine.DisplayAccept();
        }

        public override CState Update(CTimeManager a_Time)
        {
            // Animations advance by frame time; the second animation exists only outside simple
            // mode.
            m_Animation.UpdateAnimation(a_Time.m_fDeltaTime);

            if (!CGame.m_GameMgr.GetTournamentManager().IsModeSimple())
            {
                m_Animation2.UpdateAnimation(a_Time.m_fDeltaTime);
            }

            m_PanelStory.Update(a_Time.m_fDeltaTime);

            return base.Update(a_Time);
        }

        public override void Exit()
        {
            base.Exit();

            // The accept sound plays on leaving, then the menu music resumes; PlayMusic does
            // nothing if the music is already playing.
            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);

            m_PanelStory.Unload();

            m_QuadPlayer.Unload();

            // m_QuadPlayer2 was created only outside simple mode.
            if (!CGame.m_GameMgr.GetTournamentManager().IsModeSimple())
            {
                m_QuadPlayer2.Unload();
            }
            
            m_QuadCup.Unload();

            CMenuStateMachine.HideAccept();

            CMenuSoundManager.GetInstance().PlayMusic();
        }
    }
}
