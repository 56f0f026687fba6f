/*
 * Holds one tournament slot: its hero, whether it is still qualified, whether it is AI, and its
 * indices.
 */
namespace MadVolley
{
    public class CTournamentHero
    {
        public CTournamentHero()
        {

        }

        public EHero m_eHero;
        public bool m_bQualified;
        public bool m_bAI;
        public int m_iPlayerIndex;
        public int m_iGamerIndex;
        public int m_iTeamIndex;
    };
}
