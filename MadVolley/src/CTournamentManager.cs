/*
 * Runs an elimination bracket over 16 hero slots. Simple mode uses 8 of them with one hero per
 * side, and the other mode uses all 16, with adjacent slots forming two-hero teams.
 * InitializeTournament fills every slot with AI heroes and RegisterPlayer then places humans;
 * after each match, NotifyHeroLost drops the loser and advances m_ui32MatchIndex. The match index
 * selects the opponents: matches 0 to 3 form the first round, 4 and 5 pair their winners, and 6 is
 * the final. IsTournamentEnded reports when only one hero or pair remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoulEngine.Tools;

namespace MadVolley
{
    public class CTournamentManager
    {
        /// <summary>
        /// Counts down so each of the 16 slots is created once; the tournament starts in simple
        /// mode.
        /// </summary>
        public CTournamentManager()
        {
            for (uint i = (uint)(m_aHero.Length); i-- > 0; )
            {
                m_aHero[i] = new CTournamentHero();
            }

            m_Stats = new CGameStats();
            m_bModeSimple = true;
        }

        /// <summary>
        /// Gives every slot a random hero drawn without repeats from the 8 hero values, refilling
        /// the pool when it empties, so each block of 8 slots holds all 8 heroes in random order.
        /// Every slot starts qualified, AI and without a team.
        /// </summary>
        public void InitializeTournament()
	    {
		    List<uint> lHeroIndexAvailable = new List<uint>();

            for (uint i = 0; i < 8; i++)
            {
                lHeroIndexAvailable.Add(i);
            }

            uint ui32HeroNb = (uint)(m_aHero.Length);

		    for (uint i = 0; i < ui32HeroNb; i++)
		    {
			    if(lHeroIndexAvailable.Count == 0)
			    {
                    for (uint j = 0; j < 8; j++)
				    {
					    lHeroIndexAvailable.Add(j);
				    }
			    }

			    int iHeroIndex = CRandom.GetRandomInt(lHeroIndexAvailable.Count);
			    m_aHero[i].m_eHero = (EHero)lHeroIndexAvailable[iHeroIndex];
			    m_aHero[i].m_bQualified = true;
			    m_aHero[i].m_bAI = true;
			    m_aHero[i].m_iTeamIndex = -1;
			    lHeroIndexAvailable.RemoveAt(iHeroIndex);
		    }

		    m_ui32MatchIndex = 0;

		    m_Stats.Initialize();
	    }

	    /// <summary>
	    /// Writes the fixed tournament match settings into the game config: one set to 15 points, a
	    /// field chosen by GetRandomInt(4), difficulty 1 and no turbo. The mode index is 0 in
	    /// simple mode and 1 otherwise.
	    /// </summary>
	    public void InitializeGame()
	    {
		    CGameConfig GameConfig = CGame.m_GameMgr.GetGameConfig();

		    GameConfig.SetSetNb(1);
		    GameConfig.SetPointNb(15);
		    GameConfig.SetFieldIndex((uint)CRandom.GetRandomInt(4));
		    GameConfig.SetDifficultyIndex(1);
		    GameConfig.SetTurbo(false);

		    if(m_bModeSimple)
		    {
			    GameConfig.SetModeIndex(0);
		    }
		    else
		    {
			    GameConfig.SetModeIndex(1);
		    }
	    }

	    /// <summary>
	    /// Scans the slots in play and records the highest-index qualified slot as the winner.
	    /// Simple mode ends with at most one qualified slot, and team mode with at most two, a
	    /// single surviving pair; in team mode the recorded winner is that pair's second slot.
	    /// </summary>
	    public bool IsTournamentEnded()
	    {
		    int iHeroNb = 8;

		    if(!m_bModeSimple)
		    {
			    iHeroNb = 16;
		    }

		    uint ui32HeroQualified = 0;

		    for(int i = 0; i < iHeroNb; ++i)
		    {
			    if(m_aHero[i].m_bQualified)
			    {
				    ui32HeroQualified++;
				    m_Winner = m_aHero[i];
				    m_ui32WinnerIndex = (uint)i;
			    }	
		    }

		    if(m_bModeSimple)
		    {
			    return ui32HeroQualified <= 1;
		    }

		    return ui32HeroQualified <= 2;		
	    }

	    /// <summary>
	    /// In team mode the index must be the first slot of the losing pair, because the slot after
	    /// it is eliminated too.
	    /// </summary>
	    public void NotifyHeroLost(uint a_ui32Index)
	    {
		    m_aHero[a_ui32Index].m_bQualified = false;

		    if(!m_bModeSimple)
		    {
			    m_aHero[a_ui32Index+1].m_bQualified = false;
		    }

		    m_ui32MatchIndex++;
	    }

	    /// <summary>
	    /// A player with a team index joins the slot next to an already registered teammate, taking
	    /// the even/odd partner of that slot. Otherwise a random AI slot is taken; in team mode
	    /// that slot is rejected while its partner is human, unless neither this player nor that
	    /// partner has a team.
	    /// </summary>
	    public void RegisterPlayer(EHero a_eHero, int a_iGamerIndex, int a_iTeamIndex)
	    {
		    if(a_iTeamIndex != -1)
		    {
			    //search for his buddy
			    for(int i = 0; i < 16; ++i)
			    {
				    if(m_aHero[i].m_iTeamIndex == a_iTeamIndex)
				    {
					    int iIndex;

					    if(i%2 == 0)
					    {
						    iIndex = i+1;
					    }
					    else
					    {
						    iIndex = i-1;
					    }

					    m_aHero[iIndex].m_eHero = a_eHero;
                        m_aHero[iIndex].m_bAI = false;
                        m_aHero[iIndex].m_iGamerIndex = a_iGamerIndex;
                        m_aHero[iIndex].m_iPlayerIndex = a_iGamerIndex;
                        m_aHero[iIndex].m_iTeamIndex = a_iTeamIndex;

					    return;
				    }
			    }
		    }

		    int iHeroNb = 8;

		    if(!m_bModeSimple)
		    {
			    iHeroNb = 16;
		    }

		    uint ui32IndexPlace = (uint)CRandom.GetRandomInt(iHeroNb);
            // Retries until the condition passes. A player with a_iTeamIndex of -1 is accepted
            // next to a human who also has no team, so two such humans can end up sharing a pair.
            while (!m_aHero[ui32IndexPlace].m_bAI || (!m_bModeSimple && !m_aHero[ui32IndexPlace ^ 1].m_bAI && (a_iTeamIndex != -1 || m_aHero[ui32IndexPlace ^ 1].m_iTeamIndex != -1)))
		    {
			    ui32IndexPlace = (uint)CRandom.GetRandomInt(iHeroNb);
		    }

		    m_aHero[ui32IndexPlace].m_eHero = a_eHero;
		    m_aHero[ui32IndexPlace].m_bAI = false;
            m_aHero[ui32IndexPlace].m_iGamerIndex = a_iGamerIndex;
            m_aHero[ui32IndexPlace].m_iPlayerIndex = a_iGamerIndex;
            m_aHero[ui32IndexPlace].m_iTeamIndex = a_iTeamIndex;
	    }

	    /// <summary>
	    /// Simple-mode left opponent. Match k below 4 uses slot 2k; matches 4 and 5 take whichever
	    /// of slots 0/1 or 4/5 survived; the final takes the first qualified slot. For example,
	    /// match 2 puts slot 4 against slot 5.
	    /// </summary>
	    public CTournamentHero GetNextHeroLeft()
	    {
		    switch(m_ui32MatchIndex)
		    {
		    case 4:
			    if(m_aHero[0].m_bQualified)
			    {
				    return m_aHero[0];
			    }
			    else
			    {
				    return m_aHero[1];
			    }
		    case 5:
			    if(m_aHero[4].m_bQualified)
			    {
				    return m_aHero[4];
			    }
			    else
			    {
				    return m_aHero[5];
			    }
		    case 6:
			    int iHeroNb = 8;

			    if(!m_bModeSimple)
			    {
				    iHeroNb = 16;
			    }

			    for(int i = 0; i < iHeroNb; i++)
			    {
				    if(m_aHero[i].m_bQualified)
				    {
					    return m_aHero[i];
				    }
			    }
			    break;
		    default:
			    return m_aHero[m_ui32MatchIndex*2];
		    }

		    return m_aHero[0];			
	    }

	    /// <summary>
	    /// Mirrors GetNextHeroLeft with slot 2k+1, the survivor of slots 2/3 or 6/7, and in the
	    /// final the second qualified slot, found by scanning all 16 slots.
	    /// </summary>
	    public CTournamentHero GetNextHeroRight()
	    {
		    switch(m_ui32MatchIndex)
		    {
		    case 4:
			    if(m_aHero[2].m_bQualified)
			    {
				    return m_aHero[2];
			    }
			    else
			    {
				    return m_aHero[3];
			    }
		    case 5:
			    if(m_aHero[6].m_bQualified)
			    {
				    return m_aHero[6];
			    }
			    else
			    {
				    return m_aHero[7];
			    }
		    case 6:
			    int iHeroIndex = -1;
			    for(int i = 0; i < m_aHero.Length; i++)
			    {
				    if(m_aHero[i].m_bQualified)
				    {
					    // The first qualified slot is remembered in iHeroIndex and skipped; the
					    // second one is returned.
					    if(iHeroIndex == -1)
					    {
						    iHeroIndex = i;
					    }
					    else
					    {
						    return m_aHero[i];
					    }
				    }
			    }
			    break;
		    default:
			    return m_aHero[m_ui32MatchIndex*2 + 1];
		    }

		    // Slot 0 is returned when no second qualified slot exists.
		    return m_aHero[0];	
	    }

        /// <summary>
        /// Makes the same choices as GetNextHeroLeft but returns the slot index.
        /// </summary>
        public uint GetNextHeroLeftIndex()
	    {
		    switch(m_ui32MatchIndex)
		    {
		    case 4:
			    if(m_aHero[0].m_bQualified)
			    {
				    return 0;
			    }
			    else
			    {
				    return 1;
			    }
		    case 5:
			    if(m_aHero[4].m_bQualified)
			    {
				    return 4;
			    }
			    else
			    {
				    return 5;
			    }
            case 6:
			    int iHeroNb = 8;

			    if(!m_bModeSimple)
			    {
				    iHeroNb = 16;
			    }

			    for(int i = 0; i < iHeroNb; i++)
			    {
				    if(m_aHero[i].m_bQualified)
				    {
                        return (uint)i;
				    }
			    }
			    break;
		    default:
			    return m_ui32MatchIndex*2;
		    }

		    return 0;
	    }

	    public uint GetNextHeroRightIndex()
	    {
		    switch(m_ui32MatchIndex)
		    {
		    case 4:
			    if(m_aHero[2].m_bQualified)
			    {
				    return 2;
			    }
			    else
			    {
				    return 3;
			    }
		    case 5:
			    if(m_aHero[6].m_bQualified)
			    {
				    return 6;
			    }
			    else
			    {
				    return 7;
			    }
		    case 6:
			    int iHeroNb = 8;

			    if(!m_bModeSimple)
			    {
				    iHeroNb = 16;
			    }

                int iHeroIndex = -1;
			    for(int i = 0; i < iHeroNb; i++)
			    {
				    if(m_aHero[i].m_bQualified)
				    {
					    if(iHeroIndex == -1)
					    {
						    iHeroIndex = i;
					    }
					    else
					    {
						    return (uint)i;
					    }
				    }
			    }
			    break;
		    default:
			    return m_ui32MatchIndex*2 + 1;
		    }

		    return 0;
	    }

	    public CTournamentHero GetTournamentHero(uint a_ui32Index)
	    {
		    return m_aHero[a_ui32Index];
	    }
	
	    public CTournamentHero GetWinner()
	    {
		    return m_Winner;
	    }

        public uint GetWinnerIndex()
	    {
		    return m_ui32WinnerIndex;
	    }

        /// <summary>
        /// Counts human slots across all 16, not only the slots in play.
        /// </summary>
        public uint GetNbPLayers()
	    {
            uint ui32NbPlayer = 0;

		    foreach(CTournamentHero Hero in m_aHero)
		    {
			    if(!Hero.m_bAI)
			    {
				    ui32NbPlayer++;
			    }
		    }

		    return ui32NbPlayer;
	    }

	    public CGameStats GetStats()
	    {
		    return m_Stats;
	    }

        public uint GetMatchIndex()
	    {
		    return m_ui32MatchIndex;
	    }

	    public bool IsModeSimple()
	    {
		    return m_bModeSimple;
	    }

	    public void SetModeSimple(bool a_bModeSimple)
	    { 
		    m_bModeSimple = a_bModeSimple; 
	    }

	    public CTournamentHero GetFirstHeroLeft()
	    {
		    uint ui32HeroIndex = GetFirstHeroLeftIndex();
		    return m_aHero[ui32HeroIndex];
	    }

	    public CTournamentHero GetSecondHeroLeft()
	    {
		    uint ui32HeroIndex = GetSecondHeroLeftIndex();
		    return m_aHero[ui32HeroIndex];
	    }

	    public CTournamentHero GetFirstHeroRight()
	    {
		    uint ui32HeroIndex = GetFirstHeroRightIndex();
		    return m_aHero[ui32HeroIndex];
	    }

	    public CTournamentHero GetSecondHeroRight()
	    {
		    uint ui32HeroIndex = GetSecondHeroRightIndex();
		    return m_aHero[ui32HeroIndex];
	    }

        /// <summary>
        /// Team-mode left team. Match k below 4 uses slots 4k and 4k+1; match 4 takes the surviving
        /// pair starting at slot 0 or 2, and match 5 the pair at 8 or 10; the final takes the first
        /// qualified slot. Checking only a pair's first slot is enough because NotifyHeroLost
        /// clears both.
        /// </summary>
        public uint GetFirstHeroLeftIndex()
	    {
		    switch(m_ui32MatchIndex)
		    {
		    case 4:
			    if(m_aHero[0].m_bQualified)
			    {
				    return 0;
			    }
			    else
			    {
				    return 2;
			    }
		    case 5:
			    if(m_aHero[8].m_bQualified)
			    {
				    return 8;
			    }
			    else
			    {
				    return 10;
			    }
            case 6:
			    int iHeroNb = 8;

			    if(!m_bModeSimple)
			    {
				    iHeroNb = 16;
			    }

			    for(int i = 0; i < iHeroNb; i++)
			    {
				    if(m_aHero[i].m_bQualified)
				    {
                        return (uint)i;
				    }
			    }
			    break;
		    default:
			    // For example, match 3 puts slots 12 and 13 against slots 14 and 15.
			    return m_ui32MatchIndex * 4;
		    }

		    return 0;
	    }

        /// <summary>
        /// Relies on teammates sitting in adjacent slots, as RegisterPlayer places them.
        /// </summary>
        public uint GetSecondHeroLeftIndex()
	    {
		    return GetFirstHeroLeftIndex() + 1;
	    }

	    public uint GetFirstHeroRightIndex()
	    {
		    switch(m_ui32MatchIndex)
		    {
		    case 4:
			    if(m_aHero[4].m_bQualified)
			    {
				    return 4;
			    }
			    else
			    {
				    return 6;
			    }
		    case 5:
			    if(m_aHero[12].m_bQualified)
			    {
				    return 12;
			    }
			    else
			    {
				    return 14;
			    }
		    case 6:
			    int iHeroNb = 8;

			    if(!m_bModeSimple)
			    {
				    iHeroNb = 16;
			    }

                // Starting at -2 skips the first two qualified slots, the left pair, and returns
                // the third. With slots 4, 5, 12 and 13 qualified this gives 12.
                int iHeroIndex = -2;
			    for(int i = 0; i < iHeroNb; i++)
			    {
				    if(m_aHero[i].m_bQualified)
				    {
					    if(iHeroIndex <= -1)
					    {
						    iHeroIndex++;
					    }
					    else
					    {
						    return (uint)i;
					    }
				    }
			    }
			    break;
		    default:
			    return m_ui32MatchIndex * 4 + 2;
		    }

		    return 0;
	    }

	    public uint GetSecondHeroRightIndex()
	    {
		    return GetFirstHeroRightIndex() + 1;
	    }

	    /// <summary>
	    /// Number of finished matches; it selects the pairing in the GetNext and GetFirst/GetSecond
	    /// functions.
	    /// </summary>
	    protected uint m_ui32MatchIndex;
	    protected CTournamentHero m_Winner;
        protected uint m_ui32WinnerIndex;
	    protected CGameStats m_Stats;
	    protected bool m_bModeSimple;
	    /// <summary>
	    /// In team mode, partners occupy slots 2k and 2k+1.
	    /// </summary>
	    protected CTournamentHero[] m_aHero = new CTournamentHero[16];	
    }
}
