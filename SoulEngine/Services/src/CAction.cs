/*
 * Holds one swappable command and reports its activation by asking it; SetCommand rebinds the
 * action at runtime, and IsActivated needs a non-null command.
 */
using Microsoft.Xna.Framework;

namespace SoulEngine.Services
{
    public class CAction
    {
        protected ICommand m_Command;

        public CAction(ICommand a_Command)
        {
            m_Command = a_Command;
        }

        public ICommand GetCommand()
        {
            return m_Command;
        }

        public void SetCommand(ICommand a_Command)
        {
            m_Command = a_Command;
        }

        public bool IsActivated()
        {
            return m_Command.IsActivated();
        }

    }
}
