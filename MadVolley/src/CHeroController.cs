/*
 * Turns one hero's input into the values the hero reads each frame: a horizontal axis in [-1, 1],
 * a jump value of 0 or 1, and whether the action button is held and was just pressed. Update
 * refreshes them from CInputManager only for a player-type controller whose hero is a local gamer.
 * When the game manager locks heroes, all four values are zeroed. In any other case they keep
 * whatever the Set methods last wrote. SetHero, SetPlayerIndex and SetControllerType configure the
 * controller, and Start clears the values.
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
using SoulEngine.Services;

namespace MadVolley
{
    public class CHeroController : IUpdatable
    {
        /// <summary>
        /// Read only by Update, to ask CGame whether this hero's index is a local gamer, so SetHero
        /// must have been called before Update runs with a player controller type and no hero lock.
        /// </summary>
        protected CHero m_Hero = null;

        protected float m_fInputX = 0;
        protected float m_fInputY = 0;
        protected bool m_bActionButtonPressed = false;
        protected bool m_bActionButtonHold = false;

        protected EControllerType m_eControllerType = EControllerType.Type_Null;
        protected PlayerIndex m_ePlayerIndex;

        protected bool m_bTimePaused = false; // if bomb or time, to avoid re-jump if jump hold when unstoptime

        public void Start()
        {
            m_fInputX = 0;
            m_fInputY = 0;
            m_bActionButtonPressed = false;
            m_bActionButtonHold = false;
            m_bTimePaused = false;
        }

        public void Update( CTimeManager a_Time)
        {
            // The lock overrides everything, including values written through the setters, so a
            // locked hero never moves or acts.
            if (CGame.m_GameMgr.IsHeroLocked())
            {
                m_fInputX = 0;
                m_fInputY = 0;
                m_bActionButtonPressed = false;
                m_bActionButtonHold = false;
            }
            else if (m_eControllerType == EControllerType.CONTROLLER_TYPE_PLAYER && CGame.IsLocalGamer((int)m_Hero.GetHeroIndex()))
            {
                // Get CInputs
                CInputManager inputMgr = CGame.m_InputManager;

                // Move
                m_fInputX = 0;
                CCommandOR key;
                key = (CCommandOR)inputMgr.GetCommand(ECommandVolley.RIGHT, m_ePlayerIndex);
                // RIGHT is an OR of two pressed-commands: any nonzero value on the second one
                // counts as a full 1, otherwise the first one's value is used as is, so an input
                // reading 0.6 gives 0.6.
                if (((CCommandPressed)key.GetCommandSecond()).GetInput().GetValue() != 0)
                {
                    m_fInputX = 1;
                }
                else
                {
                    CInput moveRight = ((CCommandPressed)key.GetCommandFirst()).GetInput();
                    m_fInputX = moveRight.GetValue();
                }

                if (m_fInputX == 0) // Move right didn't do anything, we try move left
                {
                    // Left is read only when right gave exactly 0, so with both held right wins;
                    // its value is negated, so 0.6 to the left gives -0.6.
                    key = (CCommandOR)inputMgr.GetCommand(ECommandVolley.LEFT, m_ePlayerIndex);
                    if (((CCommandPressed)key.GetCommandSecond()).GetInput().GetValue() != 0)
                    {
                        m_fInputX = -1;
                    }
                    else
                    {
                        CInput moveLeft = ((CCommandPressed)key.GetCommandFirst()).GetInput();
                        m_fInputX = -moveLeft.GetValue();
                    }
                }

                // Jump
                if (inputMgr.GetInput(EInputVolley.JUMP, m_ePlayerIndex).IsHold())
                {
                    m_fInputY = 1;
                }
                else
                {
                    m_fInputY = 0;
                }

                // Hold action button
                m_bActionButtonHold = inputMgr.GetInput(EInputVolley.POWER, m_ePlayerIndex).IsHold();

                // Action Button
                if (m_bTimePaused != CGame.GetTimeStopped())
                {
                    m_bTimePaused = CGame.GetTimeStopped();
                    // On the frame time stops, only the flag changes and the pressed state keeps
                    // its previous value.
                    if (!m_bTimePaused)
                    {
                        // On the frame time resumes, a power button still held counts as a press;
                        // on every other frame only IsPressed counts.
                        m_bActionButtonPressed = inputMgr.GetInput(EInputVolley.POWER, m_ePlayerIndex).IsHold();
                        return;
                    }
                }
                else
                {
                    m_bActionButtonPressed = inputMgr.GetInput(EInputVolley.POWER, m_ePlayerIndex).IsPressed();
                }
            }
        }

		public void Stop()
		{
		}

        public void Pause()
        {
        }

        public void Resume()
        {
        }

        public float GetInputX()
        {
            return m_fInputX;
        }

        public float GetInputY()
        {
            return m_fInputY;
        }

        public bool GetActionButtonPressed()
        {
            return m_bActionButtonPressed;
        }

        public bool GetActionButtonHold()
        {
            return m_bActionButtonHold;
        }

        public void SetInputX(float a_fValue)
        {
            m_fInputX = a_fValue;
        }

        public void SetInputY(float a_fValue)
        {
            m_fInputY = a_fValue;
        }
        
        public void SetActionButtonPressed(bool a_bValue)
        {
            m_bActionButtonPressed = a_bValue;
        }

        public void SetActionButtonHold(bool a_bValue)
        {
            m_bActionButtonHold = a_bValue;
        }

        public void SetControllerType(EControllerType a_eType)
        {
            m_eControllerType = a_eType;
        }

        public EControllerType GetControllerType()
        {
            return m_eControllerType;
        }

        public void SetHero(CHero a_Hero)
        {
            m_Hero = a_Hero;
        }

        public void SetPlayerIndex(PlayerIndex a_ePlayerIndex)
        {
            m_ePlayerIndex = a_ePlayerIndex;
        }
    }
}
