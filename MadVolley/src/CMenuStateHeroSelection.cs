/*
 * Runs the hero selection menu. Up to four player slots each pick a hero from a two-row grid, may
 * switch team, and confirm; once every slot is ready, the state machine moves on to the versus
 * screen or the tournament setup. Enter builds every quad, label and animation up front, including
 * one large hero quad per hero per slot. Later steps only toggle visibility, position, mirroring
 * and color. Update reads pad input each frame, writes choices into the shared CGame hero and team
 * arrays, and copies them into the cached m_ui32HeroIndex so the previously shown quad can be
 * hidden. SetHeroChosen and SetHeroValidation apply the same changes from outside the input loop,
 * and Exit unloads the visuals and assigns teams to slots no player took.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

using SoulEngine;
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;

using System;
using System.Collections.Generic;

namespace MadVolley
{
    /// <summary>
    /// Menu state whose layout lives in fixed arrays indexed by hero (size 8) and by player slot
    /// (size 4). Enter must run before Update, Exit or any public setter, because it creates every
    /// array element and the other methods use them without null checks.
    /// </summary>
    public class CMenuStateHeroSelection : CMenuState
    {
        /// <summary>
        /// Indexed [hero, slot]. Each slot owns one large quad per hero at that slot's court
        /// position, and only the quad for the slot's current hero is made visible.
        /// </summary>
        protected CRenderable2DQuad[,] m_aQuadHero = new CRenderable2DQuad[8, 4];
        /// <summary>
        /// Grid thumbnails, one per hero and shared by all slots. A hero's column is its index % 4
        /// and its row is its index / 4.
        /// </summary>
        protected CRenderable2DQuad[] m_aMiniQuadHero = new CRenderable2DQuad[8];
        /// <summary>
        /// Star badge offset by (0.045, 0.075) from each thumbnail, shown only when the save
        /// manager reports that hero's story as finished.
        /// </summary>
        protected CRenderable2DQuad[] m_aMiniQuadStar = new CRenderable2DQuad[8];
        /// <summary>
        /// Animation per hero, driving that hero's grid thumbnail.
        /// </summary>
        protected CTextureAnimation[] m_aHeroAnimation = new CTextureAnimation[8];
        /// <summary>
        /// Per hero and slot, the animation played on the large quad while the slot is still
        /// choosing. The ready animation below replaces it on the same quad once the slot confirms.
        /// </summary>
        protected CTextureAnimation[,] m_aHeroSelectedAnimation = new CTextureAnimation[8, 4];
        protected CTextureAnimation[,] m_aHeroReadyAnimation = new CTextureAnimation[8, 4];
        /// <summary>
        /// Selection cursor per slot, moved onto the grid thumbnail of that slot's hero. Its UVs
        /// select one quarter of the selection texture per slot.
        /// </summary>
        protected CRenderable2DQuad[] m_aQuadHeroSelected = new CRenderable2DQuad[4];
        /// <summary>
        /// Plate behind each slot's hero, drawn from the quarter of the description-background
        /// texture that matches the slot number.
        /// </summary>
        protected CRenderable2DQuad[] m_aQuadPlayerColor = new CRenderable2DQuad[4];
        protected CRenderable2DQuad[] m_aQuadPlayerReady = new CRenderable2DQuad[4];
        /// <summary>
        /// Description text per slot, hidden while that slot is ready.
        /// </summary>
        protected CText2D[] m_aHeroDesc = new CText2D[4];

        protected CUIPanel m_Panel;
        protected CUILabel m_LabelTitle;

        /// <summary>
        /// Two-line join hint shown over the next free slot. m_NewPlayer1 gets "Player N" from
        /// UpdateNewPlayerTextPos, and m_NewPlayer2 holds the press-start prompt. Both pulse
        /// through m_fNewPlayerTimer.
        /// </summary>
        protected CUILabel m_NewPlayer1;
        protected CUILabel m_NewPlayer2;
        protected float m_fNewPlayerTimer;
        /// <summary>
        /// Set only by UpdateNewPlayerTextPos; it gates joining with the pause button in Update.
        /// </summary>
        protected bool m_bCanAddPlayer;

        /// <summary>
        /// Per slot, the hero whose large quad is currently visible. Update hides m_aQuadHero[this,
        /// slot] before reading CGame.m_aeHeroIndex, so this value must name the visible quad or
        /// two heroes end up shown.
        /// </summary>
        protected uint[] m_ui32HeroIndex = new uint[4];
        /// <summary>
        /// True once a slot has confirmed. Unoccupied slots are set true in Enter so they do not
        /// hold up the all-ready check in Update.
        /// </summary>
        protected bool[] m_bIsReady = new bool[4];
        /// <summary>
        /// True when the slot is the first of its team, which seats it at the front position (x
        /// ±0.45, y 0.3) instead of the back one (x ±0.75, y 0.55). It is swapped together with the
        /// team in the change-team handler.
        /// </summary>
        protected bool[] m_bIsOnFront = new bool[4];

        /// <summary>
        /// Computer icon over each slot that no player fills.
        /// </summary>
        protected CRenderable2DQuad[] m_aQuadAI = new CRenderable2DQuad[4];

        protected CRenderable2DQuad m_QuadChangeTeam;
        protected CUILabel m_LabelChangeTeam;
        protected CRenderable2DQuad m_QuadBackground;

        /// <summary>
        /// Builds the whole screen in one pass. It reads the game config, CGame.m_aeHeroIndex and
        /// CGame.m_ui32NbPlayers. It resets CGame.m_aeTeam and, when the network is working, the
        /// player count.
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            CGame.m_GraphicManager.SetColorClear(Color.Black);

            // Story mode prepares its story and game state before any slot is drawn.
            if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_STORY)
            {
                CGame.m_GameMgr.GetStoryManager().InitializeStory();
                CGame.m_GameMgr.GetStoryManager().InitializeGame();
            }

            // A slot still on HERO_CLASSIC starts on HERO_BLOBBY instead; the description switch
            // in Update has no HERO_CLASSIC case.
            for (int i = 0; i < 4; ++i)
            {
                if (CGame.m_aeHeroIndex[i] == EHero.HERO_CLASSIC)
                {
                    CGame.m_aeHeroIndex[i] = EHero.HERO_BLOBBY;
                }
            }

            // Default seating alternates the teams, so slots 0 and 1 become the front players of
            // left and right and slots 2 and 3 the back ones. The positioning loop below derives
            // front or back from this order.
            CGame.m_aeTeam[0] = Team.Team_Left;
            CGame.m_aeTeam[1] = Team.Team_Right;
            CGame.m_aeTeam[2] = Team.Team_Left;
            CGame.m_aeTeam[3] = Team.Team_Right;

            Vector2 v2Position = new Vector2(-0.6f, 0.0f);
            // The height is multiplied by CGame.GetScreenRatio(), the same scaling used for the
            // other quads built here.
            Vector2 v2Size = new Vector2(0.4f, 0.4f * CGame.GetScreenRatio());
            // Holds the hero count, not a player count; it bounds the per-hero loops below.
            uint ui32NbPlayer = (uint)EHero.NUMBER_OF_HERO;

            // When the network is working, the local count restarts at zero and Update adds one
            // slot per frame until it reaches the network's player number. Slot 0 starts on
            // HERO_BLOBBY.
            if (CNetworkManager.GetInstance().IsWorking())
            {
                //the first player will define if he is server or not by choosing the game mode
                CGame.m_ui32NbPlayers = 0;
                m_ui32HeroIndex[0] = 0;
                CGame.m_aeHeroIndex[0] = EHero.HERO_BLOBBY;
            }

            uint ui32;

            // Number of slots active on this screen. Tournament mode shows a single slot whatever
            // CGame.m_ui32NbPlayers holds.
            uint ui32NbPlayers = CGame.m_ui32NbPlayers;
            if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
            {
                ui32NbPlayers = 1;
            }

            // The panel owns the labels added below; Update drives it each frame and Exit unloads
            // it.
            m_Panel = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));

            m_Panel.SetPosition(Vector2.Zero);
            m_Panel.SetSize(new Vector2(2.0f, 2.0f));
            m_Panel.SetVisible(true);

            Texture2D tSelection = CGame.m_GraphicManager.GetContentManager().Load<Texture2D>("Sprites/Menu/HeroSelection/hero_selection");
            Texture2D tDescBackground = CGame.m_GraphicManager.GetContentManager().Load<Texture2D>("Sprites/Menu/HeroSelection/hero_descback");
            Texture2D tReadyTexture = CGame.m_GraphicManager.GetContentManager().Load<Texture2D>("Sprites/Menu/HeroSelection/menu_selection_ready");
            Texture2D tAITexture = CGame.m_GraphicManager.GetContentManager().Load<Texture2D>("Sprites/Menu/HeroSelection/computer");

            // The outer loop runs per hero and the inner loop per slot, so each hero gets its own
            // large quad in every slot. All of them start hidden until Update shows the chosen
            // one.
            for (ui32 = 0; ui32 < ui32NbPlayer; ++ui32) //set hero texture for each player (not used for each quad
            {
                Texture2D tHeroTexture;

                // The classic hero has its own texture getter; the other heroes are looked up by
                // enum value.
                if (ui32 == (uint)EHero.HERO_CLASSIC)
                {
                    tHeroTexture = CGame.m_ContentManager.GetHeroClassicTexture();
                }
                else
                {
                    tHeroTexture = CGame.m_ContentManager.GetHeroTexture((EHero)ui32);
                }

                // Counts the slots already seated per team. It is reset for every hero so each
                // hero's quads get the same positions.
                int[] aiTeamNbHero = new int[2] { 0, 0 };

                for (uint i = 0; i < 4; i++)
                {
                    // Rank inside the team: 0 for the first slot on that team, 1 for the second.
                    // With the default teams, slot 0 is Left rank 0 at (-0.45, 0.3) and slot 2 is
                    // Left rank 1 at (-0.75, 0.55).
                    int iTeamNbHero = aiTeamNbHero[(int)CGame.m_aeTeam[i]];

                    if (CGame.m_aeTeam[i] == Team.Team_Left)
                    {
                        v2Position = new Vector2(-0.45f - 0.3f * iTeamNbHero, 0.25f * iTeamNbHero + 0.3f);
                    }
                    else
                    {
                        v2Position = new Vector2(0.45f + 0.3f * iTeamNbHero, 0.25f * iTeamNbHero + 0.3f);
                    }

                    // The front flag is read before the counter is incremented, so only the first
                    // slot of each team gets true.
                    m_bIsOnFront[i] = aiTeamNbHero[(int)CGame.m_aeTeam[i]] == 0;
                    ++aiTeamNbHero[(int)CGame.m_aeTeam[i]];

                    m_aQuadHero[ui32, i] = CGame.m_GraphicManager.Create2DQuad(v2Position, v2Size, tHeroTexture);
                    m_aQuadHero[ui32, i].SetVisibility(false);
                    // Depth is 0.5 for the front rank and 0.6 for the back rank.
                    m_aQuadHero[ui32, i].SetLayerDepth(0.5f + 0.1f * iTeamNbHero);
                    // Right-team quads have their texture drawn right to left; Update re-applies
                    // the orientation whenever the team changes.
                    if (CGame.m_aeTeam[i] == Team.Team_Right)
                        m_aQuadHero[ui32, i].SetTextureRightToLeft();

                    // Per-slot widgets are built once, on the last hero pass, reusing the slot
                    // position just computed.
                    if (ui32 == ui32NbPlayer - 1)
                    {
                        m_aHeroDesc[i] = new CText2D();
                        // The offset and height are scaled by ratio / (16/9). At a 16:9 ratio the
                        // text sits 0.25 below the hero and is 0.17 high.
                        m_aHeroDesc[i].SetPosition(v2Position - new Vector2(0.0f, 0.25f * CGame.GetScreenRatio() / (16.0f / 9.0f)));
                        m_aHeroDesc[i].SetSize(new Vector2(0.1f, 0.17f * CGame.GetScreenRatio() / (16.0f / 9.0f)));
                        m_aHeroDesc[i].SetColor(Color.Black);
                        m_aHeroDesc[i].SetText(CLocalization.GetLocText(ELocText.DescBlobby));
                        m_aHeroDesc[i].SetVisible(false);
                        CGame.m_Text2DManager.RegisterText2D(m_aHeroDesc[i]);

                        m_aQuadPlayerColor[i] = CGame.m_GraphicManager.Create2DQuad(v2Position, v2Size, tDescBackground);
                        const float fUV = 0.5f;
                        // Picks a quarter of the texture by slot: slot 0 (0,0)-(0.5,0.5), slot 1
                        // from (0.5,0), slot 2 from (0,0.5), slot 3 from (0.5,0.5). The division i
                        // / 2 is integer division on the unsigned index.
                        float fX = fUV * (i % 2);
                        float fY = fUV * (i / 2);
                        m_aQuadPlayerColor[i].SetUV(new Vector2(fX, fY), new Vector2(fX + fUV, fY + fUV));
                        m_aQuadPlayerColor[i].SetLayerDepth(0.4f);

                        // Slots with no player yet start without a plate.
                        if (i >= ui32NbPlayers)
                        {
                            m_aQuadPlayerColor[i].SetVisibility(false);
                        }

                        Vector2 v2Size2 = new Vector2(0.20f, 0.1f * CGame.GetScreenRatio());
                        m_aQuadPlayerReady[i] = CGame.m_GraphicManager.Create2DQuad(v2Position - new Vector2(0.0f, 0.25f), v2Size2, tReadyTexture);
                        m_aQuadPlayerReady[i].SetLayerDepth(0.3f);
                        m_aQuadPlayerReady[i].SetVisibility(false);

                        m_aQuadAI[i] = CGame.m_GraphicManager.Create2DQuad(v2Position, v2Size * 0.8f, tAITexture);
                        m_aQuadAI[i].SetVisibility(false);

                        // Tournament mode shows no AI icons. In mode index 0 (2v2), only the empty
                        // slots among the first two get an icon; in other modes every empty slot
                        // does. With one player, 2v2 marks slot 1, while the other modes mark
                        // slots 1, 2 and 3.
                        if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() != EGameModeIndex.GAME_MODE_TOURNAMENT)
                        {
                            if (CGame.m_GameMgr.GetGameConfig().GetModeIndex() == 0) //2v2
                            {
                                if ((i >= ui32NbPlayers) && (i < 2))
                                {
                                    m_aQuadAI[i].SetVisibility(true);
                                }
                            }
                            else //4p & ffa
                            {
                                if (i >= ui32NbPlayers)
                                {
                                    m_aQuadAI[i].SetVisibility(true);
                                }
                            }
                        }
                    }
                }
            }

            //mini quads
            Texture2D tStarTexture = CGame.m_GraphicManager.GetContentManager().Load<Texture2D>("Sprites/Menu/story/star");
            Vector2 v2MiniStarPosition = new Vector2(0.045f, 0.075f);

            for (ui32 = 0; ui32 < ui32NbPlayer; ++ui32)
            {
                // The column steps 0.2 across from -0.3 and the row steps 0.3 down from -0.3. For
                // example, hero 5 lands at (-0.1, -0.6).
                v2Position = new Vector2(-0.3f + 0.2f * (ui32 % 4), -0.3f - 0.3f * (ui32 / 4));
                v2Size = new Vector2(0.17f, 0.17f * CGame.GetScreenRatio());
                Texture2D tHeroTexture;

                if (ui32 == (uint)EHero.HERO_CLASSIC)
                {
                    tHeroTexture = CGame.m_ContentManager.GetHeroClassicTexture();
                }
                else
                {
                    tHeroTexture = CGame.m_ContentManager.GetHeroTexture((EHero)ui32);
                }

                m_aMiniQuadHero[ui32] = CGame.m_GraphicManager.Create2DQuad(v2Position, v2Size, tHeroTexture);
                m_aMiniQuadStar[ui32] = CGame.m_GraphicManager.Create2DQuad(v2Position + v2MiniStarPosition, v2Size * 0.35f, tStarTexture);
                m_aMiniQuadStar[ui32].SetLayerDepth(0.45f);
                // The star shows only for heroes whose story the save marks as finished.
                m_aMiniQuadStar[ui32].SetVisibility(CSaveManager.GetInstance().GetStoryFinished((EHero)ui32));
            }

            // The cursors start at the last grid cell with the size left by the loop above. Update
            // and SetHeroChosen move each one onto its slot's hero.
            ui32 = 0;
            for (; ui32 < 4; ++ui32)
            {
                m_aQuadHeroSelected[ui32] = CGame.m_GraphicManager.Create2DQuad(v2Position, v2Size, tSelection);
                // Each slot's cursor gets a distinct depth, from 0.40 to 0.43, so cursors sharing
                // a cell stack in a fixed order.
                m_aQuadHeroSelected[ui32].SetLayerDepth(0.4f + 0.01f * ui32);

                //create uv for quad
                const float fUV = 0.5f;
                // Same per-slot quarter mapping as the plates: slot 3 reads (0.5,0.5)-(1,1).
                float fX = fUV * (ui32 % 2);
                float fY = fUV * (ui32 / 2);
                m_aQuadHeroSelected[ui32].SetUV(new Vector2(fX, fY), new Vector2(fX + fUV, fY + fUV));

                if (ui32 >= ui32NbPlayers)
                {
                    m_aQuadHeroSelected[ui32].SetVisibility(false);
                }
            }

            //set accept back back button
            if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
            {
                // Tournament mode shows only Accept, matching Update, which ignores Back as a way
                // out in that mode.
                CMenuStateMachine.DisplayAccept();
            }
            else
            {
                CMenuStateMachine.DisplayAcceptAndBack();
            }

            // All slots start ready and then the occupied ones are cleared, so an empty slot never
            // blocks the all-ready test. With two players, for example, the flags are false,
            // false, true, true.
            for (int i = 0; i < 4; ++i)
            {
                m_bIsReady[i] = true;
            }

            for (int i = 0; i < ui32NbPlayers; ++i)
            {
                m_bIsReady[i] = false;
            }

            m_LabelTitle = new CUILabel();
            m_LabelTitle.SetColor(Color.White);
            m_LabelTitle.SetPosition(new Vector2(0.0f, 0.8f));
            m_LabelTitle.SetSize(new Vector2(0.2f, 0.2f));
            m_LabelTitle.SetText(CLocalization.GetLocText(ELocText.TitleSelection));
            m_LabelTitle.SetFontIndex(3);
            m_LabelTitle.SetVisible(true);
            m_Panel.AddObject(m_LabelTitle);

            m_NewPlayer1 = new CUILabel();
            m_NewPlayer1.SetColor(Color.White);
            m_NewPlayer1.SetPosition(new Vector2(0.0f, 0.8f));
            m_NewPlayer1.SetSize(new Vector2(0.2f, 0.16f));
            // Starts blank; UpdateNewPlayerTextPos fills in the player number and sets the
            // positions of both hint lines.
            m_NewPlayer1.SetText(" ");
            m_NewPlayer1.SetFontIndex(0);
            m_NewPlayer1.SetVisible(true);
            m_Panel.AddObject(m_NewPlayer1);

            m_NewPlayer2 = new CUILabel();
            m_NewPlayer2.SetColor(Color.White);
            m_NewPlayer2.SetPosition(new Vector2(0.0f, 0.8f));
            m_NewPlayer2.SetSize(new Vector2(0.2f, 0.16f));
            m_NewPlayer2.SetText(CLocalization.GetLocText(ELocText.PressStart));
            m_NewPlayer2.SetFontIndex(0);
            m_NewPlayer2.SetVisible(true);
            m_Panel.AddObject(m_NewPlayer2);
            
            m_fNewPlayerTimer = 0.0f;

            v2Size = new Vector2(0.162f, 0.072f * CGame.GetScreenRatio());
            // Team-switch hint at the bottom of the screen; Update sets its visibility every
            // frame.
            m_QuadChangeTeam = CGame.m_GraphicManager.Create2DQuad(new Vector2(-0.2f, -0.9f), v2Size, "Sprites/Menu/HeroSelection/menu_switch_team");
            m_QuadChangeTeam.SetVisibility(true);

            m_LabelChangeTeam = new CUILabel();
            m_LabelChangeTeam.SetColor(Color.White);
            m_LabelChangeTeam.SetPosition(new Vector2(0.14f, -0.9f));
            m_LabelChangeTeam.SetSize(new Vector2(0.1f, 0.16f));
            m_LabelChangeTeam.SetText(CLocalization.GetLocText(ELocText.SwitchTeam));
            m_LabelChangeTeam.SetVisible(true);
            m_Panel.AddObject(m_LabelChangeTeam);

            // Full-screen backdrop at depth 0.9, the largest depth used on this screen.
            m_QuadBackground = CGame.m_GraphicManager.Create2DQuad(new Vector2(0.0f, 0.0f), new Vector2(1.999f, 1.999f), "Sprites/Menu/HeroSelection/menu_selection_background");
            m_QuadBackground.SetVisibility(true);
            m_QuadBackground.SetLayerDepth(0.9f);

            // Must run after the labels exist and m_bIsOnFront is filled, because it reads both.
            UpdateNewPlayerTextPos();

            /*init animations*/
            float fAnimationSpeed = 1.0f;

            // Every hero and slot animation object is allocated first, because the setup below
            // addresses them by named hero values.
            for (int i = 0; i < (int)EHero.NUMBER_OF_HERO; ++i)
            {
                m_aHeroAnimation[i] = new CTextureAnimation();
                for (int j = 0; j < 4; ++j)
                {
                    m_aHeroSelectedAnimation[i, j] = new CTextureAnimation();
                    m_aHeroReadyAnimation[i, j] = new CTextureAnimation();
                }
            }

            // Each hero's grid animation is built from that hero's generic static frames and
            // started on its thumbnail. The second argument differs per hero (25, 24 or 23).
            m_aHeroAnimation[(int)EHero.HERO_BAR].CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_BAR, EHeroAnim.Static), 
                25, fAnimationSpeed, 5);
            m_aHeroAnimation[(int)EHero.HERO_BAR].StartAnimation(m_aMiniQuadHero[(int)EHero.HERO_BAR]);

            m_aHeroAnimation[(int)EHero.HERO_BLOBBY].CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_BLOBBY, EHeroAnim.Static), 
                24, fAnimationSpeed, 5);
            m_aHeroAnimation[(int)EHero.HERO_BLOBBY].StartAnimation(m_aMiniQuadHero[(int)EHero.HERO_BLOBBY]);

            m_aHeroAnimation[(int)EHero.HERO_CAMERA].CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_CAMERA, EHeroAnim.Static), 
                25, fAnimationSpeed, 5);
            m_aHeroAnimation[(int)EHero.HERO_CAMERA].StartAnimation(m_aMiniQuadHero[(int)EHero.HERO_CAMERA]);

            m_aHeroAnimation[(int)EHero.HERO_CANON].CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_CANON, EHeroAnim.Static), 
                24, fAnimationSpeed, 5);
            m_aHeroAnimation[(int)EHero.HERO_CANON].StartAnimation(m_aMiniQuadHero[(int)EHero.HERO_CANON]);

            m_aHeroAnimation[(int)EHero.HERO_SPY].CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_SPY, EHeroAnim.Static), 
                24, fAnimationSpeed, 5);
            m_aHeroAnimation[(int)EHero.HERO_SPY].StartAnimation(m_aMiniQuadHero[(int)EHero.HERO_SPY]);

            m_aHeroAnimation[(int)EHero.HERO_TARZAN].CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_TARZAN, EHeroAnim.Static), 
                24, fAnimationSpeed, 5);
            m_aHeroAnimation[(int)EHero.HERO_TARZAN].StartAnimation(m_aMiniQuadHero[(int)EHero.HERO_TARZAN]);

            m_aHeroAnimation[(int)EHero.HERO_TIME].CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_TIME, EHeroAnim.Static), 
                24, fAnimationSpeed, 5);
            m_aHeroAnimation[(int)EHero.HERO_TIME].StartAnimation(m_aMiniQuadHero[(int)EHero.HERO_TIME]);

            m_aHeroAnimation[(int)EHero.HERO_WIND].CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_WIND, EHeroAnim.Static), 
                23, fAnimationSpeed, 5);
            m_aHeroAnimation[(int)EHero.HERO_WIND].StartAnimation(m_aMiniQuadHero[(int)EHero.HERO_WIND]);

            // For every slot, the selection animation is started on each hero's large quad. The
            // ready animation is only prepared from the victory animation here and starts when the
            // slot confirms.
            for (int i = 0; i < 4; ++i)
            {
                m_aHeroSelectedAnimation[(int)EHero.HERO_BAR, i].CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_BAR, EHeroAnim.Static), 
                    25, fAnimationSpeed, 5);
                m_aHeroSelectedAnimation[(int)EHero.HERO_BAR, i].StartAnimation(m_aQuadHero[(int)EHero.HERO_BAR, i]);
                CMenuStateMachine.CreateVictoryTextureAnimation(EHero.HERO_BAR, m_aHeroReadyAnimation[(int)EHero.HERO_BAR, i]);
                
                m_aHeroSelectedAnimation[(int)EHero.HERO_BLOBBY, i].CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_BLOBBY, EHeroAnim.Static), 
                    24, fAnimationSpeed, 5);
                m_aHeroSelectedAnimation[(int)EHero.HERO_BLOBBY, i].StartAnimation(m_aQuadHero[(int)EHero.HERO_BLOBBY, i]);
                CMenuStateMachine.CreateVictoryTextureAnimation(EHero.HERO_BLOBBY, m_aHeroReadyAnimation[(int)EHero.HERO_BLOBBY, i]);

                m_aHeroSelectedAnimation[(int)EHero.HERO_CAMERA, i].CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_CAMERA, EHeroAnim.Static), 
                    25, fAnimationSpeed, 5);
                m_aHeroSelectedAnimation[(int)EHero.HERO_CAMERA, i].StartAnimation(m_aQuadHero[(int)EHero.HERO_CAMERA, i]);
                CMenuStateMachine.CreateVictoryTextureAnimation(EHero.HERO_CAMERA, m_aHeroReadyAnimation[(int)EHero.HERO_CAMERA, i]);

                m_aHeroSelectedAnimation[(int)EHero.HERO_CANON, i].CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_CANON, EHeroAnim.Static), 
                    24, fAnimationSpeed, 5);
                m_aHeroSelectedAnimation[(int)EHero.HERO_CANON, i].StartAnimation(m_aQuadHero[(int)EHero.HERO_CANON, i]);
                CMenuStateMachine.CreateVictoryTextureAnimation(EHero.HERO_CANON, m_aHeroReadyAnimation[(int)EHero.HERO_CANON, i]);

                m_aHeroSelectedAnimation[(int)EHero.HERO_SPY, i].CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_SPY, EHeroAnim.Static), 
                    24, fAnimationSpeed, 5);
                m_aHeroSelectedAnimation[(int)EHero.HERO_SPY, i].StartAnimation(m_aQuadHero[(int)EHero.HERO_SPY, i]);
                CMenuStateMachine.CreateVictoryTextureAnimation(EHero.HERO_SPY, m_aHeroReadyAnimation[(int)EHero.HERO_SPY, i]);

                m_aHeroSelectedAnimation[(int)EHero.HERO_TARZAN, i].CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_TARZAN, EHeroAnim.Static),
                    24, fAnimationSpeed, 5);
                m_aHeroSelectedAnimation[(int)EHero.HERO_TARZAN, i].StartAnimation(m_aQuadHero[(int)EHero.HERO_TARZAN, i]);
                CMenuStateMachine.CreateVictoryTextureAnimation(EHero.HERO_TARZAN, m_aHeroReadyAnimation[(int)EHero.HERO_TARZAN, i]);

                m_aHeroSelectedAnimation[(int)EHero.HERO_TIME, i].CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_TIME, EHeroAnim.Static), 
                    24, fAnimationSpeed, 5);
                m_aHeroSelectedAnimation[(int)EHero.HERO_TIME, i].StartAnimation(m_aQuadHero[(int)EHero.HERO_TIME, i]);
                CMenuStateMachine.CreateVictoryTextureAnimation(EHero.HERO_TIME, m_aHeroReadyAnimation[(int)EHero.HERO_TIME, i]);

                m_aHeroSelectedAnimation[(int)EHero.HERO_WIND, i].CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_WIND, EHeroAnim.Static), 
                    23, fAnimationSpeed, 5);
                m_aHeroSelectedAnimation[(int)EHero.HERO_WIND, i].StartAnimation(m_aQuadHero[(int)EHero.HERO_WIND, i]);
                CMenuStateMachine.CreateVictoryTextureAnimation(EHero.HERO_WIND, m_aHeroReadyAnimation[(int)EHero.HERO_WIND, i]);
            }
            
            // When the network is working, the state machine also shows the player numbers.
            if (CNetworkManager.GetInstance().IsWorking())
            {
                CMenuStateMachine.DisplayPlayerNumber();
            }
        }

        /// <summary>
        /// Runs one frame of the screen. It may add an online slot, handles joining and accepting
        /// per pad, then navigation and team change per owned slot, then Back and the all-ready
        /// transition. It returns the next state when leaving and otherwise the base result.
        /// </summary>
        public override CState Update(CTimeManager a_Time)
        {
            // Tournament mode works with a single on-screen slot.
            uint ui32MaxPlayers = CGame.m_ui32NbPlayers;
            if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
            {
                ui32MaxPlayers = 1;
            }

            // When the network is working, at most one slot is added per frame, until the local
            // count reaches the network's player number or four.
            if ((CNetworkManager.GetInstance().IsWorking())
                    && (CGame.m_ui32NbPlayers < 4)
                    && (CGame.m_ui32NbPlayers < CNetworkManager.GetInstance().GetPlayerNumber()))
            {
                //we will add a player if we need
                //look for a local player
                int i = (int)CGame.m_ui32NbPlayers;
                PlayerIndex ePlayerIndex = (PlayerIndex)0;

                // Picks the lowest PlayerIndex not already bound to an earlier local slot. If
                // slots 0 and 1 are local on One and Three, the new slot gets Two.
                List<PlayerIndex> lValues = new List<PlayerIndex>();
                lValues.Add(PlayerIndex.One);
                lValues.Add(PlayerIndex.Two);
                lValues.Add(PlayerIndex.Three);
                lValues.Add(PlayerIndex.Four);

                for (int j = 0; j < i; ++j)
                {
                    if (CGame.IsLocalGamer(j))
                    {
                        lValues.Remove(CProfileManager.GetPlayerIndex(j));
                    }
                }

                ePlayerIndex = lValues[0];

                CProfileManager.SetPlayerIndex(i, ePlayerIndex);

                // The new slot appears unready with HERO_BLOBBY and its selection animation
                // restarted. The count is incremented only afterwards, so i, the old count, is the
                // new slot's index.
                m_aQuadHeroSelected[i].SetVisibility(true);
                m_aHeroDesc[i].SetVisible(true);
                m_bIsReady[i] = false;
                m_aQuadPlayerReady[i].SetVisibility(false);
                m_aQuadPlayerColor[i].SetVisibility(true);
                m_aQuadAI[i].SetVisibility(false);

                CGame.m_aeHeroIndex[i] = EHero.HERO_BLOBBY;
                m_ui32HeroIndex[i] = (uint)EHero.HERO_BLOBBY;
                m_aQuadHero[m_ui32HeroIndex[i], i].SetVisibility(true);
                m_aQuadHeroSelected[i].SetPosition(new Vector2(-0.3f + 0.2f * (m_ui32HeroIndex[i] % 4), -0.3f - 0.3f * (m_ui32HeroIndex[i] / 4)));
                m_aHeroSelectedAnimation[m_ui32HeroIndex[i], i].StartAnimation(m_aQuadHero[m_ui32HeroIndex[i], i]);

                ++CGame.m_ui32NbPlayers;

                UpdateNewPlayerTextPos();
            }

            CInputManager C = CGame.m_InputManager;

            UpdateTrialMode();
            bool bTrialMode = CGame.GetIsTrialMode();

            // Pads are scanned by PlayerIndex 0 to 3, and each is then matched to the slot bound
            // to that pad.
            for (int i = 0; i < 4; ++i)
            {
                if (C.GetInput(EInputVolley.ACCEPT, (PlayerIndex)i).IsPressed())
                {
                    for (int j = 0; j < ui32MaxPlayers; ++j)
                    {
                        if ((int)CProfileManager.GetPlayerIndex(j) == i)
                        {
                            // When the network is working, a slot can be confirmed only from the
                            // machine that owns it.
                            if ((!CNetworkManager.GetInstance().IsWorking())
                                || ((CGame.m_aClientState[j].m_Machine != null) 
                                    && (CGame.m_aClientState[j].m_Machine == CNetworkManager.GetInstance().GetMachine())))
                            {
                                // In trial mode only HERO_BLOBBY and HERO_BAR can be confirmed.
                                // Any other choice plays the wrong sound and leaves the slot
                                // unready.
                                if ((!bTrialMode) || ((m_ui32HeroIndex[j] == (uint)EHero.HERO_BLOBBY) 
                                                        || (m_ui32HeroIndex[j] == (uint)EHero.HERO_BAR)))
                                {
                                    m_bIsReady[j] = true;
                                    m_aQuadPlayerReady[j].SetVisibility(true);
                                    m_aHeroReadyAnimation[m_ui32HeroIndex[j], j].StartAnimation(m_aQuadHero[m_ui32HeroIndex[j], j]);

                                    CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                                }
                                else
                                {
                                    CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_WRONG);
                                }

                                // Ends the slot search once the pad's slot has been handled.
                                j = (int)ui32MaxPlayers; //stop the loop
                            }
                        }
                    }
                }

                // Pause from a pad not yet bound to a slot lets a new player join; this applies
                // only while the network is not working.
                if (C.GetInput(EInputVolley.PAUSE, (PlayerIndex)i).IsPressed()
                    && (!CNetworkManager.GetInstance().IsWorking()))
                {
                    bool bIsNewPlayer = true;

                    // A pad already bound to an active slot does not count as a new player.
                    for (int j = 0; j < ui32MaxPlayers; ++j)
                    {
                        if (CProfileManager.GetPlayerIndex(j) == (PlayerIndex)i)
                        {
                            j = (int)ui32MaxPlayers;
                            bIsNewPlayer = false;
                        }
                    }

                    if (bIsNewPlayer)
                    {
                        // Joining is refused with the wrong sound once the mode's cap is reached
                        // or in tournament mode.
                        if (!m_bCanAddPlayer)
                        {
                            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_WRONG);
                        }
                        else
                        {
                            bool bPasswordValid = true;                       
                            
                            if (CNetworkManager.GetInstance().IsWorking())
                            {
                                if ((i < Gamer.SignedInGamers.Count)
                                    && (Gamer.SignedInGamers[i].Privileges.AllowOnlineSessions))
                                {
                                    CNetworkManager.GetInstance().AddLocalGamer(Gamer.SignedInGamers[i]);
                                }
                                else
                                {
                                    if (!Guide.IsVisible)
                                    {
                                        Guide.ShowSignIn(4, false);
                                    }
                                    bPasswordValid = false;
                                }
                            }
                            
                            if (bPasswordValid)
                            {
                                // The pad takes the next slot, whose index equals the current
                                // count. Its hero stays whatever CGame.m_aeHeroIndex holds for
                                // that slot, and the count is written back to CGame.
                                CProfileManager.SetPlayerIndex((int)ui32MaxPlayers, (PlayerIndex)i);

                                m_aQuadHeroSelected[ui32MaxPlayers].SetVisibility(true);
                                m_aHeroDesc[ui32MaxPlayers].SetVisible(true);
                                m_bIsReady[ui32MaxPlayers] = false;
                                m_aQuadPlayerColor[ui32MaxPlayers].SetVisibility(true);
                                m_aQuadAI[ui32MaxPlayers].SetVisibility(false);

                                ++ui32MaxPlayers;
                                CGame.m_ui32NbPlayers = ui32MaxPlayers;

                                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);

                                // Moves the join hint to the following free slot, or hides it when
                                // the cap is reached.
                                UpdateNewPlayerTextPos();
                            }
                        }
                    }
                }
            }

            // Handles each active slot that belongs to this machine; with no network, that is
            // every active slot.
            for (uint ui32 = 0; ui32 < ui32MaxPlayers; ++ui32)
            {
                if (!CNetworkManager.GetInstance().IsWorking()
                    || ((CGame.m_aClientState[ui32] != null) 
                        && (CGame.m_aClientState[ui32].m_Machine == CNetworkManager.GetInstance().GetMachine())))
                {
                    PlayerIndex ePlayerIndex = CProfileManager.GetPlayerIndex((int)ui32);

                    if (!m_bIsReady[ui32])
                    {
                        // In tournament mode the single slot edits the hero of the last player,
                        // CGame.m_ui32NbPlayers - 1.
                        int iHero = (int)ui32;

                        if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
                        {
                            iHero = (int)CGame.m_ui32NbPlayers - 1;
                        }

                        // At most one direction is applied per frame, checked in the order right,
                        // left, up, down.
                        if (C.GetCommand(ECommandVolley.RIGHT, ePlayerIndex).IsActivated())
                        {
                            uint ui32Add = (uint)EHero.NUMBER_OF_HERO / 2;
                            // Moves right within the current row of four and wraps inside that
                            // row: with NUMBER_OF_HERO = 8, index 3 goes to (4 % 4) + 0 = 0 and index 7
                            // goes to (8 % 4) + 4 = 4. The row base (index / 4 * 4) is added back
                            // after the modulo so the cursor never jumps rows.
                            CGame.m_aeHeroIndex[iHero] = (EHero)(((uint)CGame.m_aeHeroIndex[iHero] + 1) % ui32Add + ((uint)CGame.m_aeHeroIndex[iHero] / ui32Add * ui32Add));
                            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
                        }
                        else if (C.GetCommand(ECommandVolley.LEFT, ePlayerIndex).IsActivated())
                        {
                            // Left maps two hero values directly to named heroes. Every other
                            // value steps left within its row; with 8 heroes, 6 becomes (5 % 4) +
                            // 4 = 5.
                            if (CGame.m_aeHeroIndex[iHero] == 0)
                            {
                                CGame.m_aeHeroIndex[iHero] = EHero.HERO_CANON;
                            }
                            else if (CGame.m_aeHeroIndex[iHero] == EHero.HERO_SPY)
                            {
                                CGame.m_aeHeroIndex[iHero] = EHero.HERO_WIND;
                            }
                            else
                            {
                                uint ui32Add = (uint)EHero.NUMBER_OF_HERO / 2;
                                CGame.m_aeHeroIndex[iHero] = (EHero)(((uint)CGame.m_aeHeroIndex[iHero] - 1) % ui32Add + ((uint)CGame.m_aeHeroIndex[iHero] / ui32Add * ui32Add));
                            }
                            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
                        }
                        else if (C.GetCommand(ECommandVolley.UP, ePlayerIndex).IsActivated())
                        {
                            // Up switches rows by adding half the hero count modulo the count: 2
                            // becomes 6 and 6 becomes 2.
                            CGame.m_aeHeroIndex[iHero] = (EHero)(((uint)CGame.m_aeHeroIndex[iHero] + ((uint)EHero.NUMBER_OF_HERO / 2)) % (uint)EHero.NUMBER_OF_HERO);
                            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
                        }
                        else if (C.GetCommand(ECommandVolley.DOWN, ePlayerIndex).IsActivated())
                        {
                            // Down switches rows by adding or subtracting half the count, so it
                            // reaches the same cell as Up.
                            if ((uint)CGame.m_aeHeroIndex[iHero] < (int)EHero.NUMBER_OF_HERO / 2)
                            {
                                CGame.m_aeHeroIndex[iHero] += (int)EHero.NUMBER_OF_HERO / 2;
                            }
                            else
                            {
                                CGame.m_aeHeroIndex[iHero] -= (int)EHero.NUMBER_OF_HERO / 2;
                            }
                            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
                        }
                    }

                    // Team change, not offered in tournament mode.
                    if (C.GetInput(EInputVolley.CHANGE_TEAM, ePlayerIndex).IsPressed()
                        && (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() != EGameModeIndex.GAME_MODE_TOURNAMENT))
                    {
                        uint ui32TeamMaxPlayerNb;

                        // Highest slot index that can be swapped with, plus one: the first two
                        // slots in mode 0, all four otherwise.
                        if (CGame.m_GameMgr.GetGameConfig().GetModeIndex() == 0)
                        {
                            ui32TeamMaxPlayerNb = 2;
                        }
                        else
                        {
                            ui32TeamMaxPlayerNb = 4;
                        }

                        int iIndexOfSwitchedPlayer = -1;

                        // Only unoccupied slots, from ui32MaxPlayers upward, are candidates, so a
                        // player swaps with an empty or AI seat, never with another player. The
                        // first candidate on the other team is taken, and team and rank are
                        // exchanged together so each team keeps one front and one back seat. In
                        // mode 0 with one player in slot 0 (Left front), slot 1 (Right front) is
                        // swapped and slot 0 becomes Right front.
                        for (uint uiIndexOfPlayerToSwitch = ui32MaxPlayers
                            ; uiIndexOfPlayerToSwitch < ui32TeamMaxPlayerNb
                            ; ++uiIndexOfPlayerToSwitch)
                        {
                            if (uiIndexOfPlayerToSwitch != ui32 && CGame.m_aeTeam[ui32] != CGame.m_aeTeam[uiIndexOfPlayerToSwitch])
                            {
                                Team e = CGame.m_aeTeam[ui32];
                                bool b = m_bIsOnFront[ui32];
                                CGame.m_aeTeam[ui32] = CGame.m_aeTeam[uiIndexOfPlayerToSwitch];
                                m_bIsOnFront[ui32] = m_bIsOnFront[uiIndexOfPlayerToSwitch];
                                CGame.m_aeTeam[uiIndexOfPlayerToSwitch] = e;
                                m_bIsOnFront[uiIndexOfPlayerToSwitch] = b;
                                iIndexOfSwitchedPlayer = (int)uiIndexOfPlayerToSwitch;
                                // Pushing the counter to the limit ends the search after the first
                                // swap.
                                uiIndexOfPlayerToSwitch = ui32TeamMaxPlayerNb;
                            }
                        }

                        // When no candidate sits on the other team, nothing moves and only the
                        // wrong sound plays.
                        if (iIndexOfSwitchedPlayer == -1)
                        {
                            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_WRONG);
                        }
                        else
                        {
                            UpdateNewPlayerTextPos();
                            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);

                            // Both swapped slots re-orient every hero quad to match their new
                            // team.
                            for (int j = 0; j < (int)EHero.NUMBER_OF_HERO; ++j)
                            {
                                if (CGame.m_aeTeam[ui32] == Team.Team_Right)
                                {
                                    m_aQuadHero[j, ui32].SetTextureRightToLeft();
                                }
                                else
                                {
                                    m_aQuadHero[j, ui32].SetTextureLeftToRight();
                                }

                                if (CGame.m_aeTeam[iIndexOfSwitchedPlayer] == Team.Team_Right)
                                {
                                    m_aQuadHero[j, iIndexOfSwitchedPlayer].SetTextureRightToLeft();
                                }
                                else
                                {
                                    m_aQuadHero[j, iIndexOfSwitchedPlayer].SetTextureLeftToRight();
                                }
                            }
                        }

                        // Recomputes positions for every slot from team and rank, using the same
                        // formula as Enter. The description and ready label go 0.25 below the
                        // hero.
                        uint uiNumberOfHeroes = (uint)EHero.NUMBER_OF_HERO;
                        for (uint ui = 0; ui < uiNumberOfHeroes; ++ui)
                        {
                            //recompute position of quad
                            Vector2 v2Position = new Vector2(-0.6f, 0.0f);

                            for (uint i = 0; i < 4; ++i)
                            {
                                int iTeamNbHero;
                                if (m_bIsOnFront[i])
                                {
                                    iTeamNbHero = 0;
                                }
                                else
                                {
                                    iTeamNbHero = 1;
                                }

                                if (CGame.m_aeTeam[i] == Team.Team_Left)
                                {
                                    v2Position = new Vector2(-0.45f - 0.3f * iTeamNbHero, 0.25f * iTeamNbHero + 0.3f);
                                }
                                else
                                {
                                    v2Position = new Vector2(0.45f + 0.3f * iTeamNbHero, 0.25f * iTeamNbHero + 0.3f);
                                }

                                m_aQuadHero[ui, i].SetPosition(v2Position);
                                m_aQuadHero[ui, i].SetLayerDepth(0.5f + 0.1f * iTeamNbHero);
                                m_aHeroDesc[i].SetPosition(v2Position - new Vector2(0.0f, 0.25f));
                                m_aQuadAI[i].SetPosition(v2Position);
                                m_aQuadPlayerColor[i].SetPosition(v2Position);
                                m_aQuadPlayerReady[i].SetPosition(v2Position - new Vector2(0.0f, 0.25f));
                            }
                        }

                        // AI icons are recomputed. Mode 0 marks only slot 1, and only when there
                        // is a single player; other modes mark every empty slot.
                        for (int j = 0; j < 4; ++j)
                        {
                            m_aQuadAI[j].SetVisibility(false);
                        }

                        if (CGame.m_GameMgr.GetGameConfig().GetModeIndex() == 0) //2v2
                        {
                            if (ui32MaxPlayers == 1)
                            {
                                m_aQuadAI[1].SetVisibility(true);
                            }
                        }
                        else //4p & ffa
                        {
                            for (int j = 0; j < 4; ++j)
                            {
                                if (j >= ui32MaxPlayers)
                                {
                                    m_aQuadAI[j].SetVisibility(true);
                                }
                            }
                        }
                    }

                    // Hides the previously shown hero, refreshes the cache from the shared choice,
                    // then shows and orients the new quad, so each slot keeps one large quad
                    // visible.
                    m_aQuadHero[m_ui32HeroIndex[ui32], ui32].SetVisibility(false);

                    if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
                    {
                        // In tournament mode slot 0 displays the last player's choice, matching
                        // the index edited above.
                        m_ui32HeroIndex[0] = (uint)CGame.m_aeHeroIndex[CGame.m_ui32NbPlayers - 1];
                    }
                    else
                    {
                        m_ui32HeroIndex[ui32] = (uint)CGame.m_aeHeroIndex[ui32];
                    }

                    m_aQuadHero[m_ui32HeroIndex[ui32], ui32].SetVisibility(true);
                    if (CGame.m_aeTeam[ui32] == Team.Team_Right)
                    {
                        m_aQuadHero[m_ui32HeroIndex[ui32], ui32].SetTextureRightToLeft();
                    }
                    else
                    {
                        m_aQuadHero[m_ui32HeroIndex[ui32], ui32].SetTextureLeftToRight();
                    }

                    // The cursor is placed with the grid formula from Enter: hero 5 puts it at
                    // (-0.1, -0.6).
                    m_aHeroDesc[ui32].SetVisible(!m_bIsReady[ui32]);
                    m_aQuadHeroSelected[ui32].SetPosition(new Vector2(-0.3f + 0.2f * (m_ui32HeroIndex[ui32] % 4)
                        , -0.3f - 0.3f * (m_ui32HeroIndex[ui32] / 4)));

                    // Sets the description for the current hero; a value with no case leaves the
                    // previous text.
                    switch (m_ui32HeroIndex[ui32])
                    {
                        case (uint)EHero.HERO_BLOBBY:
                            m_aHeroDesc[ui32].SetText(CLocalization.GetLocText(ELocText.DescBlobby));
                            break;
                        case (uint)EHero.HERO_BAR:
                            m_aHeroDesc[ui32].SetText(CLocalization.GetLocText(ELocText.DescBar));
                            break;
                        case (uint)EHero.HERO_CAMERA:
                            m_aHeroDesc[ui32].SetText(CLocalization.GetLocText(ELocText.DescCamera));
                            break;
                        case (uint)EHero.HERO_CANON:
                            m_aHeroDesc[ui32].SetText(CLocalization.GetLocText(ELocText.DescCanon));
                            break;
                        case (uint)EHero.HERO_SPY:
                            m_aHeroDesc[ui32].SetText(CLocalization.GetLocText(ELocText.DescSpy));
                            break;
                        case (uint)EHero.HERO_TARZAN:
                            m_aHeroDesc[ui32].SetText(CLocalization.GetLocText(ELocText.DescTarzan));
                            break;
                        case (uint)EHero.HERO_TIME:
                            m_aHeroDesc[ui32].SetText(CLocalization.GetLocText(ELocText.DescTime));
                            break;
                        case (uint)EHero.HERO_WIND:
                            m_aHeroDesc[ui32].SetText(CLocalization.GetLocText(ELocText.DescWind));
                            break;
                    }
                }
            }

            // The screen stays open while this machine is a client, the network is still waiting
            // for players, or any slot is unready. Otherwise it plays the accept sound and leaves.
            if (CGame.IsClient()
                || CNetworkManager.GetInstance().WaitingPlayers()
                || !m_bIsReady[0]
                || !m_bIsReady[1]
                || !m_bIsReady[2]
                || !m_bIsReady[3])
            {
                // Back from slot 0's pad while slot 0 is unready leaves the screen, except in
                // tournament mode or on a client. Story mode returns to the online game menu if
                // CGame.IsServer() and to the local game menu otherwise; other modes return to the
                // parameters menu.
                if (C.GetInput(EInputVolley.BACK, CProfileManager.GetPlayerIndex(0)).IsPressed()
                    && !m_bIsReady[0]
                    && CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() != EGameModeIndex.GAME_MODE_TOURNAMENT)
                {
                    if (!CGame.IsClient())
                    {
                        CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_BACK);

                        if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_STORY)
                        {
                            if (CGame.IsServer())
                            {
                                return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_ONLINE_GAME];
                            }
                            else
                            {
                                return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_LOCAL_GAME];
                            }
                        }
                        else
                        {
                            return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_PARAMS];
                        }
                    }
                }
                else if (C.GetInput(EInputVolley.BACK, CProfileManager.GetPlayerIndex(0)).IsPressed() && m_bIsReady[0])
                {
                    m_bIsReady[0] = false;
                    m_aHeroSelectedAnimation[m_ui32HeroIndex[0], 0].StartAnimation(m_aQuadHero[m_ui32HeroIndex[0], 0]);
                    m_aQuadPlayerReady[0].SetVisibility(false);
                }

                if (C.GetInput(EInputVolley.BACK, CProfileManager.GetPlayerIndex(1)).IsPressed() && m_bIsReady[1] && (ui32MaxPlayers > 1))
                {
                    m_bIsReady[1] = false;
                    m_aHeroSelectedAnimation[m_ui32HeroIndex[1], 1].StartAnimation(m_aQuadHero[m_ui32HeroIndex[1], 1]);
                    m_aQuadPlayerReady[1].SetVisibility(false);
                }

                if (C.GetInput(EInputVolley.BACK, CProfileManager.GetPlayerIndex(2)).IsPressed() && m_bIsReady[2] && (ui32MaxPlayers > 2))
                {
                    m_bIsReady[2] = false;
                    m_aHeroSelectedAnimation[m_ui32HeroIndex[2], 2].StartAnimation(m_aQuadHero[m_ui32HeroIndex[2], 2]);
                    m_aQuadPlayerReady[2].SetVisibility(false);
                }

                if (C.GetInput(EInputVolley.BACK, CProfileManager.GetPlayerIndex(3)).IsPressed() && m_bIsReady[3] && (ui32MaxPlayers > 3))
                {
                    m_bIsReady[3] = false;
                    m_aHeroSelectedAnimation[m_ui32HeroIndex[3], 3].StartAnimation(m_aQuadHero[m_ui32HeroIndex[3], 3]);
                    m_aQuadPlayerReady[3].SetVisibility(false);
                }
            }
            else
            {
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);

                // Tournament mode goes to the tournament parameters in simple mode and to team
                // setup otherwise; all other modes go to the versus screen.
                if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
                {
                    if (CGame.m_GameMgr.GetTournamentManager().IsModeSimple())
                    {
                        return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_TOURNAMENT_PARAMS];
                    }
                    else
                    {
                        return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_TOURNAMENT_TEAM];
                    }
                }
                else
                {
                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_VERSUS];
                }
            }

            // The team-switch hint is hidden when pad 0 is not connected or in tournament mode.
            if (CProfileManager.IsPadConnected(0) == false
                || CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
            {
                m_LabelChangeTeam.SetVisible(false);
                m_QuadChangeTeam.SetVisibility(false);
            }
            else
            {
                m_LabelChangeTeam.SetVisible(true);
                m_QuadChangeTeam.SetVisibility(true);
            }

            // Advances the pulse of the join hint.
            UpdateNewPlayerText((float)a_Time.m_fDeltaTime);

            // Each active slot advances its hero's grid animation, plus either the ready or the
            // selection animation on its large quad.
            for (int i = 0; i < ui32MaxPlayers; ++i)
            {
                m_aHeroAnimation[m_ui32HeroIndex[i]].UpdateAnimation(a_Time.m_fDeltaTime);

                if (m_bIsReady[i])
                {
                    m_aHeroReadyAnimation[m_ui32HeroIndex[i], i].UpdateAnimation(a_Time.m_fDeltaTime);
                }
                else
                {
                    m_aHeroSelectedAnimation[m_ui32HeroIndex[i], i].UpdateAnimation(a_Time.m_fDeltaTime);
                }
            }

            m_Panel.Update(a_Time.m_fDeltaTime);
            return base.Update(a_Time);
        }

        /// <summary>
        /// Decides whether another player may join and places the join hint over the next free
        /// slot. It runs from Enter and again after every change to the player count or seating.
        /// </summary>
        protected void UpdateNewPlayerTextPos()
        {
            int iMaxNbPlayers;

            // The cap is 1 in story mode, 2 in mode 0 outside tournament, and 4 otherwise;
            // tournament mode never allows joining.
            if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_STORY)
            {
                iMaxNbPlayers = 1;
            }

            else if (CGame.m_GameMgr.GetGameConfig().GetModeIndex() == 0 && CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() != EGameModeIndex.GAME_MODE_TOURNAMENT) //2v2
            {
                iMaxNbPlayers = 2;
            }

            else
            {
                iMaxNbPlayers = 4;
            }

            if (CGame.m_ui32NbPlayers == iMaxNbPlayers || (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT))
            {
                m_bCanAddPlayer = false;
                m_NewPlayer1.SetVisible(false);
                m_NewPlayer2.SetVisible(false);
            }
            else
            {
                m_bCanAddPlayer = true;
                Vector2 v2Text = Vector2.Zero;

                //find the position of the new player
                for (uint ui32 = 0; ui32 < CGame.m_ui32NbPlayers + 1; ++ui32)
                {
                    int iTeamNbHero;
                    if (m_bIsOnFront[ui32])
                    {
                        iTeamNbHero = 0;
                    }
                    else
                    {
                        iTeamNbHero = 1;
                    }

                    if (CGame.m_aeTeam[ui32] == Team.Team_Left)
                    {
                        v2Text = new Vector2(-0.45f - 0.3f * iTeamNbHero, 0.25f * iTeamNbHero + 0.3f);
                    }
                    else
                    {
                        v2Text = new Vector2(0.45f + 0.3f * iTeamNbHero, 0.25f * iTeamNbHero + 0.3f);
                    }
                }

                m_NewPlayer1.SetVisible(true);
                m_NewPlayer2.SetVisible(true);

                Vector2 v2TextOffset = new Vector2(0.0f, -0.1f);

                // Builds the "Player N" text with N equal to the current count + 1.
                string sText = System.String.Format("{0} {1}", CLocalization.GetLocText(ELocText.Player), (CGame.m_ui32NbPlayers + 1).ToString());

                m_NewPlayer1.SetText(sText);
                m_NewPlayer1.SetPosition(v2Text + v2TextOffset);
                m_NewPlayer2.SetPosition(v2Text + v2TextOffset * 2);
            }
        }

        /// <summary>
        /// Pulses the alpha of both join-hint labels.
        /// </summary>
        protected void UpdateNewPlayerText(float a_fdt)
        {
            m_fNewPlayerTimer += a_fdt;

            // Alpha = 127 × (1 + cos(3πt)), which stays within 0 to 254. It is full at t = 0 and
            // zero at t = 1/3 s, repeating every 2/3 s. Only Enter resets the timer.
            float buf = 127.0f * (1.0f + (float)Math.Cos(m_fNewPlayerTimer * Math.PI * 3.0f));

            Color v4Col = Color.White;
            v4Col.A = (byte)buf;

            m_NewPlayer1.SetColor(v4Col);
            m_NewPlayer2.SetColor(v4Col);
        }

        /// <summary>
        /// Unloads everything Enter created, then sets the story hero and teams the match will use.
        /// </summary>
        public override void Exit()
        {
            base.Exit();

            m_Panel.Unload();

            int iMaxHero = (int)EHero.NUMBER_OF_HERO;
            int iMaxPlayer = 4;

            for (int j = 0; j < iMaxPlayer; ++j)
            {
                for (int i = 0; i < iMaxHero; ++i)
                {
                    m_aQuadHero[i, j].Unload();
                }
            }

            for (int j = 0; j < iMaxPlayer; ++j)
            {
                m_aQuadAI[j].Unload();
                m_aQuadHeroSelected[j].Unload();
                m_aQuadPlayerColor[j].Unload();
                m_aQuadPlayerReady[j].Unload();
                m_aHeroDesc[j].Unload();
            }

            for (int i = 0; i < iMaxHero; ++i)
            {
                m_aMiniQuadHero[i].Unload();
                m_aMiniQuadStar[i].Unload();
            }

            m_QuadChangeTeam.Unload();
            m_QuadBackground.Unload();

            if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_STORY)
            {
                // In story mode the story hero is taken from slot 0.
                CGame.m_GameMgr.GetStoryManager().SetStoryHero(CGame.GetHeroType(0));
            }

            if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
            {
                CMenuStateMachine.HideAccept();
            }
            else
            {
                CMenuStateMachine.HideAcceptAndBack();
            }
            
            // In mode 0 with one player, slot 1 takes the team opposite slot 0. (team + 1) % 2
            // switches between the two team values, which this file uses as indices into size-two
            // arrays.
            if (CGame.m_GameMgr.GetGameConfig().GetModeIndex() == 0) //2v2 (team don't switch during the game)
            {
                if (CGame.m_ui32NbPlayers == 1) //do this only for 2v2 game
                {
                    CGame.m_aeTeam[1] = (Team)(((int)CGame.m_aeTeam[0] + 1) % 2);
                }
            }
            else //fill the remaining slots of ffa and 4p so each team has two players
            {
                // In other modes the unused slots join Left until Left has two, then Right. With
                // players Left and Left, slots 2 and 3 go Right; with one player on Right, slots 1
                // and 2 go Left and slot 3 goes Right.
                int[] aiNbPlayerTeam = new int[2] {0, 0};

                for (int i = 0; i < (int)CGame.m_ui32NbPlayers; ++i)
                {
                    aiNbPlayerTeam[(int)CGame.m_aeTeam[i]]++;
                }

                for (int i = (int)CGame.m_ui32NbPlayers; i < 4; ++i)
                {
                    if (aiNbPlayerTeam[0] == 2)
                    {
                        CGame.m_aeTeam[i] = Team.Team_Right;
                        aiNbPlayerTeam[1]++;
                    }
                    else
                    {
                        CGame.m_aeTeam[i] = Team.Team_Left;
                        aiNbPlayerTeam[0]++;
                    }
                }
            }
        }

        /// <summary>
        /// While trial mode is on, heroes after HERO_BAR in enum order are grayed, both on the grid
        /// and on every slot's large quads; otherwise all are white. It runs every Update, so a
        /// change in trial status shows on the next frame.
        /// </summary>
        protected void UpdateTrialMode()
        {
            bool bTrialMode;
            bTrialMode = CGame.GetIsTrialMode();

            int iHeroMax = (int)EHero.NUMBER_OF_HERO;

            for (int i = 0; i < iHeroMax; ++i)
            {
                if ((i > (int)EHero.HERO_BAR) && (bTrialMode))
                {
                    m_aMiniQuadHero[i].SetColor(Color.Gray);
                }
                else
                {
                    m_aMiniQuadHero[i].SetColor(Color.White);
                }

                for (int j = 0; j < 4; ++j)
                {
                    if ((i > (int)EHero.HERO_BAR) && (bTrialMode))
                    {
                        m_aQuadHero[i, j].SetColor(Color.Gray);
                    }
                    else
                    {
                        m_aQuadHero[i, j].SetColor(Color.White);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the shared choice from CGame, not the cached m_ui32HeroIndex.
        /// </summary>
        public int GetHeroChosen(int a_iPlayerIndex)
        {
            return (int)CGame.m_aeHeroIndex[a_iPlayerIndex];
        }

        /// <summary>
        /// Applies a hero choice from outside the input loop. It is ignored for unoccupied slots or
        /// an unchanged hero. Otherwise it follows Update's order: hide the old quad, store the
        /// choice in the shared and cached indexes, show the new quad, move the cursor, and restart
        /// the selection animation.
        /// </summary>
        public void SetHeroChosen(int a_iPlayerIndex, int a_iHeroIndex)
        {
            if ((a_iPlayerIndex < CGame.m_ui32NbPlayers) && (a_iHeroIndex != (int)m_ui32HeroIndex[a_iPlayerIndex]))
            {
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);

                m_aQuadHero[m_ui32HeroIndex[a_iPlayerIndex], a_iPlayerIndex].SetVisibility(false);

                CGame.m_aeHeroIndex[a_iPlayerIndex] = (EHero)a_iHeroIndex;
                m_ui32HeroIndex[a_iPlayerIndex] = (uint)CGame.m_aeHeroIndex[a_iPlayerIndex];

                m_aQuadHero[m_ui32HeroIndex[a_iPlayerIndex], a_iPlayerIndex].SetVisibility(true);
                m_aHeroDesc[a_iPlayerIndex].SetVisible(!m_bIsReady[a_iPlayerIndex]);
                m_aQuadHeroSelected[a_iPlayerIndex].SetPosition(new Vector2(-0.3f + 0.2f * (m_ui32HeroIndex[a_iPlayerIndex] % 4)
                                                                    , -0.3f - 0.3f * (m_ui32HeroIndex[a_iPlayerIndex] / 4)));

                m_aHeroSelectedAnimation[m_ui32HeroIndex[a_iPlayerIndex], a_iPlayerIndex].StartAnimation(m_aQuadHero[m_ui32HeroIndex[a_iPlayerIndex], a_iPlayerIndex]);
            }
        }

        /// <summary>
        /// Reports whether the slot has confirmed.
        /// </summary>
        public bool IsHeroValidation(int a_iPlayerIndex)
        {
            return m_bIsReady[a_iPlayerIndex];
        }

        /// <summary>
        /// Sets a slot's ready state from outside the input loop, with no effect for unoccupied
        /// slots or an unchanged value. It plays the accept or wrong sound, toggles the ready label
        /// and description, and switches the large quad between the ready and selection animations.
        /// </summary>
        public void SetHeroValidation(int a_iPlayerIndex, bool a_bValid)
        {
            if ((a_iPlayerIndex < CGame.m_ui32NbPlayers) && (m_bIsReady[a_iPlayerIndex] != a_bValid))
            {
                m_bIsReady[a_iPlayerIndex] = a_bValid;

                if (a_bValid)
                {
                    CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                    m_aQuadPlayerReady[a_iPlayerIndex].SetVisibility(true);
                    m_aHeroDesc[a_iPlayerIndex].SetVisible(false);
                    m_aHeroReadyAnimation[m_ui32HeroIndex[a_iPlayerIndex], a_iPlayerIndex].StartAnimation(m_aQuadHero[m_ui32HeroIndex[a_iPlayerIndex], a_iPlayerIndex]);
                }
                else
                {
                    CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_WRONG);
                    m_aQuadPlayerReady[a_iPlayerIndex].SetVisibility(false);
                    m_aHeroDesc[a_iPlayerIndex].SetVisible(true);
                    m_aHeroSelectedAnimation[m_ui32HeroIndex[a_iPlayerIndex], a_iPlayerIndex].StartAnimation(m_aQuadHero[m_ui32HeroIndex[a_iPlayerIndex], a_iPlayerIndex]);
                }
            }
        }
    }
}
