using System;
using System.IO;
using System.Reflection;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using SoulEngine.Game;
using Xunit;

namespace MadVolley.Tests
{
    /// <summary>
    /// Xbox LIVE play (full version only) on the session stand-in, played with the keys:
    /// Start, Xbox Live, Create session and the lobby, or Join session and the server list.
    /// </summary>
    public class NetworkTests
    {
        private static readonly TimeSpan MENU_TIMEOUT = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan MATCH_TIMEOUT = TimeSpan.FromSeconds(60);

        /// <summary>
        /// A writer's stream that keeps the last packet emptied from it.
        /// </summary>
        private sealed class CPacketRecorder : MemoryStream
        {
            public byte[] m_abLastPacket = new byte[0];

            public override void SetLength(long a_lLength)
            {
                if (Length > 0)
                {
                    m_abLastPacket = ToArray();
                }
                base.SetLength(a_lLength);
            }
        }

        private sealed class CRecordingWriter : PacketWriter
        {
            public CRecordingWriter(CPacketRecorder a_Recorder)
            {
                OutStream = a_Recorder;
            }
        }

        private static CNetworkManager Network
        {
            get { return CNetworkManager.GetInstance(); }
        }

        private static void Expect(EMenuIndex a_eMenu, string a_strAfter)
        {
            Assert.True(GameHarness.RunUntilMenu(a_eMenu, MENU_TIMEOUT),
                        a_strAfter + " led to " + (EMenuIndex)GameHarness.GetMenuIndex() + ", not " + a_eMenu);
        }

        /// <summary>
        /// Start menu, Down to Xbox Live, Enter: the Xbox Live screen, on Create session.
        /// </summary>
        private static void OpenXBoxLive()
        {
            Expect(EMenuIndex.MENU_START, "the previous screen");
            GameHarness.PressKey(Keys.Down);
            GameHarness.PressKey(Keys.Enter);
            Expect(EMenuIndex.MENU_XBOX_LIVE, "Enter on the Start menu's second entry");
        }

        /// <summary>
        /// Runs a_Body with the Guide's message boxes, which the stand-in writes to the console,
        /// gathered into the string given to it.
        /// </summary>
        private static string MessagesDuring(Action a_Body)
        {
            TextWriter Console0 = Console.Out;
            StringWriter Messages = new StringWriter();
            Console.SetOut(Messages);
            try
            {
                a_Body();
            }
            finally
            {
                Console.SetOut(Console0);
            }
            return Messages.ToString();
        }

        /// <summary>
        /// Signed-in profile a_iIndex's gamertag as the lobby's player list shows it: 9 letters at
        /// most.
        /// </summary>
        private static string Name(int a_iIndex)
        {
            string strName = Gamer.SignedInGamers[a_iIndex].Gamertag;
            return strName.Length > 9 ? strName.Substring(0, 9) : strName;
        }

        /// <summary>
        /// The player list shown at the top right of the online screens.
        /// </summary>
        private static string LobbyList()
        {
            CText2D List = (CText2D)typeof(CMenuStateMachine).GetField("m_Text2DPlayerNumber", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.True(List.IsVisible());
            return List.GetText();
        }

        [Fact]
        public void ALobbyOfOneIsRefusedAndALobbyOfTwoPlaysAQuickMatchWhoseHostStateIsReadBack()
        {
            GameHarness.EnsureStarted();
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, MATCH_TIMEOUT), "Start menu not reached");

            uint ui32NbPlayers = 0;
            PlayerIndex[] aeProfile = null;
            GameHarness.Invoke(() =>
            {
                Guide.IsTrialMode = false;
                ui32NbPlayers = CGame.m_ui32NbPlayers;
                aeProfile = (PlayerIndex[])CProfileManager.m_aiProfile.Clone();
            });
            try
            {
                // One signed-in profile: a session of one, which the lobby lists and will not start.
                OpenXBoxLive();
                GameHarness.PressKey(Keys.Enter);
                Expect(EMenuIndex.MENU_ONLINE_GAME, "Create session");
                GameHarness.Invoke(() =>
                {
                    Assert.True(Network.IsWorking());
                    Assert.Equal(1, Network.GetPlayerNumber());
                    Assert.Equal(Gamer.SignedInGamers[0].Gamertag, Network.GetPlayerName(0));
                    Assert.Equal(Name(0), LobbyList());
                });
                string strMessages = MessagesDuring(() => GameHarness.PressKey(Keys.Enter));
                Assert.Contains(GameHarness.Invoke(() => CLocalization.GetLocText(ELocText.MessageNotEnoughPlayersMsg)), strMessages);
                GameHarness.RunFrames(10);
                Assert.Equal(EMenuIndex.MENU_ONLINE_GAME, (EMenuIndex)GameHarness.GetMenuIndex());

                // Back ends the session.
                GameHarness.PressKey(Keys.Escape);
                Expect(EMenuIndex.MENU_START, "Escape in the lobby");
                Assert.False(GameHarness.Invoke(() => Network.IsWorking()));

                // A second player signs in at the console: the next session holds both.
                GameHarness.Invoke(() =>
                {
                    if (Gamer.SignedInGamers.Count < 2)
                    {
                        Guide.ShowSignIn(1, false);
                    }
                });
                OpenXBoxLive();
                GameHarness.PressKey(Keys.Enter);
                Expect(EMenuIndex.MENU_ONLINE_GAME, "Create session");
                Assert.Equal(2, GameHarness.Invoke(() => Network.GetPlayerNumber()));
                GameHarness.RunFrames(1);
                Assert.Equal(GameHarness.Invoke(() => Name(0) + "\n" + Name(1)), GameHarness.Invoke(() => LobbyList()));

                // Quick (the lobby's first entry), Params (P starts), Hero selection (both
                // players ready at one Enter: all four pads read the keyboard), VS, the match.
                GameHarness.PressKey(Keys.Enter);
                Expect(EMenuIndex.MENU_PARAMS, "Enter in a lobby of two");
                GameHarness.Invoke(() => Assert.Equal(EGameModeIndex.GAME_MODE_QUICK, CGame.m_GameMgr.GetGameConfig().GetGameModeIndex()));
                GameHarness.PressKey(Keys.P);
                Expect(EMenuIndex.MENU_HERO_SELECTION, "P on Params");
                Assert.True(GameHarness.RunUntil(() => CGame.m_ui32NbPlayers == 2, MENU_TIMEOUT), "Hero selection did not take the session's two players");
                GameHarness.PressKey(Keys.Enter);
                Assert.True(GameHarness.RunUntil(() => CGame.m_StateMachine.GetStateCurrent() is CMenuStateGame, MATCH_TIMEOUT),
                            "the match was not reached; current menu " + (EMenuIndex)GameHarness.GetMenuIndex());

                GameHarness.Invoke(() =>
                {
                    Assert.True(Network.IsWorking());
                    // Singles (2 players / 2 - 1), between the session's two players.
                    Assert.Equal(0u, CGame.m_GameMgr.GetGameConfig().GetModeIndex());
                    Assert.Equal(2, CGame.m_lHero.Count);
                    Assert.False(CGame.m_lHero[0].GetIsAI());
                    Assert.False(CGame.m_lHero[1].GetIsAI());

                    // Nothing crosses by itself: the host sends its state only to gamers that are
                    // not local, and a session on one machine runs no client, so the second
                    // gamer's inbox stays empty, and the host's writer is emptied each update.
                    NetworkSession Session = GameHarness.GetField<NetworkSession>(Network, "m_NetworkSession");
                    PacketWriter Writer = GameHarness.GetField<PacketWriter>(Network, "m_PacketWriter");
                    PacketReader Reader = GameHarness.GetField<PacketReader>(Network, "m_PacketReader");
                    LocalNetworkGamer Host = Session.LocalGamers[0];
                    LocalNetworkGamer Second = Session.LocalGamers[1];
                    Assert.True(Host.IsHost);
                    Assert.False(Second.IsDataAvailable);
                    Assert.Equal(0, Writer.BaseStream.Length);

                    // One network update's host state, as a remote machine would get it (kept by a
                    // recording writer): sent to the second gamer, which is no host, so the next
                    // update reads it as a client.
                    CPacketRecorder Recorder = new CPacketRecorder();
                    FieldInfo WriterField = typeof(CNetworkManager).GetField("m_PacketWriter", BindingFlags.NonPublic | BindingFlags.Instance);
                    WriterField.SetValue(Network, new CRecordingWriter(Recorder));
                    Network.Update(CGame.m_TimeManager);
                    WriterField.SetValue(Network, Writer);
                    Assert.Equal(0, Recorder.Length);
                    byte[] abState = Recorder.m_abLastPacket;
                    Assert.Equal((byte)EMenuIndex.MENU_GAME, abState[0]);
                    Assert.Equal((byte)CNetworkManager.EServerPacketType.PACKET_TYPE_GAME, abState[9]);

                    Host.SendData(abState, SendDataOptions.InOrder, Second);
                    Assert.True(Second.IsDataAvailable);
                    Network.Update(CGame.m_TimeManager);
                    Assert.False(Second.IsDataAvailable);
                    // Read to its last byte, no more: client and host agree on the packet.
                    Assert.Equal(abState.Length, Reader.BaseStream.Position);
                    Assert.Equal(abState.Length, Reader.BaseStream.Length);
                    Assert.True(Network.IsWorking());
                    Assert.True(CGame.m_StateMachine.GetStateCurrent() is CMenuStateGame);
                });
            }
            finally
            {
                GameHarness.Invoke(() =>
                {
                    CGame.m_StateMachine.SetStateCurrentIndex((int)EMenuIndex.MENU_START);
                    if (CGame.m_CurrentGameMode != null)
                    {
                        CGame.ResetGame();
                    }
                    Network.KillSession();
                    CGame.m_ui32NbPlayers = ui32NbPlayers;
                    aeProfile.CopyTo(CProfileManager.m_aiProfile, 0);
                    Guide.IsTrialMode = true;
                });
            }
        }

        [Fact]
        public void JoinFindsNoSessionAndSaysSo()
        {
            GameHarness.EnsureStarted();
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, MATCH_TIMEOUT), "Start menu not reached");

            GameHarness.Invoke(() => Guide.IsTrialMode = false);
            try
            {
                OpenXBoxLive();
                GameHarness.PressKey(Keys.Down);
                GameHarness.PressKey(Keys.Enter);
                Expect(EMenuIndex.MENU_SERVER_LIST, "Enter on Join session");

                // An empty list: Enter joins nothing and stays.
                GameHarness.Invoke(() =>
                {
                    Assert.Equal(0u, Network.GetServerNumber());
                    Assert.Empty(GameHarness.GetField<System.Collections.Generic.List<CUIButton>>(CGame.m_StateMachine.GetStateCurrent(), "m_lButtons"));
                });
                GameHarness.PressKey(Keys.Enter);
                GameHarness.RunFrames(10);
                Assert.Equal(EMenuIndex.MENU_SERVER_LIST, (EMenuIndex)GameHarness.GetMenuIndex());
                Assert.False(GameHarness.Invoke(() => Network.IsWorking()));

                // Asked for the first session all the same, the manager says there is none.
                string strMessages = MessagesDuring(() => GameHarness.Invoke(() => Network.JoinSession(0)));
                Assert.Contains(GameHarness.Invoke(() => CLocalization.GetLocText(ELocText.MessageNoSessionMsg)), strMessages);
                Assert.False(GameHarness.Invoke(() => Network.IsWorking()));

                GameHarness.PressKey(Keys.Escape);
                Expect(EMenuIndex.MENU_START, "Escape on the server list");
            }
            finally
            {
                GameHarness.Invoke(() =>
                {
                    CGame.m_StateMachine.SetStateCurrentIndex((int)EMenuIndex.MENU_START);
                    Network.KillSession();
                    Guide.IsTrialMode = true;
                });
            }
        }
    }
}
