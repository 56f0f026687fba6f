/*
 * Contract for textured objects: a main texture with a UV rectangle given as U and V minimum and
 * maximum, plus a blend texture with its own UV rectangle and a blend ratio, set through
 * StartBlend or the setters.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SoulEngine.Graphic
{
    /// <summary>
    /// object that can use texture.
    /// </summary>
    public interface ITexturedObject
    {
        // access methods.
        void            SetTexture(Texture2D a_Texture);
        Texture2D       GetTexture();

        void SetTextureUV(float a_fUMin, float a_fUMax, float a_fVMin, float a_fVMax); 

        void            StartBlend(Texture2D a_Texture);
        void            SetBlendTexture(Texture2D a_Texture);
        void            SetBlendTextureUV(float a_fUMin, float a_fUMax, float a_fVMin, float a_fVMax); 
        void            SetBlendRatio(float a_fRatio);
    }
}
