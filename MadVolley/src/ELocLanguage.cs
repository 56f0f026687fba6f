/*
 * Supported languages; Number equals their count, two.
 */
namespace MadVolley
{
	public enum ELocLanguage
	{
		French,
		English,

		Number,
	}
}
