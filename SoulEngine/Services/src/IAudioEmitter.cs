using Microsoft.Xna.Framework;

namespace SoulEngine.Services
{
    /// <summary>
    /// An object that a 3D sound follows; CSoundInstance copies it into an XNA AudioEmitter.
    /// </summary>
    public interface IAudioEmitter
    {
        Vector3 GetAudioEmitterPosition();
        Vector3 GetAudioEmitterAt();
        Vector3 GetAudioEmitterUp();
        Vector3 GetAudioEmitterVelocity();
    }
}
