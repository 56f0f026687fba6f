namespace MadVolley
{
	//! \brief  All available Menu textures.
	public enum EMenuTexture
	{
		Background,
		ButtonNormal,
		ButtonOver,
		StartBkg,
		StartDecors,
		StartName,
		StartSun,
		StartBird,
		StartCrab,
		StartStar,

		/// <summary>
		/// Number counts menu textures and must stay last.
		/// </summary>
		Number,
	}
}
