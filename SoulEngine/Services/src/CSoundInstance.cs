using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace SoulEngine.Services
{
    /// <summary>
    /// Instance of sounds
    /// A CSound can have many CSoundInstances.
    /// </summary>
    public class CSoundInstance
    {
        /// <summary>
        /// A single XNA emitter is reused and refilled from m_AudioEmitter before each Apply3D.
        /// </summary>
        protected Microsoft.Xna.Framework.Audio.AudioEmitter m_XnaAudioEmitter = new AudioEmitter();

        protected IAudioEmitter m_AudioEmitter = null;
        protected CSound m_Sound = null;

        protected SoundEffectInstance m_SoundEffectInstance = null;

        /// <summary>
        /// True only when there is no emitter; then pan is used and 3D positioning is never
        /// applied.
        /// </summary>
        protected bool m_b2D;
        protected bool m_bLoop;
        protected float m_fVolume = 1.0f;
        protected float m_fPitch;
        protected float m_fPan;

        /// <summary>
        /// The instance registers itself with the audio service on construction, so Unload must be
        /// called to unregister it.
        /// </summary>
        public CSoundInstance(CSound a_Sound, IAudioEmitter a_AudioEmitter)
        {
            m_Sound = a_Sound;
            m_bLoop = false;

            m_AudioEmitter = a_AudioEmitter;
            if (m_AudioEmitter == null)
            {
                m_b2D = true;
            }

            CServiceAudio.GetInstance().AddSound(this);
        }

        /// <summary>
        /// Play a sound
        /// </summary>
        public void Play()
        {
            if (m_Sound != null)
            {
                // define sound effect instance.
                if (m_SoundEffectInstance == null)
                {
                    // The playback instance is fetched lazily on first Play and kept until Unload
                    // releases it.
                    m_SoundEffectInstance = m_Sound.GetInstance();
                }
                // already playing
                else if (m_SoundEffectInstance.State == SoundState.Playing)
                {
                    return;
                }

                // apply configuration
                m_SoundEffectInstance.Volume = m_fVolume * CServiceAudio.GetInstance().GetGlobalVolume();
                m_SoundEffectInstance.Pitch = m_fPitch;

                // sound 2D
                if (m_b2D)
                {
                    m_SoundEffectInstance.Pan = m_fPan;
                    // Resume is used as Play, so a stopped or paused instance continues from where
                    // it was.
                    m_SoundEffectInstance.Resume();
                }
                // sound 3D
                else
                {
                    Apply3D(m_XnaAudioEmitter, CServiceAudio.GetInstance().GetAudioListener(), m_SoundEffectInstance);
                    m_SoundEffectInstance.Resume();
                }
            }
        }

        /// <summary>
        /// Stop the sound instance (sound look 'pushed')
        /// </summary>
        public void Stop()
        {
            if (m_SoundEffectInstance != null)
            {
                // Pause, not Stop, so the next Play resumes from the same position.
                m_SoundEffectInstance.Pause();
            }
        }
        /// <summary>
        /// Same as stop.
        /// </summary>
        /// <param name="a_bImmediate">Not used.</param>
        public void Stop(bool a_bImmediate)
        {
            if (m_SoundEffectInstance != null)
            {
                m_SoundEffectInstance.Pause();
            }
        }
        /// <summary>
        /// Pause the sound (sound look 'pushed') if it stand playing.
        /// </summary>
        public void Pause()
        {
            if (m_SoundEffectInstance != null &&
                m_SoundEffectInstance.State == SoundState.Playing)
            {
                m_SoundEffectInstance.Pause();
            }
        }

        /// <summary>
        /// Resume the sound (sound look released) if it stand paused.
        /// </summary>
        public void Resume()
        {
            if (m_SoundEffectInstance != null &&
                m_SoundEffectInstance.State == SoundState.Paused)
            {
                m_SoundEffectInstance.Resume();
            }
        }

        /// <summary>
        /// Update the instance, mainly used to compute 3d position.
        /// </summary>
        public void Update(AudioListener a_Listener)
        {
            if (m_SoundEffectInstance != null)
            {
                // Settings are only pushed while playing, so changes to a paused sound apply when
                // Play is called again.
                if (m_SoundEffectInstance.State != SoundState.Playing)
                {
                    return;
                }

                if (!m_b2D)
                {
                    Apply3D(m_XnaAudioEmitter, a_Listener, m_SoundEffectInstance);
                }
                else
                {
                    m_SoundEffectInstance.Pan = m_fPan;
                }

                m_SoundEffectInstance.Pitch = m_fPitch;
                // The global volume is applied again every update, so changing it affects sounds
                // already playing.
                m_SoundEffectInstance.Volume = m_fVolume * CServiceAudio.GetInstance().GetGlobalVolume();
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Unload the sound.
        /// Needed to remove listener and release sound instance in sound buffer.
        /// </summary>
        public void Unload()
        {
            if (m_SoundEffectInstance != null)
            {
                Stop();
                // The instance must be given back to its CSound before being cleared; the null
                // check allows Unload to be called twice.
                m_Sound.ReleaseInstance(m_SoundEffectInstance);
                m_SoundEffectInstance = null;
            }

            CServiceAudio.GetInstance().RemoveSound(this);
        }

        /// <summary>
        /// Check if the sound is currently playing
        /// </summary>
        public bool IsPlaying()
        {
            if (m_SoundEffectInstance == null)
            {
                return false;
            }

            if (m_SoundEffectInstance.State == SoundState.Playing)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Set sound volume.
        /// 1 mean no attenuation, 0 mean mute.
        /// 
        /// </summary>
        /// <param name="a_fVal">the volume to set.</param>
        public void SetVolume(float a_fVal)
        {
            m_fVolume = a_fVal;
        }

        /// <summary>
        /// Set sound pitch.
        /// 0 mean no pitch, -1 is a octave down, 1 is an octave up.
        /// 
        /// </summary>
        /// <param name="a_fVal">the pitch to set.</param>
        public void SetPitch(float a_fVal)
        {
            m_fPitch = a_fVal;
        }

        /// <summary>
        /// Set sound pan.
        /// -1 mean left, 1 mean right, 0 mean middle / center.
        /// 
        /// </summary>
        /// <param name="a_fVal">the pan to set.</param>
        public void SetPan(float a_fVal)
        {
            m_fPan = a_fVal;
        }

        private void Apply3D(AudioEmitter a_Emitter, AudioListener a_Listener, SoundEffectInstance a_Instance)
        {
            // Requires a non-null emitter, which holds whenever this is reached because only
            // non-2D instances call it.
            a_Emitter.Position = m_AudioEmitter.GetAudioEmitterPosition();
            a_Emitter.Forward = m_AudioEmitter.GetAudioEmitterAt();
            a_Emitter.Up = m_AudioEmitter.GetAudioEmitterUp();
            a_Emitter.Velocity = m_AudioEmitter.GetAudioEmitterVelocity();

            // Spatialize music
            a_Instance.Apply3D(a_Listener, a_Emitter);
        }
    }
}
