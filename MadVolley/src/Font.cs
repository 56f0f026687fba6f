/*
 * Font ids; Number equals the count of the four fonts before it.
 */
namespace MadVolley
{
	public enum Font
	{
		Default,
		Arial,
		Score,
		Title,

		Number,
	}
}
