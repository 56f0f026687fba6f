/*
 * CHeroWind uses these values as indices into m_apAnimations; Number equals their count.
 */
namespace MadVolley
{
	public enum EHeroAnim
	{
		Static,
		Jump,
		UsePower,
		Move,
		Jump_Static,
		Land,
		HitBall,
		WinPoint,
		LosePoint,
		Victory,
		Defeat,
		Stoned,
		Static_Alt,
		
		Number,
	}
}
