/*
 * A container UI object with a background C2DObject at layer depth 1.0 and a list of child UI
 * objects. Adding or removing a child sets or clears its parent. Visibility, per-frame updates and
 * unloading are passed on to every child. Update also copies the panel's position, size and colour
 * to the background, and GetMousePosInside tests a point against the background's bounds.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace SoulEngine.Game 
{    
    public class CUIPanel : CUIObject
    {
	    protected C2DObject		m_Object2D;

        protected List<CUIObject> m_vObjects;

	    public CUIPanel(string a_strTexture)
	    {
		    // Built from the base position and size as they stand at construction; Update syncs
		    // them again each frame.
		    m_Object2D = new C2DObject(m_v2Position, m_v2Size, a_strTexture);
            m_vObjects  = new List<CUIObject>();
            
            if (m_Object2D.GetRenderable() != null)
            {
                m_Object2D.GetRenderable().SetLayerDepth(1.0f);
            }
	    }

        public CUIPanel(Texture2D a_Texture)
	    {
		    m_Object2D = new C2DObject(m_v2Position, m_v2Size, a_Texture);
            m_vObjects  = new List<CUIObject>();

            if (m_Object2D.GetRenderable() != null)
            {
                m_Object2D.GetRenderable().SetLayerDepth(1.0f);
            }
	    }

	    public override void Update(float a_fdt)
	    {
		    // A hidden panel skips the whole update, so its children are not updated and the
		    // background keeps its last position.
		    if (!m_bVisible)
            {
                return;
            }

            foreach (CUIObject l_Object in m_vObjects)
            {
                l_Object.Update(a_fdt);
            }
		    
            m_Object2D.SetPosition(m_v2Position);
            m_Object2D.SetSize(m_v2Size);
            m_Object2D.SetColor(m_Color);
            m_Object2D.UpdateObject();
	    }

        public void AddObject(CUIObject a_Obj)
        {
            a_Obj.SetParent(this);
            m_vObjects.Add(a_Obj);
        }

        public void RemoveObject(CUIObject a_Obj)
        {
            a_Obj.SetParent(null);
            m_vObjects.Remove(a_Obj);
        }

        public override void SetVisible(bool a_bVisible)
        {
            base.SetVisible(a_bVisible);

            foreach (CUIObject l_Object in m_vObjects)
            {
                l_Object.SetVisible(a_bVisible);
            }

            m_Object2D.SetVisible(a_bVisible);
        }

        public bool GetMousePosInside(float a_fX, float a_fY)
	    {
		    Vector2 v2Inf = m_Object2D.GetInf();
            Vector2 v2Sup = m_Object2D.GetSup();

            // Bounds are inclusive, so a point on the edge counts as inside; the point must use
            // the same space as the background's Inf and Sup corners.
            if ((a_fX >= v2Inf.X && a_fX <= v2Sup.X) && (a_fY >= v2Inf.Y && a_fY <= v2Sup.Y))
		    {
			    return true;
		    }

            return false;
	    }

        public C2DObject Get2DObject() 
        {
            return m_Object2D;
        }

	    public override void Unload()
	    {
		    base.Unload();

		    m_Object2D.Unload();

            foreach (CUIObject l_Object in m_vObjects)
            {
                l_Object.Unload();
            }
	    }

        public List<CUIObject> GetUIObjectsAttached()
        {
            // This is the panel's own list, so changes made through it skip the SetParent calls in
            // AddObject and RemoveObject.
            return m_vObjects;
        }
    };
}
