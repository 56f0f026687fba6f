namespace MadVolley
{
  /// <summary>
  /// Per-player input and hero choice for one frame of play.
  /// </summary>
  public class CGameState
  {
    //////////////////
    // Players datas

    /// <summary>
    /// Index of the player
    /// </summary>
    public int m_iPlayerIndex;
    /// <summary>
    /// Index of the hero chosen
    /// </summary>
    public int m_iHeroChosen;

    //////////////////
    // Input datas

    /// <summary>
    /// X value of the movement stick
    /// </summary>
    public float m_fInputX;
    /// <summary>
    /// Y value of the movement stick
    /// </summary>
    public float m_fInputY;
    /// <summary>
    /// True if action button has been pressed
    /// </summary>
    public bool m_bActionPressed;
    /// <summary>
    /// True if action button is held
    /// </summary>
    public bool m_bActionHold;

    /// <summary>
    /// Update 
    /// </summary>
    public void Update()
    {
    }
  }
}
