/*
 * Runs the game's start menu. Enter resets leftover game state, then builds a title panel holding
 * six buttons in a zigzag column and a set of decorative quads; Exit unloads the panel, the sound
 * and the quads it created. Each frame Update refreshes the trial-mode layout, moves the highlight
 * with up/down input from any of four pads, and on accept either returns another entry of
 * CMenuStateMachine.m_aStates or stays put with an error sound. UpdateAnimatedQuad then drives a
 * looping day/night cycle (sky shade, sun arc, fading stars, shooting stars) plus a bird, two
 * crabs and a bouncing ball. UpdateSelection also startles the bird, so selection and animation
 * share the bird fields.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using SoulEngine.Graphic;
using SoulEngine.Tools;
using SoulEngine.Game;
using SoulEngine.Core;
using SoulEngine.Services;

namespace MadVolley
{
    public class CMenuStateStart : CMenuState
    {
        /// <summary>
        /// The declared order is the highlight order. UpdateSelection moves by adding or
        /// subtracting 1 and wraps with SELECTION_NUMBER (6), so inserting or reordering values
        /// changes navigation. SELECTION_BUY is last and is reached by moving only in trial mode.
        /// </summary>
        protected enum ESelectionIndex
        {
            SELECTION_LOCAL_GAME = 0,
            SELECTION_XBOX_LIVE,
            SELECTION_MINI_GAMES,
            SELECTION_STATS,
            SELECTION_OPTIONS,
            SELECTION_BUY,
            SELECTION_NUMBER
        }

        #region PRIVATE_VARIABLES

        protected const int NB_CRABS = 2;
        /// <summary>
        /// Positions are in view units: the full-screen title panel sits at the origin with size 2,
        /// and Y grows upward. POSED_POS is the perch. FLY_POS1 lies above the view and FLY_POS2
        /// right of it; both are exits. START_POS, left of the view, is where the bird reappears
        /// before flying back to the perch.
        /// </summary>
        protected Vector2 POSED_POS = new Vector2(0.2f, 0.54f);
        protected Vector2 FLY_POS1 = new Vector2(0.75f, 1.2f);
        protected Vector2 FLY_POS2 = new Vector2(1.2f, 0.9f);
        protected Vector2 START_POS = new Vector2(-1.1f, 0.9f);
        /// <summary>
        /// Floor for the ball's height. On reaching it the ball is clamped here and relaunched
        /// upward.
        /// </summary>
        protected const float BALL_MIN_Y = -0.45f;
        protected CRenderable2DQuad[] m_aQuadCrab = new CRenderable2DQuad[NB_CRABS];
        protected Vector2[] m_av2CrabPos = new Vector2[NB_CRABS];
        /// <summary>
        /// Per-crab current and target horizontal speeds plus a countdown. A crab's timer only runs
        /// while its speed equals its target, and expiry toggles the target between zero and a
        /// random cruising speed.
        /// </summary>
        protected float[] m_afCrabSpeed = new float[NB_CRABS];
        protected float[] m_afCrabTargetSpeed = new float[NB_CRABS];
        protected float[] m_afCrabTimer = new float[NB_CRABS];
        protected const int STAR_NUMBER = 10;
        /// <summary>
        /// Fixed star positions, paired by index. Both arrays need STAR_NUMBER entries, since Enter
        /// and UpdateAnimatedQuad read indices 0 to 9.
        /// </summary>
        protected float[] STAR_POS_X = new float[] { -0.9f, -0.77f, -0.54f, -0.28f, -0.2f, 0.1f, 0.2f, 0.45f, 0.7f, 0.82f };
        protected float[] STAR_POS_Y = new float[] { 0.75f, 0.63f, 0.7f, 0.92f, 0.59f, 0.64f, 0.9f, 0.95f, 0.88f, 0.7f };
        protected CRenderable2DQuad[] m_aStars = new CRenderable2DQuad[STAR_NUMBER];

        /// <summary>
        /// Day/night phase in radians, kept in (-1.57, 1.57] by UpdateAnimatedQuad. Phase 0 is the
        /// darkest sky and the ends are the brightest. Being static, it is shared by every instance
        /// and is not reset by Enter, so the cycle resumes where it stood when the menu is entered
        /// again.
        /// </summary>
        protected static float m_fColorTimer = 0.8f;

        protected CUIPanel m_PanelTitle;
        protected CUIButton m_ButtonLocalGame;
        protected CUIButton m_ButtonOptions;
        protected CUIButton m_ButtonXBoxLive;
        protected CUIButton m_ButtonStats;
        protected CUIButton m_ButtonMiniGames;
        protected CUIButton m_ButtonBuyGame;

        /// <summary>
        /// Highlighted entry. Its value selects both the button drawn in the over state and the
        /// branch taken on accept.
        /// </summary>
        protected ESelectionIndex m_eCurrentSelection;

        protected CRenderable2DQuad m_QuadLandscape;

        protected CRenderable2DQuad m_QuadName;

        protected CRenderable2DQuad m_QuadSun;
        protected CRenderable2DQuad m_QuadBird;
        /// <summary>
        /// Bird motion state. The bird is at rest whenever target equals position, and then
        /// m_fBirdTimer counts down to its next flight. m_bBirdPosed turns true on arriving at
        /// POSED_POS and false only when the next flight ends, so it stays true during a flight
        /// away from the perch.
        /// </summary>
        protected Vector2 m_v2BirdPos;
        protected Vector2 m_v2BirdTarget;
        protected bool m_bBirdPosed;
        protected float m_fBirdTimer;
        protected float m_fBirdSpeed;

        protected CRenderable2DQuad m_QuadHero;
        protected CTextureAnimation m_HeroAnimation;

        protected CRenderable2DQuad m_QuadBall;
        /// <summary>
        /// Ball height and vertical speed, integrated each frame with a gravity of 2 units per
        /// second squared.
        /// </summary>
        protected float m_fBallY;
        protected float m_fBallSpeed;
        protected CSoundInstance m_SoundHit;

        /// <summary>
        /// Pad whose accept press was last detected by CheckInputAccept. Update maps it to player
        /// slot 0 before changing state.
        /// </summary>
        protected PlayerIndex m_FirstPlayerIndex;

        protected CFallingStar m_FallingStar;
        protected float m_fStarTimer;

        /// <summary>
        /// Set when accepting the Live entry opened the sign-in guide. The next frame with the
        /// Guide closed then replays the accept logic without a new press.
        /// </summary>
        protected bool m_bAcceptRequested;

        #endregion PRIVATE_VARIABLES

        /// <summary>
        /// Resets leftover game state first: level content, turbo, time scale, and a full reset
        /// when flagged. It then creates every visual of the menu. Each Create2DQuad result here
        /// has a matching Unload in Exit.
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            CContentManager contentMgr = CGame.m_ContentManager;

            //unload any ingame content
#pragma warning disable
            CGame.m_LevelContent.Unload();

            //reset turbo mode in case player cut the menu which was launched in turbo mode above
            CGame.m_GameMgr.GetGameConfig().SetTurbo(false);

            //update time scale
            CGame.m_TimeManager.m_fGlobalTimeScale = 1.0f;

            if (CGame.m_bNeedGameReset)
            {
                CGame.ResetGame();
            }

            // The highlight starts on the first entry whatever was selected when the menu was last
            // left.
            m_eCurrentSelection = ESelectionIndex.SELECTION_LOCAL_GAME;

            //Title
            Vector2 v2Pos = new Vector2(0.0f, 0.0f);
            Vector2 v2Size = new Vector2(2.0f, 2.0f);

            m_PanelTitle = new CUIPanel(contentMgr.GetMenuTexture(EMenuTexture.StartBkg));
            m_PanelTitle.SetPosition(v2Pos);
            m_PanelTitle.SetSize(v2Size);
            m_PanelTitle.SetVisible(true);

            m_QuadLandscape = CGraphicManager.GetInstance().Create2DQuad(v2Pos, v2Size, contentMgr.GetMenuTexture(EMenuTexture.StartDecors));
            m_QuadLandscape.SetLayerDepth(0.8f);
            m_QuadLandscape.SetVisibility(true);

            v2Pos = new Vector2(0.0f, 0.76f);
            // Heights are multiplied by CGame.GetScreenRatio() while widths are not, here and for
            // the other quads, so each quad's side ratio follows the screen ratio.
            v2Size = new Vector2(1.0f, 0.1433f * CGame.GetScreenRatio());
            m_QuadName = CGraphicManager.GetInstance().Create2DQuad(v2Pos, v2Size, contentMgr.GetMenuTexture(EMenuTexture.StartName));
            m_QuadName.SetLayerDepth(0.2f);
            m_QuadName.SetVisibility(true);

            //Options buttons
            float fX = 0.05f;
            float fX2 = -fX;
            float fY = 0.0f;
            float fSpace = 0.25f;
            // Trial mode adds the Buy button, so the vertical gap shrinks from 0.25 to 0.23 to fit
            // six buttons. UpdateTrialMode repeats this spacing every frame.
            if (CGame.GetIsTrialMode()) fSpace = 0.23f;

            // Buttons hang from (0, 0.45); each next one is fSpace lower and shifted alternately
            // by fX or fX2, giving a zigzag. With fSpace 0.25, Live sits at (-0.05, 0.20), Mini
            // Games at (0.05, -0.05), Stats at (-0.05, -0.30), Options at (0.05, -0.55) and Buy at
            // (-0.05, -0.80).
            v2Pos = new Vector2(0.0f, 0.45f);
            v2Size = new Vector2(0.6f, 0.16f);

            // Each button takes the over texture for both of its last two states. It is added to
            // m_PanelTitle, which Update advances each frame and Exit unloads.
            m_ButtonLocalGame = new CUIButton(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),
                 CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver), CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));

            m_ButtonLocalGame.SetPosition(v2Pos);
            m_ButtonLocalGame.SetSize(v2Size);
            m_ButtonLocalGame.SetColor(Color.Black);
            m_ButtonLocalGame.SetVisible(true);
            m_ButtonLocalGame.SetText(CLocalization.GetLocText(ELocText.StartLocalGame));
            m_ButtonLocalGame.SetState(EButtonState.BUTTON_STATE_NORMAL);
            m_PanelTitle.AddObject(m_ButtonLocalGame);

            //------------------------
            fY += fSpace;

            m_ButtonXBoxLive = new CUIButton(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),
                 CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver), CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));

            m_ButtonXBoxLive.SetPosition(v2Pos - new Vector2(fX, fY));
            m_ButtonXBoxLive.SetSize(v2Size);
            m_ButtonXBoxLive.SetColor(Color.Black);
            m_ButtonXBoxLive.SetVisible(true);
            m_ButtonXBoxLive.SetText(CLocalization.GetLocText(ELocText.StartLive));
            m_ButtonXBoxLive.SetState(EButtonState.BUTTON_STATE_NORMAL);
            m_PanelTitle.AddObject(m_ButtonXBoxLive);

            //------------------------
            fY += fSpace;

            m_ButtonMiniGames = new CUIButton(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),
                 CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver), CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));

            m_ButtonMiniGames.SetPosition(v2Pos - new Vector2(fX2, fY));
            m_ButtonMiniGames.SetSize(v2Size);
            m_ButtonMiniGames.SetColor(Color.Black);
            m_ButtonMiniGames.SetVisible(true);
            m_ButtonMiniGames.SetText(CLocalization.GetLocText(ELocText.StartMiniGame));
            m_ButtonMiniGames.SetState(EButtonState.BUTTON_STATE_NORMAL);
            m_PanelTitle.AddObject(m_ButtonMiniGames);

            //------------------------
            fY += fSpace;

            m_ButtonStats = new CUIButton(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),
                 CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver), CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));

            m_ButtonStats.SetPosition(v2Pos - new Vector2(fX, fY));
            m_ButtonStats.SetSize(v2Size);
            m_ButtonStats.SetColor(Color.Black);
            m_ButtonStats.SetVisible(true);
            m_ButtonStats.SetText(CLocalization.GetLocText(ELocText.StartStats));
            m_ButtonStats.SetState(EButtonState.BUTTON_STATE_NORMAL);
            m_PanelTitle.AddObject(m_ButtonStats);

            //------------------------
            fY += fSpace;

            m_ButtonOptions = new CUIButton(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),
                 CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver), CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));

            m_ButtonOptions.SetPosition(v2Pos - new Vector2(fX2, fY));
            m_ButtonOptions.SetSize(v2Size);
            m_ButtonOptions.SetColor(Color.Black);
            m_ButtonOptions.SetVisible(true);
            m_ButtonOptions.SetText(CLocalization.GetLocText(ELocText.StartOptions));
            m_ButtonOptions.SetState(EButtonState.BUTTON_STATE_NORMAL);
            m_PanelTitle.AddObject(m_ButtonOptions);

            //------------------------
            fY += fSpace;

            m_ButtonBuyGame = new CUIButton(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),
                 CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver), CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));

            m_ButtonBuyGame.SetPosition(v2Pos - new Vector2(fX, fY));
            m_ButtonBuyGame.SetSize(v2Size);
            m_ButtonBuyGame.SetColor(Color.Black);
            m_ButtonBuyGame.SetVisible(true);
            m_ButtonBuyGame.SetText(CLocalization.GetLocText(ELocText.BuyGame));
            m_ButtonBuyGame.SetState(EButtonState.BUTTON_STATE_NORMAL);
            m_PanelTitle.AddObject(m_ButtonBuyGame);

            //Sky display
            CGame.m_GraphicManager.SetColorClear(Color.Black);

            //Accept
            CMenuStateMachine.DisplayAcceptBlack();

            //Sun
            v2Pos.X = -0.7f;
            // Start position only; UpdateAnimatedQuad repositions the sun from the first frame.
            v2Pos.Y = 0.7f;
            v2Size.X = 0.3f;
            v2Size.Y = 0.3f * CGame.GetScreenRatio();
            m_QuadSun = CGraphicManager.GetInstance().Create2DQuad(v2Pos, v2Size, contentMgr.GetMenuTexture(EMenuTexture.StartSun));
            m_QuadSun.SetLayerDepth(0.95f);
            m_QuadSun.SetVisibility(true);

            //Bird
            m_v2BirdPos = POSED_POS;
            // The bird starts at rest on the perch with a 10-second wait before its first flight.
            m_v2BirdTarget = m_v2BirdPos;
            m_bBirdPosed = true;
            m_fBirdTimer = 10.0f;
            m_fBirdSpeed = 0.2f;

            v2Size.X = 0.1f;
            v2Size.Y = 0.037f * CGame.GetScreenRatio();
            m_QuadBird = CGraphicManager.GetInstance().Create2DQuad(m_v2BirdPos, v2Size, contentMgr.GetMenuTexture(EMenuTexture.StartBird));
            m_QuadBird.SetLayerDepth(0.4f);
            m_QuadBird.SetVisibility(true);

            //Crabs
            v2Size.Y = 0.085f * CGame.GetScreenRatio();
            for (int i = 0; i < NB_CRABS; ++i)
            {
                // Crabs start spread evenly over the width; with two crabs, X is -0.9 and 0.1.
                // Speed 0 with target 0.1 makes both accelerate at once, so m_afCrabTimer is not
                // read until they reach cruising speed.
                m_av2CrabPos[i].X = -0.9f + i * (2.0f / (float)NB_CRABS);
                m_av2CrabPos[i].Y = -0.9f;
                m_afCrabSpeed[i] = 0.0f;
                m_afCrabTargetSpeed[i] = 0.1f;
                m_aQuadCrab[i] = CGraphicManager.GetInstance().Create2DQuad(m_av2CrabPos[i], v2Size, contentMgr.GetMenuTexture(EMenuTexture.StartCrab));
                m_aQuadCrab[i].SetLayerDepth(0.6f);
                m_aQuadCrab[i].SetVisibility(true);
                m_aQuadCrab[i].SetAngle(-0.6f);
            }

            //Hero
            v2Size.X = 0.15f;
            v2Size.Y = 0.15f * CGame.GetScreenRatio();
            v2Pos.X = -0.7f;
            v2Pos.Y = -0.6f;
            // The hero stands at (-0.7, -0.69), the same X at which UpdateAnimatedQuad keeps the
            // ball bouncing above it.
            v2Pos.Y = v2Pos.Y - 0.09f;
            int iChar = 0;
            Texture2D texHero = CGame.m_ContentManager.GetHeroTexture((EHero)iChar);
            m_QuadHero = CGraphicManager.GetInstance().Create2DQuad(v2Pos, v2Size, texHero);
            m_QuadHero.SetVisibility(true);
            m_QuadHero.SetLayerDepth(0.7f);
            float fDuration = 1.0f;
            m_HeroAnimation = new CTextureAnimation();
            m_HeroAnimation.CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_BLOBBY, EHeroAnim.Static), 24, fDuration, 5);
            m_HeroAnimation.StartAnimation(m_QuadHero);

            //Ball
            m_fBallSpeed = 0.0f;
            // The ball starts at rest at height 0 and simply drops until its first bounce at
            // BALL_MIN_Y.
            m_fBallY = -0.0f;
            v2Size.X = 0.08f;
            v2Size.Y = 0.08f * CGame.GetScreenRatio();
            v2Pos.X = -0.7f;
            v2Pos.Y = m_fBallY;
            texHero = CGame.m_ContentManager.GetBallTexture(EBallType.Normal);
            m_QuadBall = CGraphicManager.GetInstance().Create2DQuad(v2Pos, v2Size, texHero);
            m_QuadBall.SetVisibility(true);
            m_QuadBall.SetLayerDepth(0.7f);

            // One hit sound instance is reused for every bounce; Exit unloads it.
            m_SoundHit = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.HitBall12D), null);
            m_SoundHit.SetVolume(0.05f);
            m_SoundHit.SetPitch(0.5f);

            CProfileManager.UpdatePresenceMode(PresenceMode.MainMenu);

            //Stars
            Texture2D pStarTexture = contentMgr.GetMenuTexture(EMenuTexture.StartStar);
            v2Size.X = 0.06f;
            v2Size.Y = 0.06f * CGame.GetScreenRatio();
            // Stars are created fully visible; UpdateAnimatedQuad sets their alpha from the first
            // frame.
            for (int i = 0; i < STAR_NUMBER; ++i)
            {
                v2Pos.X = STAR_POS_X[i];
                v2Pos.Y = STAR_POS_Y[i];
                m_aStars[i] = CGraphicManager.GetInstance().Create2DQuad(v2Pos, v2Size, pStarTexture);
                m_aStars[i].SetVisibility(true);
                m_aStars[i].SetLayerDepth(0.7f);
            }

            // The falling star stays idle until UpdateAnimatedQuad launches it. With m_fStarTimer
            // at 0, the first launch happens as soon as the phase enters the launch window.
            m_FallingStar = new CFallingStar();
            m_FallingStar.Initialize2D("Sprites/FX/FallingStar", "Sprites/FX/FallingStar", 1.0f, 0.9f, CGame.GetScreenRatio());
            m_fStarTimer = 0.0f;

            // Any network session is ended whenever the start menu is entered.
            CNetworkManager.GetInstance().KillSession();

            CMenuSoundManager.GetInstance().PlayMusic();

            CMenuStateMachine.HidePlayerNumber();
        }

        /// <summary>
        /// Per frame: refresh the trial layout, move the highlight, handle accept, then animate. A
        /// validated accept returns early, so that frame skips the panel and animation updates;
        /// otherwise the result of base.Update is returned.
        /// </summary>
        public override CState Update(CTimeManager a_Time)
        {
            CInputManager inputMgr = CGame.m_InputManager;

            UpdateTrialMode();

            //Update color selection
            switch (m_eCurrentSelection)
            {
                // The old entry is reset to normal before UpdateSelection may change
                // m_eCurrentSelection, and the new one is set to over afterwards, so the highlight
                // follows the selection without a stale over state.
                case ESelectionIndex.SELECTION_LOCAL_GAME: m_ButtonLocalGame.SetState(EButtonState.BUTTON_STATE_NORMAL); break;
                case ESelectionIndex.SELECTION_OPTIONS: m_ButtonOptions.SetState(EButtonState.BUTTON_STATE_NORMAL); break;
                case ESelectionIndex.SELECTION_XBOX_LIVE: m_ButtonXBoxLive.SetState(EButtonState.BUTTON_STATE_NORMAL); break;
                case ESelectionIndex.SELECTION_STATS: m_ButtonStats.SetState(EButtonState.BUTTON_STATE_NORMAL); break;
                case ESelectionIndex.SELECTION_MINI_GAMES: m_ButtonMiniGames.SetState(EButtonState.BUTTON_STATE_NORMAL); break;
                case ESelectionIndex.SELECTION_BUY: m_ButtonBuyGame.SetState(EButtonState.BUTTON_STATE_NORMAL); break;
            }

            // Input is ignored while the system Guide overlay is open, both here and for accept
            // below.
            if (!Guide.IsVisible)
                UpdateSelection();

            //Update color selection
            switch (m_eCurrentSelection)
            {
                case ESelectionIndex.SELECTION_LOCAL_GAME: m_ButtonLocalGame.SetState(EButtonState.BUTTON_STATE_OVER); break;
                case ESelectionIndex.SELECTION_OPTIONS: m_ButtonOptions.SetState(EButtonState.BUTTON_STATE_OVER); break;
                case ESelectionIndex.SELECTION_XBOX_LIVE: m_ButtonXBoxLive.SetState(EButtonState.BUTTON_STATE_OVER); break;
                case ESelectionIndex.SELECTION_STATS: m_ButtonStats.SetState(EButtonState.BUTTON_STATE_OVER); break;
                case ESelectionIndex.SELECTION_MINI_GAMES: m_ButtonMiniGames.SetState(EButtonState.BUTTON_STATE_OVER); break;
                case ESelectionIndex.SELECTION_BUY: m_ButtonBuyGame.SetState(EButtonState.BUTTON_STATE_OVER); break;
            }

            if (!Guide.IsVisible)
            {
                // A pending m_bAcceptRequested replays accept on the first frame the Guide is
                // closed again, with the stored m_FirstPlayerIndex.
                if (CheckInputAccept() || m_bAcceptRequested)
                {
                    bool bValidated = false;
                    // Default index 1 is used by the Buy entry, which sets no index of its own.
                    // The other entries pick their index into m_aStates below.
                    int iNextState = 1;
                    switch (m_eCurrentSelection)
                    {
                        case ESelectionIndex.SELECTION_LOCAL_GAME:
                            bValidated = !m_ButtonLocalGame.GetDisabled();
                            CGame.m_GameMgr.GetGameConfig().SetGameModeIndex(EGameModeIndex.GAME_MODE_QUICK);
                            iNextState = 18; break;
                        case ESelectionIndex.SELECTION_OPTIONS:
                            bValidated = !m_ButtonOptions.GetDisabled();
                            iNextState = 20; break;
                        case ESelectionIndex.SELECTION_XBOX_LIVE:
                            if (!m_ButtonXBoxLive.GetDisabled())
                            {
                                //set the player index to force Guide to ask Profile authorisation
                                CProfileManager.SetPlayerIndex(0, m_FirstPlayerIndex);
                                // Slot 0 gets the pad that pressed accept, and that pad's own slot
                                // gets PlayerIndex.One. For pad Three, slot 0 holds Three and slot
                                // 2 holds One; for pad One, both writes land on slot 0. The
                                // mapping must be written before GetSignedInPlayer(0) is asked.
                                CProfileManager.SetPlayerIndex((int)m_FirstPlayerIndex, PlayerIndex.One);

                                // Sign-in takes two steps. The first accept with no signed-in
                                // player opens the sign-in guide and sets m_bAcceptRequested. The
                                // replay after the guide closes either finds a player and goes on,
                                // or, still finding none, clears the flag and stops with the wrong
                                // sound.
                                if (CProfileManager.GetSignedInPlayer(0) == null)
                                {
                                    if (m_bAcceptRequested == false)
                                    {
                                        Guide.ShowSignIn(1, true);
                                        bValidated = false;
                                        m_bAcceptRequested = true;
                                    }
                                    else
                                    {
                                        bValidated = false;
                                        m_bAcceptRequested = false;
                                    }
                                }
                                else if (!CProfileManager.GetSignedInPlayer(0).Privileges.AllowOnlineSessions)
                                {
                                    // A signed-in player without the online-session privilege gets
                                    // a message box and no state change.
                                    Guide.BeginShowMessageBox(CLocalization.GetLocText(ELocText.MessageGoldTitle), CLocalization.GetLocText(ELocText.MessageGoldMsg),
                                                    new string[] { "OK" }, 0, MessageBoxIcon.Alert, null, null);
                                    bValidated = false;
                                    m_bAcceptRequested = false;
                                }
                                else
                                {
                                    // This repeats the disabled check already passed above, so
                                    // bValidated is true here.
                                    bValidated = !m_ButtonXBoxLive.GetDisabled();
                                    CGame.m_GameMgr.GetGameConfig().SetGameModeIndex(EGameModeIndex.GAME_MODE_XBOX_LIVE);
                                    iNextState = 12;
                                    m_bAcceptRequested = false;
                                }
                            }
                            break;
                        case ESelectionIndex.SELECTION_STATS:
                            bValidated = !m_ButtonStats.GetDisabled();
                            iNextState = 13; break;
                        case ESelectionIndex.SELECTION_MINI_GAMES:
                            bValidated = !m_ButtonMiniGames.GetDisabled();
                            CGame.m_GameMgr.GetGameConfig().SetGameModeIndex(EGameModeIndex.GAME_MODE_MINI_GAMES);
                            iNextState = 15; break;
                        case ESelectionIndex.SELECTION_BUY:
                            // Buy uses the same slot mapping, then looks up the signed-in gamer
                            // for slot 0's pad. A result of -1 means nobody is signed in, and it
                            // short-circuits before Gamer.SignedInGamers is indexed.
                            CProfileManager.SetPlayerIndex(0, m_FirstPlayerIndex);
                            CProfileManager.SetPlayerIndex((int)m_FirstPlayerIndex, PlayerIndex.One);

                            PlayerIndex playerIndex = CProfileManager.GetPlayerIndex(0);
                            int iPlayerSignedIndex = CProfileManager.GetPlayerSignedInIndex(playerIndex);
                            if (iPlayerSignedIndex != -1 && Gamer.SignedInGamers[iPlayerSignedIndex].Privileges.AllowPurchaseContent)
                            {
                                // Opening the marketplace counts as validated, so m_aStates[1] is
                                // returned.
                                Guide.ShowMarketplace(playerIndex);
                                bValidated = true;
                            }
                            else
                            {
                                Guide.BeginShowMessageBox(CLocalization.GetLocText(ELocText.MessageImpossibleBuyTitle), CLocalization.GetLocText(ELocText.MessageImpossibleBuyMsg),
                                                new string[] { "OK" }, 0, MessageBoxIcon.Alert, null, null);
                                bValidated = false;
                            }
                            break;
                    }

                    // The slot mapping is written again for every validated entry, including those
                    // that did not set it above.
                    if (bValidated)
                    {
                        //Store Gamer connected with this profile as first player
                        CProfileManager.SetPlayerIndex(0, this.m_FirstPlayerIndex);
                        CProfileManager.SetPlayerIndex((int)this.m_FirstPlayerIndex, PlayerIndex.One);

                        CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);

                        return CMenuStateMachine.m_aStates[iNextState];
                    }
                    else
                    {
                        // The wrong sound plays for every accept that is not validated, including
                        // the frame that opens the sign-in guide.
                        CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_WRONG);
                    }
                }
            }
            //Update animation
            m_PanelTitle.Update(a_Time.m_fRealDeltaTime);
            // The panel and scene animate with m_fRealDeltaTime, the same delta used by every step
            // of UpdateAnimatedQuad.
            UpdateAnimatedQuad(a_Time);

            return base.Update(a_Time);
        }

        /// <summary>
        /// Advances every decorative element by one frame. All sky effects read m_fColorTimer: the
        /// sun shows only outside (-0.9, 0.6), the stars only inside it, and shooting stars start
        /// only inside (-0.8, 0.4), so the sun and the night effects never overlap. The bird, crabs
        /// and ball each run their own independent state machine.
        /// </summary>
        public void UpdateAnimatedQuad(CTimeManager a_Time)
        {
            //Sun & sky
            m_fColorTimer += a_Time.m_fRealDeltaTime * 0.1f;
            // The phase advances 0.1 radian per second and jumps from just above 1.57 to about
            // -1.57. Cosine is near 0 at both ends, so the sky shade barely changes at the jump. A
            // full cycle takes about 31.4 seconds.
            if (m_fColorTimer > 1.57)
                m_fColorTimer -= 3.14f;

            Color SkyColor = Color.White;
            // Grey level is 150 - 150*cos(phase): 0 (black) at phase 0, about 45 at the starting
            // phase 0.8, and about 150 at either end.
            SkyColor.R = (byte)(150.0 - 150.0 * Math.Cos(m_fColorTimer));
            SkyColor.G = SkyColor.R;
            SkyColor.B = SkyColor.R;
            CGame.m_GraphicManager.SetColorClear(SkyColor);

            Vector2 v2SunPos = Vector2.Zero;
            float fX = 0.0f;
            // The two branches make one continuous sweep. For phase 0.6 to 1.57, X runs from -1.3
            // to about 0.25; after the wrap, for -1.57 to -0.9, X continues from 0.252 to about
            // 1.37.
            if (m_fColorTimer > 0.6f)
            {
                fX = -1.3f + 1.6f * (m_fColorTimer - 0.6f);
                v2SunPos.X = fX;
            }
            else if (m_fColorTimer < -0.9f)
            {
                fX = 0.252f + (m_fColorTimer + 1.57f) / 0.6f;
                v2SunPos.X = fX;
            }
            else { v2SunPos.X = -2.0f; v2SunPos.Y = -2.0f; }
            // The arc peaks at 0.9 when X is 0 and drops to about 0.7 at X of ±1. In the hidden
            // case fX stays 0, so Y is recomputed to 0.9 while X stays at -2, outside the view.
            v2SunPos.Y = 0.7f + 0.2f * (float)Math.Cos(1.57f * fX);
            m_QuadSun.SetPosition(v2SunPos);

            //Bird
            if (m_v2BirdTarget != m_v2BirdPos)
            {
                //Trajectory in a straight line
                Vector2 v2FlyPos = m_v2BirdTarget;
                // The aim point slides as the bird progresses. Flying back to the perch
                // (m_bBirdPosed false), the aim keeps the target X and takes a Y that moves from
                // START_POS.Y toward POSED_POS.Y as X closes in, so the bird flies level and then
                // descends.
                if (m_bBirdPosed == false)
                {
                    float fDeltaX = m_v2BirdTarget.X - START_POS.X;
                    float fDeltaMax = m_v2BirdTarget.X - m_v2BirdPos.X;
                    v2FlyPos.Y = m_v2BirdTarget.Y + fDeltaMax * (START_POS.Y - m_v2BirdTarget.Y) / fDeltaX;
                }
                else
                {
                    // Leaving the perch, the aim keeps the target Y and takes an X tied to the
                    // bird's height. Toward FLY_POS2, the aim at the perch is (0.2, 0.9), straight
                    // up. At Y 0.72, halfway, aim X is 1.2 + 0.5*(0.2 - 1.2) = 0.7, so the climb
                    // bends toward (1.2, 0.9).
                    float fDeltaY = m_v2BirdTarget.Y - POSED_POS.Y;
                    float fDeltaMax = m_v2BirdTarget.Y - m_v2BirdPos.Y;
                    v2FlyPos.X = m_v2BirdTarget.X + fDeltaMax * (POSED_POS.X - m_v2BirdTarget.X) / fDeltaY;
                }

                Vector2 v2MoveDir = v2FlyPos - m_v2BirdPos;
                float fMoveDistance = v2MoveDir.Length();
                // More than 0.2 from the aim, speed ramps up by 2 per second to 0.8, but a higher
                // speed such as the 1.2 set by UpdateSelection is kept. Closer in, speed becomes
                // 0.2 + 3*distance (0.5 at a distance of 0.1), so the bird eases in.
                if (fMoveDistance > 0.2f)
                {
                    if (m_fBirdSpeed < 0.8f)
                    {
                        m_fBirdSpeed += a_Time.m_fRealDeltaTime * 2.0f;
                        if (m_fBirdSpeed > 0.8f)
                            m_fBirdSpeed = 0.8f;
                    }
                }
                else
                    m_fBirdSpeed = 0.2f + fMoveDistance * 3.0f;

                float fMoveThis = a_Time.m_fRealDeltaTime * m_fBirdSpeed;
                // The bird arrives when this frame's step would overshoot. Leaving the perch
                // switches to the return leg by jumping straight to START_POS with a 6-second
                // wait; reaching the perch starts a 10-second rest. Position is snapped to the
                // target so the exact equality test sees the bird at rest.
                if (fMoveDistance < fMoveThis)
                {
                    if (m_bBirdPosed == true)
                    {
                        m_bBirdPosed = false;
                        m_v2BirdTarget = START_POS;
                        m_fBirdTimer = 6f;
                    }
                    else
                    {
                        m_bBirdPosed = true;
                        m_fBirdTimer = 10.0f;
                    }

                    m_v2BirdPos = m_v2BirdTarget;
                    m_fBirdSpeed = 0.2f;
                }
                else
                {
                    v2MoveDir /= fMoveDistance;
                    m_v2BirdPos += v2MoveDir * fMoveThis;
                }
                m_QuadBird.SetPosition(m_v2BirdPos);
            }
            else
            {
                // At rest, once the timer runs out, a perched bird heads for FLY_POS2 and a bird
                // waiting at START_POS heads back to POSED_POS.
                m_fBirdTimer -= a_Time.m_fRealDeltaTime;
                if (m_fBirdTimer <= 0.0f)
                {
                    if (m_bBirdPosed == true)
                        m_v2BirdTarget = FLY_POS2;
                    else
                        m_v2BirdTarget = POSED_POS;
                }
            }

            //Crabs
            for (int i = 0; i < NB_CRABS; ++i)
            {
                // Each crab cycles through cruise, brake and pause. Timer expiry at equal speeds
                // toggles the target; the speed then moves toward it by 0.5 per second squared.
                // Reaching the target sets the next timer, 4 * CRandom.GetRandom() after speeding
                // up. The speed is snapped to the target there, so this float equality holds.
                if (m_afCrabSpeed[i] == m_afCrabTargetSpeed[i])
                {
                    m_afCrabTimer[i] -= a_Time.m_fRealDeltaTime;
                    if (m_afCrabTimer[i] <= 0.0f)
                    {
                        // A stopped crab gets a new random cruising speed; a moving one gets a
                        // target of 0.
                        if (m_afCrabTargetSpeed[i] == 0.0f)
                        { m_afCrabTargetSpeed[i] = 0.05f + CRandom.GetRandom() * 0.1f; }
                        else
                        { m_afCrabTargetSpeed[i] = 0.0f; }
                    }
                }
                else if (m_afCrabSpeed[i] < m_afCrabTargetSpeed[i])
                {
                    m_afCrabSpeed[i] += a_Time.m_fRealDeltaTime * 0.5f;
                    if (m_afCrabSpeed[i] > m_afCrabTargetSpeed[i])
                    {
                        m_afCrabSpeed[i] = m_afCrabTargetSpeed[i];
                        m_afCrabTimer[i] = CRandom.GetRandom() * 4;
                    }
                }
                else
                {
                    m_afCrabSpeed[i] -= a_Time.m_fRealDeltaTime * 0.5f;
                    if (m_afCrabSpeed[i] < m_afCrabTargetSpeed[i])
                    {
                        m_afCrabSpeed[i] = m_afCrabTargetSpeed[i];

                        //Wait before next crab move if the next is near
                        float fDeltaX = 3.0f;
                        // The neighbour lookup pairs crab 1 with crab 0 and any other crab with
                        // i+1, so with NB_CRABS at 2 each crab checks the other.
                        if (i == 1)
                        {
                            fDeltaX = m_av2CrabPos[0].X;
                        }
                        else
                        {
                            fDeltaX = m_av2CrabPos[i + 1].X;
                        }
                        // A neighbour behind this crab is counted one lap ahead by adding 2.0,
                        // giving the gap ahead along the wrap.
                        if (fDeltaX < m_av2CrabPos[i].X) //in case of overlap
                        {
                            fDeltaX += 2.0f;
                        }
                        fDeltaX -= m_av2CrabPos[i].X;
                        // A crab stopped less than 0.6 behind its neighbour waits 3 extra seconds
                        // so the two drift apart. Self at 0.5 with the neighbour at 0.8 gives a
                        // gap of 0.3 and a wait of 3 + 3*GetRandom(). Self at 0.8 with the
                        // neighbour at -0.6 gives -0.6 + 2 - 0.8 = 0.6, which is not below 0.6, so
                        // only the short wait applies.
                        if (fDeltaX > 0.0f && fDeltaX < 0.6f)
                        {
                            m_afCrabTimer[i] = 3.0f + CRandom.GetRandom() * 3;
                        }
                        else
                        {
                            m_afCrabTimer[i] = CRandom.GetRandom() * 3;
                        }
                    }
                }
                    
                m_av2CrabPos[i].X += a_Time.m_fRealDeltaTime * m_afCrabSpeed[i];
                // A crab passing X 1.1 re-enters from -1.5, left of the view.
                if (m_av2CrabPos[i].X > 1.1f) 
                { 
                    m_av2CrabPos[i].X = -1.5f; 
                }

                // Height follows a cosine of X, so crabs bob as they walk. The 0.2*i term offsets
                // the two crabs' phases, and the -0.09 shift matches the one applied to the hero.
                m_av2CrabPos[i].Y = -0.9f + 0.05f * (float)Math.Cos(i * 0.2f + 7.0f * m_av2CrabPos[i].X);
                m_av2CrabPos[i].Y = m_av2CrabPos[i].Y - 0.09f;

                m_aQuadCrab[i].SetPosition(m_av2CrabPos[i]);
            }

            //Hero
            m_HeroAnimation.UpdateAnimation(a_Time.m_fRealDeltaTime);

            //Ball
            m_fBallSpeed -= a_Time.m_fRealDeltaTime * 2;
            // Explicit Euler step with gravity 2. A bounce at speed 1.5 peaks about 1.5²/(2*2) =
            // 0.56 above BALL_MIN_Y, near 0.11, and bounces come every 1.5 seconds.
            m_fBallY += m_fBallSpeed * a_Time.m_fRealDeltaTime;
            if (m_fBallY < BALL_MIN_Y)
            {
                m_fBallY = BALL_MIN_Y;
                m_fBallSpeed = 1.5f;
                m_SoundHit.Play();
            }
            // The ball is drawn 0.08 below its simulated height, at the hero's X.
            Vector2 v2 = new Vector2(-0.7f, m_fBallY);
            v2.Y = v2.Y - 0.08f;
            m_QuadBall.SetPosition(v2);

            //Stars
            byte byAlpha;
            // Star alpha is 0 outside phase (-0.9, 0.6). It ramps from 0 to 255 over -0.9 to -0.5
            // and back down over 0.2 to 0.6; 6.375*100 = 637.5 is 255/0.4, the slope spanning each
            // 0.4-radian ramp. At phase -0.7, alpha is 637.5*0.2 = 127.
            if (m_fColorTimer < 0.6f && m_fColorTimer > -0.9f)
            {
                if (m_fColorTimer < -0.5f)
                {
                    byAlpha = (byte)(6.375f * 100.0f * (m_fColorTimer + 0.9f));
                }
                else if (m_fColorTimer > 0.2f)
                {
                    byAlpha = (byte)(255.0f - 6.375f * 100.0f * (m_fColorTimer - 0.2f));
                }
                else { byAlpha = 255; }
            }
            else
            {
                byAlpha = 0;
            }
            Color StarColor = Color.White;
            StarColor.A = byAlpha;
            for (int i = 0; i < STAR_NUMBER; ++i)
            {
                m_aStars[i].SetColor(StarColor);
            }

            //Shooting stars
            if (m_FallingStar.IsLaunched() == false)
            {
                // A new shooting star launches only when none is running and the phase is inside
                // (-0.8, 0.4), within the stars' visible span. m_fStarTimer counts down only then,
                // and a running star is updated until IsLaunched turns false.
                if (m_fColorTimer < 0.4f && m_fColorTimer > -0.8f)
                {
                    m_fStarTimer -= a_Time.m_fRealDeltaTime;
                    if (m_fStarTimer < 0.0f)
                    {
                        Vector2 v2Pos = new Vector2(0.8f * CRandom.GetRandomAround0(), 1.0f + 0.2f * CRandom.GetRandom());
                        Vector2 v2Dir = Vector2.Zero;
                        v2Dir.X = CRandom.GetRandomAround0();
                        // The direction points downward with unit length when X lies within -1..1,
                        // since X² + Y² = 1.
                        v2Dir.Y = -(float)Math.Sqrt(1.0f - v2Dir.X * v2Dir.X);
                        m_FallingStar.Launch2D(1.0f + 0.2f * CRandom.GetRandom(), v2Pos, v2Dir, 1.0f + 0.2f * CRandom.GetRandomAround0());

                        // Delay before the next launch, counted only after the current star has
                        // finished.
                        m_fStarTimer = 0.5f + CRandom.GetRandom();
                    }
                }
            }
            else
            {
                m_FallingStar.Update(a_Time.m_fRealDeltaTime);
            }
        }

        /// <summary>
        /// Releases what Enter created and hides the accept prompt. It then sets
        /// CProfileManager.m_bPlayerIndexSelected and calls CSaveManager's LoadforPlayer with
        /// false.
        /// </summary>
        public override void Exit()
        {
            base.Exit();

            m_PanelTitle.Unload();
            m_SoundHit.Unload();

            CMenuStateMachine.HideAccept();
            m_QuadLandscape.Unload();
            m_QuadName.Unload();
            m_QuadSun.Unload();
            m_QuadBird.Unload();
            for (int i = 0; i < NB_CRABS; ++i)
                m_aQuadCrab[i].Unload();
            for (int i = 0; i < STAR_NUMBER; ++i)
                m_aStars[i].Unload();
            m_QuadHero.Unload();
            m_QuadBall.Unload();
            m_FallingStar.Stop();
            m_FallingStar.Unload();
            

            CProfileManager.m_bPlayerIndexSelected = true;

            CSaveManager.GetInstance().LoadforPlayer(false);
        }

        #region PROTECTED_METHODS

        /// <summary>
        /// Moves the highlight one step when an up or down command is activated on any pad; down
        /// wins when both fire. Moves wrap between the first entry and the last active one, which
        /// is SELECTION_OPTIONS normally and SELECTION_BUY in trial mode. Every move that enters or
        /// leaves SELECTION_LOCAL_GAME also startles a resting, perched bird toward FLY_POS1.
        /// </summary>
        protected void UpdateSelection()
        {
            //Handle button
            bool bPlaySound = false;

            bool bTrialMode = CGame.GetIsTrialMode();

            if (CheckInputDown())
            {
                ESelectionIndex eMax = ESelectionIndex.SELECTION_OPTIONS;
                if (bTrialMode) eMax = ESelectionIndex.SELECTION_BUY;
                
                //Move bird
                if (m_bBirdPosed)
                {
                    // Down leaves the first entry from index 0, or re-enters it by wrapping from
                    // eMax. The bird reacts only while perched and at rest; its 1.2 speed is above
                    // the 0.8 cap, so it bolts faster than on a timed take-off.
                    if (((int)m_eCurrentSelection == 0 || m_eCurrentSelection == eMax) && m_v2BirdTarget == m_v2BirdPos)
                    {
                        m_v2BirdTarget = FLY_POS1;
                        m_fBirdSpeed = 1.2f;
                    }
                }

                //Next selection
                if (m_eCurrentSelection != ESelectionIndex.SELECTION_OPTIONS)
                {
                    // From SELECTION_BUY (5) the modulo wraps to 0. From SELECTION_OPTIONS the
                    // next entry is chosen explicitly, because Buy follows it only in trial mode.
                    m_eCurrentSelection = (ESelectionIndex)(((int)m_eCurrentSelection + 1) % (int)ESelectionIndex.SELECTION_NUMBER);
                }
                else if (bTrialMode) { m_eCurrentSelection = ESelectionIndex.SELECTION_BUY; }
                else { m_eCurrentSelection = ESelectionIndex.SELECTION_LOCAL_GAME; }
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }
            else if (CheckInputUp())
            {
                //Move bird
                if (m_bBirdPosed)
                {
                    // Up re-enters the first entry from SELECTION_XBOX_LIVE, or leaves it by
                    // wrapping from 0.
                    if (((int)m_eCurrentSelection == 0 || m_eCurrentSelection == ESelectionIndex.SELECTION_XBOX_LIVE) && m_v2BirdTarget == m_v2BirdPos)
                    {
                        m_v2BirdTarget = FLY_POS1;
                        m_fBirdSpeed = 1.2f;
                    }
                }

                //Next selection
                if ((int)m_eCurrentSelection == 0)
                {
                    // Wrapping up from the first entry lands on the last active entry for the
                    // current mode.
                    if (bTrialMode) m_eCurrentSelection = ESelectionIndex.SELECTION_BUY;
                    else m_eCurrentSelection = ESelectionIndex.SELECTION_OPTIONS;
                }
                else
                {
                    m_eCurrentSelection = m_eCurrentSelection - 1;
                }
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }

            if (bPlaySound)
            {
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }
        }

        /// <summary>
        /// Re-applied every frame, so a change of CGame.GetIsTrialMode() while the menu is open
        /// takes effect at once. Live is disabled and Buy shown only in trial mode, and the column
        /// is re-spaced with Enter's layout. The Local Game button is not moved, since its offset
        /// is zero. In trial mode Buy ends at (-0.05, 0.45 - 5*0.23) = (-0.05, -0.70).
        /// </summary>
        protected void UpdateTrialMode()
        {
            bool bTrialMode = CGame.GetIsTrialMode();

            // A disabled Live button stays selectable; accepting it gives the wrong sound.
            m_ButtonXBoxLive.SetDisabled(bTrialMode);
            m_ButtonBuyGame.SetDisabled(!bTrialMode);
            m_ButtonBuyGame.SetVisible(bTrialMode);
            
            float fX = 0.05f;
            float fX2 = -fX;
            float fY = 0.0f;
            float fSpace = 0.25f;
            if (CGame.GetIsTrialMode()) fSpace = 0.23f;
            Vector2 v2Pos = new Vector2(0.0f, 0.45f);
            Vector2 v2Size = new Vector2(0.3f, 0.08f);

            fY += fSpace;
            m_ButtonXBoxLive.SetPosition(v2Pos - new Vector2(fX, fY));

            fY += fSpace;
            m_ButtonMiniGames.SetPosition(v2Pos - new Vector2(fX2, fY));

            fY += fSpace;
            m_ButtonStats.SetPosition(v2Pos - new Vector2(fX, fY));

            fY += fSpace; 
            m_ButtonOptions.SetPosition(v2Pos - new Vector2(fX2, fY));

            fY += fSpace;
            m_ButtonBuyGame.SetPosition(v2Pos - new Vector2(fX, fY));
        }

        /// <summary>
        /// True when the down command is activated for any of the four pads.
        /// </summary>
        protected bool CheckInputDown()
        {
            CInputManager inputMgr = CGame.m_InputManager;

            if (inputMgr.GetCommand(ECommandVolley.DOWN, PlayerIndex.One).IsActivated()
                || inputMgr.GetCommand(ECommandVolley.DOWN, PlayerIndex.Two).IsActivated()
                || inputMgr.GetCommand(ECommandVolley.DOWN, PlayerIndex.Three).IsActivated()
                || inputMgr.GetCommand(ECommandVolley.DOWN, PlayerIndex.Four).IsActivated())
            {
                return true;
            }
            return false;
        }

        protected bool CheckInputUp()
        {
            CInputManager inputMgr = CGame.m_InputManager;

            if (inputMgr.GetCommand(ECommandVolley.UP, PlayerIndex.One).IsActivated()
                || inputMgr.GetCommand(ECommandVolley.UP, PlayerIndex.Two).IsActivated()
                || inputMgr.GetCommand(ECommandVolley.UP, PlayerIndex.Three).IsActivated()
                || inputMgr.GetCommand(ECommandVolley.UP, PlayerIndex.Four).IsActivated())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks pads One to Four in order and stops at the first pressed one, so with
        /// simultaneous presses the lowest pad becomes m_FirstPlayerIndex. The field keeps its old
        /// value when nothing is pressed.
        /// </summary>
        protected bool CheckInputAccept()
        {
            CInputManager inputMgr = CGame.m_InputManager;

            if (inputMgr.GetInput(EInputVolley.ACCEPT, PlayerIndex.One).IsPressed())
            {
                m_FirstPlayerIndex = PlayerIndex.One;
                return true;
            }
            if (inputMgr.GetInput(EInputVolley.ACCEPT, PlayerIndex.Two).IsPressed())
            {
                m_FirstPlayerIndex = PlayerIndex.Two;
                return true;
            }
            if (inputMgr.GetInput(EInputVolley.ACCEPT, PlayerIndex.Three).IsPressed())
            {
                m_FirstPlayerIndex = PlayerIndex.Three;
                return true;
            }
            if (inputMgr.GetInput(EInputVolley.ACCEPT, PlayerIndex.Four).IsPressed())
            {
                m_FirstPlayerIndex = PlayerIndex.Four;
                return true;
            }

            return false;
        }

        #endregion PROTECTED_METHODS

    }
}
