/*
 * Success ids grouped as story, first victory and arcade, numbered from 0 in declaration order.
 * SUCCES_NUMBER equals the count of the eleven ids before it.
 */
namespace MadVolley
{
	public enum ESucces
	{
		// Story
		SUCCES_GAME_ENDED_WITH_ONE_HERO,
		SUCCES_GAME_ENDED_WITH_ALL_HEROES,
		SUCCES_TOURNAMENT_WON,
		
		// Premiere victoire
		SUCCES_GAME_WON_VERSUS_IA1_WITHOUT_LOOSE_POINT,
		SUCCES_GAME_WON_VERSUS_IA2_WITHOUT_LOOSE_POINT,
		SUCCES_GAME_WON_VERSUS_IA3_WITHOUT_LOOSE_POINT,
		
		// Arcade
		SUCCES_3000_POINTS,
		SUCCES_200_LETS,
		SUCCES_500_POWERS,
		SUCCES_100_GAMES_SIMPLE,
		SUCCES_100_GAMES_DOUBLE,

		SUCCES_NUMBER,
	}
}
