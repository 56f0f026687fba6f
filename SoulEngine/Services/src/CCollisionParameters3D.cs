/*
 * Extends the collision parameters with a 3D normal vector.
 */
using Microsoft.Xna.Framework;

namespace SoulEngine.Services
{
    public class CCollisionParameters3D : CCollisionParameters
    {
        public Vector3 m_v3Normal;
    }
}
