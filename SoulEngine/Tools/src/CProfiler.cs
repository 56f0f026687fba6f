/*
 * Times named code sections. ProfileStart looks up a section by name, creating it on first use,
 * and stamps its begin time. ProfileStop with the same name folds the elapsed milliseconds into
 * that section's call count, average, minimum and maximum. All sections share one static list and
 * one stop counter. Every thousandth stop across all sections prints a summary table to the
 * console.
 */
#region using

using System;
using System.Collections.Generic;

#endregion

namespace SoulEngine.Tools
{
    public class CProfiler
    {
        #region Subclasses

        protected class SProfile
        {
            #region Variables

            public System.DateTime beginTime;
            public double fAverageTime;
            public double fMaxTime;
            public double fMinTime;
            public int inbCall;
            public string strName;

            #endregion

            #region METHODS

            public SProfile(string a_strName)
            {
                strName = a_strName;
                fMaxTime = 0;
                // Starts very high so the first measured duration always replaces it.
                fMinTime = 99999999.0;
                fAverageTime = 0;
                inbCall = 0;
                beginTime = new System.DateTime();
            }

            #endregion
        };

        #endregion

        #region Variables

        private static int m_iNb = 0;
        private static List<SProfile> m_vProfile = new List<SProfile>();

        #endregion

        #region METHODS

        public static void ProfileStart(string a_strName)
        {
            // Linear search by name; a name seen for the first time gets a new entry appended.
            for (int i = 0; i < m_vProfile.Count; i++)
            {
                if (m_vProfile[i].strName == a_strName)
                {
                    ProfileStart(m_vProfile[i]);
                    return;
                }
            }
            SProfile m_Profile = new SProfile(a_strName);
            m_vProfile.Add(m_Profile);
            ProfileStart(m_Profile);
        }

        public static void ProfileStop(string a_strName)
        {
            // The end time is taken before the name search, so the search is not counted in the
            // duration.
            System.DateTime endTime = System.DateTime.Now;
            // A name that was never started matches nothing and the stop is ignored.
            for (int i = 0; i < m_vProfile.Count; i++)
            {
                if (m_vProfile[i].strName == a_strName)
                {
                    ProfileStop(m_vProfile[i], endTime);
                    return;
                }
            }
        }

        protected static void ProfileStart(SProfile a_Profile)
        {
            a_Profile.beginTime = System.DateTime.Now;
        }

        protected static void ProfileStop(SProfile a_Profile, System.DateTime a_Time)
        {
            double fDuree = (a_Time - a_Profile.beginTime).TotalMilliseconds;
            // Running mean: rebuild the total from the old mean, add the new sample, then divide
            // by the new count. For example, mean 4 over 2 calls plus a 10 ms call gives (8+10)/3
            // = 6.
            a_Profile.fAverageTime = a_Profile.fAverageTime*a_Profile.inbCall + fDuree;
            a_Profile.inbCall++;
            a_Profile.fAverageTime /= a_Profile.inbCall;
            if (a_Profile.fMaxTime < fDuree)
            {
                a_Profile.fMaxTime = fDuree;
            }
            if (a_Profile.fMinTime > fDuree)
            {
                a_Profile.fMinTime = fDuree;
            }
            // The counter is shared by all sections, so the dump runs every 1000 stops in total,
            // not per section.
            m_iNb ++;
            if (m_iNb%1000 == 0)
            {
                WriteProfiler();
            }
        }

        private static void WriteProfiler()
        {
            Console.WriteLine("==============PROFILE==========");
            for (int i = 0; i < m_vProfile.Count; i++)
            {
                Console.WriteLine("{0} - {1} - {2} - {3} - {4}", m_vProfile[i].strName,
                                  m_vProfile[i].inbCall.ToString(), m_vProfile[i].fAverageTime.ToString(),
                                  m_vProfile[i].fMinTime.ToString(), m_vProfile[i].fMaxTime.ToString());
            }
            Console.WriteLine("===============================");
        }

        #endregion
    }
}
