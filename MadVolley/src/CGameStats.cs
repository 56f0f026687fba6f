namespace MadVolley
{
  /// <summary>
  /// Match counters for four slots. Each array is indexed by player or team, 0 to 3.
  /// </summary>
  public class CGameStats
  {
    /// <summary>
    /// Nb of points won for each team
    /// </summary>
    public uint[] m_ui32PointNb = new uint[4];

    /// <summary>
    /// Nb of points won by winning point (no let or fault)
    /// </summary>
    public uint[] m_ui32WinPointNb = new uint[4];

    /// <summary>
    /// Nb of ace (point won at service)
    /// </summary>
    public uint[] m_ui32AceNb = new uint[4];

    /// <summary>
    /// Nb of point won by power
    /// </summary>
    public uint[] m_ui32PowerPointNb = new uint[4];

    /// <summary>
    /// Nb of fault made
    /// </summary>
    public uint[] m_ui32FaultNb = new uint[4];

    /// <summary>
    /// Nb of Let replayed
    /// </summary>
    public uint[] m_ui32LetNb = new uint[4];

    /// <summary>
    /// Nb of use of the power
    /// </summary>
    public uint[] m_ui32PowerUseNb = new uint[4];

    /// <summary>
    /// Initialize the content of the stats
    /// </summary>
    public void Initialize()
    {
      // The loop count must match the array length of 4; any larger value throws
      // IndexOutOfRangeException.
      uint ui32PlayerNb = 4;

      for (uint ui32GamerIndex = 0; ui32GamerIndex < ui32PlayerNb; ui32GamerIndex++)
      {
        m_ui32PointNb[ui32GamerIndex] = 0;
        m_ui32WinPointNb[ui32GamerIndex] = 0;
        m_ui32AceNb[ui32GamerIndex] = 0;
        m_ui32PowerPointNb[ui32GamerIndex] = 0;
        m_ui32FaultNb[ui32GamerIndex] = 0;
        m_ui32LetNb[ui32GamerIndex] = 0;
        m_ui32PowerUseNb[ui32GamerIndex] = 0;
      }
    }
  }
}
