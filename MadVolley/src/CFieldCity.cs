/*
 * Runs a city-themed playing field: it builds a background, five flickering light groups, net
 * posts, particle effects, music and an ambient loop, and adds a power-bar bonus on top of the
 * base field. The Create* overrides must run before Start, because Start reparents m_ParticleBonus
 * and toggles m_aLights. Each Update crossfades the lights and steps a three-state machine (Idle,
 * Balloon, Falling): a balloon carrying a bar drifts across the top, a ball hitting it pops it,
 * and the bar falls until a hero catches it or its lifetime ends. ManageCollision changes that
 * state on contact, and the Get/Set position and state methods let the same state be read out or
 * applied from outside.
 */
using System;
using SoulEngine.Services;
using SoulEngine.Core;
using SoulEngine.Graphic;
using Microsoft.Xna.Framework;
using SoulEngine.Game;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using SoulEngine.Tools;


namespace MadVolley
{
    /// <summary>
    /// Owns two collision circles (balloon and bar), so it implements IOwner and receives their
    /// contacts through ManageCollision.
    /// </summary>
    public class CFieldCity : CField, IOwner
    {
        public CFieldCity() : base() { }

        /// <summary>
        /// Calls base first, then stores a new 16-capacity emitter in m_EmitterGround, so whatever
        /// base left in that field is replaced by this dark-gray burst of 4 particles per emission.
        /// </summary>
        protected override void CreateEmitterGround()
        {
            base.CreateEmitterGround(); 

            m_EmitterGround = m_FXManager.CreateParticleEmitter(16, m_SceneTree, "Sprites/FX/Particle");
            CParticleEmitterSettings pSettings = m_EmitterGround.GetSettings();
            pSettings.cInitialColor = Color.DarkGray;
            pSettings.cFinalColor = Color.DarkGray;
            // Same RGB as the start colour but alpha 0, so each particle fades out over its life
            // instead of changing hue.
            pSettings.cFinalColor.A = 0;
            pSettings.iNbParticle = 4;
            pSettings.iNbParticleBias = 0;
            // The vertical start direction takes BAR_RADIUS's value (0.3), so changing that
            // constant also changes this spray; the X bias of 1 spreads particles sideways.
            pSettings.v3InitialDir = new Vector3(0, BAR_RADIUS, 0);
            pSettings.v3InitialDirBias = new Vector3(1, BAR_RADIUS, 0);
            pSettings.fInitialSpeed = 1.0f;
            pSettings.fInitialSpeedBias = 0.5f;
            // Constant downward acceleration pulls the dust back down after the initial push.
            pSettings.v3InitialAcc = new Vector3(0, -1.0f, 0);
            pSettings.v2InitialSize = new Vector2(1.5f, 1.5f);
            pSettings.v2FinalSize = new Vector2(1.0f, 1.0f);
        }

        /// <summary>
        /// Adds three one-sprite emitters after the base ones: a pop that grows from 1 to 5, a
        /// bonus trail that shrinks from BALLOON_RADIUS to 1, and a catch mark that grows from 1 to
        /// 8. All three have zero speed, zero acceleration and a zero emission box, so they stay
        /// where they are emitted.
        /// </summary>
        protected override void CreateParticleEmitters()
        {
            base.CreateParticleEmitters();

            m_ParticleBalloonPop = m_FXManager.CreateParticleEmitter(1, m_SceneTree, "Sprites/FX/balloonpop");
            CParticleEmitterSettings pSettings = m_ParticleBalloonPop.GetSettings();
            // Lifetime is the value of BAR_RADIUS (0.3); editing the bar's collision radius
            // changes how long the pop lasts.
            pSettings.fMaxLife = BAR_RADIUS;
            pSettings.fEmittionGape = 0.0f;
            pSettings.cInitialColor = Color.LightBlue;
            pSettings.cFinalColor = Color.LightBlue;
            pSettings.cFinalColor.A = 0;
            pSettings.iNbParticle = 1;
            pSettings.iNbParticleBias = 0;
            pSettings.v3InitialDir = new Vector3(0, 1, 0);
            pSettings.v3InitialDirBias = new Vector3(1, 0, 0);
            pSettings.fInitialSpeed = 0.0f;
            pSettings.v3InitialAcc = new Vector3(0, 0, 0);
            pSettings.v2InitialSize = new Vector2(1, 1);
            pSettings.v2FinalSize = new Vector2(5.0f, 5.0f);
            pSettings.bSquare = true;
            pSettings.v3EmissionBox = new Vector3(0, 0, 0);

            // Start later parents this emitter's scene node to the bar's node, so the trail
            // follows the bar wherever UpdatePowerBar or ManageCollision moves it.
            m_ParticleBonus = m_FXManager.CreateParticleEmitter(7, m_SceneTree, "Sprites/FX/bonus");
            pSettings = m_ParticleBonus.GetSettings();
            pSettings.fMaxLife = 0.2f;
            // A 0.03 gap between emissions gives a steady stream while the emitter is active,
            // unlike the single impulses used for the pop and catch effects.
            pSettings.fEmittionGape = 0.03f;
            pSettings.cInitialColor = new Color(238, 202, 2, 255);
            // Overrides the 255 alpha passed to the constructor, so the trail starts slightly
            // translucent at 200.
            pSettings.cInitialColor.A = 200;
            pSettings.cFinalColor = new Color(247, 120, 77, 255);
            pSettings.cFinalColor.A = 0;
            pSettings.iNbParticle = 1;
            pSettings.iNbParticleBias = 0;
            pSettings.v3InitialDir = new Vector3(0, 1, 0);
            pSettings.v3InitialDirBias = new Vector3(1, 0, 0);
            pSettings.fInitialSpeed = 0.0f;
            pSettings.v3InitialAcc = new Vector3(0, 0, 0);
            // Start size reuses BALLOON_RADIUS (0.4), tying the trail width to the balloon's
            // collision radius.
            pSettings.v2InitialSize = new Vector2(BALLOON_RADIUS, BALLOON_RADIUS);
            pSettings.v2FinalSize = new Vector2(1.0f, 1.0f);
            pSettings.bSquare = true;
            pSettings.v3EmissionBox = new Vector3(0, 0, 0);

            m_ParticleBonusCatched = m_FXManager.CreateParticleEmitter(1, m_SceneTree, "Sprites/FX/QuestionMark");
            pSettings = m_ParticleBonusCatched.GetSettings();
            // Same coupling as the pop emitter: lifetime equals BAR_RADIUS.
            pSettings.fMaxLife = BAR_RADIUS;
            pSettings.fEmittionGape = 0.2f;
            pSettings.cInitialColor = new Color(238, 202, 2, 255);
            pSettings.cInitialColor.A = 255;
            pSettings.cFinalColor = new Color(247, 120, 77, 255);
            pSettings.cFinalColor.A = 0;
            pSettings.iNbParticle = 1;
            pSettings.iNbParticleBias = 0;
            pSettings.v3InitialDir = new Vector3(0, 1, 0);
            pSettings.v3InitialDirBias = new Vector3(1, 0, 0);
            pSettings.fInitialSpeed = 0.0f;
            pSettings.v3InitialAcc = new Vector3(0, 0, 0);
            pSettings.v2InitialSize = new Vector2(1.0f, 1.0f);
            pSettings.v2FinalSize = new Vector2(8, 8);
            pSettings.bSquare = true;
            pSettings.v3EmissionBox = new Vector3(0, 0, 0);

        }

        /// <summary>
        /// Collision radius of the balloon circle; also the bonus trail's starting size.
        /// </summary>
        private const float BALLOON_RADIUS = 0.4f;
        /// <summary>
        /// Collision radius of the bar circle; it also sets the bar sprite size (0.3 + 0.55 = 0.85)
        /// and two particle lifetimes.
        /// </summary>
        private const float BAR_RADIUS = 0.3f;
        /// <summary>
        /// Vertical gap the bar hangs below the balloon; the balloon's Y minus this gives the bar's
        /// Y at spawn and on every Balloon-state step.
        /// </summary>
        private const float BAR_BALLOON_OFFSET = 0.6f;
        /// <summary>
        /// Y coordinate where the balloon appears at either edge of the field.
        /// </summary>
        private const float BALLOON_HEIGHT = 8.3f;

        /// <summary>
        /// After the base renderables, adds the background quad and fifteen light quads. Each light
        /// group shares one scene node and one texture, and each of its three quads shows a
        /// different third of that texture. Group i always occupies m_aLights[i*3 .. i*3+2], which
        /// is the indexing Start, Update and Unload rely on.
        /// </summary>
        protected override void CreateRenderables(bool a_bDisplayNet)
        {
            base.CreateRenderables(a_bDisplayNet);
            Texture2D pTexture;

            CSceneNode pResultSceneNode = new CSceneNode();
            pResultSceneNode.SetMatrix(Matrix.Identity);
            // Centred horizontally and placed at z -0.1, behind the light quads at -0.09 and the
            // net posts.
            Vector3 v3Position = new Vector3(0, 4.35f, -0.1f);
            pResultSceneNode.SetPosition(v3Position);
            m_SceneTree.AttachChild(pResultSceneNode);

            // Fixed size of the background quad in world units.
            float fWidth = 17.11458333f;
            float fHeight = 13.21111111f;


            pTexture = CGame.m_LevelContent.Load<Texture2D>("Sprites/Field/city/ville");
            // Only the background and net posts are added to m_vStaticRenderables; the light quads
            // live in m_aLights and are unloaded by their own loop in Unload.
            m_vStaticRenderables.Add(m_GraphicManager.Create3DRectangle( fWidth, fHeight, pResultSceneNode, pTexture));

            Vector3 v3LightPosition;
            Vector2 v2LightSize;

            // One third of the texture. Slice 0 spans 0 to 0.33333, slice 1 spans 0.33333 to
            // 0.66666, and the last slice is pinned to 1 so the three slices cover the full range.
            float fInvLightNb = 0.33333f;
            
            v3LightPosition = new Vector3(-1.546752f, 6.3159037f, -0.09f);
            v2LightSize = new Vector2(4.12467216f, 6.863712f);
            pTexture = CGame.m_LevelContent.Load<Texture2D>("Sprites/Field/city/Tour_light");
            pResultSceneNode = CreateSceneNode(v3LightPosition);
            m_aLights[0] = m_GraphicManager.Create3DRectangle(v2LightSize.X, v2LightSize.Y, pResultSceneNode, pTexture);
            m_aLights[0].SetTextureUV(0, fInvLightNb, 0, 1);
            m_aLights[1] = m_GraphicManager.Create3DRectangle(v2LightSize.X, v2LightSize.Y, pResultSceneNode, pTexture);
            m_aLights[1].SetTextureUV(fInvLightNb, fInvLightNb + fInvLightNb, 0, 1);
            m_aLights[2] = m_GraphicManager.Create3DRectangle(v2LightSize.X, v2LightSize.Y, pResultSceneNode, pTexture);
            m_aLights[2].SetTextureUV(fInvLightNb + fInvLightNb, 1, 0, 1);

            v3LightPosition = new Vector3(-4.285792f, 6.815376f, -0.09f);
            v2LightSize = new Vector2(2.33624f, 2.207344f);
            pTexture = CGame.m_LevelContent.Load<Texture2D>("Sprites/Field/city/Pyra_light_d");
            pResultSceneNode = CreateSceneNode(v3LightPosition);
            m_aLights[3] = m_GraphicManager.Create3DRectangle(v2LightSize.X, v2LightSize.Y, pResultSceneNode, pTexture);
            m_aLights[3].SetTextureUV(0, fInvLightNb, 0, 1);
            m_aLights[4] = m_GraphicManager.Create3DRectangle(v2LightSize.X, v2LightSize.Y, pResultSceneNode, pTexture);
            m_aLights[4].SetTextureUV(fInvLightNb, fInvLightNb + fInvLightNb, 0, 1);
            m_aLights[5] = m_GraphicManager.Create3DRectangle(v2LightSize.X, v2LightSize.Y, pResultSceneNode, pTexture);
            m_aLights[5].SetTextureUV(fInvLightNb + fInvLightNb, 1, 0, 1);

            v3LightPosition = new Vector3(5.365296f, 3.882992f, -0.09f);
            v2LightSize = new Vector2(6.348128f, 2.626256f);
            pTexture = CGame.m_LevelContent.Load<Texture2D>("Sprites/Field/city/Rond_light");
            pResultSceneNode = CreateSceneNode(v3LightPosition);
            m_aLights[6] = m_GraphicManager.Create3DRectangle(v2LightSize.X, v2LightSize.Y, pResultSceneNode, pTexture);
            // This group's texture is split along V (rows) rather than U (columns), so its three
            // quads take horizontal bands.
            m_aLights[6].SetTextureUV(0, 1, 0, fInvLightNb);
            m_aLights[7] = m_GraphicManager.Create3DRectangle(v2LightSize.X, v2LightSize.Y, pResultSceneNode, pTexture);
            m_aLights[7].SetTextureUV(0, 1, fInvLightNb, fInvLightNb + fInvLightNb);
            m_aLights[8] = m_GraphicManager.Create3DRectangle(v2LightSize.X, v2LightSize.Y, pResultSceneNode, pTexture);
            m_aLights[8].SetTextureUV(0, 1, fInvLightNb + fInvLightNb, 1);

            v3LightPosition = new Vector3(-6.662312f, 6.541472f, -0.09f);
            v2LightSize = new Vector2(3.754096f, 2.884048f);
            pTexture = CGame.m_LevelContent.Load<Texture2D>("Sprites/Field/city/Pyra_light");
            pResultSceneNode = CreateSceneNode(v3LightPosition);
            m_aLights[9] = m_GraphicManager.Create3DRectangle(v2LightSize.X, v2LightSize.Y, pResultSceneNode, pTexture);
            m_aLights[9].SetTextureUV(0, fInvLightNb, 0, 1);
            m_aLights[10] = m_GraphicManager.Create3DRectangle(v2LightSize.X, v2LightSize.Y, pResultSceneNode, pTexture);
            m_aLights[10].SetTextureUV(fInvLightNb, fInvLightNb + fInvLightNb, 0, 1);
            m_aLights[11] = m_GraphicManager.Create3DRectangle(v2LightSize.X, v2LightSize.Y, pResultSceneNode, pTexture);
            m_aLights[11].SetTextureUV(fInvLightNb + fInvLightNb, 1, 0, 1);

            v3LightPosition = new Vector3(0.64448f, 6.2434f, -0.09f);
            v2LightSize = new Vector2(1.482304f, 7.282624f);
            pTexture = CGame.m_LevelContent.Load<Texture2D>("Sprites/Field/city/Tour_light_d");
            pResultSceneNode = CreateSceneNode(v3LightPosition);
            m_aLights[12] = m_GraphicManager.Create3DRectangle(v2LightSize.X, v2LightSize.Y, pResultSceneNode, pTexture);
            m_aLights[12].SetTextureUV(0, fInvLightNb, 0, 1);
            m_aLights[13] = m_GraphicManager.Create3DRectangle(v2LightSize.X, v2LightSize.Y, pResultSceneNode, pTexture);
            m_aLights[13].SetTextureUV(fInvLightNb, fInvLightNb + fInvLightNb, 0, 1);
            m_aLights[14] = m_GraphicManager.Create3DRectangle(v2LightSize.X, v2LightSize.Y, pResultSceneNode, pTexture);
            m_aLights[14].SetTextureUV(fInvLightNb + fInvLightNb, 1, 0, 1);

            // The two net posts are built only when the net is shown. The back post sits at z
            // -0.01 and the front post at z 0.1, so the play area falls between them.
            if (a_bDisplayNet)
            {
                v3Position = new Vector3(0, 3.1015599f, -0.01f);
                Vector2 v2Size = new Vector2(0.338352f, 3.1579518f);
                pResultSceneNode = CreateSceneNode(v3Position);
                pTexture = CGame.m_LevelContent.Load<Texture2D>("Sprites/Field/city/poto_back");
                CRenderable3D renderable = m_GraphicManager.Create3DRectangle(v2Size.X, v2Size.Y, pResultSceneNode, pTexture);
                renderable.SetPriority(EGraphicPriority.Field);

                m_vStaticRenderables.Add(renderable);

                v3Position = new Vector3(0, 2.05428f, 0.1f);
                v2Size = new Vector2(0.467248f, 4.221344f);
                pResultSceneNode = CreateSceneNode(v3Position);
                pTexture = CGame.m_LevelContent.Load<Texture2D>("Sprites/Field/city/poto_front");
                renderable = m_GraphicManager.Create3DRectangle(v2Size.X, v2Size.Y, pResultSceneNode, pTexture);
                renderable.SetPriority(EGraphicPriority.Field);

                m_vStaticRenderables.Add(renderable);
            }
        

        }

        /// <summary>
        /// Loads through the graphic manager's content manager rather than the level content used
        /// for the sprites.
        /// </summary>
        protected override void CreateSong()
        {
            m_Song = m_GraphicManager.GetContentManager().Load<Song>("Audio/music/music_city");
        }

        public override Texture2D GetBallTexture()
        {
            // The ball on this field uses the Basket ball texture.
            return CGame.m_ContentManager.GetBallTexture(EBallType.Basket);
        }

        /// <summary>
        /// Call once the Create* overrides have built the emitters and lights. Creates the hidden
        /// balloon and bar, registers their collision circles as sleeping Projectile forms that
        /// react to Ball forms, arms the first spawn timer, and gives each light group a random
        /// starting slice.
        /// </summary>
        public override void Start()
        {
            base.Start();

            m_pAmbiantSound = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.Ville), null);
            // The ambient sound is only prepared here; Update starts it, and restarts it whenever
            // it is not playing.
            m_pAmbiantSound.SetVolume(0.5f);

            m_fStarTimer = 0;
            //Balloon
            CSceneNode pBalloonSceneNode = new CSceneNode();
            pBalloonSceneNode.SetMatrix(Matrix.Identity);
            m_SceneTree.AttachChild(pBalloonSceneNode);
            Texture2D pTexture = CGame.m_LevelContent.Load<Texture2D>("Sprites/Field/city/ballon");
            m_RenderableBalloon = m_GraphicManager.Create3DRectangle(1.7f, 1.7f, pBalloonSceneNode, pTexture);
            //invis
            m_RenderableBalloon.SetVisibility(false);
            //balloon form
            m_RoundBalloon = new CRound();
            // SetOwner(this) makes contacts on this circle report back to the field, and
            // ManageCollision reads owners the same way to find who touched the bar.
            CYellowPages.GetServiceCollision().RegisterFormDynamic(m_RoundBalloon);
            m_RoundBalloon.SetOwner(this);
            m_RoundBalloon.SetFormType((uint)EFormType.Projectile);
            m_RoundBalloon.SetFormCollideWithType((uint)EFormType.Ball);
            m_RoundBalloon.m_fRadius = BALLOON_RADIUS;
            // Sleeping until UpdatePowerBar spawns the balloon.
            m_RoundBalloon.SetAwake(false);

            CSceneNode pBarSceneNode = new CSceneNode();
            pBarSceneNode.SetMatrix(Matrix.Identity);
            m_SceneTree.AttachChild(pBarSceneNode);
            Texture2D pTextureBar = CGame.m_LevelContent.Load<Texture2D>("Sprites/Field/city/powerbar");
            m_RenderableBar = m_GraphicManager.Create3DRectangle(BAR_RADIUS + 0.55f, BAR_RADIUS + 0.55f, pBarSceneNode, pTextureBar);
            //invis
            m_RenderableBar.SetVisibility(false);
            m_RenderableBar.SetPriority(EGraphicPriority.Field);
            // From here on the bonus trail is attached to the bar's node and moves with it.
            m_ParticleBonus.GetSceneNode().SetParent(m_RenderableBar.GetSceneNode());
            //bar form
            m_RoundBar = new CRound();
            CYellowPages.GetServiceCollision().RegisterFormDynamic(m_RoundBar);
            m_RoundBar.SetOwner(this);
            m_RoundBar.SetFormType((uint)EFormType.Projectile);
            m_RoundBar.SetFormCollideWithType((uint)EFormType.Ball);
            m_RoundBar.m_fRadius = BAR_RADIUS;
            // The bar stays asleep through the Balloon state, so only the balloon can collide
            // then. ManageCollision wakes the bar when the balloon pops.
            m_RoundBar.SetAwake(false);

            // The first spawn waits 3 plus three times GetRandom(), and Idle only counts this down
            // while ball 0 is launched.
            m_fPowerBarTimer = 3+ CRandom.GetRandom() * 3;
            m_ePowerState = EPowerBarState.Idle;
            m_fXAcceleration = 0;

            m_SoundBonusCatched = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.Bonus), null);
            m_SoundBalloonPop = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.HitBall5), null);
            // For each of the five groups, one random slice is shown and current equals next,
            // which means no crossfade is pending. Each group gets its own hold time of 2 plus
            // eight times GetRandom().
            for (int i = 0; i < 5; i++ )
            {
                int iIndexLight = i * 3;
                int iLightNb = CRandom.GetRandomInt(3);
                m_aiLightOn[i] = iLightNb;
                m_aiNextLightOn[i] = iLightNb;
                for (int j = 0; j < 3; j++ )
                {
                    if (j == iLightNb)
                        m_aLights[iIndexLight+j].SetVisibility(true);
                    else
                        m_aLights[iIndexLight + j].SetVisibility(false);
                }
                m_afLightsTimer[i] = 2 + CRandom.GetRandom()*8;
            }
        }

        /// <summary>
        /// Resets the power bar only when it is falling. A balloon in flight, or an Idle countdown,
        /// carries over unchanged.
        /// </summary>
        public override void ReInit()
        {
            base.ReInit();
            if (m_ePowerState == EPowerBarState.Falling)
            {
                m_RoundBar.SetAwake(false);
                m_RenderableBar.SetVisibility(false);
                m_ParticleBonus.ActivateEmitter(false);
                m_fPowerBarTimer = 3 + CRandom.GetRandom() * 3;
                m_ePowerState = EPowerBarState.Idle;
                m_fXAcceleration = 0;
            }
        }

        /// <summary>
        /// The power bar advances with m_fDeltaTime, while the lights count down m_fRealDeltaTime.
        /// </summary>
        public override void Update(CTimeManager a_Time)
        {
            base.Update(a_Time);
            // Cleared before anything else, so IsBonusCatched reports only a catch made in
            // ManageCollision since the last Update.
            m_bBonusCatched = false;

            UpdatePowerBar(a_Time.m_fDeltaTime);

            // Each group alternates between a hold of 2 to 10 scaled random seconds and a 0.1
            // second crossfade between two slices.
            for (int i = 0; i < 5; i++ )
            {
                int iIndexLight = i * 3;
                m_afLightsTimer[i] -= a_Time.m_fRealDeltaTime;
                if (m_afLightsTimer[i] <= 0)
                {
                    // Hold ended: pick a target slice and start a 0.1 s fade. If the same slice is
                    // picked, current still equals next, so another pick happens after 0.1 s.
                    if (m_aiLightOn[i] == m_aiNextLightOn[i])
                    {
                        m_afLightsTimer[i] = 0.1f;
                        int iCurrentLight = CRandom.GetRandomInt(3);
                        m_aiNextLightOn[i] = iCurrentLight;
                        m_aLights[iIndexLight + m_aiNextLightOn[i]].SetVisibility(true);
                        if(iCurrentLight != m_aiLightOn[i])
                            m_aLights[iIndexLight + m_aiNextLightOn[i]].SetColor(new Color(255, 255, 255, 0));

                    }
                    else
                    {
                        // Fade ended: commit the target as current, start a new hold, and show
                        // only that slice at full white.
                        m_afLightsTimer[i] = 2 + CRandom.GetRandom() * 8;
                        m_aiLightOn[i] = m_aiNextLightOn[i];
                        for (int j = 0; j < 3; j++)
                        {
                            if (j == m_aiLightOn[i])
                            {
                                m_aLights[iIndexLight + j].SetVisibility(true);
                                m_aLights[iIndexLight + j].SetColor(Color.White);
                            }
                            else
                                m_aLights[iIndexLight + j].SetVisibility(false);
                        }
                    }
                }
                else
                {
                    if (m_aiLightOn[i] != m_aiNextLightOn[i])
                    {
                        // Alpha of the outgoing slice falls with the remaining time. With 0.05 s
                        // left, the outgoing slice gets 255*0.05/0.1 = 127 and the incoming one
                        // gets 128.
                        byte valeur = (byte)(255 * m_afLightsTimer[i] / 0.1f);
                        Color cCurrent = Color.White;
                        cCurrent.A = valeur;
                        m_aLights[iIndexLight + m_aiLightOn[i]].SetColor(cCurrent);
                        cCurrent.A = (byte)(255 - valeur);
                        m_aLights[iIndexLight + m_aiNextLightOn[i]].SetColor(cCurrent);

                    }
                }
            }

            if (!m_pAmbiantSound.IsPlaying())
                m_pAmbiantSound.Play();
        }

        /// <summary>
        /// Stops the ambient loop and the bonus trail; the power-bar state and positions are left
        /// as they are.
        /// </summary>
        public override void Stop()
        {
            base.Stop();

             m_pAmbiantSound.Stop(); 
            m_ParticleBonus.ActivateEmitter(false);
        }

        public override float GetBallGravity()
        {
            // Gravity used for the ball on this field.
            return 16.0f;
        }

        public override void StartWind(Vector2 a_v2Dir)
        {
            base.StartWind(a_v2Dir);
            // Only the X component of the wind is kept; UpdatePowerBar adds it to the balloon's
            // and the falling bar's horizontal velocity.
            m_fXAcceleration = a_v2Dir.X;
        }

        public override void StopWind()
        {
            base.StopWind();
            m_fXAcceleration = 0;
        }

        /// <summary>
        /// Releases everything Start and the Create* overrides made, and removes both circles from
        /// the collision service.
        /// </summary>
        public override void Unload()
        {
            base.Unload();
            m_pAmbiantSound.Unload();
            m_RenderableBalloon.Unload();
            m_RenderableBar.Unload();
            CServiceCollision pCollisionMgr = CYellowPages.GetServiceCollision();
            pCollisionMgr.UnregisterFormDynamic(m_RoundBalloon);
            pCollisionMgr.UnregisterFormDynamic(m_RoundBar);
            m_SoundBonusCatched.Unload();
            m_SoundBalloonPop.Unload();
            m_ParticleBalloonPop.Unload();
            m_ParticleBonus.Unload();
            m_ParticleBonusCatched.Unload();
            for (int i = 0; i < 15; i++ )
            {
                m_aLights[i].Unload();
            }
        }

        /// <summary>
        /// Group count and slices per group. The arrays and loops use the literals 5, 3 and 15,
        /// which must stay equal to these values and their product.
        /// </summary>
        private const int CITY_NB_LIGHTS = 5;
        private const int CITY_NB_LIGHTS_FRAME = 3;

        /// <summary>
        /// Five groups of three slices. Group i occupies entries i*3 to i*3+2.
        /// </summary>
        protected CRenderable3D[] m_aLights = new CRenderable3D[15];
        /// <summary>
        /// Per-group countdown; it measures either a hold or the remaining 0.1 s of a crossfade.
        /// </summary>
        protected float[] m_afLightsTimer = new float[5];
        /// <summary>
        /// Slice shown per group. It differs from m_aiNextLightOn only while a crossfade runs.
        /// </summary>
        protected int[] m_aiLightOn = new int[5];
        protected int[] m_aiNextLightOn = new int[5];

        private float m_fStarTimer;

        private CSoundInstance m_pAmbiantSound;

        private CRenderable3D m_RenderableBalloon;
        private CRenderable3D m_RenderableBar;

        private CRound m_RoundBalloon;
        private CRound m_RoundBar;

        private CSoundInstance m_SoundBonusCatched;
        private CSoundInstance m_SoundBalloonPop;

        private CParticleEmitter m_ParticleBalloonPop;
        private CParticleEmitter m_ParticleBonus;
        private CParticleEmitter m_ParticleBonusCatched;

        /// <summary>
        /// One velocity shared by the drifting balloon and the falling bar. It is zeroed when the
        /// balloon pops.
        /// </summary>
        private Vector2 m_v2Velocity;
        private float m_fXAcceleration;

        /// <summary>
        /// In Idle this counts down to the next spawn, in Falling it is the bar's remaining
        /// lifetime, and in Balloon it is not read.
        /// </summary>
        private float m_fPowerBarTimer;
        /// <summary>
        /// GetBarState and SetBarState exchange these values as plain ints, so the numbering must
        /// stay 0, 1, 2.
        /// </summary>
        enum EPowerBarState
        {
            Idle = 0,
            Balloon = 1,
            Falling = 2
        };
        private EPowerBarState m_ePowerState;

        /// <summary>
        /// Steps the power-bar state machine. It does nothing in classic game mode, and motion and
        /// expiry are computed only when the game is not a client.
        /// </summary>
        protected void UpdatePowerBar(float a_fdt)
        {
            if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_CLASSIC)
                return;
            switch (m_ePowerState)
            {
                // The spawn countdown pauses while ball 0 is not launched. This branch has no
                // IsClient check.
                case EPowerBarState.Idle://attends la chute de la balle
                    if (CGame.m_aBall[0].GetLaunched())
                    {
                        m_fPowerBarTimer -= a_fdt;
                    }
                    if (m_fPowerBarTimer <= 0)
                    {
                        //spawn balloon
                        int iside = CRandom.GetRandomInt(2);
                        Vector2 v2SpawnPos;
                        if(iside == 0)
                        {
                            v2SpawnPos = new Vector2(-8.55f, BALLOON_HEIGHT);
                            m_v2Velocity.X = 1.5f;
                        }
                        else
                        {
                           v2SpawnPos= new Vector2(8.55f, BALLOON_HEIGHT);
                           m_v2Velocity.X = -1.5f; 
                        }
                        m_v2Velocity.Y = 0;
                        Vector2 v2BarSpawnPos = v2SpawnPos;
                        v2BarSpawnPos.Y -= BAR_BALLOON_OFFSET;
                        m_RoundBalloon.m_v2Position = v2SpawnPos;
                        m_RoundBar.m_v2Position = v2BarSpawnPos;

                        Vector3 v3SpawnPos = new Vector3(v2SpawnPos.X, v2SpawnPos.Y, 0);
                        // The bar is drawn at z -0.01, just behind the balloon at z 0.
                        Vector3 v3BarSpawnPos = new Vector3(v2BarSpawnPos.X, v2BarSpawnPos.Y, -0.01f);
                        m_RenderableBalloon.SetVisibility(true);
                        m_RenderableBalloon.GetSceneNode().SetPosition(v3SpawnPos);
                        m_RenderableBar.SetVisibility(true);
                        m_RenderableBar.GetSceneNode().SetPosition(v3BarSpawnPos);

                        // Only the balloon is woken; the bar's circle stays asleep until a ball
                        // pops the balloon.
                        m_RoundBalloon.SetAwake(true);

                        m_ParticleBonus.ActivateEmitter(true);

                        m_ePowerState = EPowerBarState.Balloon;
                    }
                    break;
                case EPowerBarState.Balloon:
                    {
                        Vector2 v2BalloonPos = m_RoundBalloon.GetPosition();

                        if (!CGame.IsClient())
                        {
                            // Wind changes the horizontal speed, then the balloon and bar move
                            // together, with the bar kept a fixed offset below.
                            m_v2Velocity.X += m_fXAcceleration * a_fdt;
                            v2BalloonPos += m_v2Velocity * a_fdt;

                            Vector2 v2BarPos = v2BalloonPos;
                            v2BarPos.Y -= BAR_BALLOON_OFFSET;

                            Vector3 v3BalloonPos = new Vector3(v2BalloonPos.X, v2BalloonPos.Y, 0);
                            Vector3 v3BarPos = new Vector3(v2BarPos.X, v2BarPos.Y, -0.01f);
                            m_RoundBalloon.m_v2Position = v2BalloonPos;
                            m_RoundBar.m_v2Position = v2BarPos;

                            m_RenderableBalloon.GetSceneNode().SetPosition(v3BalloonPos);
                            m_RenderableBar.GetSceneNode().SetPosition(v3BarPos);
                        }
                        // The balloon leaves once its centre passes 0.4 inside the opposite edge.
                        // With no wind it goes from -8.55 to beyond 8.15 at 1.5 per second, about
                        // 11.1 seconds.
                        if ((m_v2Velocity.X > 0 && v2BalloonPos.X > 8.55f - 0.4f)
                            || (m_v2Velocity.X < 0 && v2BalloonPos.X < -8.55f + 0.4f))
                        {
                            m_RoundBalloon.SetAwake(false);
                            m_RenderableBalloon.SetVisibility(false);

                            m_RoundBar.SetAwake(false);
                            m_RenderableBar.SetVisibility(false);

                            m_ParticleBonus.ActivateEmitter(false);

                            m_ePowerState = EPowerBarState.Idle;
                            // Later spawns wait 5 plus seven times GetRandom(), longer than the
                            // first spawn's base of 3.
                            m_fPowerBarTimer = 5 + CRandom.GetRandom() * 7;
                        }
                    } break;
                case EPowerBarState.Falling:
                    {
                        // The lifetime counts down on every machine, but on a client only the
                        // countdown runs here; state and visibility change through SetBarState.
                        m_fPowerBarTimer -= a_fdt;

                        if (!CGame.IsClient())
                        {
                            if (m_fPowerBarTimer <= 0)
                            {
                                m_RoundBar.SetAwake(false);
                                m_RenderableBar.SetVisibility(false);

                                m_ParticleBonus.ActivateEmitter(false);

                                m_ePowerState = EPowerBarState.Idle;
                                m_fPowerBarTimer = 5 + CRandom.GetRandom() * 7;
                            }
                            else
                            {
                                m_v2Velocity.X += m_fXAcceleration * a_fdt;
                                // Horizontal damping removes 10*dt of the X speed each step. At dt
                                // 0.016 that is 16 percent per frame. Gravity then subtracts 0.16
                                // from the Y speed per frame.
                                m_v2Velocity.X -= m_v2Velocity.X * 10 * a_fdt;
                                m_v2Velocity.Y -= 10 * a_fdt;
                                Vector2 v2BarPos = m_RoundBar.m_v2Position;
                                v2BarPos += m_v2Velocity * a_fdt;
                                m_RoundBar.m_v2Position = v2BarPos;

                                Vector3 v3BarPos = new Vector3(v2BarPos.X, v2BarPos.Y, -0.01f);
                                m_RenderableBar.GetSceneNode().SetPosition(v3BarPos);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Called with the contacts for this field's circles. While a balloon flies, any contact
        /// pops it. Once the bar is falling, a hero with less than full power collects it, and
        /// static geometry pushes the bar out and strips the velocity that points into the surface.
        /// </summary>
        public void ManageCollision(CCollisionList a_ColList, bool a_bDynamic)
        {
            CCollisionList pCollList = a_ColList;
            foreach (CCollision2D pCol in pCollList)
            {               
                // This branch does not check which form was hit. In the Balloon state only the
                // balloon circle is awake, so the contact comes from it.
                if (m_ePowerState == EPowerBarState.Balloon)
                {
                    m_RenderableBalloon.SetVisibility(false);
                    m_RoundBalloon.SetAwake(false);
                    m_RoundBar.SetAwake(true);
                    // Switching to Falling here means any later contacts in the same list take the
                    // bar branch below.
                    m_ePowerState = EPowerBarState.Falling;
                    m_v2Velocity = Vector2.Zero;
                    // The falling bar disappears after 10 seconds if nobody catches it.
                    m_fPowerBarTimer = 10;
                    
                    m_SoundBalloonPop.Play();
                    m_ParticleBalloonPop.Impulse(m_RenderableBalloon.GetSceneNode().GetMatrix());
                }
                else
                {
                    IOwner pIOwner = null;
                    IForm pIForm = null;
                    // Whichever side of the pair is not the bar is the other form, and its owner
                    // decides the outcome.
                    if (pCol.GetFormFirst() == m_RoundBar)
                    {
                        pIForm = pCol.GetFormSecond();
                        pIOwner = pIForm.GetOwner();
                    }
                    else
                    {
                        pIForm = pCol.GetFormFirst();
                        pIOwner = pIForm.GetOwner();
                    }
                    if (pIOwner is CHero)
                    {
                        CHero pCatchingHero = (CHero)pIOwner;
                        // A hero already at 100 or more is ignored, and the bar keeps falling.
                        if (pCatchingHero.GetPowerGauge() < 100)
                        {
                            pCatchingHero.ForceAddPower(100, false);
                            m_RoundBar.SetAwake(false);
                            m_RenderableBar.SetVisibility(false);
                            m_ParticleBonus.ActivateEmitter(false);
                            m_ePowerState = EPowerBarState.Idle;
                            m_fPowerBarTimer = 5 + CRandom.GetRandom() * 7;
                            m_SoundBonusCatched.Play();
                            Vector3 v3Pos = m_RenderableBar.GetSceneNode().GetPosition();
                            // The bar node is moved to z 0 before the catch mark is emitted at its
                            // matrix.
                            v3Pos.Z = 0;
                            m_RenderableBar.GetSceneNode().SetPosition(v3Pos);
                            m_ParticleBonusCatched.Impulse(m_RenderableBar.GetSceneNode().GetMatrix());
                            m_bBonusCatched = true;
                            // The catching hero's index is kept so GetHeroCatchPowerBarIndex can
                            // report who took the bonus.
                            m_i32HeroCatchPowerBarIndex = (Int32)pCatchingHero.GetHeroIndex();
                        }
                    }
                    else if(!a_bDynamic)
                    {
                        CCollisionParameters pColParam;
                        pCol.ComputeCollisionParameters(out pColParam);
                        CCollisionParameters2D pColParam2D = (CCollisionParameters2D)pColParam;

                        Vector2 v2Pos = m_RoundBar.GetPosition();
                        // Moving by normal times interpenetration separates the bar from the
                        // surface; the same offset, normalized, serves as the contact normal.
                        Vector2 v2Offset = pColParam2D.m_v2Normal * pColParam2D.m_fInterpenetration;


                        v2Pos += v2Offset;

                        Vector2 v2Normal = v2Offset;
                        v2Normal.Normalize();

                        // A hard landing on the bottom form, falling faster than 2.5 downward,
                        // spawns ground particles 0.3 below the bar's centre.
                        if(pIForm == CGame.m_BottomCollisionForm && m_v2Velocity.Y < -2.5f)
                        {
                            Matrix mRes = Matrix.Identity;
                            Vector3 v3Position = Vector3.Zero;
                            v3Position.X = v2Pos.X;
                            v3Position.Y = v2Pos.Y;
                            v3Position.Y -= 0.3f;
                            v3Position.Z = 0.0f;
                            mRes.Translation = v3Position;
                            CGame.ImpulseGroundParticles(mRes);
                        }

                        // Only velocity moving into the surface is removed. For velocity (1, -4)
                        // and normal (0, 1), the dot product is -4 and the velocity becomes (1,
                        // 0), so the bar slides along the floor.
                        float fDot = Vector2.Dot(m_v2Velocity, v2Normal);
                        if (fDot < 0)
                            m_v2Velocity -= v2Normal * fDot;

                        m_RoundBar.m_v2Position = v2Pos;

                        Vector3 v3BarPos = new Vector3(v2Pos.X, v2Pos.Y, -0.01f);
                        m_RenderableBar.GetSceneNode().SetPosition(v3BarPos);
                    }
                }
            }
        }

        /// <summary>
        /// Reads from the scene node, so this is the drawn world position, not the collision
        /// circle's position.
        /// </summary>
        public Vector3 GetBalloonPosition()
        {
            return m_RenderableBalloon.GetSceneNode().GetPositionWorld();
        }
        /// <summary>
        /// Moves only the drawn balloon; the collision circle's position is not touched.
        /// </summary>
        public void SetBalloonPosition(Vector2 a_v2Pos)
        {
            Vector3 v3Position = new Vector3(a_v2Pos.X, a_v2Pos.Y, 0);
            m_RenderableBalloon.GetSceneNode().SetPosition(v3Position);
        }
        public Vector3 GetBarPosition()
        {
            return m_RenderableBar.GetSceneNode().GetPositionWorld();
        }
        public void SetBarPosition(Vector2 a_v2Pos)
        {
            // Keeps the bar at z -0.01, behind the balloon, just as the state machine places it.
            Vector3 v3Position = new Vector3(a_v2Pos.X, a_v2Pos.Y, -0.01f);
            m_RenderableBar.GetSceneNode().SetPosition(v3Position);
        }
        /// <summary>
        /// Returns 0 for Idle, 1 for Balloon and 2 for Falling.
        /// </summary>
        public int GetBarState()
        {
            return (int)m_ePowerState;
        }
        /// <summary>
        /// Plays the catch sound and effect only. State, visibility and the power gauge are not
        /// changed.
        /// </summary>
        public void NotifyBonusCatched()
        {
            m_SoundBonusCatched.Play();
            m_ParticleBonusCatched.Impulse(m_RenderableBar.GetSceneNode().GetMatrix());
        }
        public Int32 GetHeroCatchPowerBarIndex()
        {
            return m_i32HeroCatchPowerBarIndex;
        }

        protected bool m_bBonusCatched;
        public bool IsBonusCatched()
        {
            return m_bBonusCatched;
        }

        protected Int32 m_i32HeroCatchPowerBarIndex;

        /// <summary>
        /// Applies a state given as an int and changes visibility, the balloon circle's awake flag
        /// and the trail to match. The bar circle's awake flag and the positions are left
        /// unchanged. Nothing happens if the state is already current. A value outside 0 to 2
        /// matches no case but is still stored.
        /// </summary>
        public void SetBarState(int a_iState)
        {
            if ((int)m_ePowerState != a_iState)
            {
                switch ((EPowerBarState)a_iState)
                {
                    case EPowerBarState.Idle:
                        m_RenderableBalloon.SetVisibility(false);
                        m_RenderableBar.SetVisibility(false);
                        m_RoundBalloon.SetAwake(false);
                        m_ParticleBonus.ActivateEmitter(false);
                        break;
                    case EPowerBarState.Balloon:
                        m_RenderableBalloon.SetVisibility(true);
                        m_RenderableBar.SetVisibility(true);
                        m_RoundBalloon.SetAwake(true);
                        m_ParticleBonus.ActivateEmitter(true);
                        break;
                    case EPowerBarState.Falling:
                        // The pop sound and effect play only on the move from Balloon to Falling,
                        // not from Idle straight to Falling.
                        if (EPowerBarState.Balloon == m_ePowerState)
                        {
                            m_SoundBalloonPop.Play();
                            m_ParticleBalloonPop.Impulse(m_RenderableBalloon.GetSceneNode().GetMatrix());
                        }
                        m_RenderableBalloon.SetVisibility(false);
                        m_RenderableBar.SetVisibility(true);
                        m_RoundBalloon.SetAwake(false);
                        m_ParticleBonus.ActivateEmitter(true);
                        break;
                }
                m_ePowerState = (EPowerBarState)a_iState;
            }
        }
    }
}
