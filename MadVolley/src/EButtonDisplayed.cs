namespace MadVolley
{
	//! \brief  Buttons displayed on a screen.
	public enum EButtonDisplayed
	{
		None,
		Accept,
		Back,
		/// <summary>
		/// Combined entries name button pairs; these values are not bit flags.
		/// </summary>
		AcceptAndBack,
		RestartAndQuit
	}
}
