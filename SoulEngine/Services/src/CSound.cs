/*
 * Loads one sound effect by asset name through the graphic manager's content manager and pools its
 * playback instances. GetInstance hands back the oldest released instance first and creates a new
 * one only when the pool is empty. ReleaseInstance puts an instance back for reuse.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using SoulEngine.Graphic;

namespace SoulEngine.Services
{
    public class CSound
    {
        protected string m_Name;
        protected bool m_bLoop;

        protected IAudioEmitter m_AudioEmitter;

        protected SoundEffect m_SoundEffect;
        protected List<SoundEffectInstance> m_vInstance = new List<SoundEffectInstance>();

        /// <summary>
        /// The non-looping variant; a null name skips loading.
        /// </summary>
        public CSound(string a_Name)
        {
            m_bLoop = false;
            m_Name = a_Name;

            CGraphicManager GraphicManager = CGraphicManager.GetInstance();

            if (m_Name != null)
            {
                m_SoundEffect = GraphicManager.GetContentManager().Load<SoundEffect>(m_Name);
            }
            else
            {
                m_SoundEffect = null;
            }
        }

        public CSound(string a_Name, bool a_bLoop)
        {
            m_bLoop = a_bLoop;
            m_Name = a_Name;

            CGraphicManager GraphicManager = CGraphicManager.GetInstance();

            if (m_Name != null)
            {
                m_SoundEffect = GraphicManager.GetContentManager().Load<SoundEffect>(m_Name);
            }
            else
            {
                m_SoundEffect = null;
            }
        }

        public SoundEffectInstance GetInstance()
        {
            // Pooled instances come back unchanged, so their looping, volume and playback state
            // are whatever they had when released.
            if (m_vInstance.Count > 0)
            {
                SoundEffectInstance Instance = m_vInstance[0];
                m_vInstance.RemoveAt(0);

                return Instance;
            }
            else if (m_SoundEffect != null)
            {
                SoundEffectInstance Instance = m_SoundEffect.CreateInstance();
                Instance.IsLooped = m_bLoop;

                return Instance;
            }
            else
            {
                // With a null name and an empty pool there is nothing to create, so callers
                // receive null.
                return null;
            }
        }

        public void ReleaseInstance(SoundEffectInstance a_Instance)
        {
            // There is no check for duplicates or origin, so releasing the same instance twice
            // lets two later callers receive it.
            m_vInstance.Add(a_Instance);
        }
    }
}
