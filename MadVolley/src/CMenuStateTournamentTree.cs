/*
 * Draws the tournament bracket: a background panel, a tree image attached to it and one label per
 * slot, naming either the human player or the AI hero. Enter takes the slot count from the
 * tournament manager, 8 in simple mode and 16 otherwise. It places each label on a grid, colours
 * it by qualification and by whether the slot is human, and calls CGame.ResetGame only after
 * reading every slot. Update and Exit act on the background panel only.
 */
using System;
using SoulEngine.Graphic;
using SoulEngine.Game;
using SoulEngine.Core;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoulEngine.Services;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;


namespace MadVolley
{
    public class CMenuStateTournamentTree : CMenuState
    {
        /// <summary>
        /// Sized for 16 slots; in simple mode only the first 8 are filled.
        /// </summary>
        protected CUILabel[] m_LabelTree = new CUILabel[16];

        protected CUIPanel m_PanelBkg;
        protected CUIPanel m_PanelTree;
        protected CUILabel m_LabelTitle;

        public override void Enter()
        {
            base.Enter();

            CGame.m_GraphicManager.SetColorClear(Color.Black);

            Vector2 Position = new Vector2(0.0f, 0.0f);
            Vector2 Size = new Vector2(2.0f, 2.0f);

            m_PanelBkg = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));
            m_PanelBkg.SetPosition(Position);
            m_PanelBkg.SetSize(Size);
            m_PanelBkg.SetVisible(true);

            m_PanelTree = new CUIPanel("Sprites/Menu/Tournament/menu_tournament_tree");
            m_PanelTree.SetPosition(Position);
            // Drawn larger than the background, about 2.17 each way, at layer depth 0.9.
            m_PanelTree.SetSize(Size / 0.92f);
            m_PanelTree.SetVisible(true);
            m_PanelTree.Get2DObject().GetRenderable().SetLayerDepth(0.9f);
            m_PanelBkg.AddObject(m_PanelTree);

            Size = new Vector2(0.2f, 0.2f);
            Position = new Vector2(0.0f, 0.8f);
            m_LabelTitle = new CUILabel();
            m_LabelTitle.SetColor(Color.White);
            m_LabelTitle.SetPosition(Position);
            m_LabelTitle.SetSize(Size);
            m_LabelTitle.SetText(CLocalization.GetLocText(ELocText.TitleTree));
            m_LabelTitle.SetFontIndex(3);
            m_LabelTitle.SetVisible(true);
            m_PanelTree.AddObject(m_LabelTitle);

            int iTreeSize = 8;
            if(!CGame.m_GameMgr.GetTournamentManager().IsModeSimple())
            {
                iTreeSize = 16;
            }

            Size = new Vector2(0.2f, 0.2f);
            // The index is unsigned, so the divisions below are integer divisions.
            for(uint i = 0; i < iTreeSize; ++i)
            {
                if(iTreeSize == 8)
                {
                    // Two rows of four: column i % 4 gives X -0.77, -0.27, 0.23 or 0.73, and row i
                    // / 4 gives Y 0.5 or -0.7.
                    Position = new Vector2(0.5f * (i % 4) - 0.77f, -1.2f * (i / 4) + 0.5f);
                }
                else
                {
                    // Slots come in pairs: i / 2 picks the column, i / 8 the row at 0.55 or -0.75,
                    // and i % 2 lifts the second slot of each pair by 0.1; slot 5 lands at (0.23,
                    // 0.65) and slot 9 at (-0.77, -0.65).
                    Position = new Vector2(0.5f * ((i / 2) % 4) - 0.77f, -1.3f * (i / 4 / 2) + 0.55f + 0.1f * (i % 2));
                }
                m_LabelTree[i] = new CUILabel();
                m_LabelTree[i].SetColor(Color.White);
                m_LabelTree[i].SetPosition(Position);
                m_LabelTree[i].SetSize(Size);
                CTournamentManager tMgr = CGame.m_GameMgr.GetTournamentManager();
                CTournamentHero tHero = tMgr.GetTournamentHero(i);
                {
                    string lineString = "";
                    if(!tHero.m_bAI)
                    {
                        lineString += String.Format("{0}", CGame.m_lPlayerName[tHero.m_iGamerIndex]);
                    }
                    else
                    {
                        lineString += String.Format("{0}", CHero.g_aszHeroNames[(int)tHero.m_eHero]);
                    }

                    m_LabelTree[i].SetText(lineString);
                }
                m_LabelTree[i].SetVisible(true);
                m_PanelTree.AddObject(m_LabelTree[i]);

                // Unqualified slots are grey at half size, qualified human slots are green and
                // qualified AI slots stay white.
                if (!tHero.m_bQualified)
                {
                    Color aColor = Color.Gray;
                    m_LabelTree[i].SetColor(aColor);
                    m_LabelTree[i].SetSize(Size * 0.5f);
                }
                else if (!tHero.m_bAI)
                {
                    m_LabelTree[i].SetColor(Color.Green);
                }
            }

            CMenuStateMachine.DisplayAccept();

            CGame.ResetGame();
        }

        public override CState Update(CTimeManager Time)
        {
            m_PanelBkg.Update(Time.m_fDeltaTime);
            return base.Update(Time);
        }

        public override void Exit()
        {
            base.Exit();
            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
            m_PanelBkg.Unload();
            CMenuStateMachine.HideAccept();
        }
    }
}
