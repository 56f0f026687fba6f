/*
 * Treats the screen as a collision shape whose bounds run from 0 to the graphics device's current
 * viewport width and height. The bounds are read on each call, so they follow viewport changes.
 * Collision dispatch passes lines and rounds to the collision service with this frustum as the
 * second form, and any other form type yields no collision.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SoulEngine.Services
{
    public class CFrustrum2D : AShape
    {
        protected GraphicsDevice m_gdc;

        public CFrustrum2D(GraphicsDevice a_gdc)
        {
            m_gdc = a_gdc;
        }

        /// <summary>
        /// Compute the collision between two forms
        /// </summary>
        /// <param name="a_Form">The second form.</param>
        /// <param name="a_Collision">A collision object describing the collision, or null.</param>
        public override void ComputeCollision(IForm a_Form, out ICollision a_Collision)
        {
            a_Collision = null;
            if (a_Form is CLine)
            {
                a_Collision = CServiceCollision.ComputeCollision((CLine)a_Form,this);
            }
            else if (a_Form is CRound)
            {
                a_Collision = CServiceCollision.ComputeCollision((CRound)a_Form, this);
            }
        }

        public float GetXMax()
        {
            return m_gdc.Viewport.Width;
        }

        public float GetXMin()
        {
            return 0;
        }

        public float GetYMax()
        {
            return m_gdc.Viewport.Height;
        }

        public float GetYMin()
        {
            return 0;
        }
    }
}
