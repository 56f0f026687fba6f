/*
 * Tracks one binding, a keyboard key or one player's gamepad control, and turns each poll into an
 * edge state plus a value. Each Update reads the device once and steps a state machine. Input down
 * moves NONE or RELEASED to PRESSED, then to HOLD on later updates. Input up moves PRESSED or HOLD
 * to RELEASED, then to NONE. The id selects an entry in the static key or button table, so the
 * enum order and the tables must stay aligned.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SoulEngine.Services
{
    public class CInput
    {
        /// <summary>
        /// Indexed directly by the integer value of a keyboard id, so an entry's position in this
        /// array is that id's value; inserting or reordering entries remaps every later key.
        /// </summary>
        public static Keys[] saInputKey = 
        {
            Keys.A, //KEYBOARD_A = 0,
	        Keys.B, //KEYBOARD_B,
	        Keys.C, //KEYBOARD_C,
	        Keys.D, //KEYBOARD_D,
	        Keys.E, //KEYBOARD_E,
	        Keys.F, //KEYBOARD_F,
	        Keys.G, //KEYBOARD_G,
	        Keys.H, //KEYBOARD_H,
	        Keys.I, //KEYBOARD_I,
	        Keys.J, //KEYBOARD_J,
	        Keys.K, //KEYBOARD_K,
	        Keys.L, //KEYBOARD_L,
	        Keys.M, //KEYBOARD_M,
	        Keys.N, //KEYBOARD_N,
	        Keys.O, //KEYBOARD_O,
	        Keys.P, //KEYBOARD_P,
	        Keys.Q, //KEYBOARD_Q,
	        Keys.R, //KEYBOARD_R,
	        Keys.S, //KEYBOARD_S,
	        Keys.T, //KEYBOARD_T,
	        Keys.U, //KEYBOARD_U,
	        Keys.V, //KEYBOARD_V,
	        Keys.W, //KEYBOARD_W,
	        Keys.X, //KEYBOARD_X,
	        Keys.Y, //KEYBOARD_Y,
	        Keys.Z, //KEYBOARD_Z,

	        Keys.Space,		//KEYBOARD_SPACE,
	        Keys.Enter,		//KEYBOARD_RETURN,
	        Keys.LeftControl,		//KEYBOARD_CONTROL,
	        Keys.LeftShift,		//KEYBOARD_SHIFT,
	        Keys.LeftAlt,		//KEYBOARD_ALT,

	        Keys.Left,		// KEYBOARD_LEFT,
	        Keys.Right,		// KEYBOARD_RIGHT,
	        Keys.Up,		// KEYBOARD_UP,
	        Keys.Down,		// KEYBOARD_DOWN,
	        Keys.Escape,		// KEYBOARD_ESCAPE,
        };


        /// <summary>
        /// Indexed by the pad id minus INPUT_ID_PAD_A, so this order must match the pad ids in
        /// EInputId from that value onward. Trigger and thumbstick-direction entries are tested as
        /// buttons before their analog value is read.
        /// </summary>
        public static Buttons[] saInputPad = 
        {
            Buttons.A,
	        Buttons.B,
	        Buttons.X,
	        Buttons.Y,
	        Buttons.Back,
	        Buttons.Start,
	        Buttons.LeftShoulder,
	        Buttons.RightShoulder,
	        Buttons.LeftStick,
	        Buttons.RightStick,
	        Buttons.DPadLeft,
	        Buttons.DPadUp,
	        Buttons.DPadRight,
	        Buttons.DPadDown,
	        Buttons.LeftTrigger,
	        Buttons.RightTrigger,
	        Buttons.LeftThumbstickLeft,
	        Buttons.LeftThumbstickRight,
	        Buttons.LeftThumbstickUp,
	        Buttons.LeftThumbstickDown,
	        Buttons.RightThumbstickLeft,
	        Buttons.RightThumbstickRight,
	        Buttons.RightThumbstickUp,
	        Buttons.RightThumbstickDown
        };


        protected EHardwareType m_eHardware;
        /// <summary>
        /// Set only by Initialize and Update; the constructor leaves the enum's default value.
        /// </summary>
        protected EInputState m_eState;
        protected EInputId m_eId;
        protected PlayerIndex m_ePlayer;
        /// <summary>
        /// Holds 1 or 0 for digital inputs. For analog ids it holds the axis or trigger reading,
        /// signed so that pushing in the named direction is positive.
        /// </summary>
        protected float m_fInputValue;

        /// <summary>
        /// Call Initialize before the first Update so the state starts explicitly from NONE.
        /// </summary>
        public CInput(EHardwareType a_eHardware, EInputId a_eId, PlayerIndex a_ePlayer)
        {
            m_eHardware = a_eHardware;
            m_eId = a_eId;
            m_ePlayer = a_ePlayer;
        }

        public EHardwareType GetHardware()
        {
            return m_eHardware;
        }

        public EInputState GetState()
        {
            return m_eState;
        }

        public EInputId GetId()
        {
            return m_eId;
        }

        public PlayerIndex GetPlayer()
        {
            return m_ePlayer;
        }

        public float GetValue()
        {
            return m_fInputValue;
        }

        public bool IsPressed()
        {
            return EInputState.PRESSED == m_eState;
        }

        public bool IsHold()
        {
            return EInputState.HOLD == m_eState;
        }

        /// <summary>
        /// RELEASED lasts exactly one update after the input goes up; the next update with the
        /// input still up turns it to NONE.
        /// </summary>
        public bool IsReleased()
        {
            return EInputState.RELEASED == m_eState;
        }

        /// <summary>
        /// Resets only the state; the value keeps its last reading until the next Update.
        /// </summary>
        public void Initialize()
        {
            m_eState = EInputState.NONE;
        }

        /// <summary>
        /// Each call advances the state machine exactly one step, so it must run once per frame for
        /// each input; an input shared by two commands that each call Update is stepped twice.
        /// </summary>
        public void Update()
        {
            // Hardware types other than KEYBOARD and PAD fall through, leaving the state and value
            // unchanged.
            switch (m_eHardware)
            {
                case EHardwareType.KEYBOARD:
                    {
                        // The keyboard state is global, so the player index does not apply here.
                        KeyboardState KeyState = Keyboard.GetState();

                        // Example: a key down on updates 1 to 3 and up on updates 4 and 5 gives
                        // PRESSED, HOLD, HOLD, RELEASED, NONE.
                        if (KeyState.IsKeyDown(saInputKey[(int)m_eId]))
                        {
                            if (EInputState.PRESSED == m_eState || EInputState.HOLD == m_eState)
                            {
                                m_eState = EInputState.HOLD;
                            }
                            else
                            {
                                m_eState = EInputState.PRESSED;
                            }

                            // Keys are digital, so the value is 1 while down and 0 while up.
                            m_fInputValue = 1.0f;
                        }
                        else
                        {
                            if (EInputState.PRESSED == m_eState || EInputState.HOLD == m_eState)
                            {
                                m_eState = EInputState.RELEASED;
                            }
                            else
                            {
                                m_eState = EInputState.NONE;
                            }

                            m_fInputValue = 0.0f;
                        }
                    }
                    break;
                case EHardwareType.PAD:
                    {
                        // The pad state is read for this binding's player only.
                        GamePadState PadState = GamePad.GetState(m_ePlayer);

                        // A keyboard id here would give a negative index and throw, so pad
                        // bindings need ids at or after INPUT_ID_PAD_A.
                        if (PadState.IsButtonDown(saInputPad[(int)m_eId - (int)EInputId.INPUT_ID_PAD_A]))
                        {
                            // Ids from TRIGGER_LEFT onward are analog; each sets its value from
                            // the matching trigger or stick axis.
                            if (m_eId >= EInputId.TRIGGER_LEFT)
                            {
                                // The left and down directions negate the axis, so the named
                                // direction reads positive. Example: a left stick X of -0.8 under
                                // STICK_LEFT_LEFT gives 0.8, which passes the threshold.
                                switch (m_eId)
                                {
                                    case EInputId.STICK_LEFT_LEFT:
                                        m_fInputValue = - PadState.ThumbSticks.Left.X;
                                        break;
                                    case EInputId.STICK_LEFT_RIGHT:
                                        m_fInputValue = PadState.ThumbSticks.Left.X;
                                        break;
                                    case EInputId.STICK_LEFT_UP:
                                        m_fInputValue = PadState.ThumbSticks.Left.Y;
                                        break;
                                    case EInputId.STICK_LEFT_DOWN:
                                        m_fInputValue = - PadState.ThumbSticks.Left.Y;
                                        break;
                                    case EInputId.TRIGGER_LEFT:
                                        m_fInputValue = PadState.Triggers.Left;
                                        break;
                                    case EInputId.TRIGGER_RIGHT:
                                        m_fInputValue = PadState.Triggers.Right;
                                        break;
                                    case EInputId.STICK_RIGHT_LEFT:
                                        m_fInputValue = - PadState.ThumbSticks.Right.X;
                                        break;
                                    case EInputId.STICK_RIGHT_RIGHT:
                                        m_fInputValue = PadState.ThumbSticks.Right.X;
                                        break;
                                    case EInputId.STICK_RIGHT_UP:
                                        m_fInputValue = PadState.ThumbSticks.Right.Y;
                                        break;
                                    case EInputId.STICK_RIGHT_DOWN:
                                        m_fInputValue = - PadState.ThumbSticks.Right.Y;
                                        break;
                                }

                                // Below the 0.7 threshold the input counts as up, so a stick
                                // held lightly releases like a button.
                                if ( m_fInputValue >= 0.7f || m_fInputValue <= -0.7f)
                                {
                                    // Example: a value of 0.8 on two updates gives PRESSED, then
                                    // HOLD. If it then drops to 0.5 while the button still reads
                                    // down, the state becomes RELEASED and the stored value stays
                                    // 0.5 rather than 0.
                                    if (EInputState.PRESSED == m_eState || EInputState.HOLD == m_eState)
                                    {
                                        m_eState = EInputState.HOLD;
                                    }
                                    else
                                    {
                                        m_eState = EInputState.PRESSED;
                                    }
                                }
                                else
                                {
                                    if (EInputState.PRESSED == m_eState || EInputState.HOLD == m_eState)
                                    {
                                        m_eState = EInputState.RELEASED;
                                    }
                                    else
                                    {
                                        m_eState = EInputState.NONE;
                                    }
                                }
                            }
                            else
                            {
                                // Plain buttons report a full value of 1.
                                m_fInputValue = 1.0f;
                                if (EInputState.PRESSED == m_eState || EInputState.HOLD == m_eState)
                                {
                                    m_eState = EInputState.HOLD;
                                }
                                else
                                {
                                    m_eState = EInputState.PRESSED;
                                }
                            }
                        }
                        else
                        {
                            if (EInputState.PRESSED == m_eState || EInputState.HOLD == m_eState)
                            {
                                m_eState = EInputState.RELEASED;
                            }
                            else
                            {
                                m_eState = EInputState.NONE;
                            }

                            // The value is cleared to 0 only on this button-up path.
                            m_fInputValue = 0.0f;
                        }
                    }
                    break;
            }

        }
    }
}
