/*
 * Owns a fixed pool of particles and launches batches of them from a scene node. CreateEmitter
 * builds the whole pool up front, with all particles sharing one texture, and attaches a new node
 * carrying this emitter to the tree. While the emitter is activated, Update counts time and calls
 * Impulse each time the randomized gap elapses, passing the world matrix of the emitter's node.
 * Impulse gives idle particles that matrix, with the position jittered inside the emission box.
 * Every Update also advances all particles and, for sprite-sheet textures, can pick each
 * particle's frame from its age.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using SoulEngine.Core;
using SoulEngine.Tools;

namespace SoulEngine.Graphic
{
    public class CParticleEmitter : IObjectMovable, IUnloadable
    {
        protected CSceneNode m_SceneNode;
        protected bool m_bActivated;
        /// <summary>
        /// Time since the last impulse. Impulse resets it, so m_fNextLaunchTime is a gap measured
        /// from the previous launch, not an absolute time.
        /// </summary>
        protected float m_fTimer;
        protected float m_fNextLaunchTime;
        //Particle
        protected CParticleEmitterSettings m_Settings = new CParticleEmitterSettings();
        /// <summary>
        /// Number of particles CreateEmitter creates. A launch can never use more than this, and
        /// when no particle is idle the launch is skipped.
        /// </summary>
        protected Int32 m_iPoolSize = 1;
        protected List<CParticle> m_vParticles = new List<CParticle>();
        /// <summary>
        /// Frames in the texture, laid out as a square grid with ceil(sqrt(n)) cells per side; 1
        /// means the whole texture is one frame.
        /// </summary>
        protected int m_iNbFrame = 1;
        /// <summary>
        /// When true, each particle keeps a random frame chosen at launch; otherwise its frame
        /// follows its age.
        /// </summary>
        protected bool m_bRandomFrame;  

        public CSceneNode GetSceneNode()
        {
            return m_SceneNode;
        }

        public void SetSceneNode(CSceneNode a_SceneNode)
        {
            m_SceneNode = a_SceneNode;
        }

        public void SetMatrix(Matrix a_Matrix)
        {
            m_SceneNode.SetMatrix(a_Matrix);
        }

        public void SetPosition(Vector3 a_v3Pos)
        {
            m_SceneNode.SetPosition(a_v3Pos);
        }

        // Create Particle Emitter
        public void CreateEmitter(Int32 a_iPoolSize, CSceneTree a_SceneTree, string a_strTexture)
        {
            CSceneNode EmitterNode = new CSceneNode();
            EmitterNode.AttachObjectMovable(this);
            EmitterNode.SetMatrix(Matrix.Identity);
            EmitterNode.SetPosition(new Vector3(0, 0, 0));
            EmitterNode.SetScale(1.0f);
            a_SceneTree.AttachChild(EmitterNode);

            m_iPoolSize = a_iPoolSize;

            Texture2D Texture = null;
            if (a_strTexture != null)
            {
                CGraphicManager GMan = CGraphicManager.GetInstance();
                Texture = GMan.GetContentManager().Load<Texture2D>(a_strTexture);
            }

            // Particles are appended, so the pool grows if CreateEmitter is called again on the
            // same emitter.
            for (int i = 0; i < m_iPoolSize; i++)
            {
                CParticle particle = new CParticle();
                particle.Initialize(a_SceneTree, Texture);
                m_vParticles.Add(particle);
            }
            m_bActivated = false;
        }

        public void CreateEmitter(Int32 a_iPoolSize, CSceneTree a_SceneTree, string a_strTexture, int a_iFrameNumber, bool a_bRandomFrame)
        {
            CSceneNode EmitterNode = new CSceneNode();
            EmitterNode.AttachObjectMovable(this);
            EmitterNode.SetMatrix(Matrix.Identity);
            EmitterNode.SetPosition(new Vector3(0, 0, 0));
            EmitterNode.SetScale(1.0f);
            a_SceneTree.AttachChild(EmitterNode);

            Texture2D Texture = null;
            if (a_strTexture != null)
            {
                CGraphicManager GMan = CGraphicManager.GetInstance();
                Texture = GMan.GetContentManager().Load<Texture2D>(a_strTexture);
            }

           
            m_iPoolSize = a_iPoolSize;

            for (int i = 0; i < m_iPoolSize; i++)
            {
                CParticle particle = new CParticle();
                particle.Initialize(a_SceneTree, Texture);
                m_vParticles.Add(particle);
            }

            // The frame settings are stored after the pool is built; Impulse reads them at launch
            // and Update reads them every frame.
            m_iNbFrame = a_iFrameNumber;
            m_bRandomFrame = a_bRandomFrame;

            m_bActivated = false;
        }

        public void Render()
        {
        }

        /// <summary>
        /// Particles are updated even while the emitter is deactivated, so particles already
        /// launched keep moving until they finish.
        /// </summary>
        public void Update(CTimeManager a_TimeManager)
        {
            //Emitter timer
            float fDeltaTime;
            // bUseRealTime picks the time manager's real delta instead of its game delta, for both
            // the emitter timer and the particles.
            if (m_Settings.bUseRealTime)
            {
                fDeltaTime = a_TimeManager.m_fRealDeltaTime;
            }
            else
            {
                fDeltaTime = a_TimeManager.m_fDeltaTime;
            }

            if (m_bActivated)
            {
                m_fTimer += fDeltaTime;
                if (m_fTimer >= m_fNextLaunchTime)
                {
                    //Launch particles
                    Impulse(GetSceneNode().ComputeMatrixWorld());
                    // The next gap is fEmittionGape plus fEmittionGapeBias times a random offset.
                    // Impulse has just zeroed the timer, so this gap counts from the current
                    // launch.
                    m_fNextLaunchTime = m_Settings.fEmittionGape + CRandom.GetRandomAround0() * m_Settings.fEmittionGapeBias;
                }
            }

            //Particle
            foreach (CParticle particle in m_vParticles)
            {
                particle.Update(fDeltaTime);

                // Handles age-driven frames only. Random frames were fixed once in Impulse and are
                // left alone here.
                if (particle.IsLaunched() && m_iNbFrame > 1 && !m_bRandomFrame)
                {
                    float fRatio = particle.GetCurrentTime() / particle.GetTotalTime();
                    // Ratio 0..1 spread over n steps; e.g. 4 frames and ratio 0.5 give frame 2
                    // in a 2x2 grid, column 0, line 1, UV u 0..0.5, v 0.5..1.
                    int iFrame = Math.Min((int)(fRatio * m_iNbFrame), m_iNbFrame - 1);
                    int iNbLineAndColumn = (int)Math.Ceiling(Math.Sqrt(m_iNbFrame));
                    int iColumn = iFrame % iNbLineAndColumn;
                    int iLine = iFrame / iNbLineAndColumn;
                    float fIncrement = 1.0f / iNbLineAndColumn;
                    CRenderable3D Renderable = particle.GetRenderable();
                    Renderable.SetTextureUV(fIncrement * iColumn, fIncrement * (1 + iColumn), fIncrement * iLine, fIncrement * (1 + iLine));
                }
            }
        }

        public void SetSettings(CParticleEmitterSettings a_cSettings)
        {
            m_Settings = a_cSettings;
        }

        public CParticleEmitterSettings GetSettings()
        {
            return m_Settings;
        }

        /// <summary>
        /// Only a change of state resets the clock. With both values at zero, the first Update
        /// after activation launches at once; repeated calls with the same value do nothing.
        /// </summary>
        public void ActivateEmitter(bool a_bActivate)
        {
            if (m_bActivated != a_bActivate)
            {
                m_bActivated = a_bActivate;
                m_fTimer = 0.0f;
                m_fNextLaunchTime = 0.0f;
            }
        }

        /// <summary>
        /// Public, so a burst can be fired from any matrix without activating the emitter. It also
        /// zeroes the emitter timer.
        /// </summary>
        public void Impulse(Matrix a_Matrix)
        {
            // The requested count is iNbParticle plus a random extra drawn from iNbParticleBias.
            // If fewer particles are idle, only those are launched.
            int iNbToLaunch = m_Settings.iNbParticle + CRandom.GetRandomInt(m_Settings.iNbParticleBias);
            int iInc = 0;
            // Matrix is a value type, so each particle gets the caller's orientation with only its
            // translation replaced.
            Matrix ParticleMatrix = a_Matrix;
            // Scans from the front of the pool and launches idle particles until the count is met
            // or the pool ends.
            while (iInc < m_vParticles.Count && iNbToLaunch > 0)
            {
                if (!m_vParticles[iInc].IsLaunched())
                {
                    // Each axis is offset by the box size times a random value around zero,
                    // spreading particles through the emission box around the emitter position.
                    Vector3 v3EmitterPos = a_Matrix.Translation;
                    v3EmitterPos.X += m_Settings.v3EmissionBox.X * CRandom.GetRandomAround0();
                    v3EmitterPos.Y += m_Settings.v3EmissionBox.Y * CRandom.GetRandomAround0();
                    v3EmitterPos.Z += m_Settings.v3EmissionBox.Z * CRandom.GetRandomAround0();
                    ParticleMatrix.Translation = v3EmitterPos;
                    m_vParticles[iInc].LaunchParticle(m_Settings, ParticleMatrix);
                    if (m_iNbFrame > 1)
                    {
                        int iFrame;
                        if (m_bRandomFrame)
                        {
                            iFrame = CRandom.GetRandomInt(m_iNbFrame);                          
                        }
                        else
                        {
                            iFrame = 0;
                        }
                        int iNbLineAndColumn = (int)Math.Ceiling(Math.Sqrt(m_iNbFrame));                        
                        int iColumn = iFrame % iNbLineAndColumn;
                        int iLine = iFrame / iNbLineAndColumn;
                        float fIncrement = 1.0f / iNbLineAndColumn;
                       
                        CRenderable3D Renderable = m_vParticles[iInc].GetRenderable();                
                        Renderable.SetTextureUV(fIncrement * iColumn, fIncrement * (1 + iColumn), fIncrement * iLine, fIncrement * (1 + iLine));
                    }
                    iNbToLaunch--;
                }
                iInc++;
            }
            m_fTimer = 0.0f;
        }

        /// <summary>
        /// Applies the current settings' acceleration to every particle, including those already in
        /// flight.
        /// </summary>
        public void ApplyNewAccelerationToParticles()
        {
            foreach (CParticle particle in m_vParticles)
            {
                particle.ApplyNewAcceleration(m_Settings);
            }
        }

        public void TimedParticleKill(float a_fTime)
        {
            foreach (CParticle particle in m_vParticles)
            {
                particle.TimedParticleKill(a_fTime);
            }
        }

        public int GetParticleNb()
        {
            return m_vParticles.Count;
        }

        public CParticle GetParticle(int a_iIndex)
        {
            return m_vParticles[a_iIndex];
        }

        public void SetPriority(EGraphicPriority a_ePriority)
        {
            foreach (CParticle particle in m_vParticles)
            {
                particle.GetRenderable().SetPriority(a_ePriority);
            }
        }

        public void SetTextureLeftToRight()
        {
            foreach (CParticle particle in m_vParticles)
            {
                particle.SetTextureLeftToRight();
            }
        }

        public void SetTextureRightToLeft()
        {
            foreach (CParticle particle in m_vParticles)
            {
                particle.SetTextureRightToLeft();
            }
        }

        /// <summary>
        /// Particles are unloaded and removed from the pool, then the emitter's node is detached
        /// from its parent. The node must have been set before this is called.
        /// </summary>
        public void Unload()
        {
            foreach (CParticle particle in m_vParticles)
            {
                particle.Unload();
            }
            m_vParticles.Clear();

            if (m_SceneNode.GetParent() != null)
            {
                m_SceneNode.GetParent().DetachChild(m_SceneNode);
            }
        }       
    }
}
