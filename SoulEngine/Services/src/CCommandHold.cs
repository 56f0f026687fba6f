/*
 * A command that is active while its input is in the HOLD state, which CInput reaches on the
 * second consecutive update with the input down; Update polls the input.
 */
using Microsoft.Xna.Framework;

namespace SoulEngine.Services
{
    public class CCommandHold : ICommand
    {
        protected CInput m_Input;

        public CCommandHold(CInput a_Input)
        {
            m_Input = a_Input;

        }

        public CInput GetInput()
        {
            return m_Input;
        }

        public void Update(GameTime a_GameTime)
        {
            m_Input.Update();
        }

        public bool IsActivated()
        {
            return m_Input.IsHold();
        }
    }
}
