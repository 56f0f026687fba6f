#region using region.

#endregion

namespace SoulEngine.Graphic
{
    /// <summary>
    /// attach an objet to a node, the interface is use with the composite pattern (scene graph).
    /// </summary>
    public interface IObjectMovable
    {
        #region access methods.
        /// <summary>
        /// Object that can be attached to a scene node and follows that node's transform.
        /// </summary>
        CSceneNode GetSceneNode();
        void SetSceneNode(CSceneNode a_SceneNode);
        #endregion
    }
}
