/*
 * Input actions: directions and pad directions first, then menu and play actions. NUMBER_OF_INPUTS
 * is 15.
 */
namespace MadVolley
{
	public enum EInputVolley
	{
		UP,
		DOWN,
		LEFT,
		RIGHT,
		
		PAD_UP,
		PAD_DOWN,
		PAD_LEFT,
		PAD_RIGHT,
		
		ACCEPT,
		BACK,
		
		PAUSE,

		JUMP,
		POWER,

		CHANGE_TEAM,
		INVITATION,
		
		NUMBER_OF_INPUTS,
	}
}
