/*
 * Scrolls a texture across an object by shifting its U and V window at a constant speed per unit
 * of time, keeping the window one unit wide. StartTransform binds the object and must come before
 * the other calls. UpdateTransform advances the window each frame, and StopTransform halts it,
 * optionally restoring the 0 to 1 window.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Core;

namespace SoulEngine.Graphic
{
    public class CUVTransformUpdater 
    {
        private ITexturedObject m_Object;
        protected float m_fUSpeed;
        protected float m_fVSpeed;

        protected float m_fCurrentU;
        protected float m_fCurrentV;

        protected bool m_bLaunched;

        public CUVTransformUpdater(float a_fUSpeed, float a_fVSpeed) 
        {
            m_fUSpeed   = a_fUSpeed;
            m_fVSpeed   = a_fVSpeed;
            m_bLaunched = false;
        }
        public void StartTransform(ITexturedObject a_TexturedObject)
        {
            m_Object    = a_TexturedObject;

            m_fCurrentU = 0.0f;
            m_fCurrentV = 0.0f;
            m_Object.SetTextureUV(m_fCurrentU, m_fCurrentU + 1, m_fCurrentV, m_fCurrentV + 1);
            m_bLaunched = true;
        }
        public void UpdateTransform(float a_fdt)
        {
            if (m_bLaunched)
            {
                m_fCurrentU += m_fUSpeed*a_fdt;
                // A positive offset is pulled back by one unit. At a speed of 0.5 and dt 0.1
                // starting from 0, U becomes 0.05 and then -0.95, giving the window -0.95 to 0.05.
                if (m_fCurrentU > 0)
                {
                    m_fCurrentU--;
                }
                m_fCurrentV += m_fVSpeed*a_fdt;
                if (m_fCurrentV > 0)
                {
                    m_fCurrentV--;
                }
                m_Object.SetTextureUV(m_fCurrentU, m_fCurrentU + 1, m_fCurrentV, m_fCurrentV + 1);
            }
        }
        public void StopTransform(bool a_bReset)
        {
            if (m_bLaunched)
            {
                if (a_bReset)
                {
                    m_fCurrentU = 0.0f;
                    m_fCurrentV = 0.0f;
                    m_Object.SetTextureUV(m_fCurrentU, m_fCurrentU + 1, m_fCurrentV, m_fCurrentV + 1);
                }
                m_bLaunched = false;
            }
        }
    }
}
