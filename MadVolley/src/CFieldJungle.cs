/*
 * Builds the jungle variant of CField. It adds a brown ground-dust emitter, a large background
 * decor quad, a net-pole quad when the net is shown, jungle music and a monkey. CreateRenderables
 * creates the monkey and Start then starts it, so that order is needed. Update keeps an ambient
 * track looping and plays one of four bird calls at random intervals. The public accessors pass
 * the monkey's position, target and action through unchanged.
 */
using SoulEngine.Core;
using SoulEngine.Graphic;
using SoulEngine.Services;
using SoulEngine.Tools;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace MadVolley
{
    public class CFieldJungle : CField
    {
        private CMonkey m_Monkey;
        /// <summary>
        /// Four bird calls, picked in Update with GetRandomInt(4); Unload releases all four.
        /// </summary>
        private CSoundInstance[] m_aBirdSound = new CSoundInstance[4];
        private CSoundInstance m_pAmbiantSound;
        /// <summary>
        /// Seconds until the next bird call, counted down each frame.
        /// </summary>
        private float m_fSoundTimer;

        protected override void CreateEmitterGround()
        {
            base.CreateEmitterGround();
            // Holds up to 16 particles and emits exactly 4 at a time, since the bias is 0. They
            // are earth-colored and fade to transparent, drift mostly sideways with a slight
            // upward lean, fall at -1 and shrink from 1.5 to 1.0.
            m_EmitterGround = m_FXManager.CreateParticleEmitter(16, m_SceneTree, "Sprites/FX/Particle");
            CParticleEmitterSettings lSettings = m_EmitterGround.GetSettings();
            lSettings.cInitialColor = new Color(197, 141, 37, 255);
            lSettings.cFinalColor = lSettings.cInitialColor;
            lSettings.cFinalColor.A = 0;

            lSettings.iNbParticle = 4;
            lSettings.iNbParticleBias = 0;

            lSettings.v3InitialDir = new Vector3(0, 0.3f, 0);
            lSettings.v3InitialDirBias = new Vector3(1, 0.3f, 0);
            lSettings.fInitialSpeed = 1;
            lSettings.fInitialSpeedBias = 0.5f;

            lSettings.v3InitialAcc = new Vector3(0, -1, 0);
            lSettings.v2InitialSize = new Vector2(1.5f, 1.5f);
            lSettings.v2FinalSize = new Vector2(1.0f, 1.0f);
        }

        protected override void CreateParticleEmitters()
        {
            base.CreateParticleEmitters();
        }

        protected override void CreateRenderables(bool a_bDisplayNet)
        {
            base.CreateRenderables(a_bDisplayNet);

            Texture2D lTextureBack;
            CSceneNode lSceneNode = new CSceneNode();
            lSceneNode.SetMatrix(Matrix.Identity);
            // Raised 4.35 and set back to z -0.1, so the decor sits behind the playfield.
            lSceneNode.SetPosition(new Vector3(0, 4.35f, -0.1f));
            m_SceneTree.AttachChild(lSceneNode);

            // These two values are passed as the width and height of the decor quad.
            float lHalfHeight = 13.2111111f;
            float lHalfWidth = 17.1145833f;
            lTextureBack = CGame.m_LevelContent.Load<Texture2D>("Sprites/Field/Jungle/jungle_decor");
            CRenderable3D lRenderable3D = m_GraphicManager.Create3DRectangle(lHalfWidth, lHalfHeight, lSceneNode, lTextureBack);
            m_vStaticRenderables.Add(lRenderable3D);

            // The pole is drawn only when a net is requested; it sits in front at z 0.1 with Field
            // priority.
            if (a_bDisplayNet == true)
            {
                Vector3 lPotoPosition = new Vector3(0, 1.917328f, 0.1f);
                Vector2 lPotoSize = new Vector2(0.32224f, 4.3502398f);

                lSceneNode = CreateSceneNode(lPotoPosition);
                lTextureBack = CGame.m_LevelContent.Load<Texture2D>("Sprites/Field/Jungle/jungle_poto_front");
                lRenderable3D = m_GraphicManager.Create3DRectangle(lPotoSize.X, lPotoSize.Y, lSceneNode, lTextureBack);
                lRenderable3D.SetPriority(EGraphicPriority.Field);
                m_vStaticRenderables.Add(lRenderable3D);
            }

            // Created here rather than in Start, which relies on this call having run first.
            m_Monkey = new CMonkey();
        }

        protected override void CreateSong()
        {
            m_Song = m_GraphicManager.GetContentManager().Load<Song>("Audio/music/music_jungle");
        }

        public override void Start()
        {
            base.Start();

            m_Monkey.Start();

            // Ambient loop has no emitter owner and plays at half volume.
            m_pAmbiantSound = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.Jungle), null);
            m_pAmbiantSound.SetVolume(0.5f);
            m_aBirdSound[0] = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.JungleBird4), null);
            m_aBirdSound[1] = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.JungleBird1), null);
            m_aBirdSound[2] = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.JungleBird2), null);
            m_aBirdSound[3] = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.JungleBird3), null);

            // The first call waits 5 s plus ten times a random value; later waits in Update use 10
            // plus twenty times.
            m_fSoundTimer = 5 + CRandom.GetRandom() * 10;
        }

        public override void Update(CTimeManager a_Time)
        {
            base.Update(a_Time);

            m_Monkey.Update(a_Time);

            // Management of the animal noise
            m_fSoundTimer -= a_Time.m_fRealDeltaTime;
            // Timed with m_fRealDeltaTime, not m_fDeltaTime like the block fade.
            if (m_fSoundTimer <= 0)
            {
                int iIndex = CRandom.GetRandomInt(4);
                m_fSoundTimer = 10 + CRandom.GetRandom() * 20;

                m_aBirdSound[iIndex].Play();
            }

            // Restarted whenever it stops, so the ambience loops for as long as Update runs.
            if (!m_pAmbiantSound.IsPlaying())
            {
                m_pAmbiantSound.Play();
            }
        }

        public override void Stop()
        {
            base.Stop();

            m_Monkey.Stop();
            // Only the ambient loop is stopped here; bird calls are left alone.
            m_pAmbiantSound.Stop();
        }

        public override void ReInit()
        {
            base.ReInit();

            m_Monkey.ReInit();
        }

        /// <summary>
        /// Releases the base field, the monkey, the ambient loop and every bird call.
        /// </summary>
        public override void Unload()
        {
            base.Unload();
            m_Monkey.Unload();

            m_pAmbiantSound.Unload();
            for (int i = 0; i < 4; ++i)
            {
                m_aBirdSound[i].Unload();
            }
        }

        public Vector2 GetMonkeyPosition()
        {
            return m_Monkey.GetPosition();
        }

        public void SetMonkeyPosition(Vector2 a_v2Pos)
        {
            m_Monkey.SetPosition(a_v2Pos);
        }

        public Vector2 GetMonkeyPositionTarget()
        {
            return m_Monkey.GetPositionTarget();
        }

        public void SetMonkeyPositionTarget(Vector2 a_v2Pos)
        {
            m_Monkey.SetPositionTarget(a_v2Pos);
        }

        public int GetMonkeyAction()
        {
            return m_Monkey.GetAction();
        }

        public void SetMonkeyAction(int a_iAction)
        {
            m_Monkey.SetAction(a_iAction);
        }
    }
}
