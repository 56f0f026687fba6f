using SoulEngine.Core;
using SoulEngine.Enums;
using SoulEngine.Graphic.D3D;
using SoulEngine.Game;

namespace MadVolley
{
  /// <summary>
  /// Holds no state; Update does nothing at all when called.
  /// </summary>
  public class CServerState
  {
    // -------------------------------------------------------------------------
    //  Name        : Update
    //  Description : -
    // -------------------------------------------------------------------------
    public void Update()
    {
    }
  }
}
