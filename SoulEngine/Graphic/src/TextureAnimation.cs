/*
 * Plays sprite-sheet animations by handing textures and UV rectangles to an ITexturedObject.
 * CAnimationContent loads numbered textures through the graphic manager's content manager, and any
 * CreateAnimation overload fills a CTextureAnimation with sheets and per-frame times. Each sheet
 * is a grid of size × size frames. Each time entry is cumulative: it marks when that frame ends,
 * and the last entry is the whole duration. CreateAnimation must run before StartAnimation, which
 * binds the target object and shows frame 0. UpdateAnimation then moves the running time forward
 * or backward, wraps it around the duration and pushes the matching sheet and cell, either
 * directly or as a blend.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Core;

namespace SoulEngine.Graphic
{
    /// <summary>
    /// This class allows you to create an animation with several textures and then 
    /// blend properly from the first texture to another
    /// </summary>
    /// 
    public class CAnimationContent
    {
        /// <summary>
        /// Entry i holds the texture loaded from the base name followed by a_iFirstFrame + i.
        /// </summary>
        protected Texture2D[] m_aTexture = null;

        /// <summary>
        /// Constructor of CAnimationContent
        /// </summary>
        /// <param name="a_strName">Base name of the textures to load</param>
        /// <param name="a_iFirstFrame">Index of the first frame</param>
        /// <param name="a_iNbFrame">Number of frames/textures to load</param>
        public CAnimationContent(string a_strName, int a_iFirstFrame, int a_iNbFrame)
        {
            m_aTexture = new Texture2D[a_iNbFrame];

            string strPath;

            CGraphicManager manager = CGraphicManager.GetInstance();

            for (int i = 0; i < a_iNbFrame; i++)
            {
                // For example, with a_iFirstFrame 1, i = 2 loads the base name followed by 3.
                strPath = string.Format("{0}{1}", a_strName, (i + a_iFirstFrame).ToString());
                m_aTexture[i] = manager.GetContentManager().Load<Texture2D>(strPath);
            }
        }

        /// <summary>
        /// Retrieve a given texture
        /// </summary>
        /// <param name="a_iFrame">Index of the desired texture</param>
        public Texture2D GetTexture(int a_iFrame)
        {
            return m_aTexture[a_iFrame];
        }

    }

    /// <summary>
    /// Steps through frames laid out in grids on one or more sheet textures, driving a single
    /// textured object.
    /// </summary>
    public class CTextureAnimation : IUnloadable
    {
        #region members

        protected Texture2D[] m_aTexture;
        /// <summary>
        /// Cumulative end time of each frame, ascending; UpdateAnimation compares the running time
        /// against these values.
        /// </summary>
        protected float[] m_afFrameTime;
        protected int m_iNbFrame;
        /// <summary>
        /// Number of frames per row and per column of a sheet.
        /// </summary>
        protected int m_iTextureSize;


        // Computation values
        protected float m_fCurrentTime = 0;
        /// <summary>
        /// Null until StartAnimation is called, so UpdateAnimation must only follow StartAnimation.
        /// </summary>
        protected ITexturedObject m_AnimatedRenderable = null;
        protected int m_iCurrentFrame;
        /// <summary>
        /// While the running time is below this value, frames go to the object's blend texture
        /// instead of its main texture.
        /// </summary>
        protected float m_fBlendDuration;

        /// <summary>
        /// Added to the sheet index to build file names in the string overloads; it only affects
        /// CreateAnimation calls made after it is set.
        /// </summary>
        protected int m_iFirstNameIndex = 1;

        #endregion

        public void SetFirstNameIndex(int a_iIndex)
        {
            m_iFirstNameIndex = a_iIndex;
        }

        #region Load

        /// <summary>
        /// Takes the frame times as given, so a_afFrameTime must hold at least a_iNbFrame ascending
        /// cumulative values.
        /// </summary>
        public void CreateAnimation(CAnimationContent a_AnimationContent, int a_iNbFrame, float[] a_afFrameTime, int a_iTextureSize)
        {
            m_iTextureSize = a_iTextureSize;
            m_iNbFrame = a_iNbFrame;

            int iTextureUsed;

            // Sheets needed is the frame count divided by frames per sheet, rounded up: size 4
            // gives 16 frames per sheet, so 20 frames use 2 sheets and 32 frames also use 2.
            int iFrameInTexture = a_iTextureSize * a_iTextureSize;

            if (m_iNbFrame % iFrameInTexture == 0)
            {
                iTextureUsed = m_iNbFrame / iFrameInTexture;
            }
            else
            {
                iTextureUsed = 1 + m_iNbFrame / iFrameInTexture;
            }

            m_afFrameTime = new float[m_iNbFrame];

            m_aTexture = new Texture2D[iTextureUsed];

            //Fill animation frame time
            for (int i = 0; i < m_iNbFrame; i++)
            {
                m_afFrameTime[i] = a_afFrameTime[i];
            }

            for (int i = 0; i < iTextureUsed; i++)
            {
                // Content texture i becomes sheet i, so each loaded texture must be a whole grid,
                // not a single frame.
                m_aTexture[i] = a_AnimationContent.GetTexture(i);
            }
        }



        /// <summary>
        /// Spreads a_fAnimDur evenly over the frames instead of taking explicit times.
        /// </summary>
        public void CreateAnimation(CAnimationContent a_AnimationContent, int a_iNbFrame, float a_fAnimDur, int a_iTextureSize)
        {
            m_iTextureSize = a_iTextureSize;
            m_iNbFrame = a_iNbFrame;

            int iTextureUsed;

            int iFrameInTexture = a_iTextureSize * a_iTextureSize;

            if (m_iNbFrame % iFrameInTexture == 0)
            {
                iTextureUsed = m_iNbFrame / iFrameInTexture;
            }
            else
            {
                iTextureUsed = 1 + m_iNbFrame / iFrameInTexture;
            }

            m_afFrameTime = new float[m_iNbFrame];

            m_aTexture = new Texture2D[iTextureUsed];

            //Fill animation frame time
			for (int i = 0; i < m_iNbFrame; i++)
            {
                // For example, 4 frames over 2 seconds give end times 0.5, 1, 1.5 and 2.
                m_afFrameTime[i] = (i + 1) * (a_fAnimDur / m_iNbFrame);
            }

            for (int i = 0; i < iTextureUsed; i++)
            {
                m_aTexture[i] = a_AnimationContent.GetTexture(i);
            }
        }





        /// <summary>
        /// Same as the first overload, but loads the sheets itself by name.
        /// </summary>
        public void CreateAnimation(string a_TextureName, int a_iNbFrame, float[] a_afFrameTime, int a_iTextureSize)
        {
            m_iTextureSize = a_iTextureSize;
            m_iNbFrame = a_iNbFrame;

            int iTextureUsed;

            int iFrameInTexture = a_iTextureSize * a_iTextureSize;

            if (m_iNbFrame % iFrameInTexture == 0)
            {
                iTextureUsed = m_iNbFrame / iFrameInTexture;
            }
            else
            {
                iTextureUsed = 1 + m_iNbFrame / iFrameInTexture;
            }

            m_afFrameTime = new float[m_iNbFrame];

            m_aTexture = new Texture2D[iTextureUsed];

            //Fill animation frame time
			for (int i = 0; i < m_iNbFrame; i++)
            {
                m_afFrameTime[i] = a_afFrameTime[i];
            }



            string strPath;

            CGraphicManager manager = CGraphicManager.GetInstance();

            for (int i = 0; i < iTextureUsed; i++)
            {
                // With the default index of 1, sheets are loaded as the base name followed by 1, 2
                // and so on.
                strPath = string.Format("{0}{1}", a_TextureName, (i + m_iFirstNameIndex).ToString());
                m_aTexture[i] = manager.GetContentManager().Load<Texture2D>(strPath);
            }
        }

        public void CreateAnimation(string a_TextureName, int a_iNbFrame, float a_fAnimDur, int a_iTextureSize)
        {
            m_iTextureSize = a_iTextureSize;
            m_iNbFrame = a_iNbFrame;

            int iTextureUsed;

            int iFrameInTexture = a_iTextureSize * a_iTextureSize;

            if (m_iNbFrame % iFrameInTexture == 0)
            {
                iTextureUsed = m_iNbFrame / iFrameInTexture;
            }
            else
            {
                iTextureUsed = 1 + m_iNbFrame / iFrameInTexture;
            }

            m_afFrameTime = new float[m_iNbFrame];

            m_aTexture = new Texture2D[iTextureUsed];

            //Fill animation frame time
            for (int i = 0; i < m_iNbFrame; i++)
            {
                m_afFrameTime[i] = (i + 1) * (a_fAnimDur / m_iNbFrame);
            }

            string strPath;

            CGraphicManager manager = CGraphicManager.GetInstance();

            for (int i = 0; i < iTextureUsed; i++)
            {
                strPath = string.Format("{0}{1}", a_TextureName, (i + m_iFirstNameIndex).ToString());
                m_aTexture[i] = manager.GetContentManager().Load<Texture2D>(strPath);
            }
        }

        /// <summary>
        /// Loads through the given content manager rather than the graphic manager's one.
        /// </summary>
        public void CreateAnimation(ContentManager a_pContent, string a_TextureName, int a_iNbFrame, float a_fAnimDur, int a_iTextureSize)
        {
            m_iTextureSize = a_iTextureSize;
            m_iNbFrame = a_iNbFrame;

            int iTextureUsed;

            int iFrameInTexture = a_iTextureSize * a_iTextureSize;

            if (m_iNbFrame % iFrameInTexture == 0)
            {
                iTextureUsed = m_iNbFrame / iFrameInTexture;
            }
            else
            {
                iTextureUsed = 1 + m_iNbFrame / iFrameInTexture;
            }

            m_afFrameTime = new float[m_iNbFrame];

            m_aTexture = new Texture2D[iTextureUsed];

            //Fill animation frame time
            for (int i = 0; i < m_iNbFrame; i++)
            {
                m_afFrameTime[i] = (i + 1) * (a_fAnimDur / m_iNbFrame);
            }

            string strPath;

            for (int i = 0; i < iTextureUsed; i++)
            {
                strPath = string.Format("{0}{1}", a_TextureName, (i + m_iFirstNameIndex).ToString());
                m_aTexture[i] = a_pContent.Load<Texture2D>(strPath);
            }
        }

        #endregion

        #region Unload

        //Clean Texture space memory
        public void Unload()
        {
            for (int i = 0; i < m_iNbFrame; i++)
            {
               
            }
        }

        #endregion


        public void StartAnimation(ITexturedObject a_Renderable)
        {
           
            StartAnimation(a_Renderable, 0);
        }

        public void StartAnimation(ITexturedObject a_Renderable, float a_fBlendDuration)
        {
            m_iCurrentFrame = 0;
            m_fCurrentTime = 0;

            m_AnimatedRenderable = a_Renderable;

            int iFrameInTexture = m_iTextureSize * m_iTextureSize;

            int iFrameRemaining = m_iCurrentFrame % iFrameInTexture;

            int iIndice = m_iCurrentFrame / iFrameInTexture;

            int iColumn = iFrameRemaining % m_iTextureSize;
            int iLine = iFrameRemaining / m_iTextureSize;
            float fDeltaSize = 1.0f / m_iTextureSize;

            m_fBlendDuration = a_fBlendDuration;

            if (m_fBlendDuration == 0)
            {
                m_AnimatedRenderable.SetTexture(m_aTexture[iIndice]);
                // The UV range is passed as horizontal start and end, then vertical start and end.
                // Frame 0 with size 4 gives 0 to 0.25 on both axes.
                m_AnimatedRenderable.SetTextureUV(fDeltaSize * iColumn, fDeltaSize * (iColumn + 1), fDeltaSize * iLine, fDeltaSize * (iLine + 1));
            }
            else
            {
                m_AnimatedRenderable.StartBlend(m_aTexture[iIndice]);
                m_AnimatedRenderable.SetBlendTextureUV(fDeltaSize * iColumn, fDeltaSize * (iColumn + 1), fDeltaSize * iLine, fDeltaSize * (iLine + 1));
            }
        }



        public void UpdateAnimation(float a_fdt)
        {
            m_fCurrentTime += a_fdt;

            if (a_fdt >= 0)
            {
                // Going forward, advances past every frame whose end time has been reached, so a
                // large step can skip several frames. Passing the last frame subtracts the total
                // duration and wraps to 0. With times 0.5, 1, 1.5, 2, a time of 1.9 plus 0.3 gives
                // 2.2, which wraps to 0.2 at frame 0.
                while (m_fCurrentTime >= m_afFrameTime[m_iCurrentFrame])
                {
                    m_iCurrentFrame++;
                    if (m_iCurrentFrame == m_iNbFrame)
                    {
                        m_fCurrentTime -= m_afFrameTime[m_iCurrentFrame - 1];
                        m_iCurrentFrame = 0;
                    }
                }

            }
            else
            {
                // Going backward, a frame starts at the previous frame's end time, or at 0 for
                // frame 0.
                float fBeginTime;

                if (m_iCurrentFrame == 0)
                {
                    fBeginTime = 0.0f;
                }
                else
                {
                    fBeginTime = m_afFrameTime[m_iCurrentFrame - 1];
                }

                // Steps back while the time is at or below the current frame's start. Dropping
                // below frame 0 adds the total duration and moves to the last frame. With the
                // times above, frame 0 at time 0.1 with a step of -0.3 reaches -0.2, then becomes
                // 1.8 at frame 3.
                while (m_fCurrentTime <= fBeginTime)
                {
                    m_iCurrentFrame--;
                    if (m_iCurrentFrame < 0)
                    {
                        m_fCurrentTime += m_afFrameTime[m_iNbFrame - 1];
                        m_iCurrentFrame = m_iNbFrame - 1;
                    }
                    else if (m_iCurrentFrame == 0)
                    {
                        fBeginTime = 0.0f;
                    }
                    else
                    {
                        fBeginTime = m_afFrameTime[m_iCurrentFrame - 1];
                    }
                }
            }


            int iFrameInTexture = m_iTextureSize * m_iTextureSize;

            int iFrameRemaining = m_iCurrentFrame % iFrameInTexture;

            int iIndice = m_iCurrentFrame / iFrameInTexture;

            int iColumn = iFrameRemaining % m_iTextureSize;
            int iLine = iFrameRemaining / m_iTextureSize;
            float fDeltaSize = 1.0f / m_iTextureSize;

            // During the blend window, the ratio is elapsed time over blend duration, so 0.25 of a
            // 0.5 blend gives 0.5.
            if (m_fCurrentTime < m_fBlendDuration)
            {
                m_AnimatedRenderable.SetBlendTexture(m_aTexture[iIndice]);
                m_AnimatedRenderable.SetBlendTextureUV(fDeltaSize * iColumn, fDeltaSize * (iColumn + 1), fDeltaSize * iLine, fDeltaSize * (iLine + 1));
                m_AnimatedRenderable.SetBlendRatio(m_fCurrentTime / m_fBlendDuration);
            }
            else
            {
                // Zeroing the duration keeps later frames on the direct path, even after the time
                // wraps back below the old blend length.
                m_fBlendDuration = 0;

                m_AnimatedRenderable.SetTexture(m_aTexture[iIndice]);
                m_AnimatedRenderable.SetTextureUV(fDeltaSize * iColumn, fDeltaSize * (iColumn + 1), fDeltaSize * iLine, fDeltaSize * (iLine + 1));
                m_AnimatedRenderable.SetBlendTexture(null);
            }
        }


        /// <summary>
        /// True when stepping forward by a_fdt would reach or pass the total duration, which is the
        /// point where UpdateAnimation wraps to frame 0.
        /// </summary>
        public bool IsAnimLastFrame(float a_fdt)
        {
            return (m_fCurrentTime + a_fdt >= m_afFrameTime[m_iNbFrame - 1]);
        }

        public bool IsAnimFirstFrame(float a_fdt)
        {
            // Compares a_fdt directly with the elapsed time, so 0.3 against an elapsed 0.2 returns
            // true.
            return (a_fdt >= m_fCurrentTime);
        }

        #region Accessors
               
        public float GetCurrentAnimTime()
        {
            return m_fCurrentTime;
        }

        public float GetAnimDuration()
        {
            // The last cumulative end time is the length of one full loop.
            return m_afFrameTime[m_iNbFrame - 1];
        }

        #endregion
    }
}
