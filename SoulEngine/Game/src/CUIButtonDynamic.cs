/*
 * A button that cycles through a list of captions shown through the inherited m_Text2D. Each
 * change into the pressed state moves to the next caption and wraps to the first after the last.
 * AddText appends captions and always resets the displayed one to the first entry.
 */
using System;

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using SoulEngine.Graphic;
using SoulEngine.Core;

namespace SoulEngine.Game 
{      
    public class CUIButtonDynamic : CUIButton
    {
        protected uint m_ui32CurrentText;
    
        protected List<string> m_lTexts = new List<string>();


        public CUIButtonDynamic(string a_strNormal, string a_strOver, string a_strPressed) : 
                base(a_strNormal, a_strOver, a_strPressed)
        {
        
        }

        public CUIButtonDynamic(Texture2D a_Normal, Texture2D a_Over, Texture2D a_Pressed) :
                base(a_Normal, a_Over, a_Pressed)
        {
        
        }

        #region getters/setters

        public string GetText(uint a_ui32Index)
        {
            return m_lTexts[(int)a_ui32Index];
        }
    
        public UInt32 GetCurrentTextIndex()
        {
            return m_ui32CurrentText;
        }

        /// <summary>
        /// The index is not wrapped here, so it must be below the number of texts or the list
        /// lookup throws.
        /// </summary>
        public void SetCurrentTextIndex(uint a_ui32Index)
        {
            m_ui32CurrentText = a_ui32Index;
            m_Text2D.SetText(m_lTexts[(int)m_ui32CurrentText]);
        }


        #endregion

        
        public override void SetState(EButtonState a_eButtonState)
        {
            base.SetState(a_eButtonState);

            switch (m_eState)
            {
                case EButtonState.BUTTON_STATE_PRESSED:
                {
                    // With three texts, index 2 becomes (2+1)%3 = 0. With no texts the modulo by
                    // zero throws DivideByZeroException, so at least one text must exist before
                    // the button is pressed.
                    m_ui32CurrentText = (m_ui32CurrentText + 1) % (uint)(m_lTexts.Count);
                    m_Text2D.SetText(m_lTexts[(int)m_ui32CurrentText]);
                    break;
                }
                default:
                    break;
            }
        }

        public override void Update(float a_fdt)
        {
            base.Update(a_fdt);

            // While pressed, this keeps the caption in step with the current index; the advance
            // itself happens once in SetState.
            switch (m_eState)
            {
                case EButtonState.BUTTON_STATE_PRESSED:
                {
                    // The modulo pulls the index back into range if texts were removed after it
                    // was set, e.g. index 2 with two texts left becomes 0.
                    m_ui32CurrentText = m_ui32CurrentText % (uint)m_lTexts.Count;
                    m_Text2D.SetText(m_lTexts[(int)m_ui32CurrentText]);
                    break;
                }
                default:
                    break;
            }
        }

        /// <summary>
        /// Every addition shows the first text, not the new one, and the current index is left
        /// unchanged.
        /// </summary>
        public void AddText(string a_szText)
        {
            m_lTexts.Add(a_szText);
            m_Text2D.SetText(m_lTexts[0]);
        }

        /// <summary>
        /// Removing a text changes neither the index nor the shown caption; only Update's wrap in
        /// the pressed state brings the index back in range.
        /// </summary>
        public void RemoveText(string a_szText)
        {
            m_lTexts.Remove(a_szText);
        }

        public void RemoveAllTexts() 
        {
            m_lTexts.Clear();
        }

    }
}
