namespace MadVolley
{
    using SoulEngine.Game;

    // Class that store all the complete success of the game to the current game session
    public class GameSucces
    {
        /// <summary>
        /// One flag per ESucces value; any value of 11 or more is out of range for this array.
        /// </summary>
        protected bool[] m_abSucces = new bool[11];

        public void ActiveSucces(ESucces a_eSucces) {
            // Set-only: once activated, nothing here clears a success for the rest of the session.
            m_abSucces[(int)a_eSucces] = true;
        }

        public bool IsActivated(ESucces a_eSucces)
        {
            return m_abSucces[(int)a_eSucces];
        }
    }
}
