namespace MadVolley
{
	//! \brief  All available localized textures.
	public enum ELocTexure
	{
		HowToPlay,
		Quit1,
		Quit2,

		/// <summary>
		/// Number counts the localized textures and must stay last.
		/// </summary>
		Number,
	}
}
