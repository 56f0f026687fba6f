/*
 * Carries the overlap depth that sphere-versus-segment tests write for a contact.
 */
using Microsoft.Xna.Framework;

namespace SoulEngine.Services
{
    public class CCollisionParameters
    {
        public float m_fInterpenetration = 0.0f;
    }
}
