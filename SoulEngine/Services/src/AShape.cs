namespace SoulEngine.Services
{
    /// <summary>
    /// Definition of a 2D shape.
    /// </summary>
    public abstract class AShape : AForm
    {

    }
}
