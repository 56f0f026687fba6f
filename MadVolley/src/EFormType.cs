/*
 * Collision type flags, one bit each, combined into masks with |; for example, Ball|Wall = 5.
 */
namespace MadVolley
{
	// Collision Types
	public enum EFormType
	{
		Ball		= 1 << 0,
		Hero		= 1 << 1,
		Wall		= 1 << 2,
		Projectile	= 1 << 3
	}
}
