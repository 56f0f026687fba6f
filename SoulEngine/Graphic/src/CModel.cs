using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Content;
using SoulEngine.Core;

namespace SoulEngine.Graphic
{
    /// <summary>
    /// This class wraps the Model class from XNA framework and is part of the visualization.
    /// It is used to represent the shape and volume of the object. It belongs to the visualization
    /// class so it implements the methods of the interfaces IRenderable and IDrawable.
    /// </summary>
    public class CModel : IRenderable, IDrawable, IUnloadable, IObjectMovable
    {
        /// <summary>
        /// The wrapped model. It is drawn at its scene node's world position, with that node's
        /// direction and scale.
        /// </summary>
        protected Model m_Model;

        protected bool m_bIsVisible;
        protected CSceneNode m_SceneNode;
        protected EGraphicPriority m_ePriority;

        /// <summary>
        /// This function will load the graphical content and attributes to the 
        /// objects that inherits it
        /// </summary>
        public void Load()
        {
        }

        /// <summary>
        /// This function will unload the graphical content and attributes to the 
        /// objects that inherits it
        /// </summary>
        public void Unload()
        {
        }

        /// <summary>
        /// This method verifies wach is the current state of the visibility 
        /// attribute, so that the renderable element can be seen or not
        /// </summary>
        /// <remarks> If the visibility attribute is true then the renderable
        /// element is diplayed</remarks>
        /// <returns>Returns true if the visibility attribute is true</returns>
        public bool IsVisible()
        {
            return m_bIsVisible;
        }

        /// <summary>
        /// This method save the visibility attribute so that the renderable elements
        /// can be seen or not
        /// </summary>
        /// <param name="a_bIsVisible">Is the desired condition of visibility</param>
        public void SetVisibility(bool a_bIsVisible)
        {
            m_bIsVisible = a_bIsVisible;
        }

        public void SetPriority(EGraphicPriority a_ePriority)
        {
            m_ePriority = a_ePriority;
        }
        public EGraphicPriority GetPriority()
        {
            return m_ePriority;
        }

        /// <summary>
        /// This method draws the model on the screen
        /// </summary>
        /// <seealso cref="IDrawable"/>
        public void Draw()
        {
            // Invisible models skip all work. A visible model needs both a model and a scene node
            // set before Draw.
            if (m_bIsVisible)
            {
                foreach (ModelMesh mesh in m_Model.Meshes)
                {
                    // The foreach casts each mesh effect to BasicEffect, so a mesh using another
                    // effect type throws here.
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.EnableDefaultLighting();
                        effect.PreferPerPixelLighting = true;
                        // XNA uses row vectors, so rotation applies first, then scale, then
                        // translation. The components of the world direction are used directly as
                        // angles: Y as yaw, X as pitch, Z as roll.
                        effect.World = 
                            Matrix.CreateFromYawPitchRoll(m_SceneNode.GetDirectionWorld().Y, m_SceneNode.GetDirectionWorld().X, m_SceneNode.GetDirectionWorld().Z) *
                            Matrix.CreateScale(m_SceneNode.GetScale())*
                            Matrix.CreateTranslation(m_SceneNode.GetPositionWorld());

                    }
                    mesh.Draw();
                }
            }
        }

        public CSceneNode GetSceneNode()
        {
            return m_SceneNode;
        }

        public void SetSceneNode(CSceneNode a_SceneNode)
        {
            m_SceneNode = a_SceneNode;
        }

        public Model GetModel()
        {
            return m_Model;
        }

        public void SetModel(Model a_Model)
        {
            m_Model = a_Model;
        }
    }
}
