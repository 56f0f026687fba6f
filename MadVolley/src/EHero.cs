namespace MadVolley
{
	public enum EHero
	{
		HERO_BLOBBY,
		HERO_BAR,
		HERO_CAMERA,
		HERO_CANON,
		HERO_SPY,
		HERO_TARZAN,
		HERO_TIME,
		HERO_WIND,
		
		/// <summary>
		/// HERO_CLASSIC sits after the count, so it is excluded from NUMBER_OF_HERO.
		/// </summary>
		NUMBER_OF_HERO,
		
		HERO_CLASSIC, // Useful for choice display only
	}
}
