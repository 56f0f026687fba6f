/*
 * Keeps one shared profile and a high-score table in memory, and persists them as
 * one-value-per-line text files in a storage container. LoadforPlayer resets the profile and, for
 * a signed-in player, opens the storage device selector. Its asynchronous callback loads high
 * scores, then the profile, and marks loading finished whether or not a device was chosen. Loading
 * reads fields in the order saving writes them, so the two must change together. Every read and
 * write swallows its own exceptions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System.IO;


namespace MadVolley
{
    public class CSaveManager
    {
        /// <summary>
        /// Default entry names used by ResetHighScore. There are five, matching the % 5 there.
        /// </summary>
        public static string[] astrNames = { "Zorbo", "Plix", "Mungo", "Tazz", "Quib" };
        /// <summary>
        /// Row index into the score and name tables, and the value the pause menu's Restart passes
        /// to rebuild a mini-game. Number is the row count.
        /// </summary>
        public enum EMiniGame
        {
            Target,
            Missile,
            Stamina,
            Arkanoid,
            Basket,
            Number
        }
        /// <summary>
        /// Number of entries kept per mini-game, and the column count of both tables.
        /// </summary>
        public const int MINI_GAME_NB_SCORES = 5;

        static CSaveManager m_Instance = null;
        const string m_szGameName = "PowaVolley";
        const string m_szFileName = "PowaVolleyProfile";
        const string m_szFileHighScore = "PowaVolleyHighScore";

        /// <summary>
        /// The chosen storage device. It is null until the selector callback supplies one, and
        /// LoadforPlayer resets it to null on each reload; while it is null both Save methods
        /// return early.
        /// </summary>
        StorageDevice m_Device;
        public uint m_ui32GameNb;
        public uint m_ui32VictoryNb;
        public uint m_ui32DefeatNb;
        public uint m_ui32PointWonNb;
        public uint m_ui32StoryNb;
        public uint m_ui32TournamentNb;

        /// <summary>
        /// Player index the loaded data belongs to, or -1 for none. Because no PlayerIndex value
        /// casts to -1, the next LoadforPlayer then reloads.
        /// </summary>
        public int m_CurrentPlayerIndex;
        /// <summary>
        /// ResetProfile sets this to false, and the selector callback sets it to true when it
        /// finishes, so callers can wait on it while the asynchronous load runs.
        /// </summary>
        public bool m_bProfileLoaded;

        public float m_fVolumeMusic = 0.7f;
        public float m_fVolumeEffect = 0.8f;
        public bool m_bVibration = true;


        public bool[] m_abStoryFinished = new bool[8];
        /// <summary>
        /// Rows follow EMiniGame order, with five columns each. These defaults hold until a
        /// high-score file is read; ResetHighScore does not touch them.
        /// </summary>
        public uint[,] m_aaui32MiniGameScore =  {{112, 78, 55, 32, 15},
                                                {145, 98, 71, 52, 28},
                                                {46,  31, 22, 13,  8},
                                                {140, 95, 58, 33, 15},
                                                {61,  39, 24, 16, 10}};

        /// <summary>
        /// Entry names parallel to the score table, indexed the same way.
        /// </summary>
        public string[,] m_aaui32MiniGameName = new string[(int)EMiniGame.Number, MINI_GAME_NB_SCORES];

        private CSaveManager()
        {
            // Only names are reset here; the score table keeps its initializer values.
            ResetHighScore();
            ResetProfile();
        }

        public void ResetHighScore()
        {
            
            for (int i = 0; i < (int)EMiniGame.Number; ++i)
            {
                for (int j = 0; j < MINI_GAME_NB_SCORES; j++)
                {
                    // Rotates the names per row: entry (i, j) takes name (i + j) % 5. Row 0
                    // therefore starts with the first name and row 1 with the second, and row 4,
                    // column 1 wraps to name 0.
                    m_aaui32MiniGameName[i, j] = astrNames[(i + j) % 5];
                }
            }
        }

        public void ResetProfile()
        {
            m_fVolumeMusic = 0.7f;
            m_fVolumeEffect = 0.8f;
            m_bVibration = true;
            m_ui32GameNb = 0;
            m_ui32VictoryNb = 0;
            m_ui32DefeatNb = 0;
            m_ui32PointWonNb = 0;

            m_ui32StoryNb = 0;
            m_ui32TournamentNb = 0;

            for (int i = 0; i < 8; ++i)
                m_abStoryFinished[i] = false;

            // Marks loading as pending until a selector callback sets it again.
            m_bProfileLoaded = false;
        }

        public static CSaveManager GetInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = new CSaveManager();
                // -1 guarantees that the first LoadforPlayer call loads. The flag is set to true
                // because the constructor's ResetProfile left it false.
                m_Instance.m_CurrentPlayerIndex = -1;
                m_Instance.m_bProfileLoaded = true;
            }
            return m_Instance;
        }

        public void LoadforPlayer(bool a_bForce)
        {
            PlayerIndex playerIndex = CProfileManager.GetPlayerIndex(0);
            // Reloads only when forced or when profile slot 0 now maps to a different player
            // index.
            if (a_bForce || (int)playerIndex != m_CurrentPlayerIndex)
            {
                // The device is dropped first, so no save can reach the previous player's storage
                // while the new selection is pending.
                m_Device = null;
                m_CurrentPlayerIndex = (int)playerIndex;
                this.ResetProfile();

                // The selector opens only for a signed-in player while the Guide is not already
                // showing. Otherwise the index goes back to -1 so a later call retries, and
                // m_bProfileLoaded stays false from ResetProfile.
                if (CProfileManager.GetPlayerSignedInIndex((PlayerIndex)m_CurrentPlayerIndex) != -1 && Guide.IsVisible == false)
                {
                    Guide.BeginShowStorageDeviceSelector((PlayerIndex)m_CurrentPlayerIndex, new AsyncCallback(StorageDeviceSelectorCallback), null);
                }
                else
                {
                    m_Instance.m_CurrentPlayerIndex = -1;
                }
            }
        }

        /// <summary>
        /// Static callback, so it works through m_Instance rather than this.
        /// </summary>
        public static void StorageDeviceSelectorCallback(IAsyncResult a_Result)
        {
            if (a_Result != null && a_Result.IsCompleted)
            {
                m_Instance.m_Device = Guide.EndShowStorageDeviceSelector(a_Result);
                // High scores load before the profile, and only from a connected device.
                if (m_Instance.m_Device != null && m_Instance.m_Device.IsConnected)
                {
                    m_Instance.LoadHighScore();
                    m_Instance.LoadProfile();
                }
            }
            // Set even when the selector was cancelled or the device is not connected, so waiting
            // code proceeds with the reset defaults.
            m_Instance.m_bProfileLoaded = true;
        }

        public void SaveProfile()
        {
            // Nothing is written unless the player is signed in and a device was chosen.
            if (CProfileManager.GetPlayerSignedInIndex((PlayerIndex)m_CurrentPlayerIndex) == -1 || m_Device == null)
                return;

            // Any failure while opening or writing is swallowed. A write cut short leaves a
            // partial file that LoadProfile reads as far as it goes.
            try
            {
                // Open a storage container.
                using (StorageContainer container = m_Device.OpenContainer(m_szGameName))
                {
                    // Each player name gets its own profile file inside the shared container.
                    string filename = string.Format("{0}{1}", m_szFileName, CProfileManager.GetPlayerName(0));
                    // Create the file.
                    string filepath = Path.Combine(container.Path, filename);
                    // The old file is deleted before being recreated.
                    if (File.Exists(filepath))
                        File.Delete(filepath);
                    using (StreamWriter writer = File.CreateText(filepath))
                    {
                        // Volumes are stored as whole tenths, truncated: 0.85 becomes 8 and loads
                        // back as 0.8.
                        writer.WriteLine((int)(m_fVolumeMusic * 10));
                        writer.WriteLine((int)(m_fVolumeEffect * 10));
                        writer.WriteLine(m_bVibration);
                        writer.WriteLine(m_ui32GameNb);
                        writer.WriteLine(m_ui32VictoryNb);
                        writer.WriteLine(m_ui32DefeatNb);
                        writer.WriteLine(m_ui32PointWonNb);

                        writer.WriteLine(m_ui32StoryNb);
                        writer.WriteLine(m_ui32TournamentNb);

                        for (int i = 0; i < 8; ++i)
                            writer.WriteLine(m_abStoryFinished[i]);

                        // The language is written last, as an int.
                        int iLanguage = (int)CGame.m_eLanguage;
                        writer.WriteLine(iLanguage);
                    }
                }
            }catch
            {
            }
        }

        /// <summary>
        /// Reads lines in the order SaveProfile writes them and pushes options and language into
        /// the game as it goes. A malformed line throws and stops the read, leaving later fields
        /// unchanged. A missing line reads as null, which Convert turns into 0 or false.
        /// </summary>
        public void LoadProfile()
        {
            try
            {
                // Open the storage container.
                using (StorageContainer container = m_Device.OpenContainer(m_szGameName))
                {
                    // The file name uses the name of profile slot 0, as SaveProfile does.
                    string filename = string.Format("{0}{1}", m_szFileName, CProfileManager.GetPlayerName(0));
                    // Check for the file.
                    string filepath = Path.Combine(container.Path, filename);
                    if (File.Exists(filepath))
                    {
                        // Read the file.
                        FileStream stream = File.OpenRead(filepath);
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string s = reader.ReadLine();
                            // Stored tenths are scaled back: 7 becomes 0.7.
                            m_fVolumeMusic = (float)Convert.ToUInt32(s) * 0.1f;
                            CGame.m_GameMgr.GetGameOptions().SetVolumeMusic(m_fVolumeMusic);

                            s = reader.ReadLine();
                            m_fVolumeEffect = (float)Convert.ToUInt32(s) * 0.1f;
                            CGame.m_GameMgr.GetGameOptions().SetVolumeEffect(m_fVolumeEffect);

                            s = reader.ReadLine();
                            m_bVibration = Convert.ToBoolean(s);
                            CGame.m_GameMgr.GetGameOptions().SetVibration(m_bVibration);

                            s = reader.ReadLine();
                            m_ui32GameNb = Convert.ToUInt32(s);

                            s = reader.ReadLine();
                            m_ui32VictoryNb = Convert.ToUInt32(s);

                            s = reader.ReadLine();
                            m_ui32DefeatNb = Convert.ToUInt32(s);

                            s = reader.ReadLine();
                            m_ui32PointWonNb = Convert.ToUInt32(s);

                            s = reader.ReadLine();
                            m_ui32StoryNb = Convert.ToUInt32(s);

                            s = reader.ReadLine();
                            m_ui32TournamentNb = Convert.ToUInt32(s);

                            for (int i = 0; i < 8; ++i)
                            {
                                s = reader.ReadLine();
                                m_abStoryFinished[i] = Convert.ToBoolean(s);
                            }

                            s = reader.ReadLine();
                            int iLanguage = Convert.ToInt32(s);
                            // The stored int is cast straight to ELocLanguage before the state
                            // machine is notified.
                            CGame.m_eLanguage = (ELocLanguage)iLanguage;
                            CGame.m_StateMachine.NotifyLanguageChanged();
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Needs only a device, not a signed-in player. The file name is the same for every player,
        /// and CreateText overwrites it.
        /// </summary>
        public void SaveHighScore()
        {
            if (m_Device == null)
                return;

            try
            {
                // Open a storage container.
                using (StorageContainer container = m_Device.OpenContainer(m_szGameName))
                {
                    // Create the file.
                    string filepath = Path.Combine(container.Path, m_szFileHighScore);
                    using (StreamWriter writer = File.CreateText(filepath))
                    {
                        // Writes 5 × 5 pairs, score then name, row by row: 50 lines in all.
                        for (int i = 0; i < (int)EMiniGame.Number; ++i)
                            for (int j = 0; j < MINI_GAME_NB_SCORES; ++j)
                            {
                                writer.WriteLine(m_aaui32MiniGameScore[i, j]);
                                writer.WriteLine(m_aaui32MiniGameName[i, j]);
                            }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads back the same 50 lines in the same order. A malformed score stops the read with
        /// earlier entries already replaced, and a missing line gives a score of 0 and a null name.
        /// </summary>
        public void LoadHighScore()
        {
            try
            {
                // Open the storage container.
                using (StorageContainer container = m_Device.OpenContainer(m_szGameName))
                {
                    // Check for the file.
                    string filepath = Path.Combine(container.Path, m_szFileHighScore);
                    if (File.Exists(filepath))
                    {
                        // Read the file.
                        FileStream stream = File.OpenRead(filepath);
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string s;
                            for (int i = 0; i < (int)EMiniGame.Number; ++i)
                                for (int j = 0; j < MINI_GAME_NB_SCORES; ++j)
                                {
                                    s = reader.ReadLine();
                                    m_aaui32MiniGameScore[i, j] = Convert.ToUInt32(s);

                                    s = reader.ReadLine();
                                    m_aaui32MiniGameName[i, j] = Convert.ToString(s);
                                }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Copies the current game options into the profile, then saves it at once.
        /// </summary>
        public void UpdateOptions()
        {
            m_fVolumeMusic = CGame.m_GameMgr.GetGameOptions().GetVolumeMusic();
            m_fVolumeEffect = CGame.m_GameMgr.GetGameOptions().GetVolumeEffect();
            m_bVibration = CGame.m_GameMgr.GetGameOptions().IsVibration();

            SaveProfile();
        }

        /// <summary>
        /// Game, story and tournament counters save immediately. The victory, defeat and point
        /// counters below change memory only, and are written by the next SaveProfile.
        /// </summary>
        public void IncrementGame()
        {
            m_ui32GameNb++;

            SaveProfile();
        }

        public void IncrementVictory()
        {
            m_ui32VictoryNb++;
        }

        public void IncrementDefeat()
        {
            m_ui32DefeatNb++;
        }

        public void IncrementPointWon(uint a_ui32Point)
        {
            // Adds the points to the running total rather than counting one.
            m_ui32PointWonNb += a_ui32Point;
        }

        public void IncrementStory(EHero a_eHero)
        {
            m_ui32StoryNb++;
            // Marks the hero's slot in the eight-entry array, indexed by the EHero value cast to
            // int.
            m_abStoryFinished[(int)a_eHero] = true;

            SaveProfile();
        }

        public bool GetStoryFinished(EHero a_eHero) 
        { 
            return m_abStoryFinished[(int)a_eHero]; 
        }

        public int GetNbStoryFinished()
        { 
            // Counts the true entries among the eight story slots.
            int iNb = 0;
            for (int i = 0; i < 8; ++i)
            {
                if (m_abStoryFinished[i])
                    ++iNb;
            }
            return iNb;
        }

        public void IncrementTournament()
        {
            m_ui32TournamentNb++;

            SaveProfile();
        }
    }
}
