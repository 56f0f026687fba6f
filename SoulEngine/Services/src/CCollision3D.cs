/*
 * Stores a pair of 3D bounding forms behind the collision interface. SetForms casts both to
 * IBounding, so other form types throw InvalidCastException. ComputeCollisionParameters always
 * outputs null, so callers must check its result.
 */
using Microsoft.Xna.Framework;

namespace SoulEngine.Services
{
    public class CCollision3D : ICollision
    {
        protected IBounding m_BoundingFirst;
        protected IBounding m_BoundingSecond;
        protected float m_fInterpenetration;

        public IForm GetFormFirst()
        {
            return m_BoundingFirst;
        }

        public IForm GetFormSecond()
        {
            return m_BoundingSecond;
        }

        public void SetForms(IForm a_FormFirst, IForm a_FormSecond)
        {
            m_BoundingFirst = (IBounding)a_FormFirst;
            m_BoundingSecond = (IBounding)a_FormSecond;
        }

        public void ComputeCollisionParameters(out CCollisionParameters a_CollisionParameters)
        {
            a_CollisionParameters = null;
        }
    }
}
