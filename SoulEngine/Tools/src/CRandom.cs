/*
 * Shares one static Random and maps its output to common ranges: [0,1), [-1,1), integers below a
 * bound and booleans.
 */
#region using

using System;
using Microsoft.Xna.Framework;

#endregion

namespace SoulEngine.Tools
{
    public class CRandom
    {
        #region Variables

        /// <summary>
        /// Seeded from the current millisecond, so only 1000 distinct seeds are possible.
        /// </summary>
        protected static Random m_Random = new Random(DateTime.Now.Millisecond);

        #endregion

        #region METHODS

        public static float GetRandomAround0()
        {
            float fResult = (float) m_Random.NextDouble();
            // Maps [0,1) to [-1,1), e.g. 0.25 becomes -0.5.
            return fResult*2 - 1;
        }

        public static int GetRandomInt(int a_iMax)
        {
            // Result lies in [0, a_iMax).
            return m_Random.Next(a_iMax);
        }

        public static float GetRandom()
        {
            float fResult = (float) m_Random.NextDouble();
            return fResult;
        }

        public static bool GetRandomBool()
        {
            int iRandom = m_Random.Next(2);
            // Returns true when Next(2) yields 0, about half of the time.
            return (iRandom == 0);
        }

        #endregion
    }
}
