/*
 * Shakes the camera by rolling the view around its Z axis. StartQuakeCamera resets the clock and
 * registers this shake with the camera service, which calls UpdateQuakeCamera each update until it
 * returns true once the duration has passed.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoulEngine.Services
{
    public class CQuakeCamera
    {
        protected float m_fDuration = 0.4f;
        protected float m_fMaxAngle = 0.04f;
        protected float m_fFrequency = 5.0f;
        
        protected float m_fCurrentTime;

        public void StartQuakeCamera()
        {
            m_fCurrentTime = 0.0f;
            CServiceCamera.GetInstance().StartQuake(this);
        }

        public Boolean UpdateQuakeCamera(float a_fdt, ref Matrix a_ViewMatrixMatrix)
        {
            m_fCurrentTime += a_fdt;

            if (m_fCurrentTime > m_fDuration)
            {
                return true;
            }
            else
            {
                Matrix test = Matrix.Identity;

                float fValueOscillo = m_fCurrentTime / m_fDuration;
                // A cosine at m_fFrequency hertz, scaled by an amplitude that falls linearly to
                // zero over the duration. Example: at t = 0.1 s, cos(π) = -1 and the amplitude is
                // 0.04 × 0.75 = 0.03, giving -0.03 radians.
                float fOscillo = (float)(Math.Cos(m_fCurrentTime * m_fFrequency * Math.PI * 2.00));
                fOscillo *= m_fMaxAngle * (1.0f - fValueOscillo);

                test = Matrix.CreateRotationZ(fOscillo);

                a_ViewMatrixMatrix = Matrix.Multiply(a_ViewMatrixMatrix, test);
            }

            return false;
        }
    }
}
