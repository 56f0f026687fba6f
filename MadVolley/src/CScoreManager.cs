/*
 * Keeps points and sets for two teams, indexed by the integer value of Team, and decides when a
 * set and the match are won using targets from a CGameConfig. SetGameConfig must be called before
 * AddPoint or IsGameOver, which read it; Initialize zeroes all counters.
 */
using Microsoft.Xna.Framework;

namespace MadVolley
{
	public class CScoreManager
	{
		protected CGameConfig m_GameConfig;

		/// <summary>
		/// Points in the current set for each team; both are reset to zero whenever a set is won.
		/// </summary>
		protected uint[] m_ui32PointNb  = new uint[2];
		protected uint[] m_ui32SetNb = new uint[2];
		/// <summary>
		/// Final scores of the most recently won set, copied before the reset so that score stays
		/// readable.
		/// </summary>
		protected uint[] m_ui32PointNbInLastSet = new uint[2];

		public CScoreManager()
		{
		}

		public uint GetNbPoints(Team a_eTeam)
		{
			return m_ui32PointNb[(int)a_eTeam];
		}
		public uint GetNbSets(Team a_eTeam)
		{
			return m_ui32SetNb[(int)a_eTeam];
		}

		public void SetNbPoints(Team a_eTeam, uint a_ui32Value)
		{
			m_ui32PointNb[(int)a_eTeam] = a_ui32Value;
		}
		public void SetNbSets(Team a_eTeam, uint a_ui32Value)
		{
			m_ui32SetNb[(int)a_eTeam] = a_ui32Value;
		}

		public void SetGameConfig(CGameConfig a_GameConfig)
		{
			m_GameConfig = a_GameConfig;
		}

		public uint GetNbPointsInLastSet(Team a_eTeam)
		{
			return m_ui32PointNbInLastSet[(int)a_eTeam];
		}

		public void SetNbPointsInLastSet(Team a_eTeam, uint a_ui32NbPoints)
		{
			m_ui32PointNbInLastSet[(int)a_eTeam] = a_ui32NbPoints;
		}
	
		public void Initialize()
		{
			uint ui32Teams = 2; // 2 Teams in MadVolley
			for(uint ui32Current = 0; ui32Current < ui32Teams; ui32Current++)
			{
				m_ui32PointNb[ui32Current]	= 0;
				m_ui32SetNb[ui32Current]	= 0;
				m_ui32PointNbInLastSet[ui32Current] = 0;
			}
		}

		/// <summary>
		/// A set is won once a team reaches GetPointNb points with a lead of at least two. With a
		/// target of 15, a score of 15-14 does not end the set but 16-14 does. The set count then
		/// rises, 16 and 14 are stored as the last set, and both point counts return to 0.
		/// </summary>
		public void AddPoint(Team a_eTeam)
		{
			uint ui32Index = (uint)a_eTeam;
			m_ui32PointNb[ui32Index]++;
			if(m_ui32PointNb[ui32Index] >= m_GameConfig.GetPointNb())
			{
				uint ui32Adv = (ui32Index+1)%2;
				if(m_ui32PointNb[ui32Index] >= m_ui32PointNb[ui32Adv] + 2)
				{
					m_ui32SetNb[ui32Index]++;
					m_ui32PointNbInLastSet[ui32Index] = m_ui32PointNb[ui32Index];
					m_ui32PointNbInLastSet[ui32Adv] = m_ui32PointNb[ui32Adv];
					m_ui32PointNb[ui32Index] = 0;
					m_ui32PointNb[ui32Adv] = 0;
				}
			}
		}

		/// <summary>
		/// True as soon as either team's set count equals GetSetNb exactly.
		/// </summary>
		public bool IsGameOver()
		{
			uint ui32Teams = 2; // 2 Teams in MadVolley
			for(uint ui32Current = 0; ui32Current < ui32Teams; ui32Current++)
			{
				if(m_ui32SetNb[ui32Current] == m_GameConfig.GetSetNb())
				{
					return true;
				}
			}
			return false;
		}
	}
}
