namespace MadVolley
{
	//! \brief  Represents all the available powers
	public enum EPower
	{
		/// <summary>
		/// None marks no power; Number counts powers and must stay last.
		/// </summary>
		None,

		MegaJump,
		Smash,
		Time,
		Wind,
		Spy,
		Camera,
		Tarzan,
		Canon,
		
		Number,
	}
}
