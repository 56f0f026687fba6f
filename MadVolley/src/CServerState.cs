/*
 * Holds a per-frame Update hook for server state; its body is empty, so calling it has no effect.
 */
using SoulEngine.Core;
using SoulEngine.Game;

namespace MadVolley
{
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
