using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoulEngine.Core;
using SoulEngine.Graphic;
using SoulEngine.Tools;
using SoulEngine.Services;
using SoulEngine.Game;

namespace MadVolley
{
    public class CHeroBar : CHero
    {
        //Taille de la zone d'influence de l'action du star power
        protected const float BAR_SMASH_DIST = 1.5f;

        //Force du smash
        protected const float BAR_SMASH_IMP = 15.0f;

        //Temps accordé au joueur pour prévoir de smasher la balle
        protected const float SMASH_PREP_TIME = 0.1f;

        //Taille de la barre
        protected const float BAR_HEIGHT = 1.4f;
        protected const float BAR_WIDHT = 0.7f;

        //Point de calcul de la réponse à la collision
        protected const float BAR_COL_VERTICAL_OFFSET = 0.3f;

        //Angle minimal
        protected const float BAR_SMASH_MIN_ANGLE = 1.22f;

        //Angle maximal
        protected const float BAR_SMASH_MAX_ANGLE = 0.0f;

        protected bool          m_bSmashing;
        protected CBall         m_SmashedBall;
        protected float         m_fSmashTimer;
        protected Vector2       m_v2SmahBallIniPos;
        protected Vector2       m_v2SmahBallFinPos;
        protected int           m_iSmashSign;
        protected float         m_fSmashAngle;
        protected Vector2       m_v2OldRecPos;

        protected CRound        m_Round1 = new CRound();
        protected CRound        m_Round2 = new CRound();
        protected CRectangle    m_Rec = new CRectangle();

        public CHeroBar()
        {
            m_fPowerRaiseCoef = 2.0f;
        }

        public override void Start()
        {
            base.Start();
            ReInit();

            //Initialisation des variables inhérentes au smash
            m_bSmashing = false;
            m_SmashedBall = null;
            m_fSmashAngle = 0.0f;
            m_Rec.SetMove(Vector2.Zero);

            //Ajustement de la vitesse à la taille du renderable
            m_fMoveGroundForce *= 1.25f;
        }

        public override void Stop()
        {
            base.Stop();
        }

        public override void Unload()
        {
            base.Unload();
            CServiceCollision pCol = CYellowPages.GetServiceCollision();
            pCol.UnregisterFormDynamic(m_Round1);
            pCol.UnregisterFormDynamic(m_Round2);
            pCol.UnregisterFormDynamic(m_Rec);
        }

        protected override void CreateRenderable()
        {
            m_fRenderableOffset = 0.2f;
            m_Renderable = CGame.m_GraphicManager.Create3DRectangle(2.38f, 2.24f, m_SceneNode, CGame.m_ContentManager.GetHeroTexture(EHero.HERO_BAR));
        }

        protected override void CreateShadow()
        {
            //Création d'un node pour l'ombre
            CSceneNode ShadowNode = new CSceneNode();
            ShadowNode.SetPosition(new Vector3(0.0f, 0.0f, -0.09f));
            ShadowNode.SetScale(1.0f);
            CGame.m_SceneTree.AttachChild(ShadowNode);

            m_RenderableShadow = CGame.m_GraphicManager.Create3DRectangle(2.38f, 2.24f,
                                                                    ShadowNode, GetShadowTexture());
            m_RenderableShadow.SetPriority(EGraphicPriority.Shadow);
            m_RenderableShadow.SetColor(new Color(10, 10, 10, 75));
        }

        protected override void CreateCollisionForms()
        {
            CYellowPages.GetServiceCollision().RegisterFormDynamic(m_Round2);
            m_Round2.SetOwner(this);
            m_Round2.SetFormType(2u);
            m_Round2.SetFormCollideWithType(13u);
            m_Round2.m_fRadius = 0.350f;

            CYellowPages.GetServiceCollision().RegisterFormDynamic(m_Rec);
            m_Rec.SetOwner(this);
            m_Rec.SetFormType(2u);
            m_Rec.SetFormCollideWithType(13u);
            m_Rec.m_fHeight = BAR_WIDHT;
            m_Rec.m_fWidth = BAR_WIDHT;

            CYellowPages.GetServiceCollision().RegisterFormDynamic(m_Round1);
            m_Round1.SetOwner(this);
            m_Round1.SetFormType(2u);
            m_Round1.SetFormCollideWithType(13u);
            m_Round1.m_fRadius = 0.350f;
        }

        public override EPower GetPower()
        {
            return EPower.Smash;
        }

        public override void Update(CTimeManager a_Time)
        {
            // Captured before the base update moves the hero, so UpdatePositionAndOrientation can
            // give m_Rec a move equal to the whole frame's displacement.
            m_v2OldRecPos = m_Rec.m_v2Position;
            base.Update(a_Time);
            // A remote hero that is not smashing gets its position and collision handling turned
            // back on and faces its own team's way every frame, since ManagePowerGauge may not run
            // for it.
            if (CGame.IsLocalGamer((int)m_ui32HeroIndex) == false &&
                m_bSmashing == false)
            {
                m_bComputePosition = true;
                m_bManageCollision = true;
                if (m_eHeroTeam == Team.Team_Left)
                {
                    m_Renderable.SetTextureLeftToRight();
                }
                else
                {
                    m_Renderable.SetTextureRightToLeft();
                }
            }
        }

        public override void Draw()
        {
            base.Draw();
        }

        public override void ReInit()
        {
            base.ReInit();
            // Collision forms are snapped to the spawn position. Round2 sits BAR_WIDHT above
            // Round1 and the rectangle sits halfway between them, so the bar is two circles of
            // radius 0.35 joined by a 0.7 square.
            m_Round1.m_v2Position = m_v2Position;
            m_Round2.m_v2Position = m_v2Position;
            m_Round2.m_v2Position.Y = m_Round2.m_v2Position.Y + BAR_WIDHT;
            m_Rec.m_v2Position = m_v2Position;
            m_Rec.m_v2Position.Y = m_Rec.m_v2Position.Y + 0.350f;

            //Réinitialisation des variables inhérentes au smash
            m_bSmashing = false;
            m_SmashedBall = null;
            m_fSmashAngle = 0.0f;
            // The time scale is global to the game, so a reset during a slow-motion smash has to
            // restore normal speed here.
            CGame.SetTimeScale(1.0f);
            m_Round2.SetAwake(true);
            m_Round1.SetAwake(true);
            m_Rec.SetAwake(true);
            m_Round1.SetMove(Vector2.Zero);
            m_Round2.SetMove(Vector2.Zero);
            m_Rec.SetMove(Vector2.Zero);
            // Matches the rectangle's new position so the next frame's move starts from the reset
            // spot and not from the pre-reset one.
            m_v2OldRecPos = m_Rec.m_v2Position;
        }

        protected override void ComputeNewPosition(CTimeManager a_Time)
        {
            base.ComputeNewPosition(a_Time);

            //Je met à jour le temps simulé
            float fDT = a_Time.m_fDeltaTime;
            m_fDynamicDeltaTime += fDT;

            //Boucle de mise à jour de la physique
            while (m_fDynamicDeltaTime >= 0.005f)
            {
                m_fDynamicDeltaTime -= 0.005f;

                //Je gère le saut
                if (m_bJump)
                {
                    MakeJump(0.005f);
                }

                //On calcule toutes les forces applicables sur l'objet
                Vector2 v2Force = ComputeForce();
                // Semi-implicit Euler: velocity is updated first and the new velocity moves the
                // position, all within the same 5 ms step.
                m_v2Velocity += v2Force * 0.005f;
                Vector2 v2Move = m_v2Velocity * 0.005f;

                //On met à jour la position (physique)
                Vector2 v2Pos = m_v2Position + v2Move;

                m_v2Position = v2Pos;
            }
        }

        protected override void UpdatePositionAndOrientation()
        {
            //Adaptation de la barre à son environnement de collision
            m_Round1.SetMove(m_v2Position - m_Round1.m_v2Position);
            m_Round1.m_v2Position = m_v2Position;

            // The top circle swings around the bottom one by m_fSmashAngle. At angle 0 it sits
            // straight above at +0.7 Y. At pi/2 it sits at +0.7 X.
            Vector2 v2Move = m_v2Position;
            v2Move.Y = v2Move.Y + BAR_WIDHT * (float)Math.Cos(m_fSmashAngle);
            v2Move.X = v2Move.X + BAR_WIDHT * (float)Math.Sin(m_fSmashAngle);
            m_Round2.SetMove(v2Move - m_Round2.m_v2Position);
            m_Round2.m_v2Position = v2Move;

            v2Move = m_v2Position;
            v2Move.Y = v2Move.Y + 0.35f;
            m_Rec.m_v2Position = v2Move;
            m_Rec.SetMove(m_Rec.m_v2Position - m_v2OldRecPos);

            //Gestion de la partie graphique
            Vector2 v2PRec = m_Rec.m_v2Position;
            Vector3 v3Pos = Vector3.Zero;
            v3Pos.X = v2PRec.X;
            // Half the bar width shifts the drawn quad sideways with the tilt, so the sprite
            // follows the top circle's swing while the collision rectangle stays upright.
            v3Pos.X = v3Pos.X + 0.35f * (float)Math.Sin(m_fSmashAngle);
            v3Pos.Y = v2PRec.Y;
            v3Pos.Z = 0;

            Matrix Mat = new Matrix();
            Mat = Matrix.Identity;
            // Rotation about Z by -m_fSmashAngle, so a positive angle leans the sprite toward +X,
            // the same way the top circle moves.
            Mat.Right = new Vector3((float)Math.Cos(m_fSmashAngle), -(float)Math.Sin(m_fSmashAngle), 0.0f);
            Mat.Up = new Vector3((float)Math.Sin(m_fSmashAngle), (float)Math.Cos(m_fSmashAngle), 0.0f);
            m_SceneNode.SetMatrix(Mat);

            v3Pos.Y = v3Pos.Y + m_fRenderableOffset;
            m_SceneNode.SetPosition(v3Pos);
        }

        public override Vector2 ComputeBallDirectionAfterCol(CCollisionParameters2D a_ColParam,
                                                                         CRound a_BallRound,
                                                                         IForm a_HeroForm)
        {
            #region ComputeNewDirection
            //Angle de départ, normalisé
            Vector2 v2BallDirection = a_ColParam.m_v2Normal;

            //Je calcule la position d'origine de la balle
            Vector2 v2Pos = a_BallRound.GetPosition() - v2BallDirection * a_BallRound.GetRadius();
            Vector2 v2Center = m_Rec.m_v2Position;
            v2Pos -= v2Center;

            //Je paramètre les axes X et Y
            float fX = v2Pos.X / 0.35f;
            float fY = v2Pos.Y / BAR_WIDHT;

            //Je gère les limites de la formule
            if (fY > 1.0f)
            {
                fY = 1.0f;
            }
            else if (fY < -1.0f)
            {
                fY = -1.0f;
            }

            //Je corrige le joint entre les deux arcs
            if (fY > -0.3f)
            {
                fY = (fY + BAR_COL_VERTICAL_OFFSET) / 1.3f;
            }
            else
            {
                fY = (fY + BAR_COL_VERTICAL_OFFSET) / BAR_WIDHT;
            }

            //Je calcul la composante X
            v2BallDirection.X = (float)Math.Sqrt(1.0f - (fY * fY));
            v2BallDirection.Y = fY;

            if (fX < 0.0f)
            {
                v2BallDirection.X *= -1.0f;
            }
            #endregion
            return v2BallDirection;
        }

        protected void UpdateSmash(CTimeManager a_Time)
        {
            // While game time is stopped the smash timer is frozen, so the slow motion and the
            // ball's path resume where they left off.
            if (CGame.GetTimeStopped() == true)
            {
                return;
            }
            m_fSmashTimer += a_Time.m_fDeltaTime;

            //Phase de préparation du smash
            if (m_fSmashTimer < SMASH_PREP_TIME)
            {
                //Je ralenti le temps au minimum sur cette phase
                float fLimitedTime = m_fSmashTimer / SMASH_PREP_TIME;
                CGame.SetTimeScale(0.2f + SMASH_PREP_TIME * fLimitedTime);
            
                //Je déplace la balle en temps réèl
                if (m_SmashedBall != null)
                {
                    // Linear interpolation of the held ball from where it was grabbed to the point
                    // in front of the bar's top.
                    Vector2 v2Pos = m_v2SmahBallFinPos * fLimitedTime + m_v2SmahBallIniPos * (1.0f - fLimitedTime);
                    m_SmashedBall.SetPosition(v2Pos);
                }

                //Fonction de courbure du battement de coeur
                m_fSmashAngle = 2 * 3.141593f * (fLimitedTime - (fLimitedTime * fLimitedTime));

                //Sens du battement de coeur
                if (m_v2SmahBallIniPos.X > m_v2Position.X)
                {
                    m_fSmashAngle *= -1.0f;
                }
            }

            //Smash
            else
            {
                // Runs on every frame of the post-prep phase. The release block below runs only
                // once, because m_SmashedBall is cleared inside it.
                m_bPowerLaunched = false;

                //Gestion du timer de ralentissement entre le smash du joueur en cours et le prochain
                if (m_SmashedBall != null)
                {
                    GetSound(EHeroSound.UsePowerSpecific).Play();
                    m_SmashedBall.ReleaseControl(this);
                    m_SmashedBall.SetLaunched(true);
                    Vector2 v2Pos = m_SmashedBall.GetPosition();
                    
                    //On commence par calculer le sens qui relie la barre à la balle
                    Vector2 v2Dir = v2Pos;
                    Vector2 v2TempFP = m_Round1.GetPosition();
                    v2TempFP.Y = v2TempFP.Y + BAR_WIDHT;
                    v2Dir -= v2TempFP;
                    // The bar-to-ball vector is replaced by a fixed downward diagonal (0.5, -0.6)
                    // pointing toward the ball's side, so only the side matters.
                    if (v2Pos.X > v2TempFP.X)
                    {
                        v2Dir = new Vector2(0.5f, -0.6f);
                    }
                    else
                    {
                        v2Dir = new Vector2(-0.5f, -0.6f);
                    }
                    v2Dir.Normalize();

                    //Si le sens en question nous bloque, c'est-à-dire ne renvoi pas la balle de l'autre côté du filet
                    //Alors on mute la composante Y du vecteur (le vecteur descend quoi qu'il arrive)
                    if ((v2Dir.X < 0.0f && m_eHeroTeam == Team.Team_Left) ||
                        (v2Dir.X > 0.0f && m_eHeroTeam == Team.Team_Right))
                    {
                        v2Dir.Y *= -1.0f;
                    }
                    else
                    {
                        // |X| with a floor of 1, so aiming close to the net still adds at least
                        // 0.22 of height.
                        float fBX = v2Pos.X;
                        if (fBX < 0)
                        {
                            fBX = -fBX;
                        }
                        if (fBX < 1.0f)
                        {
                            fBX = 1.0f;
                        }

                        //Je calcule l'altitude visée au-dessus du filet
                        float fDH = 4.35f + m_SmashedBall.GetRadius() + SMASH_PREP_TIME + fBX * 0.22f;

                        //Je calcule la relation qui existe entre l'altitude de la balle et sa position
                        float fDH2 = fDH - v2Pos.Y;

                        //Quand la passe est faite dans le sens descandant de la balle
                        if (fDH2 > 0)
                        {
                            fDH += 0.2f * fDH2;
                        }

                        //Je déduit la direction
                        Vector2 v2DH = new Vector2(0.0f, fDH);
                        v2DH -= v2Pos;
                        // Normalizing a zero vector would give NaN, so the case where the ball is
                        // exactly at the target is skipped.
                        if (v2DH != Vector2.Zero)
                        {
                            v2DH.Normalize();

                            //On n'applique la direction en V2 que si il n'y a pas de changement de sens sur X
                            if (v2Dir.X * v2DH.X > 0)
                            {
                                //On envoi à un meilleur endroit
                                if (v2DH.Y > v2Dir.Y)
                                {
                                    v2Dir = v2DH;
                                }
                            }
                        }
                    }

                    //Je transforme le Vecteur director en VItesse
                    v2Dir *= BAR_SMASH_IMP;

                    //On laise la notification de la balle en premier, car la réintialisation de la balle peut aléatoirement changer
                    //le sens de la balle
                    CGame.m_GameMgr.InformBallCollision(this);

                    if (m_SmashedBall != null)
                    {
                        m_SmashedBall.SetVelocity(v2Dir);
                        m_SmashedBall.ActivateSpeedParticles();
                        m_SmashedBall = null;
                        CGame.StartQuakeCamera();
                    }
                }

                CGame.SetTimeScale(1.0f);

                if (m_fSmashTimer < 0.15f)
                {
                    //Le smash est terminé, battement de coeur inversé
                    float fLimitedTime = 2 * (m_fSmashTimer - SMASH_PREP_TIME) / SMASH_PREP_TIME;
                    m_fSmashAngle = 3.141593f * (fLimitedTime - (fLimitedTime * fLimitedTime));
                    m_fSmashAngle = 0.0f;

                    if (m_v2SmahBallIniPos.X < m_v2Position.X)
                    {
                        m_fSmashAngle *= -1.0f;
                    }
                }
                else
                {
                    // After 0.15 s the smash ends and the collision forms, asleep since the grab,
                    // are woken again.
                    m_bSmashing = false;
                    m_fSmashAngle = 0.0f;

                    m_Round2.SetAwake(true);
                    m_Round1.SetAwake(true);
                    m_Rec.SetAwake(true);

                }
            }
        }

        public bool CanSmashBall(CBall a_Ball)
        {
            //Je vérifie qu'il a le droit de saisir la balle
            if (a_Ball.CanTakeControl(this) == false)
            {
                return false;
            }

            //1. Position actuelle de la balle
            Vector2 v2Ball = a_Ball.GetPosition();

            //2. Position de la balle dans deux frames
            Vector2 v2Ball2Frames = v2Ball + a_Ball.GetVelocity() * SMASH_PREP_TIME;

            //3. Position restante de la balle dans deux frames
            Vector2 v2Left = v2Ball2Frames - m_Round2.m_v2Position;

            //4. Position située entre le joueur et la balle
            Vector2 v2Projection = v2Ball - m_Round2.m_v2Position;

            //Je compense la valeur nulle du produit scalaire entre le vecteur v2Left
            //et v2Projection
            if (v2Left.X * v2Projection.X <= 0.0f)
            {
                v2Left.X = 0.0f;
            }
            //L'avantage donné au joueur ne signifie pas que la balle peut remonter le filet sans être smashée
            if (v2Left.Y * v2Projection.Y <= 0.0f)
            {
                v2Left.Y = 0.0f;
            }

            bool bRes;
            //Je vérifie que la balle est bien du bon côté du filet
            if ((v2Ball.X > a_Ball.GetRadius() && m_eHeroTeam == Team.Team_Left) ||
                (v2Ball.X < -a_Ball.GetRadius() && m_eHeroTeam == Team.Team_Right))
            {
                bRes = false;
            }
            else
            {
                // Reachable if the predicted offset is within 1.5, or the current distance is
                // within 1.2 (80 %).
                bRes = (v2Left.Length() < BAR_SMASH_DIST || v2Projection.Length() < BAR_SMASH_DIST * 0.8f);
            }
            return bRes;
        }

        protected void ComputeSmashedBall()
        {
            // Only the first ball in the game's array is ever a smash candidate.
            m_SmashedBall = CGame.m_aBall[0];
            Vector2 v2Pos = m_SmashedBall.GetPosition();
            m_v2SmahBallIniPos = v2Pos;

            //Je vérifie que la balle peut être smashée par le joueur
            bool bCanSmash = CanSmashBall(m_SmashedBall);

            //On peut smasher la balle
            if (bCanSmash)
            {
                //On va calculer le chemin que va emprunter la balle
                Vector2 v2BarBallDistance = m_v2SmahBallIniPos - m_Round2.m_v2Position;

                //Orientations de la balle selon la barre
                if (v2BarBallDistance.X < 0.0f)
                {
                    v2BarBallDistance.X = -0.707107f;
                }
                else
                {
                    v2BarBallDistance.X = 0.707107f;
                }
                v2BarBallDistance.Y = 0.707107f;

                m_v2SmahBallFinPos = m_Round2.m_v2Position;
                m_v2SmahBallFinPos += v2BarBallDistance * (0.15f + m_SmashedBall.GetRadius());

                m_SmashedBall.TakeControl(this);
                // Collision forms sleep while the ball is held, so the parked ball does not bounce
                // off the bar.
                m_Round2.SetAwake(false);
                m_Round1.SetAwake(false);
                m_Rec.SetAwake(false);

                //Lorsque le joueur est face à la mauvaise direction, la tangeon s'inverse
                if (m_eHeroTeam == Team.Team_Left && v2BarBallDistance.X < 0.0f)
                {
                    m_Renderable.SetTextureRightToLeft();
                    m_RenderableShadow.SetTextureRightToLeft();
                }
                else if (m_eHeroTeam == Team.Team_Right && v2BarBallDistance.X > 0.0f)
                {
                    m_Renderable.SetTextureLeftToRight();
                    m_RenderableShadow.SetTextureLeftToRight();
                }
            }

            //Le joueur tape dans le vide
            else
            {
                m_SmashedBall = null;
            }
        }

        public override float GetRadius()
        {
            return 0.350f;
        }

        public override float GetHeight()
        {
            return BAR_HEIGHT;
        }

        protected override void ApplyCollision(CCollisionList a_ColList, CTimeManager a_Time, bool a_bDynamic)
        {
            base.ApplyCollision(a_ColList, a_Time, a_bDynamic);

            // Only contacts on the bottom circle (m_Round1) push the hero. The top circle and the
            // rectangle contacts are left to the base class and ball handling.
            CCollisionList pColList = a_ColList;
            foreach (CCollision2D ICol in pColList)
            {
                CCollision2D pCol = (CCollision2D)ICol;
                CCollisionParameters pColParam;
                pCol.ComputeCollisionParameters(out pColParam);
                CCollisionParameters2D pColParam2D = (CCollisionParameters2D)pColParam;

                bool bPlayerIsFirst;
                IForm pFormOther;
                if (pCol.GetFormFirst().GetOwner() == this)
                {
                    bPlayerIsFirst = pCol.GetFormFirst() == m_Round1;
                    pFormOther = pCol.GetFormSecond();
                }
                else
                {
                    bPlayerIsFirst = pCol.GetFormSecond() == m_Round1;
                    pFormOther = pCol.GetFormFirst();
                }

                //Il y a collision avec la ronde d'en bas de la barre
                if (bPlayerIsFirst)
                {
                    //On se recale à la sortie d'un rectangle ou d'une ligne
                    if (pFormOther is CRectangle || pFormOther is CLine)
                    {
                        // The hero is pushed out along the normal by the penetration depth.
                        Vector2 v2DeltaPos = pColParam2D.m_v2Normal * pColParam2D.m_fInterpenetration;
                        m_v2Position += v2DeltaPos;
                        Vector2 v2DeltaNorm = v2DeltaPos;
                        v2DeltaNorm.Normalize();

                        //Je recale le jumpNumber
                        if (pFormOther == CGame.m_BottomCollisionForm)
                        {
                            m_i32JumpNumber = 0;
                            if (m_v2Velocity.Y < VERTICAL_SPEED_FOR_GROUND_CONTACT_FX)
                            {
                                LaunchGroundContactEffect();
                            }
                        }

                        // Only the velocity part going into the surface is removed; sliding along
                        // it and moving away are kept.
                        float fVreflect = Vector2.Dot(m_v2Velocity, v2DeltaNorm);
                        if (fVreflect < 0.0f)
                        {
                            m_v2Velocity -= v2DeltaNorm * fVreflect;
                        }
                    }
                }
            }
        }

        protected override void ManagePowerGauge(CTimeManager a_Time)
        {
            base.ManagePowerGauge(a_Time);

            //Utilisation du pouvoir
            if (m_bPowerLaunched == false && CanUsePower() == true && GetActionButtonPressed() == true)
            {
                ComputeSmashedBall();
                // A failed grab still starts the smash timer and the slow motion, so a miss plays
                // the same swing.
                bool bSuccess = m_SmashedBall != null;
                UsePower(bSuccess);
                m_bSmashing = true;
                m_fSmashTimer = 0.0f;

                //On ralentit le temps pendant la préparation du smash
                CGame.SetTimeScale(0.2f);
                
                if (bSuccess)
                {
                    m_eState = EHeroState.PowerSuccess;
                    if (CGame.IsLocalGamer((int)m_ui32HeroIndex))
                    {
                        CNetworkManager pNet = CNetworkManager.GetInstance();
                        // The client stamps its ball-grab time in server time by adding the
                        // average client–server offset, so the two sides can compare who grabbed
                        // first.
                        if (!pNet.IsWorking() || CGame.IsServer() == true)
                        {
                            pNet.SetDateBallControl(DateTime.Now.Ticks);
                        }
                        else
                        {
                            pNet.SetDateBallControl((DateTime.Now + System.TimeSpan.FromMilliseconds(pNet.GetAverageDeltaTimeClientServer())).Ticks);
                        }
                        pNet.SetWantBall(true);
                        pNet.SetBallControllerIndex((int)m_ui32HeroIndex);
                    }
                }
                else
                {
                    m_eState = EHeroState.PowerFail;
                }
            }

            //Mise à jour des animations du joueur
            if (m_bSmashing == false)
            {
                m_bComputePosition = true;
                m_bManageCollision = true;

                if (m_eHeroTeam == Team.Team_Left)
                {
                    m_Renderable.SetTextureLeftToRight();
                }
                else
                {
                    m_Renderable.SetTextureRightToLeft();
                }
                m_eState = (EHeroState.Static);
            }

            //Suppression de certaines opérations du à l'action du pouvoir
            else
            {
                // While smashing, normal movement and collision are turned off; UpdateSmash drives
                // the bar instead.
                m_bComputePosition = false;
                m_bManageCollision = false;

                //Mise à jour du smash
                UpdateSmash(a_Time);
            }
        }

        protected override void CreateAnimations()
        {
            base.CreateAnimations();

            //Récupère le bundle des animations du joueur
            CContentManager pCM = CGame.m_ContentManager;

            //Identifiant de l'animation dans le tableau
            int i32AnimIndex;

            //Taille de l'animation sur l'axe X
            float fSizeX;

            //Animation par défaut (état statique)
            i32AnimIndex = 0;
            fSizeX = 1.0f;
            m_apAnimations[i32AnimIndex] = new CTextureAnimation();
            // Animation slots are fixed indices shared with the base class; the order in which
            // they are filled here does not matter.
            m_apAnimations[i32AnimIndex].CreateAnimation(
                        pCM.GetGenericAnimation(EHero.HERO_BAR, EHeroAnim.Static), 25,
                        fSizeX, 5);

            //Animation de saut
            i32AnimIndex = 1;
            fSizeX = 0.70f;
            m_apAnimations[i32AnimIndex] = new CTextureAnimation();
            m_apAnimations[i32AnimIndex].CreateAnimation(
                        pCM.GetGenericAnimation(EHero.HERO_BAR, EHeroAnim.Jump), 16,
                        fSizeX, 4);

            //Animation de saut statique
            i32AnimIndex = 4;
            fSizeX = 0.4f;
            m_apAnimations[i32AnimIndex] = new CTextureAnimation();
            m_apAnimations[i32AnimIndex].CreateAnimation(
                        pCM.GetGenericAnimation(EHero.HERO_BAR, EHeroAnim.Jump_Static), 7,
                        fSizeX, 3);

            //Animation d'atterrisage
            i32AnimIndex = 5;
            fSizeX = 0.50f;
            m_apAnimations[i32AnimIndex] = new CTextureAnimation();
            m_apAnimations[i32AnimIndex].CreateAnimation(
                        pCM.GetGenericAnimation(EHero.HERO_BAR, EHeroAnim.Land), 11,
                        fSizeX, 4);

            //Animation en mouvement
            i32AnimIndex = 3;
            fSizeX = 0.3f;
            m_apAnimations[i32AnimIndex] = new CTextureAnimation();
            m_apAnimations[i32AnimIndex].CreateAnimation(
                        pCM.GetGenericAnimation(EHero.HERO_BAR, EHeroAnim.Move), 25,
                        fSizeX, 5);

            //Animation d'utilisation du pouvoir
            i32AnimIndex = 2;
            fSizeX = 0.3f;
            m_apAnimations[i32AnimIndex] = new CTextureAnimation();
            m_apAnimations[i32AnimIndex].CreateAnimation(
                        pCM.GetGenericAnimation(EHero.HERO_BAR, EHeroAnim.UsePower), 15,
                        fSizeX, 4);
            
            //Animation statufiee
            i32AnimIndex = 11;
            fSizeX = 1.0f;
            m_apAnimations[i32AnimIndex] = new CTextureAnimation();
            m_apAnimations[i32AnimIndex].CreateAnimation(
                        pCM.GetGenericAnimation(EHero.HERO_BAR, EHeroAnim.Stoned), 25,
                        fSizeX, 5);

            //Animation point gagné
            i32AnimIndex = 7;
            fSizeX = 1.0f;
            m_apAnimations[i32AnimIndex] = new CTextureAnimation();
            m_apAnimations[i32AnimIndex].CreateAnimation(
                        pCM.GetGenericAnimation(EHero.HERO_BAR, EHeroAnim.WinPoint), 25,
                        fSizeX, 5);

            //Animation point perdu
            i32AnimIndex = 8;
            fSizeX = 1.0f;
            m_apAnimations[i32AnimIndex] = new CTextureAnimation();
            m_apAnimations[i32AnimIndex].CreateAnimation(
                        pCM.GetGenericAnimation(EHero.HERO_BAR, EHeroAnim.LosePoint), 25,
                        fSizeX, 5);

            //Animation victoire
            i32AnimIndex = 9;
            fSizeX = 2.0f;
            m_apAnimations[i32AnimIndex] = new CTextureAnimation();
            m_apAnimations[i32AnimIndex].CreateAnimation(
                        pCM.GetGenericAnimation(EHero.HERO_BAR, EHeroAnim.Victory), 49,
                        fSizeX, 7);

            //Animation défaite
            i32AnimIndex = 10;
            fSizeX = 3.0f;
            m_apAnimations[i32AnimIndex] = new CTextureAnimation();
            m_apAnimations[i32AnimIndex].CreateAnimation(
                        pCM.GetGenericAnimation(EHero.HERO_BAR, EHeroAnim.Defeat), 25,
                        fSizeX, 5);

            //Animation statique alternative
            i32AnimIndex = 12;
            fSizeX = 2.0f;
            m_apAnimations[i32AnimIndex] = new CTextureAnimation();
            m_apAnimations[i32AnimIndex].CreateAnimation(
                        pCM.GetGenericAnimation(EHero.HERO_BAR, EHeroAnim.Static_Alt), 49,
                        fSizeX, 7);
        }

        protected override int GetSoundName(EHeroSound a_eSound)
        {
            switch (a_eSound)
            {
                case EHeroSound.UsePowerSpecific:
                    // Sound ids are indices into the sound table.
                    return 36;
                
                case EHeroSound.UsePowerFail:
                    return 37;

                default:
                    return base.GetSoundName(a_eSound);
            }
        }

        public CBall GetSmashedBall()
        {
            return m_SmashedBall;
        }

        public override void UsePowerOnline(bool a_bSuccess)
        {
            if (a_bSuccess)
            {
                // The remote side's version of the grab: it takes the ball and sets slow motion
                // but computes no target point, so m_v2SmahBallFinPos keeps its previous value.
                m_SmashedBall = CGame.m_aBall[0];
                m_SmashedBall.TakeControl(this);
                Vector2 v2Pos = m_SmashedBall.GetPosition();
                m_v2SmahBallIniPos = v2Pos;

                //Orientation du joueur selon sa position
                Vector2 dir = m_v2SmahBallIniPos - m_Round2.m_v2Position;
                if ((Team.Team_Left == m_eHeroTeam) && (0.0f > dir.X))
                {
                    m_Renderable.SetTextureRightToLeft();
                    m_RenderableShadow.SetTextureRightToLeft();
                }
                else if ((Team.Team_Right == m_eHeroTeam) && (0.0f < dir.X))
                {
                    m_Renderable.SetTextureLeftToRight();
                    m_RenderableShadow.SetTextureLeftToRight();
                }

                CGame.SetTimeScale(0.2f);
            }

            base.UsePowerOnline(a_bSuccess);
        }

        public override void SetState(EHeroState a_eState)
        {
            if (m_eState != a_eState)
            {
                // Leaving any power state finishes the smash abruptly: time returns to normal,
                // movement comes back, and a held ball is let go with no new velocity.
                switch (m_eState)
                {
                    //Nettoyage d'un coup hasardeux sur les états de puissance
                    case EHeroState.UsePower:
                    case EHeroState.PowerSuccess:
                    case EHeroState.PowerFail:
                        if (m_eHeroTeam == Team.Team_Left)
                        {
                            m_Renderable.SetTextureLeftToRight();
                        }
                        else
                        {
                            m_Renderable.SetTextureRightToLeft();
                        }
                        CGame.SetTimeScale(1.0f);
                        m_bPowerLaunched = false;
                        m_bComputePosition = true;
                        m_bManageCollision = true;
                        if (m_SmashedBall != null)
                        {
                            m_SmashedBall.ReleaseControl(this);
                            m_SmashedBall.SetLaunched(true);
                            m_SmashedBall.ActivateSpeedParticles();
                            m_SmashedBall = null;
                            GetSound(EHeroSound.UsePowerSpecific).Play();
                            CGame.StartQuakeCamera();
                        }
                        break;
                }

                //Action à réaliser sur l'état courant
                switch (a_eState)
                {
                    // Entering a power state, for example from the network, replays the grab
                    // locally and freezes normal movement.
                    case EHeroState.PowerSuccess:
                        UsePowerOnline(true);
                        m_bComputePosition = false;
                        m_bManageCollision = false;
                        break;
                    case EHeroState.PowerFail:
                        UsePowerOnline(false);
                        m_bComputePosition = false;
                        m_bManageCollision = false;
                        break;
                }
            }
            base.SetState(a_eState);
        }
    }
}
