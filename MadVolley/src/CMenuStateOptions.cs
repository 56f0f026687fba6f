/*
 * Runs the options menu: a panel of four cycling buttons (language, music volume, effects volume,
 * vibration) and an Apply button, driven each frame by player one's input. Enter snapshots the
 * current options and builds the panel through LoadMenu. Each Update moves the highlight, lets the
 * focused button change its value, and copies every button's index into the live game options so
 * changes are heard and seen at once. Apply stores and saves the chosen values, while Back
 * restores the snapshot taken at Enter; both return the state given to SetStatePrecedent.
 */
using System;

using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Core;
using SoulEngine.Game;
using Microsoft.Xna.Framework;
using SoulEngine.Graphic;
using SoulEngine;

namespace MadVolley
{
    /// <summary>
    /// Menu state whose buttons are indexed by EOptionIndex. The value text index of each dynamic
    /// button is the option's value, which the game options read back every frame.
    /// </summary>
    public class CMenuStateOptions : CMenuState
    {
        //--------------------------------------------------
        // Attributes
        //--------------------------------------------------
        //--------------------
        // Menu
        //--------------------
        protected enum EOptionIndex
        {
            /// <summary>
            /// Enum order is also the on-screen top-to-bottom order and the index into
            /// m_aButtonOption. UpdateSelection wraps across it, so inserting a value shifts every
            /// hard-coded index 0 to 3 used in Update and in the Apply case.
            /// </summary>
            OPTION_LANGUAGE,
            OPTION_VOLUME_MUSIC,
            OPTION_VOLUME_EFFECT,
            OPTION_VIBRATION,
            OPTION_APPLY,
            /// <summary>
            /// Count of real options (5), used as the array length and as the wrap modulus; it must
            /// stay last.
            /// </summary>
            OPTION_NUMBER
        }
        /// <summary>
        /// Slots 0 to 3 hold CUIButtonDynamic instances and slot 4 a plain CUIButton, so only slots
        /// 0 to 3 may be cast to CUIButtonDynamic.
        /// </summary>
        protected CUIButton[] m_aButtonOption = new CUIButton[(int)EOptionIndex.OPTION_NUMBER];
        protected CUIPanel m_PanelOption;
        /// <summary>
        /// Currently highlighted option; always kept within 0 to OPTION_APPLY by UpdateSelection.
        /// </summary>
        protected EOptionIndex m_eOptionIndex;

        /// <summary>
        /// State returned by Update when the player applies or backs out; it has to be set through
        /// SetStatePrecedent before this state runs.
        /// </summary>
        protected CState m_StatePrecedent;

        protected CGameOptions m_CurrentGameOptions;
        /// <summary>
        /// Set by the Apply case of UpdateSelection and read later in the same Update call, which
        /// then saves and leaves.
        /// </summary>
        protected bool m_bApply;
        protected CUILabel m_LabelTitle;

        //--------------------
        // Save
        //--------------------
        protected float m_fVolumeMusic;
        /// <summary>
        /// Together with the fields around it, holds the options as they were at Enter, used by
        /// Back to undo the live preview, and replaced by the chosen values when Apply is pressed.
        /// </summary>
        protected float m_fVolumeEffect;
        protected bool m_bVibration;
        protected ELocLanguage m_eLanguage;

        //--------------------------------------------------
        // Methods
        //--------------------------------------------------
        public CState GetStatePrecedent()
        {
            return m_StatePrecedent;
        }

        public void SetStatePrecedent(CState a_StatePrecedent)
        {
            m_StatePrecedent = a_StatePrecedent;
        }


        /// <summary>
        /// The language snapshot is taken before LoadMenu because LoadMenu sets the language
        /// button's index from m_eLanguage. LoadMenu must also run before SetState, since it
        /// creates the buttons. The remaining snapshot fields are read from the options before
        /// Update starts overwriting them.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            m_eLanguage = CGame.m_eLanguage;
            LoadMenu();
            m_CurrentGameOptions = new CGameOptions(CGame.m_GameMgr.GetGameOptions());
            m_eOptionIndex = EOptionIndex.OPTION_LANGUAGE;
            m_aButtonOption[(int)m_eOptionIndex].SetState(EButtonState.BUTTON_STATE_OVER);
            CGameOptions l_Options = CGame.m_GameMgr.GetGameOptions();
            m_bVibration = l_Options.IsVibration();
            m_fVolumeEffect = l_Options.GetVolumeEffect();
            m_fVolumeMusic = l_Options.GetVolumeMusic();
            m_bApply = false;
            // Shows the accept and back prompts; Exit hides them again.
            CMenuStateMachine.DisplayAcceptAndBack();

            // Presence
            CProfileManager.UpdatePresenceMode(PresenceMode.ConfiguringSettings);
        }

        /// <summary>
        /// Order matters within a frame. The highlight is cleared and the input is handled, then
        /// the highlight is set again on the current index. Every button value is then written into
        /// the options, and a new language relabels the buttons. The apply flag is checked next,
        /// then Back, and otherwise the panel updates and the base state decides.
        /// </summary>
        public override CState Update(CTimeManager a_Time)
        {
            ManageDeselection();

            CNetworkManager l_NetworkMgr = CNetworkManager.GetInstance();

            // Input is taken only when no network session is working or when the gamer who paused
            // is local, so a remote pauser locks out this menu's navigation and Back.
            if (!l_NetworkMgr.IsWorking() || CGame.IsLocalGamer(l_NetworkMgr.GetPauseGamer()))
            {
                UpdateSelection();
            }

            // Runs even when input is locked, so the current button stays highlighted.
            ManageSelection();

            CGameOptions l_Options = CGame.m_GameMgr.GetGameOptions();
            // Live preview: text index i becomes volume i * 0.1f, for example index 7 gives 0.7f.
            // Indices run from 0 to 10, so volumes span 0 to 1.
            l_Options.SetVolumeMusic((uint)((CUIButtonDynamic)m_aButtonOption[1]).GetCurrentTextIndex() * 0.1f);
            l_Options.SetVolumeEffect((uint)((CUIButtonDynamic)m_aButtonOption[2]).GetCurrentTextIndex() * 0.1f);
            // Vibration text 0 is "On" and text 1 is "Off", so only index 0 means vibration
            // enabled.
            l_Options.SetVibration(((CUIButtonDynamic)m_aButtonOption[3]).GetCurrentTextIndex() == (uint)0);
            // The language button's index is cast straight to ELocLanguage, which relies on the
            // text order in LoadMenu matching that enum.
            ELocLanguage l_NewLanguage = (ELocLanguage)((CUIButtonDynamic)m_aButtonOption[0]).GetCurrentTextIndex();

            if (l_NewLanguage != CGame.m_eLanguage)
            {
                CGame.m_eLanguage = l_NewLanguage;
                // Rebuilds all button labels in the new language while keeping each button's
                // selected index.
                RefreshLanguage();
            }
            // By this point the live preview has already written the button values. The apply
            // branch writes the values captured when Apply was pressed, persists them through the
            // save manager, and leaves the menu.
            if (m_bApply)
            {
                l_Options.SetVibration(m_bVibration);
                l_Options.SetVolumeEffect(m_fVolumeEffect);
                l_Options.SetVolumeMusic(m_fVolumeMusic);
                CGame.m_eLanguage = m_eLanguage;
                CSaveManager.GetInstance().UpdateOptions();
                return m_StatePrecedent;
            }

            if (!l_NetworkMgr.IsWorking() || CGame.IsLocalGamer(l_NetworkMgr.GetPauseGamer()))
            {
                CInputManager l_InputMgr = CGame.m_InputManager;

                // Back discards the preview by restoring the values snapshotted at Enter, then
                // leaves without saving.
                if (l_InputMgr.GetInput(EInputVolley.BACK, CProfileManager.GetPlayerIndex(0)).IsPressed())
                {
                    l_Options.SetVibration(m_bVibration);
                    l_Options.SetVolumeEffect(m_fVolumeEffect);
                    l_Options.SetVolumeMusic(m_fVolumeMusic);
                    CGame.m_eLanguage = m_eLanguage;
                    CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_BACK);
                    return m_StatePrecedent;
                }
            }
            // Reached only when the menu stays active this frame.
            m_PanelOption.Update(a_Time.m_fDeltaTime);

            return base.Update(a_Time);
        }

        /// <summary>
        /// Unloads the panel built by LoadMenu, so a new Enter has to rebuild it.
        /// </summary>
        public override void Exit()
        {
            base.Exit();
            m_PanelOption.Unload();
            CMenuStateMachine.HideAcceptAndBack();
        }

        /// <summary>
        /// Clears the highlight on the current button. Update calls this before input moves the
        /// index, so the button that was left does not stay highlighted.
        /// </summary>
        public void ManageDeselection()
        {
            m_aButtonOption[(int)m_eOptionIndex].SetState(EButtonState.BUTTON_STATE_NORMAL);
        }

        /// <summary>
        /// Highlights the button at the current index. Update calls this after input, so it marks
        /// the newly selected option.
        /// </summary>
        public void ManageSelection()
        {
            m_aButtonOption[(int)m_eOptionIndex].SetState(EButtonState.BUTTON_STATE_OVER);
        }

        /// <summary>
        /// Reads player one's commands. Down and Up move the highlight with wrap-around, for
        /// example Down from OPTION_APPLY (4) gives (4 + 1) % 5 = 0, and Up from 0 jumps to
        /// OPTION_APPLY. The focused option then handles Accept, Left and Right. Always returns
        /// false.
        /// </summary>
        public bool UpdateSelection()
        {
            CInputManager l_InputMgr = CGame.m_InputManager;
            if (l_InputMgr.GetCommand(ECommandVolley.DOWN, CProfileManager.GetPlayerIndex(0)) .IsActivated())
            {
                m_eOptionIndex = (EOptionIndex)(((int)m_eOptionIndex + 1) % (int)EOptionIndex.OPTION_NUMBER);
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }
            else if (l_InputMgr.GetCommand(ECommandVolley.UP, CProfileManager.GetPlayerIndex(0)).IsActivated())
            {
                if (m_eOptionIndex == 0)
                {
                    m_eOptionIndex = EOptionIndex.OPTION_APPLY;
                }
                else
                {
                    m_eOptionIndex = (EOptionIndex)((int)m_eOptionIndex - 1);
                }
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }
            switch (m_eOptionIndex)
            {
                case EOptionIndex.OPTION_VIBRATION:
                    // For vibration, Accept and Right change no index here; they only set the
                    // pressed state and play a sound.
                    if (l_InputMgr.GetInput(EInputVolley.ACCEPT, CProfileManager.GetPlayerIndex(0)).IsPressed())
                    {
                        m_aButtonOption[(int)m_eOptionIndex].SetState(EButtonState.BUTTON_STATE_PRESSED);
                        CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                    }
                    else
                    {
                        CUIButtonDynamic l_Button = (CUIButtonDynamic)m_aButtonOption[(int)m_eOptionIndex];
                        if (l_InputMgr.GetCommand(ECommandVolley.RIGHT, CProfileManager.GetPlayerIndex(0)).IsActivated())
                        {
                            l_Button.SetState(EButtonState.BUTTON_STATE_PRESSED);
                            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                        }
                        else if (l_InputMgr.GetCommand(ECommandVolley.LEFT, CProfileManager.GetPlayerIndex(0)).IsActivated())
                        {
                            // With only two texts, Left from index 0 goes to 1 and from 1 goes to
                            // 0, so it toggles between On and Off.
                            uint l_Index = l_Button.GetCurrentTextIndex();
                            if (l_Index == 0)
                            {
                                l_Index = 1;
                            }
                            else
                            {
                                --l_Index;
                            }
                            l_Button.SetCurrentTextIndex(l_Index);
                            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                            
                        }
                    }
                    break;

                case EOptionIndex.OPTION_LANGUAGE:
                    if (l_InputMgr.GetInput(EInputVolley.ACCEPT, CProfileManager.GetPlayerIndex(0)).IsPressed())
                    {
                        m_aButtonOption[(int)m_eOptionIndex].SetState(EButtonState.BUTTON_STATE_PRESSED);
                        CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                    }
                    else
                    {
                        CUIButtonDynamic l_Button = (CUIButtonDynamic)m_aButtonOption[(int)m_eOptionIndex];
                        // Right is accepted only while the index is below 2. This method only sets
                        // the pressed state; it changes no text index on Right.
                        if (l_InputMgr.GetCommand(ECommandVolley.RIGHT, CProfileManager.GetPlayerIndex(0)).IsActivated() && l_Button.GetCurrentTextIndex() < 2)
                        {
                            l_Button.SetState(EButtonState.BUTTON_STATE_PRESSED);
                            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                            
                        }
                        else if (l_InputMgr.GetCommand(ECommandVolley.LEFT, CProfileManager.GetPlayerIndex(0)).IsActivated())
                        {
                            // Left on the language button moves through its two entries the same
                            // way it does for vibration: index 0 goes to 1, otherwise the index is
                            // decremented.
                            uint l_Index = l_Button.GetCurrentTextIndex();
                            if (l_Index == 0)
                            {
                                l_Index = 1;
                            }
                            else
                            {
                                --l_Index;
                            }
                            l_Button.SetCurrentTextIndex(l_Index);
                            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                        }
                    }
                    break;
                case EOptionIndex.OPTION_APPLY:
                    // Pressing Apply captures the final values from buttons 0 to 3 using the same
                    // mappings as the live preview. It also notifies the state machine of a
                    // language change, whether or not the language differs, and sets m_bApply for
                    // Update to act on later in this frame.
                    if (l_InputMgr.GetInput(EInputVolley.ACCEPT, CProfileManager.GetPlayerIndex(0)).IsPressed())
                    {
                        m_aButtonOption[(int)m_eOptionIndex].SetState(EButtonState.BUTTON_STATE_PRESSED);
                        m_bApply = true;
                        m_fVolumeMusic = (uint)((CUIButtonDynamic)m_aButtonOption[1]).GetCurrentTextIndex() * 0.1f;
                        m_fVolumeEffect = (uint)((CUIButtonDynamic)m_aButtonOption[2]).GetCurrentTextIndex() * 0.1f;
                        m_bVibration = ((CUIButtonDynamic)m_aButtonOption[3]).GetCurrentTextIndex() == (uint)0;
                        m_eLanguage = (ELocLanguage)((CUIButtonDynamic)m_aButtonOption[0]).GetCurrentTextIndex();

                        CGame.m_StateMachine.NotifyLanguageChanged();

                        CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                    }
                    break;
                // Both volume buttons share one handler, so it works on whichever button is
                // focused.
                case EOptionIndex.OPTION_VOLUME_MUSIC:
                case EOptionIndex.OPTION_VOLUME_EFFECT:
                    {
                        if (m_eOptionIndex == EOptionIndex.OPTION_VOLUME_EFFECT
                            || m_eOptionIndex == EOptionIndex.OPTION_VOLUME_MUSIC)
                        {
                            CUIButtonDynamic l_Button = (CUIButtonDynamic)m_aButtonOption[(int)m_eOptionIndex];
                            if (l_InputMgr.GetInput(EInputVolley.ACCEPT, CProfileManager.GetPlayerIndex(0)).IsPressed())
                            {
                                l_Button.SetState(EButtonState.BUTTON_STATE_PRESSED);
                                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                            }
                            else if (l_InputMgr.GetCommand(ECommandVolley.RIGHT, CProfileManager.GetPlayerIndex(0)).IsActivated()
                                && l_Button.GetCurrentTextIndex() < 10)
                            {
                                l_Button.SetState(EButtonState.BUTTON_STATE_PRESSED);
                                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                            }
                            else if (l_InputMgr.GetCommand(ECommandVolley.LEFT, CProfileManager.GetPlayerIndex(0)).IsActivated())
                            {
                                uint l_Index = l_Button.GetCurrentTextIndex();
                                // Left stops at 0 instead of wrapping, so the volume cannot go
                                // below the first entry.
                                if (l_Index == 0)
                                {
                                    l_Index = 0;
                                }
                                else
                                {
                                    --l_Index;
                                }
                                l_Button.SetCurrentTextIndex(l_Index);
                                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                            }
                        }
                    }
                    break;
            }


            return false;
        }

        /// <summary>
        /// Builds the full-screen background panel, the title label and the five buttons. Each
        /// dynamic button gets its texts in value order and starts on the index that matches the
        /// current options. Rebuilding replaces m_PanelOption and every array slot.
        /// </summary>
        public void LoadMenu()
        {
            CGame.m_GraphicManager.SetColorClear(Color.Black);

            m_PanelOption = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));
            m_PanelOption.SetPosition(Vector2.Zero);
            // Together with the zero position, the size (2, 2) suggests a coordinate space from -1
            // to 1 centred on the screen. The later positions, 0.8 for the title and 0.5 down to
            // -0.6 for the buttons, fit that range.
            m_PanelOption.SetSize(new Vector2(2, 2));
            m_PanelOption.SetVisible(true);

            m_LabelTitle = new CUILabel();
            m_LabelTitle.SetColor(Color.White);
            m_LabelTitle.SetPosition(new Vector2(0, 0.8f));
            m_LabelTitle.SetSize(new Vector2(0.2f, 0.2f));
            m_LabelTitle.SetText(CLocalization.GetLocText(ELocText.TitleOptions));
            m_LabelTitle.SetFontIndex((int)Font.Title);
            m_LabelTitle.SetVisible(true);

            m_PanelOption.AddObject(m_LabelTitle);


            uint l_uNumberOfOption = (uint)m_aButtonOption.Length;
            uint l_uIndex;

            CGameOptions l_Options = CGame.m_GameMgr.GetGameOptions();
            CUIButtonDynamic l_Button;
            String l_sOn = CLocalization.GetLocText(ELocText.On);
            String l_sOff = CLocalization.GetLocText(ELocText.Off);
            String l_sVibration = CLocalization.GetLocText(ELocText.Vibration);
            String l_sMusic = CLocalization.GetLocText(ELocText.Music);
            String l_sEffect = CLocalization.GetLocText(ELocText.Effects);
            String l_sLanguage = CLocalization.GetLocText(ELocText.Language);
            Texture2D l_Normal = CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal);
            Texture2D l_Over = CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver);
            // The over texture is reused for the pressed look, so a pressed button looks the same
            // as a highlighted one.
            Texture2D l_Pressed = l_Over;


            l_uIndex = (uint)EOptionIndex.OPTION_LANGUAGE;
            m_aButtonOption[l_uIndex] = new CUIButtonDynamic(l_Normal, l_Over, l_Pressed);
            l_Button = (CUIButtonDynamic)m_aButtonOption[l_uIndex];
            // Two languages follow in order from ELocText.LanguageFrench. They must match the order of
            // ELocLanguage and the limits of 2 checked in UpdateSelection.
            for (int i = 0; i < 2; ++i)
            {
                l_Button.AddText(l_sLanguage + " : " + CLocalization.GetLocText((ELocText)((int)ELocText.LanguageFrench + i)));
            }
            // m_eLanguage has to be set before this call, which is why Enter assigns it before
            // LoadMenu.
            l_Button.SetCurrentTextIndex((uint)m_eLanguage);

            l_uIndex = (uint)EOptionIndex.OPTION_VOLUME_MUSIC;
            m_aButtonOption[l_uIndex] = new CUIButtonDynamic(l_Normal, l_Over, l_Pressed);
            l_Button = (CUIButtonDynamic)m_aButtonOption[l_uIndex];
            // The eleven texts map index i to volume i * 0.1f in Update, so the number shown is
            // ten times the index.
            l_Button.AddText(l_sMusic + " :   0");
            l_Button.AddText(l_sMusic + " :  10");
            l_Button.AddText(l_sMusic + " :  20");
            l_Button.AddText(l_sMusic + " :  30");
            l_Button.AddText(l_sMusic + " :  40");
            l_Button.AddText(l_sMusic + " :  50");
            l_Button.AddText(l_sMusic + " :  60");
            l_Button.AddText(l_sMusic + " :  70");
            l_Button.AddText(l_sMusic + " :  80");
            l_Button.AddText(l_sMusic + " :  90");
            l_Button.AddText(l_sMusic + " : 100");
            // Converts the stored volume back to an index, for example 0.5f gives 5.
            l_Button.SetCurrentTextIndex((uint)(l_Options.GetVolumeMusic() * 10));

            l_uIndex = (uint)EOptionIndex.OPTION_VOLUME_EFFECT;
            m_aButtonOption[l_uIndex] = new CUIButtonDynamic(l_Normal, l_Over, l_Pressed);
            l_Button = (CUIButtonDynamic)m_aButtonOption[l_uIndex];
            l_Button.AddText(l_sEffect + " :   0");
            l_Button.AddText(l_sEffect + " :  10");
            l_Button.AddText(l_sEffect + " :  20");
            l_Button.AddText(l_sEffect + " :  30");
            l_Button.AddText(l_sEffect + " :  40");
            l_Button.AddText(l_sEffect + " :  50");
            l_Button.AddText(l_sEffect + " :  60");
            l_Button.AddText(l_sEffect + " :  70");
            l_Button.AddText(l_sEffect + " :  80");
            l_Button.AddText(l_sEffect + " :  90");
            l_Button.AddText(l_sEffect + " : 100");
            l_Button.SetCurrentTextIndex((uint)(l_Options.GetVolumeEffect() * 10));

            l_uIndex = (uint)EOptionIndex.OPTION_VIBRATION;
            m_aButtonOption[l_uIndex] = new CUIButtonDynamic(l_Normal, l_Over, l_Pressed);
            l_Button = ((CUIButtonDynamic)m_aButtonOption[l_uIndex]);
            // On comes first so that index 0 means vibration enabled, matching the test in Update.
            l_Button.AddText(l_sVibration + " : " + l_sOn);
            l_Button.AddText(l_sVibration + " : " + l_sOff);
            if (l_Options.IsVibration())
            {
                l_Button.SetCurrentTextIndex(0);
            }
            else
            {
                l_Button.SetCurrentTextIndex(1);
            }

            l_uIndex = (uint)EOptionIndex.OPTION_APPLY;
            // Apply is a plain button with no value texts and is never cast to CUIButtonDynamic.
            m_aButtonOption[l_uIndex] = new CUIButton(l_Normal, l_Over, l_Pressed);
            m_aButtonOption[l_uIndex].SetText(CLocalization.GetLocText(ELocText.Apply));


            // Set position for buttons
            float l_fPositionYStart = 0.5f;
            // Stacks the buttons downward from y = 0.5 in steps of 0.25. A larger 0.35 step comes
            // after the second-to-last button, giving y = 0.5, 0.25, 0, -0.25 and -0.6, which puts
            // Apply apart from the others. The last button is also narrower.
            for (l_uIndex = 0; l_uIndex < l_uNumberOfOption; ++l_uIndex)
            {
                m_aButtonOption[l_uIndex].SetPosition(new Vector2(0, l_fPositionYStart));
                if (l_uIndex == (uint)(l_uNumberOfOption - 1))
                {
                    m_aButtonOption[l_uIndex].SetSize(new Vector2(0.5f, 0.15f));
                }
                else
                {
                    m_aButtonOption[l_uIndex].SetSize(new Vector2(0.8f, 0.15f));
                }
                m_aButtonOption[l_uIndex].SetColor(Color.Black);
                m_aButtonOption[l_uIndex].SetVisible(true);
                // Every button starts in its normal state; Enter highlights the first one right
                // after this returns.
                m_aButtonOption[l_uIndex].SetState(EButtonState.BUTTON_STATE_NORMAL);
                m_PanelOption.AddObject(m_aButtonOption[l_uIndex]);

                if (l_uIndex == (uint)(l_uNumberOfOption - 2))
                {
                    l_fPositionYStart -= 0.35f;
                }
                else
                {
                    l_fPositionYStart -= 0.25f;
                }
            }
        }

        //--------------------
        // Refresh language
        //--------------------
        public void RefreshLanguage()
        {

            // Here the label lists are rebuilt, unlike LoadMenu, which creates new buttons. This
            // keeps positions, states and panel membership intact while swapping the texts for the
            // current localization.
            uint l_uNumberOfOption = (uint)m_aButtonOption.Length;
            uint l_uIndex;

            CGameOptions l_Options = CGame.m_GameMgr.GetGameOptions();
            CUIButtonDynamic l_Button;
            String l_sOn = CLocalization.GetLocText(ELocText.On);
            String l_sOff = CLocalization.GetLocText(ELocText.Off);
            String l_sVibration = CLocalization.GetLocText(ELocText.Vibration);
            String l_sMusic = CLocalization.GetLocText(ELocText.Music);
            String l_sEffect = CLocalization.GetLocText(ELocText.Effects);
            String l_sLanguage = CLocalization.GetLocText(ELocText.Language);

            // Language
            l_uIndex = (uint)EOptionIndex.OPTION_LANGUAGE;
            l_Button = (CUIButtonDynamic)m_aButtonOption[l_uIndex];
            // Each button's index is saved before RemoveAllTexts and restored after the texts are
            // added again, so the selected values survive the relabel. This works because the text
            // count and order match LoadMenu.
            uint l_uLngIndex = (uint)l_Button.GetCurrentTextIndex();
            l_Button.RemoveAllTexts();
            for (int i = 0; i < 2; ++i)
            {
                l_Button.AddText(l_sLanguage + " : " + CLocalization.GetLocText((ELocText)((int)ELocText.LanguageFrench + i)));
            }
            l_Button.SetCurrentTextIndex(l_uLngIndex);
            // Music
            l_uIndex = (uint)EOptionIndex.OPTION_VOLUME_MUSIC;
            l_Button = (CUIButtonDynamic)m_aButtonOption[l_uIndex];
            l_uLngIndex = (uint)l_Button.GetCurrentTextIndex();
            l_Button.RemoveAllTexts();
            l_Button.AddText(l_sMusic + " :   0");
            l_Button.AddText(l_sMusic + " :  10");
            l_Button.AddText(l_sMusic + " :  20");
            l_Button.AddText(l_sMusic + " :  30");
            l_Button.AddText(l_sMusic + " :  40");
            l_Button.AddText(l_sMusic + " :  50");
            l_Button.AddText(l_sMusic + " :  60");
            l_Button.AddText(l_sMusic + " :  70");
            l_Button.AddText(l_sMusic + " :  80");
            l_Button.AddText(l_sMusic + " :  90");
            l_Button.AddText(l_sMusic + " : 100");
            l_Button.SetCurrentTextIndex(l_uLngIndex);

            // Effects
            l_uIndex = (uint)EOptionIndex.OPTION_VOLUME_EFFECT;
            l_Button = (CUIButtonDynamic)m_aButtonOption[l_uIndex];
            l_uLngIndex = (uint)l_Button.GetCurrentTextIndex();
            l_Button.RemoveAllTexts();
            l_Button.AddText(l_sEffect + " :   0");
            l_Button.AddText(l_sEffect + " :  10");
            l_Button.AddText(l_sEffect + " :  20");
            l_Button.AddText(l_sEffect + " :  30");
            l_Button.AddText(l_sEffect + " :  40");
            l_Button.AddText(l_sEffect + " :  50");
            l_Button.AddText(l_sEffect + " :  60");
            l_Button.AddText(l_sEffect + " :  70");
            l_Button.AddText(l_sEffect + " :  80");
            l_Button.AddText(l_sEffect + " :  90");
            l_Button.AddText(l_sEffect + " : 100");
            l_Button.SetCurrentTextIndex(l_uLngIndex);

            // Vibrations
            l_uIndex = (uint)EOptionIndex.OPTION_VIBRATION;
            l_Button = ((CUIButtonDynamic)m_aButtonOption[l_uIndex]);
            l_uLngIndex = (uint)l_Button.GetCurrentTextIndex();
            l_Button.RemoveAllTexts();
            l_Button.AddText(l_sVibration + " : " + l_sOn);
            l_Button.AddText(l_sVibration + " : " + l_sOff);
            l_Button.SetCurrentTextIndex(l_uLngIndex);

            // Apply
            l_uIndex = (uint)EOptionIndex.OPTION_APPLY;
            // Apply has a single text, so setting it directly is enough.
            m_aButtonOption[l_uIndex].SetText(CLocalization.GetLocText(ELocText.Apply));
        }

        /// <summary>
        /// Exposes the highlighted option as an int for the base menu logic; the value matches
        /// EOptionIndex.
        /// </summary>
        public override int GetButtonCurrentIndex()
        {
            return ((int)m_eOptionIndex);
        }

        /// <summary>
        /// Plays the change sound only when the index actually differs, and clears the highlight on
        /// the old button. It does not highlight the new button; the next Update does that through
        /// ManageSelection. The value is cast without a range check, so callers must pass 0 to
        /// OPTION_APPLY.
        /// </summary>
        public override void SetButtonCurrentIndex(int a_iIndex)
        {
            if (a_iIndex != (int)m_eOptionIndex)
            {
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }
            ManageDeselection();
            m_eOptionIndex = (EOptionIndex)a_iIndex;
        }
    }
}
