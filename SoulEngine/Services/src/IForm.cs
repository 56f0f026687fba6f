namespace SoulEngine.Services
{
    /// <summary>
    /// A collision form registered with CServiceCollision; AForm is its base implementation.
    /// </summary>
    public interface IForm
    {
        void ComputeCollision(IForm a_Form, out ICollision a_Collision);
        IOwner GetOwner();
        void SetOwner(IOwner a_Owner);
        uint GetFormType();
        uint GetFormcollideWithType();
        bool IsAwake();
        void SetAwake(bool a_bVal);
    }
}
