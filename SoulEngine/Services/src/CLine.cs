using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoulEngine.Services
{
    /// <summary>
    /// A segment with a normal set by the caller; the normal is not derived from the endpoints
    /// unless ComputeNormal is called.
    /// </summary>
    public class CLine : AShape
    {
        public Vector2 m_v2Start = Vector2.Zero;
        public Vector2 m_v2End = Vector2.Zero;
        /// <summary>
        /// The round-line test uses this normal to decide which side counts, so a zero normal
        /// changes that result.
        /// </summary>
        public Vector2 m_v2Normal = Vector2.Zero;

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
                a_Collision = CServiceCollision.ComputeCollision(this, (CLine)a_Form);
            }
            else if (a_Form is CRound)
            {
                a_Collision = CServiceCollision.ComputeCollision((CRound)a_Form, this);
            }
            else if (a_Form is CFrustrum2D)
            {
                // Lines collide with lines and screen edges only as calls that always return null.
                a_Collision = CServiceCollision.ComputeCollision(this, (CFrustrum2D)a_Form);
            }
        }

        /// <summary>
        /// Compute the normal of the line. this can be computed from the start / end point.
        /// </summary>
        public void ComputeNormal(out Vector2 a_v2Normal, bool a_bTrigo)
        {
            Vector2 v2Dir = m_v2End - m_v2Start;
            v2Dir.Normalize();

            a_v2Normal = Vector2.Zero;
            a_v2Normal.X = -v2Dir.Y;
            a_v2Normal.Y = v2Dir.X;

            if (!a_bTrigo)
            {
                a_v2Normal = a_v2Normal * -1.0f;
            }
        }
        /// <summary>
        /// Access line start point.
        /// </summary>
        public Vector2 GetStart()
        {
            return m_v2Start;
        }
        /// <summary>
        /// Access line end point.
        /// </summary>
        public Vector2 GetEnd()
        {
            return m_v2End;
        }

        /// <summary>
        /// Access the line normal.
        /// </summary>
        public Vector2 GetNormal()
        {
            return m_v2Normal;
        }

        /// <summary>
        /// Affect the line start.
        /// </summary>
        public void SetStart(Vector2 a_v2Start)
        {
            m_v2Start = a_v2Start;
        }
        /// <summary>
        /// Affect the line end.
        /// </summary>
        public void SetEnd(Vector2 a_v2End)
        {
            m_v2End = a_v2End;
        }
        /// <summary>
        /// Affect the normal.
        /// </summary>
        public void SetNormal(Vector2 a_v2Normal)
        {
            m_v2Normal = a_v2Normal;
        }
    }
}
