/*
 * Keeps a process-wide registry of sound instances and drives them together. Update hands the
 * shared listener to every instance, and the stop, pause and resume calls fan out to all of them.
 * Every method that walks or changes the list locks the list itself, so registration from other
 * threads waits for a walk to finish.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace SoulEngine.Services
{
    public class CServiceAudio
    {
        public static CServiceAudio GetInstance()
        {
            return m_Instance;
        }

        /// <summary>
        /// Created once when the class is first used; GetInstance returns this same object.
        /// </summary>
        private static readonly CServiceAudio m_Instance = new CServiceAudio();
        protected AudioListener m_AudioListener = new AudioListener();

        protected List<CSoundInstance> m_vSound = new List<CSoundInstance>();
        /// <summary>
        /// Only stored and returned here; nothing in this class applies it.
        /// </summary>
        protected float m_fSoundGlobalVolume = 1.0f;

        public void AddSound(CSoundInstance a_Sound)
        {
            // The lock is re-entrant on one thread, so an instance must not add or remove sounds
            // while Update, StopAllSound or a similar walk is running, or the foreach throws.
            lock (m_vSound)
            {
                m_vSound.Add(a_Sound);
            }
        }

        public void RemoveSound(CSoundInstance a_Sound)
        {
            lock (m_vSound)
            {
                m_vSound.Remove(a_Sound);
            }
        }

        public AudioListener GetAudioListener()
        {
            return m_AudioListener;
        }

        public void SetGlobalVolume(float a_fVolume)
        {
            m_fSoundGlobalVolume = a_fVolume;
        }

        public float GetGlobalVolume()
        {
            return m_fSoundGlobalVolume;
        }

        public void Initialize()
        {
            // DistanceScale is static on SoundEffect, so this setting affects every effect in the
            // process, not only the ones registered here.
            SoundEffect.DistanceScale = 10.0f;
        }
        protected void Dispose()
        {
            lock (m_vSound)
            {
                foreach (CSoundInstance Instance in m_vSound)
                {
                    Instance.Dispose();
                }
            }
        }

        public void Update(GameTime a_GameTime)
        {
            lock (m_vSound)
            {
                foreach (CSoundInstance Instance in m_vSound)
                {
                    Instance.Update(m_AudioListener);
                }
            }
        }

        public void StopAllSound()
        {
            lock (m_vSound)
            {
                foreach (CSoundInstance Instance in m_vSound)
                {
                    Instance.Stop();
                }
            }
        }

        public void PauseAllSound()
        {
            lock (m_vSound)
            {
                foreach (CSoundInstance Instance in m_vSound)
                {
                    Instance.Pause();
                }
            }
        }

        public void ResumeAllSound()
        {
            lock (m_vSound)
            {
                foreach (CSoundInstance Instance in m_vSound)
                {
                    Instance.Resume();
                }
            }
        }

        /// <summary>
        /// Moves the listener that Update passes to each instance.
        /// </summary>
        public void SetListenerPos(Vector3 a_v3Pos)
        {
            m_AudioListener.Position = a_v3Pos;
        }
    }
}
