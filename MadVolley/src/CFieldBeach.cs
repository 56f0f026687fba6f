/*
 * Builds and runs the beach playing field on top of CField. It replaces the ground-hit particle
 * emitter with its own coloured burst and stacks textured quads into a layered scene. It also
 * drives a looping ambient sound and bird calls spaced at random intervals. CreateRenderables puts
 * each quad on its own scene node and orders them in depth with small Z offsets. Each quad goes
 * either into m_vStaticRenderables or, when it carries a move updater or texture animation, into
 * m_vAnimatedRenderables. Start must run before Update, Stop and Unload, because the two sound
 * instances those methods use are created only there.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using SoulEngine.Graphic;
using SoulEngine.Core;
using SoulEngine.Services;
using SoulEngine.Tools;

namespace MadVolley
{
    public class CFieldBeach : CField
    {
        /// <summary>
        /// Looping background sound; Update restarts it whenever it is not playing, for as long as
        /// Update keeps being called.
        /// </summary>
        private CSoundInstance m_pAmbiantSound;

        /// <summary>
        /// One-shot sound that is played again each time m_fSoundTimer runs out.
        /// </summary>
        private CSoundInstance m_BirdSound;
        /// <summary>
        /// Seconds left before the next bird sound; Update counts it down by
        /// a_Time.m_fRealDeltaTime.
        /// </summary>
        private float m_fSoundTimer;
        
        /// <summary>
        /// Assigns m_EmitterGround a new emitter after the base call, so whatever the base left in
        /// that field is replaced by the emitter configured below.
        /// </summary>
        protected override void CreateEmitterGround()
        {
            base.CreateEmitterGround();

            // Emitter on ground when hit it
            m_EmitterGround = m_FXManager.
                CreateParticleEmitter( 16, m_SceneTree, "Sprites/FX/Particle" );
            
            // The values below are written into the object returned by GetSettings; no call hands
            // them back to the emitter afterwards.
            CParticleEmitterSettings settings = m_EmitterGround.GetSettings();

            settings.cInitialColor = new Color( 200, 166, 54, 255 );
            // The final colour copies the initial RGB (200, 166, 54) and only drops alpha to 0, so
            // the colour stays the same while the opacity goes to zero.
            settings.cFinalColor = settings.cInitialColor;
            settings.cFinalColor.A = 0;

            // Four particles, with iNbParticleBias left at 0.
            settings.iNbParticle = 4;
            settings.iNbParticleBias = 0;

            // The base direction points up on Y only; its bias is largest on X (1.0), smaller on Y
            // (0.3) and 0 on Z.
            settings.v3InitialDir = new Vector3( 0, 0.3f, 0f );
            settings.v3InitialDirBias = new Vector3( 1.0f, 0.3f, 0f );

            settings.fInitialSpeed = 1.0f;
            settings.fInitialSpeedBias = 0.5f;

            // A constant negative Y acceleration pulls the particles back down after their initial
            // push upward.
            settings.v3InitialAcc = new Vector3( 0f, -1.0f, 0f );

            // Particles go from size 1.5 to 1.0 on both axes.
            settings.v2InitialSize = new Vector2( 1.5f, 1.5f );
            settings.v2FinalSize = new Vector2( 1.0f, 1.0f );
        }

        protected override void CreateParticleEmitters()
        {
            base.CreateParticleEmitters();
        }

        /// <summary>
        /// Lays out the beach scene. Each element gets a scene node at its position and a quad of
        /// the given width and height, plus an optional priority, colour, fog, mirroring or
        /// animation. Z runs from -0.1 for the farthest quad to 0.2 for the nearest. a_bDisplayNet
        /// only adds the three net quads at the end.
        /// </summary>
        protected override void CreateRenderables( bool a_bDisplayNet )
        {
            base.CreateRenderables( a_bDisplayNet );

            // bkgL is the width of the sky, backdrop and field quads; bkgH is the height of the
            // first two.
            float bkgH = GetBackgroundHeight();
            float bkgL = GetBackgroundLength();

            Texture2D texture;
            CSceneNode node;
            CRenderable3D renderable;

            // => Background :
            node = CreateSceneNode(
                new Vector3( 0.0f, 4.35f, -0.1f ) );
            // Textures for this field come from CGame.m_LevelContent; CreateSong uses a different
            // content manager.
            texture = CGame.m_LevelContent.Load<Texture2D>( "Sprites/Field/beach/plage_ciel" );
            renderable = m_GraphicManager.Create3DRectangle( bkgL, bkgH,
                node, texture );

            m_vStaticRenderables.Add( renderable );
            {
                // Reused for each animated element below; a new C3DMoveUpdater is created per
                // element, so no two renderables share an updater.
                SAnimatedRenderable animatedRenderable;
                C3DMoveUpdater moveUpdater;

                // => Background
                Vector3 bkgP = new Vector3( 0f, 4.35f, -0.09f );
                Vector2 bkgS = new Vector2( bkgL, bkgH );
                node = CreateSceneNode( bkgP );
                texture = CGame.m_LevelContent.Load<Texture2D>( "Sprites/Field/beach/plage_bkg" );
                CRenderable3D bkgAnimated = m_GraphicManager.Create3DRectangle( bkgS.X, bkgS.Y,
                    node, texture );
                m_vStaticRenderables.Add( bkgAnimated );

                // => Field
                Vector3 fieldP = new Vector3( 0f, 0.56392f, -0.08f );
                Vector2 fieldS = new Vector2( bkgL, 5.6391997f );
                node = CreateSceneNode( fieldP );
                texture = CGame.m_LevelContent.Load<Texture2D>( "Sprites/Field/beach/plage_terrain" );
                CRenderable3D field = m_GraphicManager.Create3DRectangle( fieldS.X, fieldS.Y,
                    node, texture );
                // The field, house and right mount are set to Background priority, while the
                // plants, water, sheared quads and net posts use Field.
                field.SetPriority( EGraphicPriority.Background );
                m_vStaticRenderables.Add( field );

                // => House left 
                Vector3 leftHouseP = new Vector3( -3.70576f, 5.937272f, -0.07f );
                Vector2 leftHouseS = new Vector2( 3.109616f, 5.0994477f );
                node = CreateSceneNode( leftHouseP );
                texture = CGame.m_LevelContent.Load<Texture2D>( "Sprites/Field/beach/plage_maison" );
                CRenderable3D leftHouse = m_GraphicManager.Create3DRectangle( leftHouseS.X, leftHouseS.Y,
                    node, texture );
                leftHouse.SetPriority( EGraphicPriority.Background );
                m_vStaticRenderables.Add( leftHouse );

                // => Palm Middle Left 
                texture = CGame.m_LevelContent.Load<Texture2D>( "Sprites/Field/beach/plage_palmier" );
                Vector3 palmMLP = new Vector3( 3.6252f, 5.2364f, -0.075f );
                Vector2 palmMLS = new Vector2( 4.124672f, 4.124672f );
                node = CreateSceneNode( palmMLP );
                CRenderable3D palmML = m_GraphicManager.Create3DRectangle( palmMLS.X, palmMLS.Y,
                    node, texture );
                m_vStaticRenderables.Add( palmML );

                // => Palm left
                Vector3 palmLP = new Vector3( -2.014f, 5.15584f, -0.075f );
                Vector2 palmLS = new Vector2( 1.901216f, 1.901216f );
                node = CreateSceneNode( palmLP );
                CRenderable3D palmL = m_GraphicManager.Create3DRectangle( palmLS.X, palmLS.Y,
                    node, texture );
                // Only this quad enables fog. The colour components are 0–255 values divided by
                // 255 to fit the 0..1 range.
                palmL.SetFogEnabled( true );
                palmL.SetFogColor( new Vector3( 52.0f / 255.0f, 106.0f / 255.0f, 107.0f / 255.0f ) );
                palmL.SetFogEndDist( 25.0f );
                m_vStaticRenderables.Add( palmL );

                // => Net Ombre
                Vector3 netOP = new Vector3( 6.4448f, 0.64448f, 0.2f );
                Vector2 netOS = new Vector2( 6.4448f, 6.4448f );
                // The node is created at the unadjusted position, but SetMatrix below gets the
                // possibly adjusted netOP as its translation.
                node = CreateSceneNode( netOP );
                // Narrower screens move the quad down by 1 and enlarge it by 2 on each axis. For
                // example, a 4:3 screen (ratio about 1.33) gets an 8.4448 square at Y -0.35552,
                // while 16:9 (about 1.78) keeps 6.4448 at Y 0.64448.
                if( CGame.GetScreenRatio() < 1.7f )
                {
                    netOP.Y -= 1f;
                    netOS.Y += 2f;
                    netOS.X += 2f;
                }
                
                Matrix transOS = Matrix.Identity;
                // Replacing the Up row shears the quad: a local point one unit up lands at (0.5,
                // 0.75). The upper edge therefore slides right, and the quad is squashed to three
                // quarters of its height.
                transOS.Up = new Vector3( 0.5f, 0.75f, 0f );
                transOS.Translation = netOP;
                node.SetMatrix( transOS );
                //*******************************************
                CRenderable3D netO = m_GraphicManager.Create3DRectangle( netOS.X, netOS.Y,
                    node, texture );
                netO.SetColor( new Color( 0, 0, 0, 80 ) );
                netO.SetPriority( EGraphicPriority.Field );
                m_vStaticRenderables.Add( netO );


                // => Right Mount
                Vector3 rMountP = new Vector3( 6.251456f, 4.849712f, -0.07f );
                Vector2 rMountS = new Vector2( 4.575808f, 2.0220559f );
                node = CreateSceneNode( rMountP );
                texture = CGame.m_LevelContent.Load<Texture2D>( "Sprites/Field/beach/plage_montagne_g" );
                CRenderable3D rMount = m_GraphicManager.Create3DRectangle(rMountS.X, rMountS.Y,
                    node, texture );
                rMount.SetPriority( EGraphicPriority.Background );
                m_vStaticRenderables.Add( rMount );
                
                // => Animated plants
                texture = CGame.m_LevelContent.Load<Texture2D>( "Sprites/Field/beach/plage_plante" );
                
                Vector3 plantLP = new Vector3( -5.88088f, 4.6322f, -0.072f );
                Vector2 plantLS = new Vector2( 1.6112f, 1.6112f );
                node = CreateSceneNode( plantLP );
                Matrix plantTrans = Matrix.Identity;
                // Same shear as Net Ombre, but with Up (0.5, 0.5) the height is halved instead of
                // cut to three quarters.
                plantTrans.Up = new Vector3( 0.5f, 0.5f, 0f );
                plantTrans.Translation = plantLP;
                node.SetMatrix( plantTrans );
                CRenderable3D plantLR =  m_GraphicManager.Create3DRectangle( plantLS.X, plantLS.Y,
                    node, texture );
                // Black at alpha 125, like the other sheared copies (plantR, caillou1R); the
                // upright copies keep their default colour.
                plantLR.SetColor( new Color( 0, 0, 0, 125 ) );
                plantLR.SetPriority( EGraphicPriority.Field );

                // Each plant sways with an MT_SINUS move of total time 1.5 and SetAtRotation 0.1.
                moveUpdater = new C3DMoveUpdater();
                moveUpdater.SetTotalTime( 1.5f );
                moveUpdater.SetMoveType( EMoveType.MT_SINUS );
                moveUpdater.SetAtRotation( 0.1f );
                // The pivot is half the height below the node. For height 1.6112 that is (0,
                // -0.8056, 0), so the plant turns about its lower edge rather than its middle.
                moveUpdater.SetRotationPoint( new Vector3( 0f, -plantLS.Y * 0.5f, 0f ) );

                // Added only to m_vAnimatedRenderables, never to the static list; the same holds
                // for every quad here that has an updater or texture animation.
                animatedRenderable = new SAnimatedRenderable( plantLR, null,
                    moveUpdater, null );
                m_vAnimatedRenderables.Add( animatedRenderable );
                
                Vector3 plant1P = new Vector3( -5.6391997f, 4.4308f, -0.071f );
                Vector2 plant1S = new Vector2( 1.6112f, 1.6112f );
                node = CreateSceneNode( plant1P );
                CRenderable3D plantL1 = m_GraphicManager.Create3DRectangle( plant1S.X, plant1S.Y,
                    node, texture );
      
                moveUpdater = new C3DMoveUpdater();
                moveUpdater.SetTotalTime( 1.5f );
                moveUpdater.SetMoveType( EMoveType.MT_SINUS );
                moveUpdater.SetAtRotation( 0.1f );
                moveUpdater.SetRotationPoint( new Vector3( 0f, -plant1S.Y * 0.5f, 0f ) );

                animatedRenderable = new SAnimatedRenderable( plantL1, null, 
                    moveUpdater, null );
                m_vAnimatedRenderables.Add( animatedRenderable );

                // This pair mirrors the texture and starts its updaters at 0.5. The left pair uses
                // no start time, so the two pairs differ in facing and in starting point.
                Vector3 plantRP = new Vector3( -6.60592f, 4.4308f, -0.072f );
                Vector2 plantRS = new Vector2( 2.014f, 2.014f );
                node = CreateSceneNode( plantRP );
                plantTrans = Matrix.Identity;
                plantTrans.Up = new Vector3( 0.5f, 0.5f, 0f );
                plantTrans.Translation = plantRP;
                node.SetMatrix( plantTrans );
                CRenderable3D plantR = m_GraphicManager.Create3DRectangle( plantRS.X, plantRS.Y,
                    node, texture );
                plantR.SetTextureRightToLeft();
                plantR.SetColor( new Color( 0, 0, 0, 125 ) );
                plantR.SetPriority( EGraphicPriority.Field );

                moveUpdater = new C3DMoveUpdater();
                moveUpdater.SetTotalTime( 1.5f );
                moveUpdater.SetStartTime( 0.5f );
                moveUpdater.SetMoveType( EMoveType.MT_SINUS );
                moveUpdater.SetAtRotation( 0.1f );
                moveUpdater.SetRotationPoint( new Vector3( 0f, -plantRS.Y * 0.5f, 0f ) );

                animatedRenderable = new SAnimatedRenderable( plantR, null,
                    moveUpdater, null );
                m_vAnimatedRenderables.Add( animatedRenderable );

                Vector3 plant2P = new Vector3( -6.3642397f, 4.2294f, -0.01f );
                Vector2 plant2S = new Vector2( 2.014f, 2.014f );
                node = CreateSceneNode( plant2P );
                CRenderable3D plantR2 = m_GraphicManager.Create3DRectangle( plant2S.X, plant2S.Y,
                    node, texture );
                plantR2.SetTextureRightToLeft();

                moveUpdater = new C3DMoveUpdater();
                moveUpdater.SetTotalTime( 1.5f );
                moveUpdater.SetStartTime( 0.5f );
                moveUpdater.SetMoveType( EMoveType.MT_SINUS );
                moveUpdater.SetAtRotation( 0.1f );
                moveUpdater.SetRotationPoint( new Vector3( 0f, -plant2S.Y * 0.5f, 0f ) );

                animatedRenderable = new SAnimatedRenderable( plantR2, null,
                    moveUpdater, null );
                m_vAnimatedRenderables.Add( animatedRenderable );

                // => Net Ombre animated :
                Vector3 netOP2 = new Vector3(-8.4588f, 1.007f, 0.2f);
                Vector2 netOS2 = new Vector2(6.4448f, 6.4448f);
                node = CreateSceneNode(netOP2);
                //*******************************************
                transOS = Matrix.Identity;
                transOS.Up = new Vector3(0.5f, 0.75f, 0f);
                transOS.Translation = netOP2;
                node.SetMatrix(transOS);
                //*******************************************
                CRenderable3D netO3 = m_GraphicManager.Create3DRectangle(netOS2.X, netOS2.Y,
                    node, texture);
                netO3.SetColor(new Color(0, 0, 0, 80));
                netO3.SetPriority(EGraphicPriority.Field);

                moveUpdater = new C3DMoveUpdater();
                moveUpdater.SetTotalTime(1.5f);
                moveUpdater.SetStartTime(0.7f);
                moveUpdater.SetMoveType(EMoveType.MT_SINUS);
                moveUpdater.SetAtRotation(0.05f);
                // The pivot is at -3.2224 on Y, half of 6.4448.
                moveUpdater.SetRotationPoint(new Vector3(0f, -netOS2.Y * 0.5f, 0f));

                animatedRenderable = new SAnimatedRenderable(netO3, null,
                    moveUpdater, null);
                m_vAnimatedRenderables.Add(animatedRenderable);


                // => Caillou
                texture = CGame.m_LevelContent.Load<Texture2D>( "Sprites/Field/beach/plage_caillou" );

                Vector3 caillou1P = new Vector3(-5.55864f, 3.78632f, -0.011f);
                Vector2 caillou1S = new Vector2(1.6112f, 1.6112f);
                node = CreateSceneNode(caillou1P);
                // Only the first stone is sheared and darkened; the other three are upright in
                // default colour, and only caillou4R is mirrored.
                Matrix caillouTrans = Matrix.Identity;
                caillouTrans.Up = new Vector3(0.5f, 0.5f, 0f);
                caillouTrans.Translation = caillou1P;
                node.SetMatrix(caillouTrans);
                CRenderable3D caillou1R = m_GraphicManager.Create3DRectangle(caillou1S.X, caillou1S.Y,
                    node, texture);
                caillou1R.SetColor(new Color(0, 0, 0, 125));
                m_vStaticRenderables.Add(caillou1R);
                

                Vector3 caillou2P = new Vector3( -5.8003197f, 3.86688f, -0.01f );
                Vector2 caillou2S = new Vector2( 1.6112f, 1.6112f );
                node = CreateSceneNode( caillou2P );
                CRenderable3D caillou2R = m_GraphicManager.Create3DRectangle( caillou2S.X, caillou2S.Y,
                    node, texture );
                m_vStaticRenderables.Add( caillou2R );

                Vector3 caillou3P = new Vector3( -2.09456f, 4.59192f, -0.005f );
                Vector2 caillou3S = new Vector2( 0.8056f, 0.8056f );
                node = CreateSceneNode( caillou3P );
                CRenderable3D caillou3R = m_GraphicManager.Create3DRectangle( caillou3S.X, caillou3S.Y,
                    node, texture );
                m_vStaticRenderables.Add( caillou3R );

                Vector3 caillou4P = new Vector3( -1.93344f, 4.59192f, -0.02f );
                Vector2 caillou4S = new Vector2( 0.64448f, 0.64448f );
                node = CreateSceneNode( caillou4P );
                CRenderable3D caillou4R = m_GraphicManager.Create3DRectangle( caillou4S.X, caillou4S.Y,
                    node, texture );
                caillou4R.SetTextureRightToLeft();
                m_vStaticRenderables.Add( caillou4R );


                // => Back Water :
                // Water Back
                Vector3 waterP = new Vector3( 1.3211839f, 4.358296f, -0.07f );
                Vector2 waterS = new Vector2( 6.960384f, 3.802432f );
                node = CreateSceneNode( waterP );
                CRenderable3D waterR = m_GraphicManager.Create3DRectangle( waterS.X, waterS.Y,
                    node, (string)null );
                waterR.SetPriority( EGraphicPriority.Field );

                CTextureAnimation textureAnimation;
                textureAnimation = new CTextureAnimation();

                // Frames are loaded from CGame.m_LevelContent under the eau_R2_p prefix, starting
                // at name index 0, with 48, 2.5 and 7 passed as they stand.
                textureAnimation.SetFirstNameIndex( 0 );
                textureAnimation.CreateAnimation( CGame.m_LevelContent,
                    "Sprites/Field/beach/eau_R2_p", 48, 2.5f, 7 );

                // A texture animation and no move updater, the reverse of the plants.
                animatedRenderable = new SAnimatedRenderable( waterR, textureAnimation,
                    null, null );
                m_vAnimatedRenderables.Add( animatedRenderable );

                // Only the net quads depend on a_bDisplayNet; everything above is always built.
                if( a_bDisplayNet == true )
                {
                    Vector3 ombreFilletP = new Vector3( 0.48336f, 0.257792f, -0.071f );
                    Vector2 ombreFilletS = new Vector2( 1.89316f, 5.026944f );
                    node = CreateSceneNode( ombreFilletP );
                    texture = CGame.m_LevelContent.Load<Texture2D>( "Sprites/Field/beach/plage_ombre_filet" );
                    CRenderable3D ombreFillet = m_GraphicManager.Create3DRectangle( ombreFilletS.X, ombreFilletS.Y,
                        node, texture );
                    ombreFillet.SetPriority( EGraphicPriority.Background );
                    m_vStaticRenderables.Add( ombreFillet );

                    // => Poto Back
                    Vector3 pBackP = new Vector3( 0f, 3.1015599f, -0.01f );
                    Vector2 pBackS = new Vector2( 0.32224f, 3.1579518f );
                    node = CreateSceneNode( pBackP );
                    texture = CGame.m_LevelContent.Load<Texture2D>( "Sprites/Field/beach/plage_poto_back" );
                    CRenderable3D pBack = m_GraphicManager.Create3DRectangle( pBackS.X, pBackS.Y,
                        node, texture );
                    pBack.SetPriority( EGraphicPriority.Field );
                    m_vStaticRenderables.Add( pBack );

                    // Poto Front
                    Vector3 pFrontP = new Vector3( 0f, 2.05428f, 0.1f );
                    Vector2 pFrontS = new Vector2( 0.451136f, 4.221344f );
                    node = CreateSceneNode( pFrontP );
                    texture = CGame.m_LevelContent.Load<Texture2D>( "Sprites/Field/beach/plage_poto_front" );
                    CRenderable3D pFront = m_GraphicManager.Create3DRectangle( pFrontS.X, pFrontS.Y,
                        node, texture );
                    pFront.SetPriority( EGraphicPriority.Field );
                    m_vStaticRenderables.Add( pFront );
                }
            }
        }

        /// <summary>
        /// Creates both sound instances and arms the first bird timer. If CRandom.GetRandom returns
        /// a value in [0, 1), the first bird call comes after 5 to 15 seconds.
        /// </summary>
        public override void Start()
        {        
            base.Start();

            m_pAmbiantSound = new CSoundInstance(
                CGame.m_ContentManager.GetSound( EContentSound.BeachAmbiant ),
                null );
            m_BirdSound = new CSoundInstance( 
                CGame.m_ContentManager.GetSound( EContentSound.BeachBird ),
                null );
            m_fSoundTimer = 5.0f + CRandom.GetRandom() * 10.0f;
        }

        protected override void CreateSong()
        {
            // Loaded through the graphic manager's content manager rather than
            // CGame.m_LevelContent.
            m_Song = m_GraphicManager.GetContentManager().Load<Song>( "Audio/music/music_beach" );
        }

        public override void Update( CTimeManager a_Time )
        {
            base.Update( a_Time );

            // On reaching 0 or below, the timer is rearmed to 10 + r*20, which is 10 to 30 seconds
            // for r in [0, 1). A large frame delta only drives the timer further below 0, and the
            // bird still plays once.
            m_fSoundTimer -= a_Time.m_fRealDeltaTime;
            if( m_fSoundTimer <= 0f )
            {
                m_fSoundTimer = 10.0f + CRandom.GetRandom() * 20.0f;
                m_BirdSound.Play(); 
            }

            // Restarting the ambient sound whenever it is not playing makes it loop; after Stop, a
            // later Update would start it again.
            if( m_pAmbiantSound.IsPlaying() == false )
            {
                m_pAmbiantSound.Play();
            }
        }

        public override void Stop()
        {
            base.Stop();
            // The instances are only stopped here, not released; Unload releases them.
            m_pAmbiantSound.Stop();

            m_BirdSound.Stop();
        }

        public override void Unload()
        {
            base.Unload();
            // Releases both sound instances after the base field has unloaded.
            m_pAmbiantSound.Unload();
            m_BirdSound.Unload();
        }
    }
}
