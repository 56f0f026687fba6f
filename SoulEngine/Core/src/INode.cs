/*
 * Describes a tree node with one parent and children addressed by unsigned index, which can be
 * detached by index, by node, or all at once.
 */
namespace SoulEngine.Core
{
    public interface INode
    {
        INode GetParent();
        void SetParent(INode a_Node);

        uint GetNumberOfChildren();
        INode GetChild(uint a_ui32Index);

        void AttachChild(INode a_Node);

        void DetachChild(uint a_ui32Index);
        void DetachChild(INode a_Node);
        void DetachAllChildren();
    }
}
