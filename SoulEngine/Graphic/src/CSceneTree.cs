using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework;

namespace SoulEngine.Graphic
{
    /// <summary>
    /// This class represents the tree of the game, informations about 
    /// the position, orientation and texture of the object inside the game
    /// The tree is built with father and son nodes
    /// </summary>
    public class CSceneTree : SoulEngine.Core.IObjectSituated, SoulEngine.Core.INode
    {
        /// <summary>
        /// Root transform. UpdateAllSceneNodes hands it to every child as the parent world matrix,
        /// so changing it moves the whole scene.
        /// </summary>
        protected Matrix m_Matrix = Matrix.Identity;
        protected List<CSceneNode> m_vSceneNodes = new List<CSceneNode>(); 

        /// <summary>
        /// Getter of the matrix attribute of the current node
        /// </summary>
        /// <returns>Matrix attribute of the node</returns>
        public Matrix GetMatrix()
        {
            return m_Matrix;
        }
        /// <summary>
        /// This function sets the matrix attribute of a node
        /// </summary>
        /// <param name="a_Matrix">Is the desired matrix attribute of the node</param>
        public void SetMatrix(Matrix a_Matrix)
        {
            m_Matrix = a_Matrix;
        }

        #region Situated Methods

        /// <summary>
        /// Getter function of the position of the Node
        /// </summary>
        /// <returns>Return the
        /// position of the matrix</returns>
        public Vector3 GetPosition()
        {
            // Translation is only the position row of the matrix, so reading or writing it leaves
            // rotation and scale unchanged.
            return m_Matrix.Translation;
        }
        /// <summary>
        /// Modifies the position of the matrix for a new
        /// position matrix
        /// <param name="a_v3Position">Is the desired position of  
        /// the node's matrix</param>
        /// </summary>
        public void SetPosition(Vector3 a_v3Position)
        {
            m_Matrix.Translation = a_v3Position;
        }

        /// <summary>
        /// This function gets the direction of the matrix
        /// attribute of the node
        /// </summary>
        /// <returns>Return the
        /// direction of the matrix</returns>
        public Vector3 GetDirection()
        {
            return m_Matrix.Forward;
        }
        /// <summary>
        /// This function sets the direction of the
        /// forward vector of the matrix of the node 
        /// </summary>
        /// <param name="a_v3Direction">Direction is the
        /// desired direction of the matrix</param>
        public void SetDirection(Vector3 a_v3Direction)
        {
            // Only the Forward row is replaced. Up and Right keep their old values, so the matrix
            // stays orthonormal only if the caller passes a direction consistent with them.
            m_Matrix.Forward = a_v3Direction;
        }

        /// <summary>
        /// This function gets the orientation
        /// of the matrix attribute of the node
        /// </summary>
        /// <returns>Returns the orientation quaternion 
        /// as result going through the matrix attribute</returns>
        public Quaternion GetOrientation()
        {
            Quaternion qOrientation;
            Vector3 v3scale = Vector3.Zero;
            Vector3 v3Position = Vector3.Zero;

            // Decompose also extracts scale and translation; only the rotation part is returned.
            m_Matrix.Decompose(out v3scale, out qOrientation, out v3Position);

            return qOrientation;
        }
        /// <summary>
        /// This function sets an orientation quaternion
        /// to the attribute of the matrix of the node
        /// </summary>
        /// <param name="a_Orientation">Is the desired 
        /// orientation of the matrix</param>
        public void SetOrientation(Quaternion a_Orientation)
        {
            // This rebuilds the whole matrix from the rotation, so any earlier position and scale
            // are reset. Call SetPosition after this, not before.
            Matrix.CreateFromQuaternion(ref a_Orientation, out m_Matrix);
        }
        #endregion

        #region Tree Methods

        /// <summary>
        /// This method return the parent of the node
        /// </summary>
        /// <remarks>The scene tree has no parent so it returns null</remarks>
        /// <returns>Returns null since the tree has no parent</returns>
        public SoulEngine.Core.INode GetParent()
        {
            return null;
        }
        /// <summary>
        /// Saves a new parent in the parent attribute of the node
        /// </summary>
        /// <remarks>this method is not implemented since the tree
        /// cannot have a new parent</remarks>
        /// <param name="a_Node">Reference of the node that wants
        /// to be set as the parent</param>
        public void SetParent(SoulEngine.Core.INode a_Node)
        {
            //Does nothing

        }
        /// <summary>
        /// Getter function of the number of son nodes that the tree has
        /// </summary>
        /// <returns>Returns the number of son nodes</returns>
        public uint GetNumberOfChildren()
        {
            return (uint)m_vSceneNodes.Count;
        }

        /// <summary>
        /// This function return a specific son node
        /// </summary>
        /// <param name="a_ui32Index">Index of the desired son</param>
        /// <returns>Returns a son node for scene tree</returns>
        public SoulEngine.Core.INode GetChild(uint a_ui32Index)
        {
            // The unchecked cast turns indices above int.MaxValue negative, and the list then
            // throws ArgumentOutOfRangeException.
            return m_vSceneNodes[(int)a_ui32Index];
        }

        /// <summary>
        /// Inserts a son node to the vector of son nodes
        /// </summary>
        /// <param name="a_Node">Son node</param>
        public void AttachChild(SoulEngine.Core.INode a_Node)
        {
            // The parent is set before the cast, so a node that is not a CSceneNode gets this tree
            // as its parent and the cast then throws without adding it.
            a_Node.SetParent(this);
            m_vSceneNodes.Add((CSceneNode)a_Node);
        }
       
        /// <summary>
        /// This function deletes a son node in the vector of sons nodes
        /// </summary>
        /// <param name="a_ui32Index">Index of the son that we want to detach</param>
        public void DetachChild(uint a_ui32Index)
        {
            // The parent link is cleared while the index still points at the node, before removal
            // shifts the list.
            m_vSceneNodes[(int)a_ui32Index].SetParent(null);
            m_vSceneNodes.RemoveAt((int)a_ui32Index);
        }

        /// <summary>
        /// This function deletes a son node in the vector of sons nodes
        /// </summary>
        /// <param name="a_Node">Reference of the node we want to detach</param>
        public void DetachChild(SoulEngine.Core.INode a_Node)
        {
            // The parent is cleared even when the node is not in the list; Remove then returns
            // false and nothing else changes.
            a_Node.SetParent(null);     
            m_vSceneNodes.Remove((CSceneNode)a_Node);
        }

        /// <summary>
        /// This function delete all the son nodes in the vector of sons nodes
        /// </summary>
        public void DetachAllChildren()
        {
            // Index 0 is always removed, so the loop runs exactly Count times and ends on an empty
            // list; every node loses its parent.
            while (m_vSceneNodes.Count > 0)
            {
                m_vSceneNodes[0].SetParent(null);
                m_vSceneNodes.RemoveAt(0);
            }
        }

        #endregion
  
        //Instance
        private static readonly CSceneTree m_Instance = new CSceneTree();
        /// <summary>
        /// A single shared tree is created when the type initializes; every caller gets the same
        /// instance.
        /// </summary>
        public static CSceneTree GetInstance()
        {
            return m_Instance;
        }

        /// <summary>
        /// this function updates the entirely scene graph
        /// </summary>
        public void UpdateAllSceneNodes()
        {
            foreach (CSceneNode sceneNode in m_vSceneNodes)
            {
                // Each child combines its local matrix with the root matrix; children are expected
                // to pass their result on down the tree.
                sceneNode.UpdateMatrixWorld(m_Matrix);
            }
        }

        public void Draw()
        {
            // Nodes draw in attach order, so later children draw over earlier ones.
            foreach (CSceneNode sceneNode in m_vSceneNodes)
            {
                sceneNode.Draw();
            }
        }
    }
}
