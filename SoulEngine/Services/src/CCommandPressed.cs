/*
 * A command that is active only on the update where its input first goes down; if the input stays
 * down on the next update, the state becomes HOLD and this stops firing.
 */
using Microsoft.Xna.Framework;

namespace SoulEngine.Services
{
    public class CCommandPressed : ICommand
    {
        protected CInput m_Input;

        public CCommandPressed(CInput a_Input)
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
            return m_Input.IsPressed();
        }
    }
}
