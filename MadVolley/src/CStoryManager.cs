using System.Collections.Generic;
using SoulEngine.Tools;

namespace MadVolley
{
    /// <summary>
    /// Story mode: the human's hero meets NB_HERO_TO_KILL other heroes one after the other. The
    /// opponents are drawn at random, without repeat, among the eight heroes other than the
    /// story hero. Each SearchNewHero hands out the next one, and InitializeRetry makes the next
    /// SearchNewHero hand out the same one again after a lost match.
    /// </summary>
    public class CStoryManager
    {
        public const uint NB_HERO_TO_KILL = 5;

        /// <summary>
        /// CNormalMode reads field index 4 as a random field, drawn again for every match.
        /// </summary>
        protected const uint FIELD_INDEX_RANDOM = 4;

        public CStoryManager()
        {
            // Only CRandom is used here: CGame.m_GameMgr does not exist yet while the game
            // manager that owns this object is being built.
            m_eStoryHero = EHero.HERO_BLOBBY;
            DrawOpponents();
        }

        /// <summary>
        /// Starts a new story: a new set of opponents, none of them met yet.
        /// </summary>
        public void InitializeStory()
        {
            DrawOpponents();
        }

        /// <summary>
        /// Settings shared by every story match: one human against one AI, one set of 15
        /// points, a random field for each match, no turbo. The difficulty is only a default,
        /// since CAIPlayer chooses the level from GetNbHeroToKill at each touch in story mode.
        /// </summary>
        public void InitializeGame()
        {
            CGameConfig GameConfig = CGame.m_GameMgr.GetGameConfig();

            GameConfig.SetSetNb(1);
            GameConfig.SetPointNb(15);
            GameConfig.SetFieldIndex(FIELD_INDEX_RANDOM);
            GameConfig.SetDifficultyIndex(1);
            GameConfig.SetTurbo(false);
            GameConfig.SetModeIndex(0);
        }

        /// <summary>
        /// After a lost match: the opponent just met is handed out again by the next
        /// SearchNewHero, and the counts go back to what they were before it.
        /// </summary>
        public void InitializeRetry()
        {
            if (m_ui32OpponentIndex > 0)
            {
                m_ui32OpponentIndex--;
            }
        }

        /// <summary>
        /// True once the last opponent has been handed out, that is during the last match and
        /// after it. CMenuStateGameOver goes to the story end only if that match was won too.
        /// </summary>
        public bool IsStoryEnded()
        {
            return m_ui32OpponentIndex >= NB_HERO_TO_KILL;
        }

        /// <summary>
        /// Hands out the opponent of the coming match (AI slot 1, through
        /// CGame.InitializeHeroIndexes) and counts it as met. Past the last opponent it keeps
        /// handing out the last one.
        /// </summary>
        public EHero SearchNewHero()
        {
            if (m_ui32OpponentIndex >= NB_HERO_TO_KILL)
            {
                return m_aeOpponent[NB_HERO_TO_KILL - 1];
            }

            EHero eHero = m_aeOpponent[m_ui32OpponentIndex];
            m_ui32OpponentIndex++;

            return eHero;
        }

        /// <summary>
        /// Called when the hero is chosen; the opponents are drawn again without that hero, so
        /// the story starts over.
        /// </summary>
        public void SetStoryHero(EHero a_eHero)
        {
            m_eStoryHero = a_eHero;
            DrawOpponents();
        }

        /// <summary>
        /// Opponents still to meet after the current one: 4 during the first match, 0 during
        /// the last. CNormalMode shows "(5 - this) / 5" as the match number, and CAIPlayer
        /// plays harder as it falls.
        /// </summary>
        public uint GetNbHeroToKill()
        {
            if (m_ui32OpponentIndex >= NB_HERO_TO_KILL)
            {
                return 0;
            }

            return NB_HERO_TO_KILL - m_ui32OpponentIndex;
        }

        /// <summary>
        /// HERO_CLASSIC lies past NUMBER_OF_HERO, so it is never drawn. Seven heroes remain for
        /// five opponents.
        /// </summary>
        protected void DrawOpponents()
        {
            List<EHero> lHeroAvailable = new List<EHero>();

            for (int i = 0; i < (int)EHero.NUMBER_OF_HERO; ++i)
            {
                if ((EHero)i != m_eStoryHero)
                {
                    lHeroAvailable.Add((EHero)i);
                }
            }

            for (uint i = 0; i < NB_HERO_TO_KILL; ++i)
            {
                int iHeroIndex = CRandom.GetRandomInt(lHeroAvailable.Count);
                m_aeOpponent[i] = lHeroAvailable[iHeroIndex];
                lHeroAvailable.RemoveAt(iHeroIndex);
            }

            m_ui32OpponentIndex = 0;
        }

        protected EHero m_eStoryHero;
        /// <summary>
        /// Number of opponents handed out so far; the next SearchNewHero returns
        /// m_aeOpponent[m_ui32OpponentIndex].
        /// </summary>
        protected uint m_ui32OpponentIndex;
        protected EHero[] m_aeOpponent = new EHero[NB_HERO_TO_KILL];
    }
}
