namespace MadVolley
{
	//! \brief  All available sound.
	public enum EMenuSound
	{
		MENU_SOUND_CHANGE,
		MENU_SOUND_ACCEPT,
		MENU_SOUND_BACK,
		MENU_SOUND_WRONG,
	
		/// <summary>
		/// MENU_SOUND_NUMBER counts menu sounds and must stay last.
		/// </summary>
		MENU_SOUND_NUMBER,
	}
}
