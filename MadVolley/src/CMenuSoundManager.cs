/*
 * Lazily created singleton for menu audio. The first GetInstance call loads four sound effects and
 * the menu song. Play fires one sound by enum value, while PlayMusic and StopMusic start and stop
 * looping music through MediaPlayer, guarded by a playing flag.
 */
using Microsoft.Xna.Framework.Media;

using SoulEngine.Services;

namespace MadVolley
{
    public class CMenuSoundManager
    {
        /*
         * STATIC
         */
        private static CMenuSoundManager m_Instance;

        /// <summary>
        /// Slots follow EMenuSound values because Play casts the enum straight to an index; a value
        /// outside 0 to 3 throws.
        /// </summary>
        protected CSoundInstance[] m_aMenuSounds = new CSoundInstance[4];

        protected Song m_Song;
        protected bool m_bMusicPlaying;

        /*
         * METHODS
         */

        private CMenuSoundManager()
        {
            m_aMenuSounds[0] = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.Select), null);
            m_aMenuSounds[1] = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.Click), null);
            m_aMenuSounds[2] = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.Back), null);
            m_aMenuSounds[3] = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.Wrong), null);

            m_Song = CGame.m_GraphicManager.GetContentManager().Load<Song>("Audio/music/music_menu");

            m_bMusicPlaying = false;
        }

        /// <summary>
        /// Content is loaded on the first call, so the content managers must be ready before any
        /// menu sound is requested.
        /// </summary>
        public static CMenuSoundManager GetInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = new CMenuSoundManager();
            }

            return m_Instance;
        }

        public void Play(EMenuSound a_eMenuSoundIndex)
        {
            m_aMenuSounds[(int)a_eMenuSoundIndex].Play();
        }

        public void PlayMusic()
        {
            // Repeated calls while the flag is set do nothing, so calling PlayMusic again does not
            // restart the song.
            if (!m_bMusicPlaying && m_Song != null)
            {
                m_bMusicPlaying = true;

                MediaPlayer.Play(m_Song);

                MediaPlayer.IsRepeating = true;
            }
        }

        public void StopMusic()
        {
            // The flag only reflects calls made through this class.
            if (m_bMusicPlaying)
            {
                m_bMusicPlaying = false;

                MediaPlayer.Stop();
            }
        }
    }
}
