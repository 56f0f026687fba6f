/*
 * A UI label that owns one CText2D and registers it with the shared text manager at construction,
 * so the manager's Render draws it. Each Update copies the label's position, size and colour into
 * that text, while alignment, text and font index are passed straight through.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Graphic;


namespace SoulEngine.Game 
{
    public class CUILabel : CUIObject
    {
        protected CText2D       m_Text2D;

        public CUILabel()
        {
            m_Text2D = new CText2D();
            CText2DManager.GetInstance().RegisterText2D(m_Text2D);
        }

        #region getters/setters

        public void SetAlign(CText2D.ETextAlign a_eAlign)
        {
            m_Text2D.SetAlign(a_eAlign);
        }

        public string GetText()
        {
            return m_Text2D.GetText();
        }

        public void SetText(string a_strText)
        {
            m_Text2D.SetText(a_strText);
        }

        //you need to call this for dynamic labels
        public override void SetVisible(bool a_bVisible)
        {
            base.SetVisible(a_bVisible);

            m_Text2D.SetVisible(a_bVisible);
        }

        public void SetFontIndex(int a_iFontIndex)
        {
            m_Text2D.SetFontIndex(a_iFontIndex);
        }

        #endregion

        public override void Update(float a_fdt)
        {
            // Position and size are copied every frame, so the text follows changes to the label
            // from the next Update on.
            m_Text2D.SetPosition(GetPosition());
            m_Text2D.SetSize(GetSize());
            m_Text2D.SetColor(m_Color);
        }

        public override void Unload()
        {
            base.Unload();
            m_Text2D.Unload();
        }
    }
}
