namespace SoulEngine.Game {

    /// <summary>
    /// This is the base class of the controls for the UI
    /// </summary>
    public class CUICtrl : CUIObject {
    }

}
