/*
 * Ball kinds; Number equals the count of the three kinds before it.
 */
namespace MadVolley
{
	public enum EBallType
	{
		Normal,
		Orange,
		Basket,
	
		Number
	}
}
