/*
 * A fill gauge built from up to four optional quads: background, fill, front overlay and a
 * full-gauge highlight. The fill is anchored at its left edge and both cropped and narrowed to the
 * current 0..1 value, while the other quads share the gauge's centre and size. When the value
 * becomes exactly 1 the highlight shows and Update pulses its alpha. A lower value hides it and
 * resets the animation. Unload releases whichever quads were created.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using SoulEngine.Core;
using SoulEngine.Services;
using SoulEngine.Graphic;

namespace SoulEngine.Game 
{   
    public class CUIGauge : IUnloadable
    {
        /// <summary>
        /// Alpha units per second for the highlight's first rise; the later pulse moves at 300 per
        /// second.
        /// </summary>
        protected const float GAUGE_MAX_ALPHA_SPEED = 512.0f;

        protected CRenderable2DQuad		m_pQuadBack;
        protected CRenderable2DQuad		m_pQuadGauge;
        protected CRenderable2DQuad		m_pQuadFront;
        protected CRenderable2DQuad		m_pQuadGaugeMax;

        protected Vector2			m_v2Size;
        protected Vector2			m_v2Pos;

        protected float				m_fCurrentValue;

        protected bool				m_bVisible;

        /// <summary>
        /// Current highlight alpha and the alpha it is moving toward; the target starts at 0
        /// because the constructor never sets it.
        /// </summary>
        protected float				m_fMaxAlpha;
        protected float				m_fTargetAlpha;

        public CUIGauge(Texture2D a_TextureBack, Texture2D a_TextureGauge, Texture2D a_TextureFront, Texture2D a_TextureGaugeMax)
        {
            CGraphicManager l_GM = CGraphicManager.GetInstance();

            
            m_v2Pos		= Vector2.Zero;
            m_v2Size	= Vector2.One;

            // A null texture leaves that layer null, and every method skips null layers. Quads
            // start hidden until SetVisible, with depths 0.6, 0.5, 0.4 and 0.3 for back, fill,
            // front and highlight.
            if (a_TextureBack != null)
            {
                m_pQuadBack = l_GM.Create2DQuad(m_v2Pos, m_v2Size, a_TextureBack);
                m_pQuadBack.SetVisibility(false);
                m_pQuadBack.SetLayerDepth(0.6f);
            }
            else
            {
                m_pQuadBack = null;
            }

            if (a_TextureGauge != null)
            {
                m_pQuadGauge = l_GM.Create2DQuad(m_v2Pos, m_v2Size, a_TextureGauge);
                m_pQuadGauge.SetVisibility(false);
                // The fill is not centered, which is why SetPosition moves its anchor to the
                // gauge's left edge.
                m_pQuadGauge.SetCentered(false);
                m_pQuadGauge.SetLayerDepth(0.5f);
            }
            else
            {
                m_pQuadGauge = null;
            }

            if (a_TextureFront != null)
            {
                m_pQuadFront = l_GM.Create2DQuad(m_v2Pos, m_v2Size, a_TextureFront);
                m_pQuadFront.SetVisibility(false);
                m_pQuadFront.SetLayerDepth(0.4f);
            }
            else
            {
                m_pQuadFront = null;
            }

            if (a_TextureGaugeMax != null)
            {
                m_pQuadGaugeMax = l_GM.Create2DQuad(m_v2Pos, m_v2Size, a_TextureGaugeMax);
                m_pQuadGaugeMax.SetVisibility(false);
                m_pQuadGaugeMax.SetLayerDepth(0.3f);
            }
            else
            {
                m_pQuadGaugeMax = null;
            }
            
            m_bVisible		= false;
            m_fMaxAlpha		= 0.0f;
        }

        #region getters/setters

        //position is at the center of the quad
        public void SetPosition(Vector2 a_v2Pos)
        {
            m_v2Pos = a_v2Pos;

            if (m_pQuadBack != null)
            {
                m_pQuadBack.SetPosition(m_v2Pos);
            }
            if (m_pQuadFront != null)
            {
                m_pQuadFront.SetPosition(m_v2Pos);
            }
            if (m_pQuadGaugeMax != null)
            {
                m_pQuadGaugeMax.SetPosition(m_v2Pos);
            }
            if (m_pQuadGauge != null)
            {
                // the gauge is left aligned
                Vector2 l_v2Adjusted = m_v2Pos;
                // With centre (0, 0) and size (0.4, 0.1), the fill anchor lands at (-0.2, 0.05).
                l_v2Adjusted.X -= m_v2Size.X * 0.5f;
                l_v2Adjusted.Y += m_v2Size.Y * 0.5f;

                m_pQuadGauge.SetPosition(l_v2Adjusted);
            }

        }

        public void SetSize(Vector2 a_v2Size)
        {
            m_v2Size = a_v2Size;

            if (m_pQuadBack != null)
            {
                m_pQuadBack.SetSize(m_v2Size);
            }
            if (m_pQuadFront != null)
            {
                m_pQuadFront.SetSize(m_v2Size);
            }
            if (m_pQuadGaugeMax != null)
            {
                m_pQuadGaugeMax.SetSize(m_v2Size);
            }
            if (m_pQuadGauge != null)
            {
                // Only the width follows the value: size (0.4, 0.1) at value 0.25 gives a fill of
                // (0.1, 0.1).
                Vector2 l_v2Adjusted = m_v2Size;
                l_v2Adjusted.X *= m_fCurrentValue;

                m_pQuadGauge.SetSize(l_v2Adjusted);
            }

        }

        //value must be between 0.0f and 1.0f
        public void SetValue(float a_fValue)
        {
            // Only a step from below 1 to exactly 1 sets the target to 255 and starts the
            // highlight; setting 1 again while full leaves the running pulse alone.
            if (m_fCurrentValue != 1.0f && a_fValue == 1.0f)
            {
                m_fTargetAlpha = 255.0f;
            }

            m_fCurrentValue = a_fValue;

            Vector2 l_v2UVInf = new Vector2(0.0f, 0.0f);
            // The U range is cut to the value, so the fill shows the left part of its texture
            // instead of squashing all of it.
            Vector2 l_v2UVSup = new Vector2(m_fCurrentValue, 1.0f);

            if (m_pQuadGauge != null)
            {
                m_pQuadGauge.SetUV(l_v2UVInf, l_v2UVSup);
            }

            // Size comes before position: SetSize narrows the fill for the new value, then
            // SetPosition re-anchors every layer.
            SetSize(m_v2Size);
            SetPosition(m_v2Pos);


            // Any value below 1 resets the fade, so the next time the gauge fills, the highlight
            // fades in again from 0.
            if (m_fCurrentValue < 1.0f)
            {
                m_fMaxAlpha = 0.0f;
                m_fTargetAlpha = 0.0f;
            }


            if (m_pQuadGaugeMax != null)
            {
                // The comparison is exact, so a value such as 0.9999 does not show the highlight.
                m_pQuadGaugeMax.SetVisibility(m_bVisible && m_fCurrentValue == 1.0f);
            }
        }

        public void SetVisible(bool a_bVisible)
        {
            m_bVisible = a_bVisible;

            if (m_pQuadBack != null)
            {
                m_pQuadBack.SetVisibility(m_bVisible);
            }
            if (m_pQuadFront != null)
            {
                m_pQuadFront.SetVisibility(m_bVisible);
            }
            if (m_pQuadGauge != null)
            {
                m_pQuadGauge.SetVisibility(m_bVisible);
            }
            if (m_pQuadGaugeMax != null)
            {
                m_pQuadGaugeMax.SetVisibility(m_bVisible && m_fCurrentValue == 1.0f);
            }
        }

        #endregion

        public void Update(float a_fdt)
        {
            // The alpha climbs from 0 at 512 per second until it reaches 190, about 0.37 s. It
            // then swings between 190 and 255 at 300 per second: each overshoot clamps to the
            // target and flips the target, e.g. 250 + 0.05*300 = 265 clamps to 255 and the target
            // becomes 190.
            if (m_fCurrentValue == 1.0f && m_fMaxAlpha != m_fTargetAlpha)
            {
                if (m_fMaxAlpha < 190.0f)
                {
                    m_fMaxAlpha += a_fdt * GAUGE_MAX_ALPHA_SPEED;
                    if (m_fMaxAlpha > m_fTargetAlpha)
                    {
                        m_fMaxAlpha = m_fTargetAlpha;
                        m_fTargetAlpha = 190.0f;
                    }
                }
                else if (m_fTargetAlpha > m_fMaxAlpha)
                {
                    m_fMaxAlpha += a_fdt * 300.0f;
                    if (m_fMaxAlpha > m_fTargetAlpha)
                    {
                        m_fMaxAlpha = m_fTargetAlpha;
                        m_fTargetAlpha = 190.0f;
                    }
                }
                else
                {
                    // On the way down, reaching 190 sets the target back to 255, so the next
                    // frames take the rising branch again.
                    m_fMaxAlpha -= a_fdt * 300.0f;
                    if (m_fMaxAlpha < m_fTargetAlpha)
                    {
                        m_fMaxAlpha = m_fTargetAlpha;
                        m_fTargetAlpha = 255.0f;
                    }
                }

                if (m_pQuadGaugeMax != null)
                {
                    Color l_Color = Color.White;
                    // Each step clamps to a target between 190 and 255, so the alpha stays within
                    // byte range when cast.
                    l_Color.A = (byte)m_fMaxAlpha;
                    m_pQuadGaugeMax.SetColor(l_Color);
                }
            }
        }

        /// <summary>
        /// Each created layer is released; layers left null by missing textures are skipped.
        /// </summary>
        public void Unload()
        {
            if (m_pQuadBack != null)
            {
                m_pQuadBack.Unload();
            }
            if (m_pQuadFront != null)
            {
                m_pQuadFront.Unload();
            }
            if (m_pQuadGauge != null)
            {
                m_pQuadGauge.Unload();
            }
            if (m_pQuadGaugeMax != null)
            {
                m_pQuadGaugeMax.Unload();
            }
        }
    }


}
