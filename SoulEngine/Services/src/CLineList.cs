/*
 * Holds an ordered list of 2D points forming a closed outline and answers collision queries
 * against it. A round is handed to CServiceCollision.ComputeCollision together with this outline,
 * while a line or any other form gives a null collision.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoulEngine.Services
{
    public class CLineList : AShape
    {
        private List<Vector2> m_av2PointList = new List<Vector2>();

        public override void ComputeCollision(IForm a_Form, out ICollision a_Collision)
        {
            a_Collision = null;
            if (a_Form is CLine)
            {
                return;
            }
            if (a_Form is CRound)
            {
                CRound Round = (CRound)a_Form;
                a_Collision = CServiceCollision.ComputeCollision(Round, this);
            }
        }

        public Vector2 GetPoint(int a_iIndex)
        {
            return m_av2PointList[a_iIndex];
        }

        public int GetNbPoint()
        {
            return m_av2PointList.Count;
        }

        public Vector2 GetNormal(int a_iIndex)
        {
            Vector2 v2Point1 = m_av2PointList[a_iIndex];
            // The modulo wraps the last point back to the first, closing the outline. Example: for
            // points (0,0) and (10,0), index 0 has direction (1,0) and normal (0,1), the direction
            // turned 90 degrees counterclockwise.
            Vector2 v2Point2 = m_av2PointList[(a_iIndex+1) % m_av2PointList.Count];

            Vector2 v2Direction = v2Point2 - v2Point1;
            v2Direction.Normalize();

            Vector2 v2Normal = Vector2.Zero;
            v2Normal.X = -v2Direction.Y;
            v2Normal.Y = v2Direction.X;

            return v2Normal;
        }

        public void AddPoint(Vector2 a_v2Point)
        {
            m_av2PointList.Add(a_v2Point);
        }
    }
}
