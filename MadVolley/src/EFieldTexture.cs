namespace MadVolley
{
	//! \brief  All available field textures.
	public enum EFieldTexture
	{
		BeachBackground,

		/// <summary>
		/// Number counts the field textures and must stay last.
		/// </summary>
		Number,
	}
}
