/*
 * Keeps one shared list of particle emitters and drives them each frame. The Create methods build
 * an emitter, pass it the pool size, scene tree and texture, append it to the list and return it.
 * Update and Render then visit every listed emitter in creation order, and DestroyParticleEmitter
 * unloads one and drops it from the list. Callers reach it only through GetInstance.
 */
#region using region.
using System.Collections.Generic;
using SoulEngine.Core;

#endregion

namespace SoulEngine.Graphic
{
    public class CFXManager
    {
        #region singleton methods.

        /// <summary>
        /// Built once when the class is first used; GetInstance returns this same object every
        /// time.
        /// </summary>
        private static readonly CFXManager m_Instance = new CFXManager();

        public static CFXManager GetInstance()
        {
            return m_Instance;
        }
        #endregion

        /// <summary>
        /// Emitters in creation order; each one stays here, and keeps being updated and rendered,
        /// until it is passed to DestroyParticleEmitter.
        /// </summary>
        protected List<CParticleEmitter> m_vParticleEmitter = new List<CParticleEmitter>();

        #region other methods.

        public void Render()
        {
            // Creating or destroying an emitter while this loop or the one in Update runs changes
            // the list under the foreach, which List<T> rejects with an exception.
            foreach (CParticleEmitter particle_emitter in m_vParticleEmitter)
            {
                particle_emitter.Render();                
            }
        }

        public void Update(CTimeManager a_TimeManager)
        {
            foreach (CParticleEmitter particle_emitter in m_vParticleEmitter)
            {
                particle_emitter.Update(a_TimeManager);
            }
        }

        /// <summary>
        /// create an emitter.
        /// </summary>
        /// <param name="a_iPoolSize"></param>
        /// <param name="a_SceneTree"></param>
        /// <param name="a_strTexture"></param>
        /// <returns></returns>
        public CParticleEmitter CreateParticleEmitter(int a_iPoolSize, 
                                                    CSceneTree a_SceneTree, 
                                                    string a_strTexture)
        {
            CParticleEmitter emitter = new CParticleEmitter();

            emitter.CreateEmitter(a_iPoolSize, a_SceneTree, a_strTexture);

            m_vParticleEmitter.Add(emitter);

            return emitter;
        }

        /// <summary>
        /// create an emitter.
        /// </summary>
        /// <param name="a_iPoolSize"></param>
        /// <param name="a_SceneTree"></param>
        /// <param name="a_strTexture"></param>
        /// <param name="a_iFrameNumber"></param>
        /// <param name="a_bRandomFrame"></param>
        /// <returns></returns>
        public CParticleEmitter CreateParticleEmitter(int a_iPoolSize, 
                                                    CSceneTree a_SceneTree,
                                                    string a_strTexture, 
                                                    int a_iFrameNumber, 
                                                    bool a_bRandomFrame)
        {
            CParticleEmitter emitter = new CParticleEmitter();

            // Same as the other overload, but also passes the frame count and random-frame flag on
            // to the emitter.
            emitter.CreateEmitter(a_iPoolSize, a_SceneTree, a_strTexture, a_iFrameNumber, a_bRandomFrame);

            m_vParticleEmitter.Add(emitter);

            return emitter;
        }

        /// <summary>
        /// delete an emitter.
        /// </summary>
        /// <param name="a_pEmitter"></param>
        public void DestroyParticleEmitter(CParticleEmitter a_pEmitter)
        {
            // Unload runs even when the emitter is not in the list; Remove then just returns
            // false.
            a_pEmitter.Unload();

            m_vParticleEmitter.Remove(a_pEmitter);
        }
        #endregion
    }
}
