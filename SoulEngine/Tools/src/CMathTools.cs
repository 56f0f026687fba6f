/*
 * Converts between a direction in the XY plane and its angle in radians from the positive X axis.
 */
#region using

using System;
using Microsoft.Xna.Framework;

#endregion

namespace SoulEngine.Tools
{
    public class CMathTools
    {
        public static float GetXYAngle(Vector3 a_v3Vector)
        {
            // Assumes a unit-length vector; Acos yields 0..π, and a negative Y mirrors it, so
            // (0,-1,0) gives -π/2.
            float fAngle = (float) Math.Acos(a_v3Vector.X);
            if (a_v3Vector.Y < 0)
            {
                return -fAngle;
            }
            return fAngle;
        }

        public static Vector3 GetXYVector(float a_fAngle)
        {
            Vector3 m_v3Temp = Vector3.Zero;
            m_v3Temp.X = (float) Math.Cos(a_fAngle);
            m_v3Temp.Y = (float) Math.Sin(a_fAngle);
            m_v3Temp.Z = 0;
            return m_v3Temp;
        }
    }
}
