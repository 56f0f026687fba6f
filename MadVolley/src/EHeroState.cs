/*
 * Includes power phases and grab states. CHeroWind enters and leaves UsePower, and its SetState
 * stops the wind when leaving it. Number equals the count.
 */
namespace MadVolley
{
	//! \brief  State of a hero.
	public enum EHeroState
	{
		Static,
		Static_Alt,
		Move,
		Jump,
		Jump_Static,
		Land,
		UsePower,
		Stoned,
		PowerAnimationEnded,
		PowerEnded,
		TurnCamera,
		TimeUnstopped,
		PowerSuccess,
		PowerFail,
		PowerCatching,
		PowerCatched,
		PowerReleasing,
		Grabbed_Left,
		Grabbed_Right,
		Grabbed_OnWall,
		Grabbed_OnWallJump,
		
		Number,
	}
}
