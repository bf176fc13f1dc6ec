using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Duodecad;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Duodecad.Tests
{
    /// <summary>
    /// System Link over the loopback replacement (stubs/Net.cs). One process stands in for two
    /// machines: each side is the game's own Network object, called the way CardGame and Menu call
    /// it, and the statics Network reads (player one's profile, host or client) are swapped in
    /// before each of that side's steps. The sides are stepped alternately on this thread, like
    /// two game loops. Trial mode is not touched: Network is driven directly, behind Menu's check.
    /// </summary>
    public class NetworkTests
    {
        sealed class Side
        {
            public readonly Network Net = new Network();
            public readonly DuoProfile Profile = new DuoProfile();
            public readonly NETWORK_TYPES Mode;
            public readonly string Gamertag;

            public Side(string gamertag, NETWORK_TYPES mode)
            {
                Gamertag = gamertag;
                Profile.NewProfile(gamertag);
                Mode = mode;
            }

            public void Do(Action<Network> step)
            {
                SystemVars.g_PlayerOneProfile = Profile;
                SystemVars.g_NetworkMode = Mode;
                step(Net);
            }

            /// <summary>The session's local gamer takes its gamertag from signed-in gamer One when it
            /// creates or joins; in this one process that gamer is renamed for each side.</summary>
            public void SignIn()
            {
                if (SignedInGamer.SignedInGamers[PlayerIndex.One] == null)
                    Guide.ShowSignIn(1, false);
                if (originalGamertag == null)
                    originalGamertag = SignedInGamer.SignedInGamers[PlayerIndex.One].Gamertag;
                Rename(Gamertag);
            }
        }

        static string originalGamertag;

        static void Rename(string gamertag)
        {
            typeof(Gamer).GetProperty("Gamertag").SetValue(SignedInGamer.SignedInGamers[PlayerIndex.One], gamertag);
        }

        static void RestoreGamertag()
        {
            if (originalGamertag != null)
                Rename(originalGamertag);
        }

        /// <summary>A port of this test's own, through the replacement's setting.</summary>
        static void UseFreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable(NetworkSession.PortVariable, port.ToString());
        }

        /// <summary>Runs one frame of both sides until done() holds (10 s at most).</summary>
        static void Until(Func<bool> done, Action frame, string what)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.ElapsedMilliseconds < 10000, "Timed out: " + what);
                frame();
                Thread.Sleep(5);
            }
        }

        /// <summary>CardGame.ProcessDuoGame, WAITING_FOR_PLAYERS in LIVE mode, without the drawing;
        /// true when it moves on to IN_GAME. The host then starts the game, sends the board's
        /// elements and who starts (1: the host).</summary>
        static bool WaitingForPlayers(Side side, string[] deck, BoardCell[,] board)
        {
            bool started = false;
            side.Do(n =>
            {
                n.UpdateNetworkSession();
                Assert.False(n.GameEnded, n.LastNetworkMessage);
                if (n.LocalPlayerReady == false && n.Player2GotCards == true)
                    n.SetPlayerReady(true);
                if (n.AllPlayersReady() == false)
                {
                    if (n.Player2Present == true)
                        n.SendDeckInfo(deck[0], deck[1], deck[2], deck[3], deck[4], deck[5]);
                }
                else
                {
                    if (side.Mode == NETWORK_TYPES.HOST)
                    {
                        n.SetGameMode(NETWORK_GAME_STATES.IN_GAME);
                        n.SendElementalInfo(board);
                        n.SendWhoStarts(1);
                    }
                    started = true;
                }
            });
            return started;
        }

        [Fact]
        public void HostAndJoinerPlayAMatchOverLoopback()
        {
            UseFreePort();
            Side host = new Side("HostGamer", NETWORK_TYPES.HOST);
            Side joiner = new Side("JoinGamer", NETWORK_TYPES.CLIENT);
            try
            {
                // Host: Menu makes a Network; CardGame.InitDuoGame (LIVE) hosts with its rules and
                // the level cap.
                GameRules rules = new GameRules();
                rules.GameRule_TradeNone = false;
                rules.GameRule_TradeOne = true;
                rules.GameRule_Elemental = true;
                rules.GameRule_Same = true;
                rules.GameRule_Plus = false;
                host.SignIn();
                host.Do(n => n.HostGame(rules, 7));
                Assert.False(host.Net.HostFailed, SystemVars.g_DialogText);

                // Joiner: the lobby's search (FindNetworkGames is what its refresh runs) lists the
                // host with its rules and level cap; A joins the selected game.
                joiner.SignIn();
                joiner.Do(n => n.FindNetworkGames());
                FoundNetworkGame found = Assert.Single(joiner.Net.FoundGames);
                Assert.Equal("HostGamer", found.Host);
                Assert.Equal(7, found.MaxCardLevel);
                Assert.False(found.Full);
                Assert.True(found.GameRules.GameRule_TradeOne);
                Assert.False(found.GameRules.GameRule_TradeNone);
                Assert.True(found.GameRules.GameRule_Elemental);
                Assert.True(found.GameRules.GameRule_Same);
                Assert.False(found.GameRules.GameRule_Plus);

                string lobbyResult = null;
                joiner.Do(n => lobbyResult = n.ProcessNetworkLobby(INPUT_ACTIONS.ACTION_BUTTON_ONE).ToString());
                Assert.Equal("JOIN_GAME", lobbyResult);
                Assert.True(joiner.Net.HasJoinedGame);
                Assert.Equal(7, SystemVars.g_MaxCardLevel);     // the joiner plays by the host's rules
                Assert.True(SystemVars.g_GameRules.GameRule_TradeOne);
                Assert.True(SystemVars.g_GameRules.GameRule_Same);

                // Both see each other.
                Until(() => host.Net.Player2Present && joiner.Net.Player2Present,
                    () => { host.Do(n => n.UpdateNetworkSession()); joiner.Do(n => n.UpdateNetworkSession()); },
                    "both sides see each other");
                Assert.Equal("JoinGamer", host.Net.Player2Name);
                Assert.Equal("HostGamer", joiner.Net.Player2Name);

                // Decks cross, both become ready, the host starts the game.
                string[] hostDeck = { "H1", "H2", "H3", "H4", "H5", "H6" };
                string[] joinDeck = { "J1", "J2", "J3", "J4", "J5", "J6" };
                BoardCell[,] board = new BoardCell[4, 3];
                for (int x = 0; x < 4; x++)
                    for (int y = 0; y < 3; y++)
                        board[x, y] = new BoardCell();
                board[2, 1].CellElement = CARD_ELEMENTS.FIRE;
                bool hostStarted = false, joinerStarted = false;
                Until(() => hostStarted && joinerStarted, () =>
                {
                    if (!hostStarted) hostStarted = WaitingForPlayers(host, hostDeck, board);
                    else host.Do(n => { n.SetPlayerNetworkData(true, 0, 1, 1, false); n.UpdateNetworkSession(); });
                    if (!joinerStarted) joinerStarted = WaitingForPlayers(joiner, joinDeck, board);
                }, "decks cross and both are ready");
                Assert.Equal(joinDeck, host.Net.Player2Cards);
                Assert.Equal(hostDeck, joiner.Net.Player2Cards);
                Assert.True(host.Net.LocalPlayerReady && joiner.Net.LocalPlayerReady);

                // The joiner takes the board and who starts; the host plays first. Its cursor goes
                // to card 2, then to cell (3,1), and A ends the turn within the 70 ms of the last
                // cursor packet.
                int card = 0, boardX = 1, boardY = 1;
                bool onBoard = false;
                INPUT_ACTIONS move = INPUT_ACTIONS.ACTION_NULL;
                Action joinerFrame = () => joiner.Do(n =>
                {
                    n.SetPlayerNetworkData(false, card, boardX, boardY, onBoard);
                    n.UpdateNetworkSession();
                    Assert.False(n.GameEnded, n.LastNetworkMessage);
                    // CardGame on the other player's turn: the network's move drives the cursor.
                    move = n.MakeNetworkMove();
                    if (!onBoard)
                    {
                        if (move == INPUT_ACTIONS.ACTION_UP) card--;
                        if (move == INPUT_ACTIONS.ACTION_DOWN) card++;
                        if (move == INPUT_ACTIONS.ACTION_BUTTON_ONE) { onBoard = true; move = INPUT_ACTIONS.ACTION_NULL; }
                    }
                    else
                    {
                        if (move == INPUT_ACTIONS.ACTION_LEFT) boardX--;
                        if (move == INPUT_ACTIONS.ACTION_RIGHT) boardX++;
                        if (move == INPUT_ACTIONS.ACTION_UP) boardY--;
                        if (move == INPUT_ACTIONS.ACTION_DOWN) boardY++;
                    }
                });
                Until(() => joiner.Net.WhoStarts != -1 && joiner.Net.GotBoardElements, joinerFrame, "board and starter reach the joiner");
                Assert.Equal(1, joiner.Net.WhoStarts);
                Assert.Equal(CARD_ELEMENTS.FIRE, joiner.Net.GetBoardElement(2, 1));
                Assert.Equal(CARD_ELEMENTS.NONE, joiner.Net.GetBoardElement(0, 0));

                host.Do(n => { n.SetPlayerNetworkData(true, 2, 1, 1, false); n.UpdateNetworkSession(); });
                Thread.Sleep(100);
                host.Do(n => { n.SetPlayerNetworkData(true, 2, 3, 1, true); n.UpdateNetworkSession(); });
                host.Do(n => { n.EndNetworkTurn(); n.UpdateNetworkSession(); });       // A on the board
                host.Do(n => { n.SetPlayerNetworkData(false, 2, 3, 1, true); n.UpdateNetworkSession(); });  // the turn passes
                Until(() => onBoard && move == INPUT_ACTIONS.ACTION_BUTTON_ONE, joinerFrame, "the END_TURN arrives as the move");
                Assert.Equal(2, card);
                Assert.Equal(3, boardX);
                Assert.Equal(1, boardY);
                Assert.Equal(2, joiner.Net.Player2SelectedCard);
                Assert.Equal(3, joiner.Net.Player2BoardX);
                Assert.Equal(1, joiner.Net.Player2BoardY);

                // The host ends the game (CardGame at a full board); both go to ProcessLiveEndGame.
                host.Do(n => { n.SetGameMode(NETWORK_GAME_STATES.END_GAME); n.SetPlayerNetworkData(false, 1, 1, 1, false); });
                joiner.Do(n => n.SetPlayerNetworkData(false, 1, 1, 1, false));
                Assert.True(host.Net.IsSessionLobby());
                Until(() => joiner.Net.IsSessionLobby() && joiner.Net.IsEndGame(),
                    () => joiner.Do(n => n.UpdateNetworkSession()), "the joiner is back in the lobby");
                Assert.False(joiner.Net.AllPlayersReady());     // EndGame cleared the ready flags

                // TradeOne: the winner (host) picks J3 and sends it; the loser takes the loss and
                // marks itself ready, then both see everyone ready.
                host.Do(n =>
                {
                    n.ResetThankyou();
                    Assert.True(n.SendStolenCardInfo(1, new string[] { "J3", null, null, null, null, null }));
                    n.SetPlayerReady(true);
                });
                Until(() => joiner.Net.LostCardsReceived, () => joiner.Do(n => n.UpdateNetworkSession()), "STOLEN_CARDS crosses");
                Assert.Equal(1, joiner.Net.TotalLostCards);
                Assert.Equal("J3", joiner.Net.LostCards[0]);
                joiner.Do(n => n.SetPlayerReady(true));
                Until(() => host.Net.AllPlayersReady() && joiner.Net.AllPlayersReady(),
                    () => { host.Do(n => n.UpdateNetworkSession()); joiner.Do(n => n.UpdateNetworkSession()); },
                    "both are ready to end");

                // B on the rematch screen: CardGame.QuitGame leaves the session; the joiner is told,
                // and the host is no longer listed.
                host.Do(n => n.QuitGame());
                Until(() => joiner.Net.GameEnded, () => joiner.Do(n => n.UpdateNetworkSession()), "the joiner hears that the host left");
                Assert.Equal("Session Ended. HostEndedSession", joiner.Net.LastNetworkMessage);
                joiner.Do(n => n.QuitGame());
                Assert.Empty(NetworkSession.Find(NetworkSessionType.SystemLink, 1, null));
            }
            finally
            {
                host.Do(n => n.QuitGame());
                joiner.Do(n => n.QuitGame());
                RestoreGamertag();
            }
        }

        static NetworkSession[] HostAndJoin()
        {
            UseFreePort();
            new Side("HostGamer", NETWORK_TYPES.HOST).SignIn();
            NetworkSession host = NetworkSession.Create(NetworkSessionType.SystemLink, 1, 2, 0, new NetworkSessionProperties());
            new Side("JoinGamer", NETWORK_TYPES.CLIENT).SignIn();
            NetworkSession joiner = NetworkSession.Join(NetworkSession.Find(NetworkSessionType.SystemLink, 1, null)[0]);
            Until(() => host.RemoteGamers.Count == 1, () => { host.Update(); joiner.Update(); }, "the join");
            return new[] { host, joiner };
        }

        [Fact]
        public void SendToAllReachesOnlyTheOthersAndClearsTheWriter()
        {
            NetworkSession[] sessions = HostAndJoin();
            NetworkSession host = sessions[0], joiner = sessions[1];
            try
            {
                PacketWriter writer = new PacketWriter();
                writer.Write(1);
                writer.Write("first");
                host.LocalGamers[0].SendData(writer, SendDataOptions.Reliable);
                Assert.Equal(0, writer.Length);
                writer.Write(2);
                host.LocalGamers[0].SendData(writer, SendDataOptions.None);

                PacketReader reader = new PacketReader();
                NetworkGamer sender;
                Until(() => joiner.LocalGamers[0].IsDataAvailable, () => joiner.Update(), "the packets");
                Assert.Equal(10, joiner.LocalGamers[0].ReceiveData(reader, out sender));
                Assert.Equal("HostGamer", sender.Gamertag);
                Assert.Equal(1, reader.ReadInt32());
                Assert.Equal("first", reader.ReadString());
                Until(() => joiner.LocalGamers[0].IsDataAvailable, () => joiner.Update(), "the second packet");
                Assert.Equal(4, joiner.LocalGamers[0].ReceiveData(reader, out sender));
                Assert.Equal(2, reader.ReadInt32());

                Thread.Sleep(50);
                host.Update();
                Assert.False(host.LocalGamers[0].IsDataAvailable);   // no echo to the sender
            }
            finally
            {
                host.Dispose();
                joiner.Dispose();
                RestoreGamertag();
            }
        }

        [Fact]
        public void ADisconnectIsReportedOnceAndLaterCallsStayQuiet()
        {
            NetworkSession[] sessions = HostAndJoin();
            NetworkSession host = sessions[0], joiner = sessions[1];
            NetworkSession other = null;
            try
            {
                int hostLeft = 0, joinerLeft = 0, joinerEnded = 0;
                host.GamerLeft += (s, e) => hostLeft++;
                joiner.GamerLeft += (s, e) => joinerLeft++;
                joiner.SessionEnded += (s, e) => joinerEnded++;

                // The joiner leaves: the host hears it once, and is open to a new joiner.
                joiner.Dispose();
                Until(() => hostLeft > 0, () => host.Update(), "the host hears the joiner leave");
                Thread.Sleep(50);
                host.Update();
                host.Update();
                Assert.Equal(1, hostLeft);
                Assert.Empty(host.RemoteGamers);
                host.LocalGamers[0].SendData(new PacketWriter(), SendDataOptions.Reliable);
                Assert.Single(NetworkSession.Find(NetworkSessionType.SystemLink, 1, null));

                // A new joiner; then the host goes: GamerLeft and SessionEnded once each.
                other = NetworkSession.Join(NetworkSession.Find(NetworkSessionType.SystemLink, 1, null)[0]);
                int otherLeft = 0, otherEnded = 0;
                other.GamerLeft += (s, e) => otherLeft++;
                other.SessionEnded += (s, e) => { otherEnded++; Assert.Equal(NetworkSessionEndReason.HostEndedSession, e.EndReason); };
                other.Update();
                host.Dispose();
                Until(() => otherEnded > 0, () => other.Update(), "the joiner hears the host leave");
                Thread.Sleep(50);
                other.Update();
                other.Update();
                Assert.Equal(1, otherLeft);
                Assert.Equal(1, otherEnded);
                Assert.Equal(NetworkSessionState.Ended, other.SessionState);
                PacketWriter writer = new PacketWriter();
                writer.Write(3);
                other.LocalGamers[0].SendData(writer, SendDataOptions.ReliableInOrder);
                Assert.Equal(0, writer.Length);
                other.Dispose();
                other.Dispose();
                Assert.Equal(0, joinerLeft + joinerEnded);   // the side that left is not told of itself
            }
            finally
            {
                host.Dispose();
                joiner.Dispose();
                if (other != null) other.Dispose();
                RestoreGamertag();
            }
        }
    }
}
