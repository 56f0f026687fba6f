using Microsoft.Xna.Framework;

namespace SoulEngine.Services
{
    /// <summary>
    /// An axis-aligned rectangle centered on its position.
    /// </summary>
    public class CRectangle : AShape
    {
        public Vector2 m_v2Position = Vector2.Zero;
        /// <summary>
        /// The motion passed to the edge tests as line motion, which affects which edges can report
        /// a hit.
        /// </summary>
        public Vector2 m_v2Move = Vector2.Zero;

        /// <summary>
        /// The defaults give a 1-wide by 2-high rectangle until they are set.
        /// </summary>
        public float m_fHeight = 2.0f;
        public float m_fWidth = 1.0f;

        /// <summary>
        /// Compute the collision between two forms
        /// </summary>
        /// <param name="a_Form">The second form.</param>
        /// <param name="a_Collision">A collision object describing the collision, or null.</param>
        public override void ComputeCollision(IForm a_Form, out ICollision a_Collision)
        {
            a_Collision = null;
            // Rectangle-line and rectangle-screen pairs yield no collision.
            if (a_Form is CRectangle)
            {
                a_Collision = CServiceCollision.ComputeCollision(this, (CRectangle)a_Form);
            }
            else if (a_Form is CRound)
            {
                a_Collision = CServiceCollision.ComputeCollision(this, (CRound)a_Form);
            }
        }

        /// <summary>
        /// Access the rectangle position in the engine.
        /// </summary>
        /// <returns>The rectangle position</returns>
        public Vector2 GetPosition()
        {
            return m_v2Position;
        }

        public float GetHeight()
        {
            return m_fHeight;
        }
        public float GetWidth()
        {
            return m_fWidth;
        }

        public void SetPosition(Vector2 a_v2Position)
        {
            m_v2Position = a_v2Position;
        }

        public void SetHeight(float a_fHeight)
        {
            m_fHeight = a_fHeight;
        }
        public void SetWidth(float a_fWidth)
        {
            m_fWidth = a_fWidth;
        }

        /// <summary>
        /// Retreive the current movement attributed to the rectangle via SetMove
        /// </summary>
        public Vector2 GetMove()
        {
            return m_v2Move;
        }

        /// <summary>
        /// Set the rectangle movement, to cast the rectangle on a motion, so collision is more robust.
        /// </summary>
        public void SetMove(Vector2 a_v2Move)
        {
            m_v2Move = a_v2Move;
        }
    }
}
