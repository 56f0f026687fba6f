namespace SoulEngine.Services
{
    /// <summary>
    /// A 3D bounding form, the kind that CCollision3D pairs.
    /// </summary>
    public interface IBounding : IForm
    {
    }
}
