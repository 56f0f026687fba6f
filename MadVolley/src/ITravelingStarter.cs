using Microsoft.Xna.Framework;

namespace MadVolley
{
	//! \brief  Interface pour tous les objets qui veulent être utilisés comme starter.
	public interface ITravelingStarter
	{
		/// <summary>
		/// Implementers return the position where the travel ends.
		/// </summary>
		Vector2		GetTravelingEndPos();	// position du starter après le travel
	}
}
