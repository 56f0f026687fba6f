/*
 * Controller kinds: player, AI or Type_Null, with values 0 to 2.
 */
namespace MadVolley
{
	public enum EControllerType
	{
		CONTROLLER_TYPE_PLAYER,
		CONTROLLER_TYPE_AI,
		Type_Null,
	}
}
