/*
 * Runs the rules of a volleyball rally. Heroes report ball contacts through InformBallCollision,
 * which counts consecutive touches per hero and per team and ends the point on a fourth team
 * touch. SetTeamLosePoint records statistics, plays the point sound and starts a 1.5 second
 * end-of-point timer. Update counts that timer down, fades out near its end when the mode asks for
 * it, and then calls ValidateEndOfPoint to move the serve or add a point before the field is
 * reinitialised. Update also writes the win or loss to the save data once when the mode reports
 * game over, and Start must run first because it creates the sounds played at the end of a point
 * and a match.
 */
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;
using SoulEngine.Services;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MadVolley
{
    public class CBVGameManager : CGameManager
    {
        public CBVGameManager(){}
        private static readonly CBVGameManager m_Instance = new CBVGameManager();

        /// <summary>
        /// Calls the base start first, then puts the rally fields back to their opening values and
        /// creates the three sound instances. SetTeamLosePoint and PlayEndOfMatchSound play those
        /// instances, so Start has to come before either of them.
        /// </summary>
        public override void Start()
        {
            base.Start();

		    m_eServingTeam = Team.Team_Left;
		    m_LastBallCollisionOwner = null;
		    // Team.Number as the last-collision team marks that no team has touched the ball yet,
		    // so the next touch by a hero on a side starts a fresh team run at 1.
		    m_eLastBallCollisionTeam = Team.Number;
		    m_iTeamBallTouch = 0;
		    m_iPlayerBallTouch = 0;
		    m_bBallTouchedThisFrame = false;
		    m_bGameOver = false;
		    m_fEndOfPointTimer = 0.0f;
		    m_bEndOfPointThisFrame = false;
		    m_bHeroLocked = false;

            m_SoundEndOfPoint = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.Point), null);
            m_SoundVictory= new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.Victory), null);
            m_SoundDefeat = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.Defait), null);
        }

        /// <summary>
        /// Clears the same rally state as Start without calling the base class or recreating
        /// sounds. The end-of-point-this-frame flag, the statistics and the tournament data are
        /// left as they are.
        /// </summary>
        public void ResetGame()
        {
		    m_eServingTeam = Team.Team_Left;
		    m_LastBallCollisionOwner = null;
		    m_eLastBallCollisionTeam = Team.Number;
		    m_iTeamBallTouch = 0;
		    m_iPlayerBallTouch = 0;
		    m_bBallTouchedThisFrame = false;
		    m_bGameOver = false;
		    m_fEndOfPointTimer = 0.0f;
		    m_bHeroLocked = false;
        }

        /// <summary>
        /// Per-frame step. It clears the one-frame end-of-point flag, advances any running
        /// end-of-point timer and, once the mode reports game over, records the result in the save
        /// data a single time.
        /// </summary>
        public override void Update(CTimeManager a_Time)
        {
            base.Update(a_Time);

		    // The flag lasts one frame only; InformBallCollision or SetEndOfPointThisFrame can
		    // raise it again after this reset.
		    m_bEndOfPointThisFrame = false;

		    if(m_fEndOfPointTimer > 0.0f)
		    {
			    // The value from before the subtraction is kept so the fade fires only on the
			    // frame the timer crosses 0.1 seconds. For example, 0.12 minus a 0.033 step gives
			    // 0.087, which triggers the fade exactly once.
			    float fEOPTemp = m_fEndOfPointTimer;

			    m_fEndOfPointTimer -= a_Time.m_fRealDeltaTime;

                if (CGame.m_CurrentGameMode.NeedEndOfPointFade())
                {
                    if (fEOPTemp > 0.1f && m_fEndOfPointTimer <= 0.1f)
                    {
                        CGame.LaunchFadeOut();
                    }
                }
                

			    // Clamping to exactly zero matters because InformBallCollision accepts touches
			    // only while the timer equals 0.0f; a small negative remainder would block every
			    // later touch.
			    if(m_fEndOfPointTimer <= 0.0f)
			    {
				    m_fEndOfPointTimer = 0.0f;

				    // Runs once per point, on the frame the timer reaches zero.
				    ValidateEndOfPoint();
			    }
		    }

            if (CGame.m_CurrentGameMode.IsGameOver())
            {
                if (!m_bGameOver)
                {
                    // Set before saving so the victory, defeat and game counters are written once
                    // per game rather than on every frame the mode stays over; ResetGame clears it
                    // again.
                    m_bGameOver = true;

                    for (uint i = 0; i < (uint)CGame.m_lHero.Count; ++i)
                    {
                        CHero Hero = CGame.m_lHero[(int)i];

                        // Outside tournament mode only hero index 0 is considered. In tournament
                        // mode every human hero qualifies, but the break below still saves only
                        // the first one found.
                        bool bOnlyForHero0 = Hero.GetHeroIndex() == 0 || CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT;
                        
                        if (!Hero.GetIsAI() && bOnlyForHero0 && CGame.m_CurrentGameMode is CNormalMode)
                        {
                            CSaveManager saveMgr = CSaveManager.GetInstance();

                            // A win is counted when the hero's real team is the serving team at
                            // game over; ValidateEndOfPoint adds points only for the serving side.
                            if (Hero.GetRealTeam() == m_eServingTeam)
                            {
                                saveMgr.IncrementVictory();
                            }
                            else
                            {
                                saveMgr.IncrementDefeat();
                            }

                            // The point count is read with the loop index i, the hero's position
                            // in m_lHero.
                            saveMgr.IncrementPointWon(m_GameStats.m_ui32PointNb[i]);
                            saveMgr.IncrementGame();
                            break;
                        }      
                    }          
                }
            }
        }

        public override void Stop()
        {
            base.Stop();
        }

        public override void Pause()
        {
            base.Pause();
        }

        public override void Resume()
        {
            base.Resume();
        }

        /// <summary>
        /// Called when the ball hits an owner, and ignored entirely while an end-of-point timer
        /// runs. It updates the per-hero touch run, the per-team touch run and m_bIsFirstTouch,
        /// vibrates a human player's pad, and tells every hero who hit the ball. It ends the point
        /// when one team reaches four touches in a row.
        /// </summary>
        public void InformBallCollision(IOwner a_Owner)
        {
            if (m_fEndOfPointTimer == 0.0f)
            {
                if (a_Owner is CHero)
                {
                    CHero Hero = (CHero)a_Owner;

                    m_bBallTouchedThisFrame = true;

                    Team eHeroTeam = Hero.GetTeam();

                    // When the same hero touches again, the run grows by one. m_bIsFirstTouch is
                    // true here only if the count was 0 beforehand, as it is after ResetNbTouch.
                    if (a_Owner == m_LastBallCollisionOwner)
                    {
                        m_bIsFirstTouch = m_iPlayerBallTouch == 0;

                        m_iPlayerBallTouch++;
                    }
                    else
                    {
                        // For a different hero, m_bIsFirstTouch is tested against the previous
                        // hero's count before that count is replaced. It is therefore true only
                        // when no touch has been counted since the count was last cleared, such as
                        // the first touch after ValidateEndOfPoint.
                        m_bIsFirstTouch = m_iPlayerBallTouch == 0;

                        m_LastBallCollisionOwner = a_Owner;
                        m_iPlayerBallTouch = 1;
                    }

                    // A hero whose GetTeam returns a side extends or restarts that side's run. A
                    // run that switches sides restarts at 1, so left, left, right gives 1, 2, then
                    // 1.
                    if (eHeroTeam != Team.Number)
                    {
                        if (eHeroTeam == m_eLastBallCollisionTeam)
                        {
                            m_iTeamBallTouch++;
                        }
                        else
                        {
                            m_eLastBallCollisionTeam = eHeroTeam;
                            m_iTeamBallTouch = 1;
                        }
                    }
                    else
                    {
                        // For a hero reporting Team.Number, the team run is cleared only if the
                        // last touching team matches the hero's real team; otherwise the run is
                        // left as it is.
                        Team eRealTeam = Hero.GetRealTeam();

                        if (m_eLastBallCollisionTeam == eRealTeam)
                        {
                            m_iTeamBallTouch = 0;
                        }
                    }

                    // In tournament mode the vibration goes to profile slot 0's pad whatever the
                    // hero index. Otherwise only heroes played on this machine vibrate, each on
                    // its own mapped pad.
                    if (Hero.GetHeroController().GetControllerType() == EControllerType.CONTROLLER_TYPE_PLAYER)
                    {
                        if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
                        {
                            CYellowPages.GetServiceInput().LaunchVibration((int)CProfileManager.GetPlayerIndex(0), 0.0f, 1.0f, 0.2f);
                        }
                        else if (CGame.IsLocalGamer((int)Hero.GetHeroIndex()))
                        {
                            CYellowPages.GetServiceInput().LaunchVibration((int)CProfileManager.GetPlayerIndex((int)Hero.GetHeroIndex()), 0.0f, 1.0f, 0.2f);
                        }
                    }

                    foreach (CHero iHero in CGame.m_lHero)
                    {
                        iHero.InformBallHitBy(Hero);
                    }
                }

                // Checked even when the owner is not a hero. Exactly four consecutive touches by
                // one team, for example left touching 1, 2, 3, 4, ends the point against that
                // team. Only the machine where the ball controller index belongs to a local gamer
                // makes this call.
                if (m_iTeamBallTouch == 4)
                {
                    if (CGame.IsLocalGamer(CNetworkManager.GetInstance().GetBallControllerIndex()))
                    {
                        m_bEndOfPointThisFrame = true;
                        SetTeamLosePoint(null, m_eLastBallCollisionTeam);
                    }
                }
            }
        }

        /// <summary>
        /// Clears only the team run; the per-hero run and the last owner stay.
        /// </summary>
        public void ResetBallCollision()
        {
            m_iTeamBallTouch = 0;
        }

        /// <summary>
        /// Ends the current point with a_eTeam as the loser. In the basket mini-game, a call that
        /// passes a ball goes to that mode's BallHitGround instead, and nothing below runs.
        /// Otherwise it plays the point sound, starts the timer Update counts down, updates game
        /// and tournament statistics for the last toucher, stores the losing team and tells each
        /// hero whether its real team won.
        /// </summary>
        public void SetTeamLosePoint(CBall a_Ball, Team a_eTeam)
        {
            if (a_Ball != null && CGame.m_CurrentGameMode is CMiniGameBasket)
            {
                ((CMiniGameBasket)CGame.m_CurrentGameMode).BallHitGround(a_Ball);
            }
            else
            {
                m_SoundEndOfPoint.Play();
                
                m_fEndOfPointTimer = END_OF_POINT_DURATION;

                // Statistics need a last toucher. With no recorded owner, only the sound, the
                // timer and the hero notifications happen.
                if (m_LastBallCollisionOwner != null)
                {

                    // When the serving team did not lose, every human hero whose current team is
                    // the serving team gets a point in the game statistics, indexed by its hero
                    // index.
                    if (m_eServingTeam != a_eTeam)
                    {
                        for (int i = 0; i < CGame.m_lHero.Count; i++)
                        {
                            CHero iHero = CGame.m_lHero[i];

                            if (!iHero.GetIsAI() && (CGame.m_lHero[i].GetTeam() == m_eServingTeam))
                            {
                                m_GameStats.m_ui32PointNb[iHero.GetHeroIndex()]++;
                            }
                        }
                    }

                    // The last toucher earns a winning point when the losing team is not its own,
                    // plus an ace when m_bIsFirstTouch was set by its touch. If its own team lost,
                    // the touch counts as a fault. Tournament statistics mirror each counter only
                    // for human heroes.
                    if (a_eTeam != ((CHero)m_LastBallCollisionOwner).GetTeam())
                    {
                        m_GameStats.m_ui32WinPointNb[((CHero)m_LastBallCollisionOwner).GetHeroIndex()]++;

                        if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT && !((CHero)m_LastBallCollisionOwner).GetIsAI())
                        {
                            CGame.m_GameMgr.GetTournamentManager().GetStats().m_ui32WinPointNb[((CHero)m_LastBallCollisionOwner).GetHeroIndex()]++;
                        }
                        
                        if (m_bIsFirstTouch)
                        {
                            m_GameStats.m_ui32AceNb[((CHero)m_LastBallCollisionOwner).GetHeroIndex()]++;

                            if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT && !((CHero)m_LastBallCollisionOwner).GetIsAI())
                            {
                                CGame.m_GameMgr.GetTournamentManager().GetStats().m_ui32AceNb[((CHero)m_LastBallCollisionOwner).GetHeroIndex()]++;
                            }
                        }
                    }
                    else
                    {
                        m_GameStats.m_ui32FaultNb[((CHero)m_LastBallCollisionOwner).GetHeroIndex()]++;

                        if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT && !((CHero)m_LastBallCollisionOwner).GetIsAI())
                        {
                            CGame.m_GameMgr.GetTournamentManager().GetStats().m_ui32FaultNb[((CHero)m_LastBallCollisionOwner).GetHeroIndex()]++;
                        }
                    }
                }

                // Stored for ValidateEndOfPoint, which compares it with the serving team when the
                // timer expires.
                m_eLosingTeam = a_eTeam;

                foreach (CHero iHero in CGame.m_lHero)
                {
                    // Each hero receives true when its real team is not the losing team.
                    iHero.EndOfPoint(iHero.GetRealTeam() != m_eLosingTeam);
                }
            }
        }

        /// <summary>
        /// Applies side-out scoring. If the serving team lost the rally, the serve passes to the
        /// other side with no point; otherwise the serving team scores, so if left serves and right
        /// loses, left gains a point and serves again. The field is then reinitialised for the
        /// current server and all touch tracking is cleared.
        /// </summary>
        protected void ValidateEndOfPoint()
        {
            if (m_eServingTeam == m_eLosingTeam)
            {
                if (m_eServingTeam == Team.Team_Left)
                {
                    m_eServingTeam = Team.Team_Right;
                }
                else
                {
                    m_eServingTeam = Team.Team_Left;
                }
            }
            else
            {
                // Client instances skip AddPoint and leave the score to the non-client side.
                if (!CGame.IsClient())
                {
                    CGame.m_CurrentGameMode.AddPoint(m_eServingTeam);
                }
            }

            CGame.ReInit(m_eServingTeam);

            m_LastBallCollisionOwner = null;
            m_eLastBallCollisionTeam = Team.Number;
            m_iTeamBallTouch = 0;
            m_iPlayerBallTouch = 0;
        }


        
        public Team GetServingTeam()
        {
            return m_eServingTeam;
        }

        public void SetServingTeam(Team a_eTeam)
        {
            m_eServingTeam = a_eTeam;
        }

        public Team GetLosingTeam()
        {
            return m_eLosingTeam;
        }

        public void SetLosingTeam(Team a_eTeam)
        {
            m_eLosingTeam = a_eTeam;
        }

        public int GetTeamBallTouch()
        {
            return m_iTeamBallTouch;
        }

        public Team GetLastBallCollisionTeam()
        {
            return m_eLastBallCollisionTeam;
        }

        public bool IsBallTouchedThisFrame()
        {
            return m_bBallTouchedThisFrame;
        }

        public bool IsGameOver()
        {
            return m_bGameOver;
        }

        /// <summary>
        /// True during the whole window between SetTeamLosePoint and the frame on which Update
        /// clamps the timer to zero.
        /// </summary>
        public bool IsEndOfPoint()
        {
            return m_fEndOfPointTimer > 0.0f;
        }

        public bool IsEndOfPointThisFrame()
        {
            return m_bEndOfPointThisFrame;
        }

        public void SetEndOfPointThisFrame(bool a_Value)
        {
            m_bEndOfPointThisFrame = a_Value;
        }

        /// <summary>
        /// Heroes are locked during the end-of-point window even when no explicit lock is set.
        /// </summary>
        public bool IsHeroLocked()
        {
            return IsEndOfPoint() || m_bHeroLocked;
        }

        public void SetHeroLocked(bool a_bLocked)
        {
            m_bHeroLocked = a_bLocked;
        }

        public void SetBallTouchedThisFrame(bool a_bBallTouched)
        {
            m_bBallTouchedThisFrame = a_bBallTouched;
        }

        public CGameStats GetGameStats()
        {
            return m_GameStats;
        }

        public CGameConfig GetGameConfig()
        {
            return m_GameConfig;
        }

        public CGameOptions GetGameOptions()
        {
            return m_GameOptions;
        }

        public CStoryManager GetStoryManager()
        {
            return m_StoryMgr;
        }

        public CTournamentManager GetTournamentManager()
        {
            return m_TournamentMgr;
        }

        public IOwner GetLastBallCollisionOwner()
        {
            return m_LastBallCollisionOwner;
        }

        public float GetEndOfPointTimer()
        {
            return m_fEndOfPointTimer;
        }

        public void SetEndOfPointTimer(float a_fTimer)
        {
            m_fEndOfPointTimer = a_fTimer;
        }

        /// <summary>
        /// Clears both touch runs but keeps the last owner and team, so the next touch by the same
        /// hero counts as a first touch again.
        /// </summary>
        public void ResetNbTouch()
        {
            m_iPlayerBallTouch = 0;
            m_iTeamBallTouch = 0;
        }

        /// <summary>
        /// Always stops the field music, then picks a sound from the human side. Victory or defeat
        /// plays only when humans are on exactly one side; with humans on both sides, or on
        /// neither, no sound plays. Any real team other than Team_Left counts as the right side.
        /// </summary>
        public void PlayEndOfMatchSound(Team a_eWinnigTeam)
        {
            CGame.m_CurrentField.StopMusic();

            bool bHumanLeft = false;
            bool bHumanRight = false;

            for (uint i = 0; i < CGame.m_lHero.Count; ++i)
            {
                CHero Hero = CGame.m_lHero[(int)i];

                if (!Hero.GetIsAI())
                {
                    if (Hero.GetRealTeam() == Team.Team_Left)
                    {
                        bHumanLeft = true;
                    }
                    else
                    {
                        bHumanRight = true;
                    }
                }
            }

            if (bHumanLeft && !bHumanRight)
            {
                if (a_eWinnigTeam == Team.Team_Left)
                {
                    m_SoundVictory.Play();
                }
                else
                {
                    m_SoundDefeat.Play();
                }
            }
            else if (!bHumanLeft && bHumanRight)
            {
                if (a_eWinnigTeam == Team.Team_Left)
                {
                    m_SoundDefeat.Play();
                }
                else
                {
                    m_SoundVictory.Play();
                }
            }
        }

        /// <summary>
        /// Seconds the end-of-point timer runs; Update fades out during its last 0.1 seconds when
        /// the mode needs a fade.
        /// </summary>
        protected const float END_OF_POINT_DURATION = 1.5f;

        protected Team m_eServingTeam;
        protected IOwner m_LastBallCollisionOwner;//to use as a pointer with GameMgr
        /// <summary>
        /// Team of the current touch run, or Team.Number when no team has touched since the last
        /// reset.
        /// </summary>
        protected Team m_eLastBallCollisionTeam;
        protected bool m_bBallTouchedThisFrame;
        protected bool m_bGameOver;
        /// <summary>
        /// Consecutive touches by the same team; reaching 4 in InformBallCollision ends the point.
        /// </summary>
        protected int m_iTeamBallTouch;
        /// <summary>
        /// Consecutive touches by m_LastBallCollisionOwner.
        /// </summary>
        protected int m_iPlayerBallTouch;
        /// <summary>
        /// Set on each hero touch from m_iPlayerBallTouch before the count changes;
        /// SetTeamLosePoint reads it to award aces.
        /// </summary>
        protected bool m_bIsFirstTouch;
        /// <summary>
        /// Zero means play is live; a positive value means an end-of-point delay is running.
        /// </summary>
        protected float m_fEndOfPointTimer;
        protected bool m_bEndOfPointThisFrame;
        protected bool m_bHeroLocked;
        /// <summary>
        /// Written by SetTeamLosePoint and SetLosingTeam, and read by ValidateEndOfPoint.
        /// </summary>
        protected Team m_eLosingTeam;

        /// <summary>
        /// Per-game counters indexed by hero index, as SetTeamLosePoint writes them.
        /// </summary>
        protected CGameStats m_GameStats = new CGameStats();
        protected CGameConfig m_GameConfig = new CGameConfig();
        protected CGameOptions m_GameOptions = new CGameOptions();
        protected CStoryManager m_StoryMgr = new CStoryManager();
        protected CTournamentManager m_TournamentMgr = new CTournamentManager();

        protected CSoundInstance m_SoundEndOfPoint;
        protected CSoundInstance m_SoundVictory;
        protected CSoundInstance m_SoundDefeat;
    }
}
