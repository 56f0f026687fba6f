using Microsoft.Xna.Framework;

namespace SoulEngine.Services
{
    public class CRound : AShape
    {
        public Vector2 m_v2Position = Vector2.Zero;
        /// <summary>
        /// This is the displacement over the current frame; the swept test treats position minus
        /// move as the previous position.
        /// </summary>
        public Vector2 m_v2Move = Vector2.Zero;
        /// <summary>
        /// The radius defaults to 0, which makes the circle a point until it is set.
        /// </summary>
        public float m_fRadius = 0.0f;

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
                a_Collision = CServiceCollision.ComputeCollision(this, (CRound)a_Form);
            }
            else if (a_Form is CFrustrum2D)
            {
                a_Collision = CServiceCollision.ComputeCollision(this, (CFrustrum2D)a_Form);
            }
            else if (a_Form is CRectangle)
            {
                // The argument order is swapped to reach the rectangle-first overload.
                a_Collision = CServiceCollision.ComputeCollision((CRectangle)a_Form, this);
            }
         }

        /// <summary>
        /// Access the round position in the engine.
        /// </summary>
        /// <returns>The round position</returns>
        public Vector2 GetPosition()
        {
            return m_v2Position;
        }

        /// <summary>
        /// Access teh round radius.
        /// </summary>
        /// <returns>the round radius.</returns>
        public float GetRadius()
        {
            return m_fRadius;
        }

        /// <summary>
        /// Retreive the current movement attributed to the round via SetMove
        /// </summary>
        public Vector2 GetMove()
        {
            return m_v2Move;
        }

        /// <summary>
        /// Set the round movement, to cast the round on a motion, so collision is more robust.
        /// </summary>
        public void SetMove(Vector2 a_v2Move)
        {
            m_v2Move = a_v2Move;
        }
    }
}
