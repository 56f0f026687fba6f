/*
 * Holds the AI players in two lists, split by the team their hero has when registered, and drives
 * them each frame. In story mode, Update first gives each AI a court position. A lone AI on a side
 * goes Front or Back depending on where that side's human hero stands, and is flagged as having a
 * player teammate. When a side has several AIs, the first in list order goes Front and the rest go
 * Back. All left AIs are then updated, then all right AIs. Start and Reinit reset every registered
 * AI, and Unload empties both lists.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoulEngine;
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Services;

namespace MadVolley
{
	//! \brief  Manages the AI players of both teams.
	public class CAIManager : IUpdatable, IUnloadable
	{
		/// <summary>
		/// List order matters: in story mode with several AIs, index 0 is set Front and every later
		/// one Back.
		/// </summary>
		public List<CAIPlayer> m_lAILeft = new List<CAIPlayer>();
		public List<CAIPlayer> m_lAIRight = new List<CAIPlayer>();
		
		public	void	Start()
		{
			Reinit();
		}
			
		public	void	Update(CTimeManager a_Time)
		{
			// Init AIPosition
			if (CGame.m_GameMgr.GetGameConfig().GetModeIndex() == (uint)EGameModeIndex.GAME_MODE_STORY)
			{
				// Team left
				bool bFirst = true;
				foreach (CAIPlayer iAi in m_lAILeft)
				{
					// Alone AI
					if (m_lAILeft.Count == 1)
					{
						// Find the teammate and set the Position
						for (int iHero = 0; iHero < CGame.m_lHero.Count; ++iHero)
						{
							CHero hero = CGame.m_lHero[iHero];
							// Only the first non-AI hero whose real team matches counts. If there
							// is none, the lone AI keeps its earlier position and its teammate
							// flag is not set here.
							if (hero.GetRealTeam() == Team.Team_Left && hero.GetIsAI() == false)
							{
								// Example: a teammate at X = -4.0 puts the AI Front, while one at
								// X = -2.0 puts it Back. The right side mirrors this with X >
								// 3.875.
								if (hero.GetPosition().X < -3.875f)
								{
									iAi.SetPosition(CAIPlayer.AIPosition.Front);
								}
								else
								{
									iAi.SetPosition(CAIPlayer.AIPosition.Back);
								}
								
								iAi.SetPlayerTeamate(true);
								break;
							}
						}
					}
					else
					{
						// Classical position
						if (bFirst == true)
						{
							bFirst = false;
							iAi.SetPosition(CAIPlayer.AIPosition.Front);
						}
						else
						{
							iAi.SetPosition(CAIPlayer.AIPosition.Back);
						}
					}
				}
				
				// Team right
				bFirst = true;
				foreach (CAIPlayer iAi in m_lAIRight)
				{
					// Alone AI
					if (m_lAIRight.Count == 1)
					{
						// Find the teammate and set the Position
						for (int iHero = 0; iHero < CGame.m_lHero.Count; ++iHero)
						{
							CHero hero = CGame.m_lHero[iHero];
							if (hero.GetRealTeam() == Team.Team_Right && hero.GetIsAI() == false)
							{
								if (hero.GetPosition().X > 3.875f)
								{
									iAi.SetPosition(CAIPlayer.AIPosition.Front);
								}
								else
								{
									iAi.SetPosition(CAIPlayer.AIPosition.Back);
								}
								
								iAi.SetPlayerTeamate(true);
								break;
							}
						}
					}
					else
					{
						// Classical position
						if (bFirst == true)
						{
							bFirst = false;
							iAi.SetPosition(CAIPlayer.AIPosition.Front);
						}
						else
						{
							iAi.SetPosition(CAIPlayer.AIPosition.Back);
						}
					}
				}
				
			}
			
			// Every AI is updated in every mode, but positions are only reassigned in story mode.
			foreach (CAIPlayer iLAIPlayer in m_lAILeft)
			{
				iLAIPlayer.Update(a_Time);
			}

			foreach (CAIPlayer iRAIPlayer in m_lAIRight)
			{
				iRAIPlayer.Update(a_Time);
			}
		}
			
		public	void	Stop()
		{
			
		}
		
		public	void	Pause()
		{
			
		}
			
		public	void	Resume()
		{
			
		}
			
		public	void	Reinit()
		{
			foreach (CAIPlayer iLAIPlayer in m_lAILeft)
			{
				iLAIPlayer.Reinit();
			}
			
			foreach (CAIPlayer iRAIPlayer in m_lAIRight)
			{
				iRAIPlayer.Reinit();
			}
		}
		
		/// <summary>
		/// Any team other than Team_Left goes to the right list. Registering the same player twice
		/// puts it in a list twice, so it is updated twice per frame.
		/// </summary>
		public void RegisterAI(CAIPlayer a_IA)
		{
			if (a_IA.GetHero().GetTeam() == Team.Team_Left)
			{
				m_lAILeft.Add(a_IA);
			}
			else
			{
				m_lAIRight.Add(a_IA);
			}
		}
		
		public void UnregisterAI(CAIPlayer a_IA)
		{
			// Taken from the list that holds the player: its hero's team may have changed since
			// RegisterAI.
			if (m_lAILeft.Contains(a_IA))
			{
				m_lAILeft.Remove(a_IA);
			}
			else
			{
				// A player in neither list is not found by List.Remove, which leaves the list
				// unchanged.
				m_lAIRight.Remove(a_IA);
			}
		}
			
		public	void	Unload()
		{
			// The players are only forgotten here; none of them is reinitialized.
			m_lAILeft.Clear();
			m_lAIRight.Clear();
		}
	}
}
