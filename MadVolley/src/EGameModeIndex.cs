/*
 * Game mode indices; CAIManager compares GetModeIndex() against GAME_MODE_STORY (1) cast to uint.
 */
namespace MadVolley
{
	public enum EGameModeIndex
	{
		GAME_MODE_QUICK,
		GAME_MODE_STORY,
		GAME_MODE_TOURNAMENT,
		GAME_MODE_CLASSIC,
		GAME_MODE_XBOX_LIVE,
		GAME_MODE_MINI_GAMES,
		
		GAME_MODE_NUMBER,
	}
}
