/*
 * Holds public fields with default values for a particle emitter: particle count, lifetime,
 * emission spacing, initial direction, speed and acceleration, start and end sizes, colors, an
 * emission box, rotation speeds and flags. Many values come paired with a Bias field of the same
 * type. The class only stores these values and never reads or checks them.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework ;
using SoulEngine.Core;

namespace SoulEngine.Graphic
{
    public class CParticleEmitterSettings
    {
        public int iNbParticle = 1;
        public int iNbParticleBias = 0;
        public float fMaxLife = 2.0f;
        public float fMaxLifeBias = 0.0f;
        public float fEmittionGape = 0.05f;
        public float fEmittionGapeBias = 0.00f;

        /// <summary>
        /// By default particles start along +Y at speed 1 and accelerate along -Y by 1 unit.
        /// </summary>
        public Vector3 v3InitialDir = Vector3.UnitY ;
        public Vector3 v3InitialDirBias = Vector3.Zero;

        public float fInitialSpeed = 1.0f;
        public float fInitialSpeedBias = 0.0f;

        public Vector3 v3InitialAcc = -Vector3.UnitY;
        public Vector3 v3InitialAccBias = Vector3.Zero;

        public Vector2 v2InitialSize = Vector2.One;
        public Vector2 v2InitialSizeBias = Vector2.Zero;
        public Vector2 v2FinalSize = Vector2.One;
        public Vector2 v2FinalSizeBias = Vector2.Zero;

        public Color cInitialColor = Color.White;
        public Color cFinalColor = Color.White;

        public Vector3 v3EmissionBox = Vector3.Zero ;

        public bool bUseRealTime = true ;

        public bool bSquare = false ;
        public bool bConstantSize = false;
        public float fViscosity = 0.0f;

        public float fInitialRotationSpeed = 0.0f;
        public float fInitialRotationSpeedBias = 0.0f;
        public float fFinalRotationSpeed = 0.0f ;
        public float fFinalRotationSpeedBias =0.0f ;
    }
}
