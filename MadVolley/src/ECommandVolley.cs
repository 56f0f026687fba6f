namespace MadVolley
{
	//! \brief  Represents the available commands.
	public enum ECommandVolley
	{
		UP,
		DOWN,
		LEFT,
		RIGHT,
		
		/// <summary>
		/// NUMBER_OF_COMMANDS counts the commands and must stay last.
		/// </summary>
		NUMBER_OF_COMMANDS
	}
}
