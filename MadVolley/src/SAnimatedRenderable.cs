/*
 * Groups a 3D renderable with its texture animation, move updater and UV transform updater, so the
 * four travel together as one value. The constructor stores the four references as given.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Graphic;

namespace MadVolley
{
    public struct SAnimatedRenderable
    {
        public CRenderable3D m_Renderable;
        public CTextureAnimation m_Animation;
        public C3DMoveUpdater m_MoveUpdater;
        public CUVTransformUpdater m_UVTransformUpdater;

        public SAnimatedRenderable(CRenderable3D a_Renderable, CTextureAnimation a_Animation, C3DMoveUpdater a_MoveUpdater, CUVTransformUpdater a_UVTransformUpdater)
        {
            m_Renderable = a_Renderable;
            m_Animation = a_Animation;
            m_MoveUpdater = a_MoveUpdater;
            m_UVTransformUpdater = a_UVTransformUpdater;
        }
    }
}
