/*
 * Adds the contact normal, set to the tested segment's left-hand unit normal.
 */
using Microsoft.Xna.Framework;

namespace SoulEngine.Services
{
    public class CCollisionParameters2D : CCollisionParameters
    {
        public Vector2 m_v2Normal = Vector2.Zero;
    }
}
