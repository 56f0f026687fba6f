/*
 * Draws every registered CText2D through one shared instance. LoadFonts must run first, storing
 * the fonts and the SpriteBatch. Owners such as CUILabel add and remove texts under a lock that
 * Render also holds. For each visible text, Render turns its position and size from a -1..1 screen
 * space into pixels, fits the measured string to the box height, aligns it, writes the drawn size
 * back to the text and draws it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SoulEngine.Graphic;

namespace SoulEngine.Game
{
    public class CText2DManager
    {
        private static readonly CText2DManager m_Instance = new CText2DManager();

        public static CText2DManager GetInstance()
        {
            return m_Instance;
        }

        public SpriteFont[] m_aSpriteFont = null;

        public SpriteBatch m_spBatch;

        public void LoadFonts(SpriteBatch a_spBatch, ContentManager a_Content, int a_ifontNumber, string[] a_astrFontNames)
        {
            // The array is replaced on each call, and a_astrFontNames must hold at least
            // a_ifontNumber names.
            m_aSpriteFont = new SpriteFont[a_ifontNumber];

            for (int i = 0; i < a_ifontNumber; i++)
            {
                m_aSpriteFont[i] = a_Content.Load<SpriteFont>(a_astrFontNames[i]);
            }

            m_spBatch = a_spBatch;
        }

        public List<CText2D> m_vText2D = new List<CText2D>();

        public void Render()
        {
            int WIDTH	= CGraphicManager.GetInstance().GetGraphicsDeviceManager().GraphicsDevice.Viewport.Width;
            int HEIGHT	= CGraphicManager.GetInstance().GetGraphicsDeviceManager().GraphicsDevice.Viewport.Height;

            lock (m_vText2D)
            {
                foreach (CText2D l_Text2D in m_vText2D)
                {
                    if (l_Text2D.IsVisible())
                    {
                        // Position and size are shrunk by 0.92 toward the centre before mapping,
                        // so a box spanning -1..1 covers 92% of the viewport.
                        Vector2 v2Size = l_Text2D.GetSize()*0.92f;
                        Vector2 v2Pos = l_Text2D.GetPosition()*0.92f;
                        Vector2 v2Origin = new Vector2(0.0f, 0.0f);

                        // Maps -1..1 to pixels with Y flipped, since screen Y grows downward: on
                        // 800x600, position (0, 0.5) scales to (0, 0.46), giving X 400 and Y 600 -
                        // 1.46*0.5*600 = 162.
                        v2Pos.X = (v2Pos.X + 1.0f) * 0.5f * WIDTH;
                        v2Pos.Y = HEIGHT - (v2Pos.Y + 1.0f) * 0.5f * HEIGHT;
                        // Size is a full extent in the same units, so it is scaled by half the
                        // viewport: height 0.1 on 600 pixels gives 0.092*300 = 27.6 pixels.
                        v2Size.X = v2Size.X * (0.5f * WIDTH);
                        v2Size.Y = v2Size.Y * (0.5f * HEIGHT);

                        Vector2 v2TextSize = m_aSpriteFont[l_Text2D.GetFontIndex()].MeasureString(l_Text2D.GetText());

                        Vector2 v2TextScale = Vector2.Zero;

                        if (v2TextSize != Vector2.Zero)
                        {
                            v2TextScale.Y = v2Size.Y/v2TextSize.Y;
                            if(l_Text2D.GetKeepRatio())
                            {
                                v2TextScale.X = v2TextScale.Y;
                            }
                            else
                            {
                                v2TextScale.X = v2Size.X/v2TextSize.X;
                            }
                        }
                        else
                        {
                            v2TextScale = Vector2.One;
                        }
                        
                        // The drawn size goes back to the text in -1..1 units, but after the 0.92
                        // shrink, which is not undone.
                        Vector2 v2RealSize = v2TextSize*v2TextScale;
                        v2RealSize.X = v2RealSize.X/(0.5f * WIDTH);
                        v2RealSize.Y = v2RealSize.Y/(0.5f * HEIGHT);

                        
                        l_Text2D.SetRealTextSize(v2RealSize);

                        // Until here v2Pos is the box centre. Every case moves Y by half the box
                        // height. Left puts the text at the box's left edge, Center moves it back
                        // by half the drawn text width, and the last case makes the text end at
                        // the box's right edge.
                        if (l_Text2D.GetAlign() == CText2D.ETextAlign.Left)
                        {
                            v2Pos.X = v2Pos.X-0.5f*v2Size.X;
                            v2Pos.Y = v2Pos.Y-0.5f*v2Size.Y;
                        }
                        else if (l_Text2D.GetAlign() == CText2D.ETextAlign.Center)
                        {
                             v2Pos.X = v2Pos.X-0.5f*v2TextSize.X*v2TextScale.X;
                            v2Pos.Y = v2Pos.Y-0.5f*v2Size.Y;
                        }
                        else
                        {

                            v2Pos.X = v2Pos.X + ((0.5f*v2Size.X)-v2TextSize.X*v2TextScale.X);
                            v2Pos.Y = v2Pos.Y-0.5f*v2Size.Y;
                        }
                        

                        // DrawString needs m_spBatch to be between Begin and End, which this
                        // method does not call; the font index must be below the count given to
                        // LoadFonts.
                        m_spBatch.DrawString(m_aSpriteFont[l_Text2D.GetFontIndex()], l_Text2D.GetText(), v2Pos, 
                            l_Text2D.GetColor(), l_Text2D.GetAngle(), v2Origin, v2TextScale, SpriteEffects.None, 0.01f);
                    }
                }
            }
        }

        public void RegisterText2D(CText2D a_Text2D)
        {
            lock (m_vText2D)
            {
                m_vText2D.Add(a_Text2D);
            }
        }

        public void UnregisterText2D(CText2D a_Text2D)
        {
            // Like registration, this removal takes the list lock.
            lock (m_vText2D)
            {
                m_vText2D.Remove(a_Text2D);
            }
        }
    };
}
