/*
 * Drives a timed color fade on a 2D quad. It blends from the first color to the second, holds the
 * second, blends back to the first, then hides the quad. CreateFadeOut creates the quad and stores
 * the timings, so it must run before Start, Update, Stop or Unload, which all use that quad. Start
 * shows the quad and restarts the timer. The caller then feeds Update each frame, which advances
 * the timer by the time manager's m_fRealDeltaTime and picks the phase from it. Stop, called by
 * Update at the end or by the caller, hides the quad and leaves the timer where it was.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Core;

namespace SoulEngine.Graphic
{
    public class CFadeFx : IUnloadable, IUpdatable
    {
        protected float m_fFade12Dur;
        protected float m_fStaticDur;
        protected float m_fFade21Dur;
        /// <summary>
        /// Time since Start. Stop does not reset it, so IsFadeIn and IsFadeOut keep reporting the
        /// last phase reached.
        /// </summary>
        protected float m_fTimer;

        protected Color m_cColor1;
        protected Color m_cColor2;

        protected CRenderable2DQuad m_Renderable;

        protected bool m_bActivated;

        /// <summary>
        /// The quad is created hidden and inactive, and nothing shows until Start.
        /// </summary>
        public void CreateFadeOut(float a_fFade12Dur, float a_fStaticDur, float a_fFade21Dur, string a_strTexture, Color a_cColor1, Color a_cColor2)
        {
            m_fFade12Dur    = a_fFade12Dur;
            m_fStaticDur    = a_fStaticDur;
            m_fFade21Dur    = a_fFade21Dur;

            m_cColor1       = a_cColor1;
            m_cColor2       = a_cColor2;
            
            Vector2 v2Pos   = Vector2.Zero;
            Vector2 v2Size  = Vector2.Zero;
            v2Size.X        = 2.0f;
            v2Size.Y        = 2.0f;

            CGraphicManager GraphicManager = CGraphicManager.GetInstance();
            m_Renderable    = GraphicManager.Create2DQuad(v2Pos, v2Size, a_strTexture);
            m_Renderable.SetVisibility(false);
            m_Renderable.SetLayerDepth(0.0f);

            m_bActivated    = false;
        }
        public void Start()
        {
            // Calling Start again mid-fade jumps straight back to m_cColor1 at the beginning of
            // the first blend.
            m_fTimer                  = 0.0f;
            m_bActivated              = true;
            
            m_Renderable.SetColor(m_cColor1);
            m_Renderable.SetVisibility(true);
        }
        public void Update(CTimeManager a_Time)
        {
            if(m_bActivated)
            {
                m_fTimer            += a_Time.m_fRealDeltaTime;

                // Phases are tested from the last one back, so each later test only runs when the
                // earlier ones failed. This is also why a zero m_fFade21Dur never reaches the
                // division below: the timer cannot be both past the hold and short of the end.
                if (m_fTimer >= m_fFade12Dur+m_fStaticDur+m_fFade21Dur)
                {
                    Stop();
                    return;
                }
                if (m_fTimer >= m_fFade12Dur+m_fStaticDur)
                {
                    float fCoef = (m_fTimer - m_fFade12Dur - m_fStaticDur)/m_fFade21Dur;
                    Color cNewColor = Color.White;
                    // fCoef runs from 0 to 1, so the color moves from m_cColor2 back to m_cColor1,
                    // and the byte cast truncates.
                    cNewColor.R = (byte)(m_cColor1.R * (fCoef) + m_cColor2.R * (1 - fCoef));
                    cNewColor.G = (byte)(m_cColor1.G * (fCoef) + m_cColor2.G * (1 - fCoef));
                    cNewColor.B = (byte)(m_cColor1.B * (fCoef) + m_cColor2.B * (1 - fCoef));
                    cNewColor.A = (byte)(m_cColor1.A * (fCoef) + m_cColor2.A * (1 - fCoef));
                    m_Renderable.SetColor(cNewColor);
                    return;
                }
                if (m_fTimer >= m_fFade12Dur)
                {
                    m_Renderable.SetColor(m_cColor2);
                    return;
                }
                // Reached only while the timer is under m_fFade12Dur. With a 2-second first phase
                // at 0.5 s, fCoef2 is 0.25, so a color1 alpha of 0 and a color2 alpha of 255 give
                // 63.
                float fCoef2 = m_fTimer/m_fFade12Dur;
                Color cNewColor2 = Color.White;
                cNewColor2.R = (byte)(m_cColor2.R * (fCoef2) + m_cColor1.R * (1 - fCoef2));   
                cNewColor2.G = (byte)(m_cColor2.G * (fCoef2) + m_cColor1.G * (1 - fCoef2));   
                cNewColor2.B = (byte)(m_cColor2.B * (fCoef2) + m_cColor1.B * (1 - fCoef2));   
                cNewColor2.A = (byte)(m_cColor2.A * (fCoef2) + m_cColor1.A * (1 - fCoef2));   
                m_Renderable.SetColor(cNewColor2);
            }
        }
        public void Stop()
        {
            m_bActivated    = false;
            m_Renderable.SetVisibility(false);
        }
        public void Pause()
        {
        }
        public void Resume()
        {
        }
        public void Unload()
        {
            m_Renderable.Unload();
        }
        public bool IsActivated()
        {
            return m_bActivated;
        }
        /// <summary>
        /// True from the end of the first blend onward, through the hold and the blend back.
        /// IsFadeOut is its exact complement.
        /// </summary>
        public bool IsFadeIn()
        {
            return m_fTimer > m_fFade12Dur;
        }
        public bool IsFadeOut()
        {
            return m_fTimer <= m_fFade12Dur;
        }
        public CRenderable2DQuad Get2DQuad()
        {
            return m_Renderable;
        }
    }
}
