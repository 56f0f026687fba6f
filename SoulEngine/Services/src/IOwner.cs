namespace SoulEngine.Services
{
    /// <summary>
    /// The object that owns forms and is told of their collisions by CServiceCollision.
    /// </summary>
    public interface IOwner
    {
        void ManageCollision(CCollisionList a_CollisionList, bool a_bDynamic);
    }
}
