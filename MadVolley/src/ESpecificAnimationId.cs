/*
 * Ids of four Glue_ animations; Number equals their count, 4.
 */
namespace MadVolley
{
	public enum ESpecificAnimationId
	{
		Glue_OnWall,
		Glue_Release,
		Glue_OnWallJump,
		Glue_OnWallLand,
		
		Number,
	}
}
