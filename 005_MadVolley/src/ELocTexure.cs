namespace MadVolley
{
	//! \brief  All available localized textures.
	public enum ELocTexure
	{
		HowToPlay,

		/// <summary>
		/// Number counts the localized textures and must stay last.
		/// </summary>
		Number,
	}
}
