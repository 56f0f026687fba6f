using SoulEngine.Core;

namespace MadVolley
{
	/// <summary>
	/// A game mode driven through the manager calls below and unloaded through IUnloadable.
	/// </summary>
	public interface IGameMode : IUnloadable
	{
		// Called after the locomotive created all the elements
		void CreateGameMode();
		
		// Managers Implementation
		void Start();
		void Update(CTimeManager a_Time);
		void Stop();

		// Called at the beginning of a new set
		void ReInit();
		
		void ShowGame();
		void HideGame();
		
		// Events
		void AddPoint(Team a_eScoringTeam);
		
		// Queries
		bool IsGameOver();
		bool NeedEndOfPointFade();
	}
}
