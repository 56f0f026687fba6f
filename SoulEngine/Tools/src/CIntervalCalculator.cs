/*
 * Logs named timestamps into two parallel static lists: each Add appends a name and the ticks
 * elapsed since the previous Add, and Write dumps every pair to Trace.
 */
#region using

using System.Collections.Generic;
using System.Diagnostics;

#endregion

namespace SoulEngine.Tools
{
    public class CIntervalCalculator
    {
        #region Variables

        public static List<long> m_ai64TimeList = new List<long>();
        public static List<string> m_astrName = new List<string>();
        public static long m_i64Latest;

        #endregion

        #region METHODS

        public static void Add(string a_strName)
        {
            // The first entry records 0 and only seeds m_i64Latest; later entries store the gap to
            // the previous call.
            long i64Now = System.DateTime.Now.Ticks;
            if (m_ai64TimeList.Count == 0)
            {
                m_i64Latest = i64Now;
                m_ai64TimeList.Add(0);
            }
            else
            {
                m_ai64TimeList.Add(i64Now - m_i64Latest);
                m_i64Latest = i64Now;
            }
            m_astrName.Add(a_strName);
        }

        public static void Write()
        {
            Trace.WriteLine("==============INTERVALLE==========");
            for (int i = 0; i < m_ai64TimeList.Count; i++)
            {
                // Ticks are 100 ns, so dividing by 10000 gives milliseconds, e.g. 25000 ticks
                // prints as 2.5ms.
                double fTime = m_ai64TimeList[i] / 10000.0;
                Trace.WriteLine(string.Format("{2} - {0} ({1}ms)", m_ai64TimeList[i].ToString(),
                                              fTime.ToString(), m_astrName[i]));
            }
            Trace.WriteLine("===============================");
        }

        #endregion
    }
}
