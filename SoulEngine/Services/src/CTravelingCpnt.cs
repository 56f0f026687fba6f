using Microsoft.Xna.Framework;

namespace SoulEngine.Services
{
    /// <summary>
    /// Camera travel: the view's translation moves to an end position during the in time, stays
    /// there for the static time, and comes back during the out time.
    /// </summary>
    public class CTravelingCpnt
    {
        protected Vector3 m_v3StartPos;
        protected Vector3 m_v3EndPos;
        protected float m_fInDuration;
        protected float m_fStaticDuration;
        protected float m_fOutDuration;

        protected float m_fCurrentTime;
        protected bool m_bIsStarted = false;

        public void StartTraveling(Vector3 a_v3EndPos, float a_fInDuration, float a_fStaticDuration, float a_fOutDuration)
        {
            m_v3StartPos = CServiceCamera.GetInstance().GetCameraViewMatrix().Translation;
            m_v3EndPos = a_v3EndPos;
            m_fInDuration = a_fInDuration;
            m_fStaticDuration = a_fStaticDuration;
            m_fOutDuration = a_fOutDuration;
            m_fCurrentTime = 0.0f;
            m_bIsStarted = true;
        }

        public bool GetIsStarted()
        {
            return m_bIsStarted;
        }

        public void SetEndPos(Vector3 a_v3EndPos)
        {
            m_v3EndPos = a_v3EndPos;
        }

        public float GetCurrentTime()
        {
            return m_fCurrentTime;
        }

        /// <summary>
        /// Returns true once the travel is over and the camera is back at its start.
        /// </summary>
        public bool Update(float a_fdt)
        {
            if (!m_bIsStarted)
            {
                return true;
            }

            m_fCurrentTime += a_fdt;

            float fRatio;
            if (m_fCurrentTime < m_fInDuration)
            {
                fRatio = m_fCurrentTime / m_fInDuration;
            }
            else if (m_fCurrentTime < m_fInDuration + m_fStaticDuration)
            {
                fRatio = 1.0f;
            }
            else if (m_fCurrentTime < m_fInDuration + m_fStaticDuration + m_fOutDuration)
            {
                fRatio = 1.0f - (m_fCurrentTime - m_fInDuration - m_fStaticDuration) / m_fOutDuration;
            }
            else
            {
                StopTraveling();
                return true;
            }

            CServiceCamera.GetInstance().SetCameraPosition(Vector3.Lerp(m_v3StartPos, m_v3EndPos, MathHelper.SmoothStep(0.0f, 1.0f, fRatio)));
            return false;
        }

        /// <summary>
        /// Puts the camera back at its start position.
        /// </summary>
        public void StopTraveling()
        {
            if (m_bIsStarted)
            {
                CServiceCamera.GetInstance().SetCameraPosition(m_v3StartPos);
                m_bIsStarted = false;
            }
        }
    }
}
