/*
 * A scene-graph node holding a local matrix, a cached world matrix, a parent, child nodes and
 * attached movable objects. World matrices are built as local times parent, either by
 * ComputeMatrixWorld walking up to the root or by UpdateMatrixWorld pushing down to children.
 * Attach and detach calls keep each child's or object's back-reference in step with this node's
 * lists. Draw recurses through the children before drawing this node's visible renderables.
 */
#region using region.

using System.Collections.Generic;
using Microsoft.Xna.Framework; 
using SoulEngine.Core;
#endregion

namespace SoulEngine.Graphic
{
    public class CSceneNode : IObjectRelative, INode
    {
        #region member variable region.

        /// <summary>
        /// Local transform relative to the parent; the position, direction and orientation setters
        /// all edit this one matrix.
        /// </summary>
        protected Matrix                m_Matrix        = Matrix.Identity;
        /// <summary>
        /// Cached result that changes only when ComputeMatrixWorld, UpdateMatrixWorld or
        /// SetMatrixWorld runs, so it lags behind local edits until one of them does.
        /// </summary>
        protected Matrix                m_MatrixWorld   = Matrix.Identity;
        protected INode                m_Parent;
        protected List<CSceneNode>      m_vChildren     = new List<CSceneNode>();
        protected List<IObjectMovable>  m_vObjetMovables= new List<IObjectMovable>();
        /// <summary>
        /// Kept apart from m_Matrix; neither world-matrix method reads it.
        /// </summary>
        protected float                 m_fScale        = 1.0f;

        #endregion
        #region Position region.
        public Matrix GetMatrix()
        {
            return m_Matrix;
        }

        public void SetMatrix(Matrix a_Matrix)
        {
            m_Matrix = a_Matrix;
        }

        public Vector3 GetPosition()
        {
            return m_Matrix.Translation;
        }

        public void SetPosition(Vector3 a_v3Position)
        {
            // Only the translation changes, so rotation and scale stay.
            m_Matrix.Translation = a_v3Position;
        }

        public Vector3 GetDirection()
        {
            return m_Matrix.Forward;
        }

        public void SetDirection(Vector3 a_v3Direction)
        {
            // Writes only the Forward axis, which XNA stores negated in the third row; Right and
            // Up are left as they were.
            m_Matrix.Forward = a_v3Direction;
        }

        public Quaternion GetOrientation()
        {
            Vector3 v3;
            Quaternion quat;
            Vector3 v31;

            // Decompose splits the matrix into scale, rotation and translation; only the rotation
            // is returned.
            m_Matrix.Decompose(out v3, out quat, out v31);
            return quat;
        }

        public void SetOrientation(Quaternion a_Orientation)
        {
            // Rebuilds the whole local matrix from the rotation, so any position or scale set
            // before is lost; set the orientation first, then the position.
            Matrix.CreateFromQuaternion(ref a_Orientation, out m_Matrix);
        }

        public Matrix GetMatrixWorld()
        {
            return m_MatrixWorld;
        }

        public void SetMatrixWorld(Matrix a_Matrix)
        {
            m_MatrixWorld = a_Matrix;
        }

        public Vector3 GetPositionWorld()
        {
            return m_MatrixWorld.Translation;
        }

        public Vector3 GetDirectionWorld()
        {
            return m_MatrixWorld.Forward;
        }

        public Quaternion GetOrientationWorld()
        {
            Vector3 v3;
            Quaternion quat;
            Vector3 v31;

            m_MatrixWorld.Decompose(out v3, out quat, out v31);
            return quat;
        }

        /// <summary>
        /// Will recompute the matrix world and return it, call by Scene tree. 
        /// </summary>
        /// <returns></returns>
        public Matrix ComputeMatrixWorld()
        {
            // A parent with no parent of its own must be the CSceneTree, or the cast fails; any
            // other parent is a CSceneNode and recurses, so each call walks up to the root.
            // Example: local translation (1,0,0) under a tree translated by (0,5,0), with no
            // rotation, gives world translation (1,5,0).
            if (m_Parent == null)
            {
                m_MatrixWorld = m_Matrix;
            }
            else if (m_Parent.GetParent() == null)
            {
                m_MatrixWorld = m_Matrix * ((CSceneTree) m_Parent).GetMatrix();
            }
            else
            {
                m_MatrixWorld = m_Matrix * ((CSceneNode) m_Parent).ComputeMatrixWorld();
            }
            return m_MatrixWorld;
        }

        public void UpdateMatrixWorld(Matrix a_Matrix)
        {
            // The local matrix is applied before the parent's world matrix, and then children are
            // updated top-down, so each one sees its parent's new value.
            m_MatrixWorld = m_Matrix * a_Matrix;

            foreach (CSceneNode child in m_vChildren)
            {
                child.UpdateMatrixWorld(m_MatrixWorld);
            }
        }
        #endregion
        #region Node interface.

        public INode GetParent()
        {
            return m_Parent;
        }

        public void SetParent(INode a_Node)
        {
            m_Parent = a_Node;
        }

        public uint GetNumberOfChildren()
        {
            return (uint)m_vChildren.Count;
        }

        public INode GetChild(uint a_ui32Index)
        {
            return m_vChildren[(int)a_ui32Index];
        }

        public void AttachChild(INode a_Node)
        {
            // The node must be a CSceneNode or the cast throws. It is not removed from an earlier
            // parent's list, so detach it there first.
            a_Node.SetParent(this);

            m_vChildren.Add((CSceneNode)a_Node);
        }

        public void DetachChild(uint a_ui32Index)
        {
            m_vChildren[(int) a_ui32Index].SetParent(null);
            
            m_vChildren.RemoveAt((int) a_ui32Index);
        }

        public void DetachChild(INode a_Node)
        {
            a_Node.SetParent(null);
            m_vChildren.Remove((CSceneNode)a_Node);
        }

        public void DetachAllChildren()
        {
            // Each child's parent link is cleared before it leaves the list, as in the
            // single-child detach methods.
            while (m_vChildren.Count > 0)
            {
                m_vChildren[0].SetParent(null);
                m_vChildren.RemoveAt(0);
            }
        }
        #endregion
        #region IObjectRelative interface.

        public float GetScale()
        {
            return m_fScale;
        }

        public void SetScale(float a_fScale)
        {
            m_fScale = a_fScale;
        }

        public uint GetNumberOfObjectMovables()
        {
            return (uint)m_vObjetMovables.Count;
        }

        public IObjectMovable GetObjectMovable(uint a_ui32Index)
        {
            return m_vObjetMovables[(int) a_ui32Index];
        }

        public void AttachObjectMovable(IObjectMovable a_ObjectMovable)
        {
            a_ObjectMovable.SetSceneNode(this);

            m_vObjetMovables.Add(a_ObjectMovable);
        }

        public void DetachObjectMovable(uint a_ui32Index)
        {
            m_vObjetMovables[(int)a_ui32Index].SetSceneNode(null);

            m_vObjetMovables.RemoveAt((int)a_ui32Index);
        }

        public void DetachObjectMovable(IObjectMovable a_ObjectMovable)
        {
            a_ObjectMovable.SetSceneNode(null);
            m_vObjetMovables.Remove(a_ObjectMovable);
        }

        public void DetachAllObjectMovables()
        {
            while (m_vObjetMovables.Count > 0)
            {
                m_vObjetMovables[0].SetSceneNode(null);
                m_vObjetMovables.RemoveAt(0);
            }
        }

        public void Draw()
        {
            // Children draw depth-first before this node's own objects, so a child's content comes
            // before its parent's in draw order.
            foreach (CSceneNode child in m_vChildren)
            {
                child.Draw();
            }

            foreach (IObjectMovable objectMovable in m_vObjetMovables)
            {
                // Objects that are hidden or are not IRenderable are skipped; IRenderable extends
                // IDrawable, which supplies Draw.
                if (objectMovable is IRenderable && ((IRenderable) objectMovable).IsVisible())
                {
                    ((IDrawable) (IRenderable) objectMovable).Draw();
                }
            }
        }
        #endregion
    }
}
