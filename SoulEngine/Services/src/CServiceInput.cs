/*
 * Inputs and commands are registered once and kept for the life of the process, since nothing
 * removes them. Each Update refreshes every input, then every command, each list in registration
 * order, and then counts down the vibration timers by elapsed game time. LaunchVibration starts a
 * pad's motors and sets its timer; Update stops the pad when the timer runs out, and
 * SetVibration(false) stops every pad at once and refuses new launches until switched back on.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SoulEngine.Services
{
    /// <summary>
    /// Process-wide input service: updates every registered input and command once per frame and
    /// drives the pads' vibration.
    /// </summary>
    public class CServiceInput
    {
        /// <summary>
        /// A duplicate registration is updated twice per frame.
        /// </summary>
        private List<CInput> m_vInputs = new List<CInput>();
        private List<ICommand> m_vCommands = new List<ICommand>();
        private bool m_bVibration = true;
        // Seconds of vibration left, one slot per pad.
        private float[] m_afVibrationTime = new float[4];

        //Singleton
        private static readonly CServiceInput m_Instance = new CServiceInput();

        public static CServiceInput GetInstance()
        {
            return m_Instance;
        }

        public void RegisterInput(CInput a_Input)
        {
            m_vInputs.Add(a_Input);
        }

        public void RegisterCommand(ICommand a_Command)
        {
            m_vCommands.Add(a_Command);
        }

        public void Update(GameTime a_GameTime)
        {
            foreach (CInput input in m_vInputs)
            {
                input.Update();
            }
            foreach (ICommand command in m_vCommands)
            {
                command.Update(a_GameTime);
            }

            // Game time, not real time: a 0.5 s vibration at 60 fps ends after about 30 frames.
            float fdt = (float)a_GameTime.ElapsedGameTime.TotalSeconds;
            for (int i = 0; i < m_afVibrationTime.Length; ++i)
            {
                if (m_afVibrationTime[i] > 0.0f)
                {
                    m_afVibrationTime[i] -= fdt;
                    // The stop is sent once, on the frame the timer crosses zero; after that the
                    // slot is not positive and is skipped.
                    if (m_afVibrationTime[i] <= 0.0f)
                    {
                        GamePad.SetVibration((PlayerIndex)i, 0.0f, 0.0f);
                    }
                }
            }
        }

        /// <summary>
        /// Switching vibration off stops any pad that is vibrating.
        /// </summary>
        public void SetVibration(bool a_bVibration)
        {
            m_bVibration = a_bVibration;
            if (!m_bVibration)
            {
                for (int i = 0; i < m_afVibrationTime.Length; ++i)
                {
                    if (m_afVibrationTime[i] > 0.0f)
                    {
                        m_afVibrationTime[i] = 0.0f;
                        GamePad.SetVibration((PlayerIndex)i, 0.0f, 0.0f);
                    }
                }
            }
        }

        public void LaunchVibration(int a_iPlayer, float a_fLeftMotor, float a_fRightMotor, float a_fDuration)
        {
            if (m_bVibration && a_iPlayer >= 0 && a_iPlayer < m_afVibrationTime.Length)
            {
                GamePad.SetVibration((PlayerIndex)a_iPlayer, a_fLeftMotor, a_fRightMotor);
                // A new launch on a pad still vibrating replaces its motor speeds and restarts the
                // timer.
                m_afVibrationTime[a_iPlayer] = a_fDuration;
            }
        }
    }
}
