
namespace MadVolley
{
	//! \brief  Represents all the available team
	public enum Team
	{
		Team_Left,
		Team_Right,
		
		/// <summary>
		/// Number counts the teams and must stay last.
		/// </summary>
		Number
	}

}
