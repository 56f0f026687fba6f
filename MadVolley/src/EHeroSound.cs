namespace MadVolley
{
	//! \brief  Sounds of a hero.
	public enum EHeroSound
	{
		Jump,
		Move,
		Land,
		UsePower,
		UsePowerFail,
		UsePowerSpecific,
		FullPower,
		HitBall,
		WinPoint,
		LosePoint,
		
		/// <summary>
		/// Number counts hero sounds and must stay last.
		/// </summary>
		Number,
	}
}
