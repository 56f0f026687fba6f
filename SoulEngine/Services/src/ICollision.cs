namespace SoulEngine.Services
{
    /// <summary>
    /// A contact between two forms, as CCollision2D and CCollision3D describe it.
    /// </summary>
    public interface ICollision
    {
        IForm GetFormFirst();
        IForm GetFormSecond();
        void SetForms(IForm a_FormFirst, IForm a_FormSecond);
        void ComputeCollisionParameters(out CCollisionParameters a_CollisionParameters);
    }
}
