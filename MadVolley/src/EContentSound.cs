namespace MadVolley
{
	//! \brief  All available sound.
	public enum EContentSound
	{
		// Beach
		HitBall12D,
		/// <summary>
		/// Values are sequential and the group comments carry no weight, so inserting a sound
		/// shifts every later value.
		/// </summary>
		HitBall1,
		Wind,
		SingeHit,
		Monkey,
		
		// Snow
		SnowWave0,
		SnowWave1,
		SnowWave2,
		SnowWave3,
		SnowWave4,
		
		// Jungle
		Jungle,
		JungleBird1,
		JungleBird2,
		JungleBird3,
		JungleBird4,
		
		// Ville
		Ville,
		
		// New Zeland
		BeachAmbiant,
		BeachBird,
		
		// General
		Mur,

		// Menu
		Select,
		Click,
		Wrong,
		Back,
		Point,
		Victory,
		Defait,

		// Minijeux
		GlueMur,
		Bonus,
		HitBall5,
		HitBall53D,
		
		// Sons de hero
		BlocHit,
		Jump,
		Power,
		Land,
		GaugeFull,
		Move,
		BatPower,
		BatWrong,
		SnowBallTrow,
		SnowBall,
		BonusFall,
		JumperPower,
		CanonFire,
		Explosion,
		MissileLaunch,
		Roule,
		Coughing,
		Slap,
		GlueBalle,
		GlueAvale,
		GlueMove,
	
		/// <summary>
		/// Number counts the sounds; new entries go above it.
		/// </summary>
		Number,
	}
}
