/*
 * Runs a two-player networked card game session: it hosts a session with the rules packed into
 * session properties, searches for and joins sessions, exchanges turn packets, and draws and
 * drives a lobby screen. HostGame or JoinGame resets all state, creates or joins the one session
 * this object owns, and hooks its events. After that the caller feeds local cursor state through
 * SetPlayerNetworkData and calls UpdateNetworkSession every frame. While it is the local turn,
 * that call sends packets; otherwise it reads one incoming packet into the Player2 fields, which
 * MakeNetworkMove turns into simulated input steps. A single PacketWriter, PacketReader and send
 * timestamp are shared by every send method. The lobby search is two-step: DrawNetworkLobby shows
 * a searching dialog and arms a flag, and the next ProcessNetworkLobby call runs the blocking
 * search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace Duodecad
{
    /// <summary>
    /// Holds at most one session at a time in DuoNetworkSession. Hosting, joining, searching and
    /// quitting all go through ResetNetworkObject, which disposes any existing session before a new
    /// one is made.
    /// </summary>
    public class Network
    {
        //=================================
        public enum NETWORK_TYPES
        {
            HOST,
            JOIN,
            NULL
        }

        public enum NETWORK_STATES
        {
            NULL,
        }

        public NETWORK_TYPES NetworkType = NETWORK_TYPES.HOST;
        public NETWORK_STATES NetworkState = NETWORK_STATES.NULL;
        /// <summary>
        /// Filled only by the GamerLeft and SessionEnded handlers, with a fixed prefix followed by
        /// the gamertag or the end reason.
        /// </summary>
        public string LastNetworkMessage = "";

        /// <summary>
        /// Rebuilt from scratch by each FindNetworkGames call. The lobby indexes it with
        /// FinalSelectedIndex, and JoinGame is handed the Host string of the chosen entry.
        /// </summary>
        public List<FoundNetworkGame> FoundGames = new List<FoundNetworkGame>();
        /// <summary>
        /// Slot indices into NetworkSessionProperties. Slot 0 holds one TRADE_RULES_ID value, slot
        /// 1 an OR of GAME_RULES_BIT_FLAGS bits, and slot 2 the maximum card level. HostGame writes
        /// these slots and FindNetworkGames and JoinGame read the same slots, so a change must be
        /// made on both sides.
        /// </summary>
        const int SESSION_TRADE_RULE = 0;
        const int SESSION_GAME_RULE_FLAGS = 1;
        const int SESSION_MAX_LEVEL = 2;

        /// <summary>
        /// Environment.TickCount of the last throttled send, shared by SendDeckInfo and the cursor
        /// and end-turn sends. Intervals are computed by subtraction, so with unchecked int
        /// arithmetic a TickCount wrap still yields the small positive difference.
        /// </summary>
        private int LastPacketTime;

        /// <summary>
        /// Passed to both Create and Find. Every send and receive path reads LocalGamers[0] and
        /// RemoteGamers[0], which relies on this one-local, two-total layout.
        /// </summary>
        const int MaxNetGamers = 2;
        const int MaxLocalGamers = 1;

        /// <summary>
        /// Milliseconds, compared against TickCount differences. Once more than 20000 ms have
        /// passed since the last completed search, ProcessNetworkLobby requests a new one.
        /// </summary>
        const int LobbyRefreshRate = 20000;

        /// <summary>
        /// Create, Find and Join all use this one session type, and a session is only found by a
        /// search of the same type.
        /// </summary>
        const NetworkSessionType NetworkMode = NetworkSessionType.SystemLink;

        NetworkSession DuoNetworkSession = null;

        /// <summary>
        /// Every outgoing packet starts with a PACKET_TYPE int so the receiving switch knows how
        /// many fields follow. The field order in each send method must match the reads in the
        /// matching case of UpdateNetworkSession exactly, or the reader falls out of step.
        /// </summary>
        PacketWriter DuoPacketWriter = new PacketWriter();
        PacketReader DuoPacketReader = new PacketReader();

        /// <summary>
        /// Minimum gap in milliseconds between throttled sends. If the cursor changes 40 ms after
        /// the last packet, nothing is sent that frame. Because the Old* copies are updated only
        /// when a packet goes out, the change is still pending and is sent on the first update
        /// after 70 ms have passed.
        /// </summary>
        const int ForcedPacketDelay = 70;

        public bool HasHostedGame = false;
        public bool HasJoinedGame = false;
        /// <summary>
        /// Set only through SetPlayerNetworkData. It decides whether UpdateNetworkSession sends
        /// local state (true) or reads remote packets (false).
        /// </summary>
        private bool ActiveTurn = false;
        /// <summary>
        /// Has two roles. On the local turn, EndNetworkTurn sets it and UpdateNetworkSession clears
        /// it after queuing an END_TURN packet. On the remote turn, a received END_TURN sets it and
        /// MakeNetworkMove clears it once it has pressed the button at the remote position.
        /// </summary>
        private bool EndOfTurn = false;
        /// <summary>
        /// Set by the session's GameEnded event through the EndGame handler and read through
        /// IsEndGame. Only the two reset methods clear it.
        /// </summary>
        private bool EndOfGame = false;
        /// <summary>
        /// Raised when a gamer leaves or the session ends; the reason text is left in
        /// LastNetworkMessage.
        /// </summary>
        public bool GameEnded = false;
        /// <summary>
        /// Set when a THANKYOU packet arrives, which the peer sends back after reading a DECK_INFO
        /// packet. ResetThankyou clears it so the next deck send can be confirmed.
        /// </summary>
        public bool Thankyou = false;
        public bool PlayerWantsRematch = false;

        /// <summary>
        /// Set only by the failure path of HostGame, and cleared by both reset methods.
        /// </summary>
        public bool HostFailed = false;

        //=================== My Data 
        int Player1BoardX;
        /// <summary>
        /// Local cursor state, written only by SetPlayerNetworkData, that is sent to the peer and
        /// also steered toward the remote cursor by MakeNetworkMove.
        /// </summary>
        int Player1BoardY;
        int Player1SelectedCard;

        /// <summary>
        /// TickCount at the end of the last lobby search. It starts at 0, so the first
        /// ProcessNetworkLobby call on a machine that has been up for more than 20 seconds requests
        /// a search at once.
        /// </summary>
        int LastLobbyUpdate = 0;

        /// <summary>
        /// Copy of the cursor state as last sent. UpdateNetworkSession sends a CURSOR_LOCATION
        /// packet only when the current state differs from this copy.
        /// </summary>
        int OldPlayer1BoardX;
        int OldPlayer1BoardY;
        int OldPlayer1SelectedCard;
        bool OldPlayer1OnBoard;
        
        /// <summary>
        /// False means the cursor is in the hand, choosing a card; true means it is on the board,
        /// and the board X and Y apply.
        /// </summary>
        bool Player1OnBoard;

        //=================== Player 2 Data
        public int Player2BoardX;
        public int Player2BoardY;
        public int Player2SelectedCard;
        public bool Player2OnBoard;
        /// <summary>
        /// Set by PlayerJoinedEvent when a non-local gamer with a different gamertag joins.
        /// ResetNetworkObject clears it, but ResetNetworkObjectPersistObj keeps it.
        /// </summary>
        public bool Player2Present = false;
        /// <summary>
        /// Stays "N/A" until a remote gamer joins. Neither reset method restores it, so it keeps
        /// the last opponent's gamertag. DECK_INFO handling records it as the card's last-seen
        /// owner.
        /// </summary>
        public string Player2Name = "N/A";

        public bool Player2GotCards = false;
        /// <summary>
        /// Six card names from the last DECK_INFO packet. They are valid once Player2GotCards is
        /// true.
        /// </summary>
        public string[] Player2Cards = new string[6];
        /// <summary>
        /// Card names from the last STOLEN_CARDS packet. Only the first TotalLostCards entries
        /// belong to that packet.
        /// </summary>
        public string[] LostCards = new string[6];
        public bool LostCardsReceived = false;
        public int TotalLostCards = 0;

        public bool LocalPlayerReady = false;

        /// <summary>
        /// Set by AttachMainGameHandler and cleared by both reset methods.
        /// </summary>
        CardGame MainGameHandlerRef = null;

        /// <summary>
        /// Indexed [x, y] with x from 0 to 3 and y from 0 to 2. The cells start as null and are
        /// created only by the reset methods. HostGame and JoinGame both reset first, so the
        /// ELEMENTAL_INFO handler writes into cells that exist.
        /// </summary>
        BoardCell[,] GameBoard = new BoardCell[4, 3];
        public bool GotBoardElements = false;

        public bool PlayerLeftGame = false;

        /// <summary>
        /// TickCount of the last MakeNetworkMove call that got past its 125 ms gate.
        /// </summary>
        int LastMoveTime = 0;

        public Texture2D JoinedPlayerGamerPicture;
        public int JoinedPlayerGamerScore;

        //=================== Lobby
        const int MaxLobbyDrawSize = 11;
        /// <summary>
        /// LobbySelectedIndex is the highlighted row within the visible window (0 to 10), and
        /// LobbyScrollOffset is the index of the first game shown. With offset 3 and row 2,
        /// FinalSelectedIndex points at game 5.
        /// </summary>
        int LobbySelectedIndex = 0;
        int LobbyScrollOffset = 0;
        public int FinalSelectedIndex = 0;
        /// <summary>
        /// -1 until a WHOS_TURN packet arrives, and set back to -1 by both resets.
        /// </summary>
        public int WhoStarts = -1;

        /// <summary>
        /// Full teardown used before hosting, joining, searching or quitting. It disposes the
        /// session, clears every turn, packet and lobby-join flag, and gives the board twelve fresh
        /// cells.
        /// </summary>
        public void ResetNetworkObject()
        {
            HostFailed = false;
            // SetPlayerReady acts only while a session exists and is in the lobby state. This call
            // therefore has to come before the disposal below; the later call finds no session and
            // returns without changing anything.
            SetPlayerReady(false);

            // After disposal the field is null, so IsSessionActive and every send method report
            // failure until a new session is created.
            if (DuoNetworkSession != null)
            {
                DuoNetworkSession.Dispose();
                DuoNetworkSession = null;
            }
            MainGameHandlerRef = null;
            GameEnded = false;
            DuoNetworkSession = null;
            Thankyou = false;
            ActiveTurn = false;
            EndOfTurn = false;
            
            Player1BoardX = 0;
            Player1BoardY = 0;
            Player1SelectedCard = 0;
            Player1OnBoard = false;
            
            Player2BoardX = 0;
            Player2BoardY = 0;
            Player2SelectedCard = 0;
            Player2OnBoard = false;
            Player2Present = false;
            Player2GotCards = false;
            Player2Cards = new string[6];
            LostCards = new string[6];
            LostCardsReceived = false;
            TotalLostCards = 0;
            HasHostedGame = false;
            HasJoinedGame = false;
            SetPlayerReady(false);
            

            // Fresh cells keep elements received in a previous game from carrying into the next
            // one.
            GameBoard = new BoardCell[4, 3];
            for (int x = 0; x < 4; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    GameBoard[x, y] = new BoardCell();
                }
            }

            GotBoardElements = false;
            EndOfGame = false;
            PlayerLeftGame = false;
            WhoStarts = -1;
            PlayerWantsRematch = false;
        }

        /// <summary>
        /// Per-game reset that leaves the session, Player2Present, Player2Name and the hosted and
        /// joined flags untouched, so a new game can start without leaving the current session.
        /// </summary>
        public void ResetNetworkObjectPersistObj()
        {
            // Clears the ready flags only if the kept session is still in the lobby state; during
            // play this call has no effect.
            SetPlayerReady(false);
            HostFailed = false;
            MainGameHandlerRef = null;
            GameEnded = false;
            Thankyou = false;
            ActiveTurn = false;
            EndOfTurn = false;

            Player1BoardX = 0;
            Player1BoardY = 0;
            Player1SelectedCard = 0;
            Player1OnBoard = false;

            Player2BoardX = 0;
            Player2BoardY = 0;
            Player2SelectedCard = 0;
            Player2OnBoard = false;
            Player2GotCards = false;
            Player2Cards = new string[6];
            LostCards = new string[6];
            LostCardsReceived = false;
            TotalLostCards = 0;
            SetPlayerReady(false);


            GameBoard = new BoardCell[4, 3];
            for (int x = 0; x < 4; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    GameBoard[x, y] = new BoardCell();
                }
            }

            GotBoardElements = false;
            EndOfGame = false;
            PlayerLeftGame = false;
            WhoStarts = -1;
            PlayerWantsRematch = false;
        }

        /// <summary>
        /// Returns the element of one cell as received in an ELEMENTAL_INFO packet, or the default
        /// of a fresh BoardCell before that. An x outside 0 to 3 or a y outside 0 to 2 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public CARD_ELEMENTS GetBoardElement(int x, int y)
        {
            if (GameBoard == null)
            {
                return CARD_ELEMENTS.NONE;
            }

            return GameBoard[x, y].CellElement;
        }

        /// <summary>
        /// A null argument is ignored, so the previous reference stays in place.
        /// </summary>
        public void AttachMainGameHandler(CardGame GameHandler)
        {
            if (GameHandler != null)
            {
                MainGameHandlerRef = GameHandler;
            }
        }

        public void ResetThankyou()
        {
            Thankyou = false;
        }

        /// <summary>
        /// True only while the session exists and StartGame has not moved it into play, or EndGame
        /// has returned it to the lobby.
        /// </summary>
        public bool IsSessionLobby()
        {
            if (DuoNetworkSession == null)
            {
                return false;
            }

            if (DuoNetworkSession.SessionState == NetworkSessionState.Lobby)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tests only that a session object exists, not the state it is in.
        /// </summary>
        public bool IsSessionActive()
        {
            if (DuoNetworkSession == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Packs the rules into session properties and creates a session. It returns true on
        /// success and false after showing the failure dialog.
        /// </summary>
        public bool HostGame(GameRules  NewGameRules, int MaxCardLevel)
        {
            // Disposes any earlier session and rebuilds the board cells before the new session is
            // created.
            ResetNetworkObject();
            NetworkSessionProperties GameRuleSettings = new NetworkSessionProperties();

            try
            {
                // Each set trade flag overwrites slot 0, so if several are set, the last in this
                // order wins: None, One, Random, Direct, Difference, All. If none is set, slot 0
                // is never assigned.
                if (NewGameRules.GameRule_TradeNone)
                {
                    GameRuleSettings[SESSION_TRADE_RULE] = (int)TRADE_RULES_ID.GameRule_TradeNone;
                }

                if (NewGameRules.GameRule_TradeOne)
                {
                    GameRuleSettings[SESSION_TRADE_RULE] = (int)TRADE_RULES_ID.GameRule_TradeOne;
                }

                if (NewGameRules.GameRule_TradeRandom)
                {
                    GameRuleSettings[SESSION_TRADE_RULE] = (int)TRADE_RULES_ID.GameRule_TradeRandom;
                }

                if (NewGameRules.GameRule_TradeDirect)
                {
                    GameRuleSettings[SESSION_TRADE_RULE] = (int)TRADE_RULES_ID.GameRule_TradeDirect;
                }

                if (NewGameRules.GameRule_TradeDifference)
                {
                    GameRuleSettings[SESSION_TRADE_RULE] = (int)TRADE_RULES_ID.GameRule_TradeDifference;
                }

                if (NewGameRules.GameRule_TradeAll)
                {
                    GameRuleSettings[SESSION_TRADE_RULE] = (int)TRADE_RULES_ID.GameRule_TradeAll;
                }

                // Zeroed first because the bit flags below are ORed into this slot one at a time.
                // With Open and Same set, the slot ends up holding just those two bits.
                GameRuleSettings[SESSION_GAME_RULE_FLAGS] = 0;

                if (NewGameRules.GameRule_Brothers)
                {
                    GameRuleSettings[SESSION_GAME_RULE_FLAGS] |= (int)GAME_RULES_BIT_FLAGS.GameRule_Brothers;
                }

                if (NewGameRules.GameRule_Bully)
                {
                    GameRuleSettings[SESSION_GAME_RULE_FLAGS] |= (int)GAME_RULES_BIT_FLAGS.GameRule_Bully;
                }

                if (NewGameRules.GameRule_Combo)
                {
                    GameRuleSettings[SESSION_GAME_RULE_FLAGS] |= (int)GAME_RULES_BIT_FLAGS.GameRule_Combo;
                }

                if (NewGameRules.GameRule_Elemental)
                {
                    GameRuleSettings[SESSION_GAME_RULE_FLAGS] |= (int)GAME_RULES_BIT_FLAGS.GameRule_Elemental;
                }

                if (NewGameRules.GameRule_Lucky12)
                {
                    GameRuleSettings[SESSION_GAME_RULE_FLAGS] |= (int)GAME_RULES_BIT_FLAGS.GameRule_Lucky12;
                }

                if (NewGameRules.GameRule_Open)
                {
                    GameRuleSettings[SESSION_GAME_RULE_FLAGS] |= (int)GAME_RULES_BIT_FLAGS.GameRule_Open;
                }

                if (NewGameRules.GameRule_Plus)
                {
                    GameRuleSettings[SESSION_GAME_RULE_FLAGS] |= (int)GAME_RULES_BIT_FLAGS.GameRule_Plus;
                }

                if (NewGameRules.GameRule_Same)
                {
                    GameRuleSettings[SESSION_GAME_RULE_FLAGS] |= (int)GAME_RULES_BIT_FLAGS.GameRule_Same;
                }

                // Readers cast this slot straight back to int when building lobby entries and when
                // joining.
                GameRuleSettings[SESSION_MAX_LEVEL] = MaxCardLevel;

                // One local gamer, two gamers in total, no private slots. The properties are
                // advertised so searches can read the rules before joining.
                DuoNetworkSession = NetworkSession.Create(NetworkMode, MaxLocalGamers, MaxNetGamers, 0, GameRuleSettings);
                // Blocks joins once StartGame has been called, so the two-gamer layout holds for
                // the whole game.
                DuoNetworkSession.AllowJoinInProgress = false;

                // Hooked only after the session object exists, since the handlers are attached to
                // that object.
                HookNetworkEvents();
                HasHostedGame = true;
                // Pumps the new session once right away rather than waiting for the first
                // UpdateNetworkSession.
                DuoNetworkSession.Update();
            }
            catch (Exception)
            {
                // On any failure, SystemVars is asked to show a blocking dialog with this text.
                // The session field may be left null.
                SystemVars.g_BlockingDialogShow = true;
                SystemVars.g_DialogText = "Failed to host a network game.\nDo you have a proper Xbox LIVE Gold membership?";
                HostFailed = true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Blocking search that rebuilds FoundGames. Each session found becomes one entry holding
        /// the host gamertag, the maximum card level, a Full flag and rules decoded from the
        /// session properties.
        /// </summary>
        public void FindNetworkGames()
        {
            // Cleared before the search, so a failed search leaves the list empty or holding only
            // the entries added before the failure.
            FoundGames.Clear();
            
            ResetNetworkObject();

            if (DuoNetworkSession != null)
            {
                DuoNetworkSession.Dispose();
            }

            try
            {
                using (AvailableNetworkSessionCollection availableSessions = NetworkSession.Find(NetworkMode, MaxLocalGamers, null))
                {
                    if (availableSessions.Count > 0)
                    {
                        for (int i = 0; i < availableSessions.Count; i++)
                        {
                            FoundNetworkGame CurrentGame = new FoundNetworkGame();
                            CurrentGame.Host = availableSessions[i].HostGamertag;
                            
                            // Slot 2 is read back as the int HostGame stored.
                            CurrentGame.MaxCardLevel = (int)availableSessions[i].SessionProperties[SESSION_MAX_LEVEL];
                            
                            // Full when no public slot is open. The lobby shows this value next to
                            // its game-started label.
                            if (availableSessions[i].OpenPublicGamerSlots <= 0)
                            {
                                CurrentGame.Full = true;
                            }

                            // All trade flags are cleared first so that at most one is set by the
                            // switch. A trade id matching no case leaves all of them false.
                            CurrentGame.GameRules.GameRule_TradeNone = false;
                            CurrentGame.GameRules.GameRule_TradeAll = false;
                            CurrentGame.GameRules.GameRule_TradeDirect = false;
                            CurrentGame.GameRules.GameRule_TradeDifference = false;
                            CurrentGame.GameRules.GameRule_TradeOne = false;
                            CurrentGame.GameRules.GameRule_TradeRandom = false;

                            switch ((TRADE_RULES_ID)availableSessions[i].SessionProperties[SESSION_TRADE_RULE])
                            {
                                case TRADE_RULES_ID.GameRule_TradeAll: CurrentGame.GameRules.GameRule_TradeAll = true; break;
                                case TRADE_RULES_ID.GameRule_TradeDifference: CurrentGame.GameRules.GameRule_TradeDifference = true; break;
                                case TRADE_RULES_ID.GameRule_TradeDirect: CurrentGame.GameRules.GameRule_TradeDirect = true; break;
                                case TRADE_RULES_ID.GameRule_TradeNone: CurrentGame.GameRules.GameRule_TradeNone = true; break;
                                case TRADE_RULES_ID.GameRule_TradeOne: CurrentGame.GameRules.GameRule_TradeOne = true; break;
                                case TRADE_RULES_ID.GameRule_TradeRandom: CurrentGame.GameRules.GameRule_TradeRandom = true; break;
                            }

                            // Each rule is on when its bit is present in the mask. For a mask
                            // holding only the Combo and Plus bits, only those two rules become
                            // true.
                            if ((availableSessions[i].SessionProperties[SESSION_GAME_RULE_FLAGS] & (int)GAME_RULES_BIT_FLAGS.GameRule_Brothers) == (int)GAME_RULES_BIT_FLAGS.GameRule_Brothers)
                            {
                                CurrentGame.GameRules.GameRule_Brothers = true;
                            }

                            if ((availableSessions[i].SessionProperties[SESSION_GAME_RULE_FLAGS] & (int)GAME_RULES_BIT_FLAGS.GameRule_Bully) == (int)GAME_RULES_BIT_FLAGS.GameRule_Bully)
                            {
                                CurrentGame.GameRules.GameRule_Bully = true;
                            }

                            if ((availableSessions[i].SessionProperties[SESSION_GAME_RULE_FLAGS] & (int)GAME_RULES_BIT_FLAGS.GameRule_Combo) == (int)GAME_RULES_BIT_FLAGS.GameRule_Combo)
                            {
                                CurrentGame.GameRules.GameRule_Combo = true;
                            }

                            if ((availableSessions[i].SessionProperties[SESSION_GAME_RULE_FLAGS] & (int)GAME_RULES_BIT_FLAGS.GameRule_Elemental) == (int)GAME_RULES_BIT_FLAGS.GameRule_Elemental)
                            {
                                CurrentGame.GameRules.GameRule_Elemental = true;
                            }

                            if ((availableSessions[i].SessionProperties[SESSION_GAME_RULE_FLAGS] & (int)GAME_RULES_BIT_FLAGS.GameRule_Lucky12) == (int)GAME_RULES_BIT_FLAGS.GameRule_Lucky12)
                            {
                                CurrentGame.GameRules.GameRule_Lucky12 = true;
                            }

                            if ((availableSessions[i].SessionProperties[SESSION_GAME_RULE_FLAGS] & (int)GAME_RULES_BIT_FLAGS.GameRule_Open) == (int)GAME_RULES_BIT_FLAGS.GameRule_Open)
                            {
                                CurrentGame.GameRules.GameRule_Open = true;
                            }

                            if ((availableSessions[i].SessionProperties[SESSION_GAME_RULE_FLAGS] & (int)GAME_RULES_BIT_FLAGS.GameRule_Plus) == (int)GAME_RULES_BIT_FLAGS.GameRule_Plus)
                            {
                                CurrentGame.GameRules.GameRule_Plus = true;
                            }

                            if ((availableSessions[i].SessionProperties[SESSION_GAME_RULE_FLAGS] & (int)GAME_RULES_BIT_FLAGS.GameRule_Same) == (int)GAME_RULES_BIT_FLAGS.GameRule_Same)
                            {
                                CurrentGame.GameRules.GameRule_Same = true;
                            }
                            
                            FoundGames.Add(CurrentGame);
                        }

                        availableSessions.Dispose();
                    }

                    availableSessions.Dispose();
                }
            }
            catch 
            {
                // Any exception lands here, shows a blocking dialog, and keeps whatever entries
                // were added before the failure.
                SystemVars.g_BlockingDialogShow = true;
                SystemVars.g_DialogText = "Failed to search for network games.\nDo you have a proper Xbox LIVE Gold membership?";
            }
        }

        /// <summary>
        /// Searches again and joins the first session whose host gamertag equals the given string
        /// exactly. It returns false if that session has no open slot, if no host matches, or if an
        /// exception occurs.
        /// </summary>
        public bool JoinGame(string host)
        {
            // Disposes any current session before searching, as the other entry points do.
            ResetNetworkObject();
            
            if (DuoNetworkSession != null)
            {
                DuoNetworkSession.Dispose();
            }

            try
            {
                using (AvailableNetworkSessionCollection availableSessions = NetworkSession.Find(NetworkMode, MaxLocalGamers, null))
                {
                    if (availableSessions.Count > 0)
                    {
                        for (int i = 0; i < availableSessions.Count; i++)
                        {
                            if (availableSessions[i].HostGamertag == host)
                            {
                                if (availableSessions[i].OpenPublicGamerSlots > 0)
                                {
                                    // Join runs before any global rule is changed, so a failed
                                    // join leaves SystemVars.g_GameRules as it was.
                                    DuoNetworkSession = NetworkSession.Join(availableSessions[i]);

                                    //Clear Host Game Rules
                                    SystemVars.g_GameRules.GameRule_TradeNone = false;
                                    // The local global rules are cleared completely so that only
                                    // the host's settings remain. Afterwards the joiner plays with
                                    // exactly the host's rule set and maximum card level.
                                    SystemVars.g_GameRules.GameRule_TradeAll = false;
                                    SystemVars.g_GameRules.GameRule_TradeDirect = false;
                                    SystemVars.g_GameRules.GameRule_TradeDifference = false;
                                    SystemVars.g_GameRules.GameRule_TradeOne = false;
                                    SystemVars.g_GameRules.GameRule_TradeRandom = false;

                                    SystemVars.g_GameRules.GameRule_Open = false;

                                    SystemVars.g_GameRules.GameRule_Brothers = false;
                                    SystemVars.g_GameRules.GameRule_Bully = false;
                                    SystemVars.g_GameRules.GameRule_Combo = false;
                                    SystemVars.g_GameRules.GameRule_Elemental = false;
                                    SystemVars.g_GameRules.GameRule_Lucky12 = false;
                                    SystemVars.g_GameRules.GameRule_Plus = false;
                                    SystemVars.g_GameRules.GameRule_Same = false;

                                    SystemVars.g_MaxCardLevel = (int)availableSessions[i].SessionProperties[SESSION_MAX_LEVEL];

                                    //Now apply current Host Rules
                                    switch ((TRADE_RULES_ID)availableSessions[i].SessionProperties[SESSION_TRADE_RULE])
                                    {
                                        case TRADE_RULES_ID.GameRule_TradeAll: SystemVars.g_GameRules.GameRule_TradeAll = true; break;
                                        case TRADE_RULES_ID.GameRule_TradeDifference: SystemVars.g_GameRules.GameRule_TradeDifference = true; break;
                                        case TRADE_RULES_ID.GameRule_TradeDirect: SystemVars.g_GameRules.GameRule_TradeDirect = true; break;
                                        case TRADE_RULES_ID.GameRule_TradeNone: SystemVars.g_GameRules.GameRule_TradeNone = true; break;
                                        case TRADE_RULES_ID.GameRule_TradeOne: SystemVars.g_GameRules.GameRule_TradeOne = true; break;
                                        case TRADE_RULES_ID.GameRule_TradeRandom: SystemVars.g_GameRules.GameRule_TradeRandom = true; break;
                                    }

                                    // The same bit tests as the lobby decoding, this time written
                                    // into the global rules the game itself uses.
                                    if ((availableSessions[i].SessionProperties[SESSION_GAME_RULE_FLAGS] & (int)GAME_RULES_BIT_FLAGS.GameRule_Brothers) == (int)GAME_RULES_BIT_FLAGS.GameRule_Brothers)
                                    {
                                        SystemVars.g_GameRules.GameRule_Brothers = true;
                                    }

                                    if ((availableSessions[i].SessionProperties[SESSION_GAME_RULE_FLAGS] & (int)GAME_RULES_BIT_FLAGS.GameRule_Bully) == (int)GAME_RULES_BIT_FLAGS.GameRule_Bully)
                                    {
                                        SystemVars.g_GameRules.GameRule_Bully = true;
                                    }

                                    if ((availableSessions[i].SessionProperties[SESSION_GAME_RULE_FLAGS] & (int)GAME_RULES_BIT_FLAGS.GameRule_Combo) == (int)GAME_RULES_BIT_FLAGS.GameRule_Combo)
                                    {
                                        SystemVars.g_GameRules.GameRule_Combo = true;
                                    }

                                    if ((availableSessions[i].SessionProperties[SESSION_GAME_RULE_FLAGS] & (int)GAME_RULES_BIT_FLAGS.GameRule_Elemental) == (int)GAME_RULES_BIT_FLAGS.GameRule_Elemental)
                                    {
                                        SystemVars.g_GameRules.GameRule_Elemental = true;
                                    }

                                    if ((availableSessions[i].SessionProperties[SESSION_GAME_RULE_FLAGS] & (int)GAME_RULES_BIT_FLAGS.GameRule_Lucky12) == (int)GAME_RULES_BIT_FLAGS.GameRule_Lucky12)
                                    {
                                        SystemVars.g_GameRules.GameRule_Lucky12 = true;
                                    }

                                    if ((availableSessions[i].SessionProperties[SESSION_GAME_RULE_FLAGS] & (int)GAME_RULES_BIT_FLAGS.GameRule_Open) == (int)GAME_RULES_BIT_FLAGS.GameRule_Open)
                                    {
                                        SystemVars.g_GameRules.GameRule_Open = true;
                                    }

                                    if ((availableSessions[i].SessionProperties[SESSION_GAME_RULE_FLAGS] & (int)GAME_RULES_BIT_FLAGS.GameRule_Plus) == (int)GAME_RULES_BIT_FLAGS.GameRule_Plus)
                                    {
                                        SystemVars.g_GameRules.GameRule_Plus = true;
                                    }

                                    if ((availableSessions[i].SessionProperties[SESSION_GAME_RULE_FLAGS] & (int)GAME_RULES_BIT_FLAGS.GameRule_Same) == (int)GAME_RULES_BIT_FLAGS.GameRule_Same)
                                    {
                                        SystemVars.g_GameRules.GameRule_Same = true;
                                    }

                                    // Events are hooked only after a successful join; the early
                                    // return below skips the rest of the search loop.
                                    HookNetworkEvents();
                                    HasJoinedGame = true;
                                    
                                    return true;
                                }
                                else
                                {
                                    // A matching host whose session has no open public slot ends
                                    // the search at once with failure.
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            catch 
            {
                // Any failure while searching or joining shows this blocking dialog and falls
                // through to return false.
                SystemVars.g_BlockingDialogShow = true;
                SystemVars.g_DialogText = "Failed to join the network game.\nDo you have a proper Xbox LIVE Gold membership?";
            }

            return false;
        }

        /// <summary>
        /// Only sets a flag. The END_TURN packet is built on the next UpdateNetworkSession while
        /// ActiveTurn is true, from whatever Player1 state SetPlayerNetworkData last supplied, so
        /// the final placement must be supplied before that update.
        /// </summary>
        public void EndNetworkTurn()
        {
            EndOfTurn = true;
        }

        /// <summary>
        /// Sets IsReady on every local gamer, which the session shares with the peer. It does
        /// nothing, and leaves LocalPlayerReady unchanged, when there is no session or the session
        /// is not in the lobby state.
        /// </summary>
        public void SetPlayerReady(bool ready)
        {
            if (DuoNetworkSession == null)
            {
                return ;
            }
            if(DuoNetworkSession.SessionState != NetworkSessionState.Lobby)
            {
                return ;
            }

            if (ready)
            {
                LocalPlayerReady = true;
                foreach(var gamer in DuoNetworkSession.LocalGamers)
                {
                    gamer.IsReady = true;
                }
            }
            else
            {
                LocalPlayerReady = false;
                foreach (var gamer in DuoNetworkSession.LocalGamers)
                {
                    gamer.IsReady = false;
                }
            }
        }

        /// <summary>
        /// Reports the session's IsEveryoneReady, which covers the local and remote gamers alike;
        /// it is false when no session exists.
        /// </summary>
        public bool AllPlayersReady()
        {
            if(DuoNetworkSession == null)
            {
                return false;
            }

            if (DuoNetworkSession.IsEveryoneReady)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// IN_GAME moves the session from lobby to play; END_GAME ends play only if the session is
        /// playing. Exceptions are swallowed, so a StartGame call in the wrong state fails
        /// silently. Any other state value does nothing.
        /// </summary>
        public void SetGameMode(NETWORK_GAME_STATES State)
        {
            if (DuoNetworkSession == null)
            {
                return ;
            }

            try
            {
                switch (State)
                {
                    case NETWORK_GAME_STATES.IN_GAME: DuoNetworkSession.StartGame(); break;
                    case NETWORK_GAME_STATES.END_GAME:
                        {
                            if (DuoNetworkSession.SessionState == NetworkSessionState.Playing)
                            {
                                DuoNetworkSession.EndGame();
                            }
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handler for the session's GameEnded event, attached in HookNetworkEvents.
        /// </summary>
        public void EndGame(object sender, GameEndedEventArgs e)
        {
            EndOfGame = true;
        }

        /// <summary>
        /// Precondition: a remote gamer must be present, because this reads RemoteGamers[0] without
        /// a count check.
        /// </summary>
        public bool RemoteGamerReady()
        {
            if (DuoNetworkSession == null)
            {
                return false;
            }

            return DuoNetworkSession.RemoteGamers[0].IsReady;
        }

        public bool IsEndGame()
        {
            return EndOfGame;
        }

        /// <summary>
        /// Sends the six local card names in one reliable, ordered packet to the remote gamer. It
        /// returns false with no session, with no remote gamer, within 70 ms of the last throttled
        /// send, or on a send error, so the caller must retry until it gets true.
        /// </summary>
        public bool SendDeckInfo(string Card1, string Card2, string Card3, string Card4, string Card5, string Card6)
        {
            if(DuoNetworkSession == null)
            {
                return false;
            }

            if(DuoNetworkSession.RemoteGamers.Count == 0)
            {
                return false;
            }

            if (Environment.TickCount - LastPacketTime < ForcedPacketDelay)
            {
                return false;
            }
            // The timestamp is taken before the send, so a failed attempt still starts a new 70 ms
            // wait.
            LastPacketTime = Environment.TickCount;

            try
            {

                LocalNetworkGamer gamer = DuoNetworkSession.LocalGamers[0];

                //Send Card Details.
                //Not neccesary to send Elemental Attribute, since the card name can uniquely define
                //what element they are.
                DuoPacketWriter.Write((int)PACKET_TYPE.DECK_INFO);
                // The receiver reads exactly six strings in this order into Player2Cards.
                DuoPacketWriter.Write(Card1);
                DuoPacketWriter.Write(Card2);
                DuoPacketWriter.Write(Card3);
                DuoPacketWriter.Write(Card4);
                DuoPacketWriter.Write(Card5);
                DuoPacketWriter.Write(Card6);

                // Rechecks the remote gamer right before sending. A gamer can leave between the
                // count check above and this point.
                if ((DuoNetworkSession.RemoteGamers.Count > 0) && (DuoNetworkSession.RemoteGamers[0] != null))
                {
                    gamer.SendData(DuoPacketWriter, SendDataOptions.ReliableInOrder, DuoNetworkSession.RemoteGamers[0]);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ResetNetworkObject already disposes the session and sets the field to null, so the check
        /// below always returns early.
        /// </summary>
        public void QuitGame()
        {
            ResetNetworkObject();

            if (DuoNetworkSession == null)
            {
                return;
            }

            DuoNetworkSession.Dispose();
        }

        /// <summary>
        /// Unthrottled acknowledgement made of a single type int. The DECK_INFO receive path calls
        /// it, and the peer's Thankyou flag is set when it arrives.
        /// </summary>
        public bool SendThankyou()
        {
            if (DuoNetworkSession == null)
            {
                return false;
            }
            if (DuoNetworkSession.RemoteGamers.Count == 0)
            {
                return false;
            }

            try
            {
                LocalNetworkGamer gamer = DuoNetworkSession.LocalGamers[0];

                DuoPacketWriter.Write((int)PACKET_TYPE.THANKYOU);

                if ((DuoNetworkSession.RemoteGamers.Count > 0) && (DuoNetworkSession.RemoteGamers[0] != null))
                {
                        gamer.SendData(DuoPacketWriter, SendDataOptions.ReliableInOrder, DuoNetworkSession.RemoteGamers[0]);
                }
                else
                {
                    return false;
                }
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// A single type int, sent reliably. The peer sets PlayerWantsRematch when it reads it.
        /// </summary>
        public bool SendRematchRequest()
        {
            if (DuoNetworkSession == null)
            {
                return false;
            }
            if (DuoNetworkSession.RemoteGamers.Count == 0)
            {
                return false;
            }

            try
            {
                LocalNetworkGamer gamer = DuoNetworkSession.LocalGamers[0];

                DuoPacketWriter.Write((int)PACKET_TYPE.REQUEST_REMATCH);

                if ((DuoNetworkSession.RemoteGamers.Count > 0) && (DuoNetworkSession.RemoteGamers[0] != null))
                {
                    gamer.SendData(DuoPacketWriter, SendDataOptions.ReliableInOrder, DuoNetworkSession.RemoteGamers[0]);
                }
                else
                {
                    return false;
                }
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Sends a count followed by that many card names. The receiver discards any count below 0
        /// or above six. This method has no try block, so a send exception reaches the caller.
        /// </summary>
        public bool SendStolenCardInfo(int TotalStolen, string[] StolenCardNames)
        {
            if (DuoNetworkSession == null)
            {
                return false;
            }

            if (DuoNetworkSession.RemoteGamers.Count == 0)
            {
                return false;
            }

            // The count must not exceed the array length, or the write loop below would index past
            // its end. A count of 0 sends only the type and the count.
            if (TotalStolen > StolenCardNames.Count())
            {
                return false;
            }

            LocalNetworkGamer gamer = DuoNetworkSession.LocalGamers[0];

            DuoPacketWriter.Write((int)PACKET_TYPE.STOLEN_CARDS);
            DuoPacketWriter.Write(TotalStolen);
            for (int i = 0; i < TotalStolen; i++)
            {
                DuoPacketWriter.Write(StolenCardNames[i]);
            }

            if ((DuoNetworkSession.RemoteGamers.Count > 0) && (DuoNetworkSession.RemoteGamers[0] != null))
            {
                gamer.SendData(DuoPacketWriter, SendDataOptions.ReliableInOrder, DuoNetworkSession.RemoteGamers[0]);
                // Pumps the session straight after sending so the packet leaves without waiting
                // for the next frame.
                DuoNetworkSession.Update();
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the id of the starting player, which the peer stores in WhoStarts. The session is
        /// pumped at once so the packet leaves promptly.
        /// </summary>
        public bool SendWhoStarts(int PlayerStartID)
        {
            if (DuoNetworkSession == null)
            {
                return false;
            }

            if (DuoNetworkSession.RemoteGamers.Count == 0)
            {
                return false;
            }

            DuoPacketWriter.Write((int)PACKET_TYPE.WHOS_TURN);
            DuoPacketWriter.Write(PlayerStartID);

            if ((DuoNetworkSession.RemoteGamers.Count > 0) && (DuoNetworkSession.RemoteGamers[0] != null))
            {
                LocalNetworkGamer gamer = DuoNetworkSession.LocalGamers[0];

                gamer.SendData(DuoPacketWriter, SendDataOptions.ReliableInOrder, DuoNetworkSession.RemoteGamers[0]);
                DuoNetworkSession.Update();
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the element of each cell of the board passed in, which hides the field of the same
        /// name. Values go x-major: x from 0 to 3 outside, y from 0 to 2 inside.
        /// </summary>
        public bool SendElementalInfo(BoardCell[,] GameBoard)
        {
            if (DuoNetworkSession == null)
            {
                return false;
            }

            if (DuoNetworkSession.RemoteGamers.Count == 0)
            {
                return false;
            }

            if (GameBoard == null)
            {
                return false;
            }
            LocalNetworkGamer gamer = DuoNetworkSession.LocalGamers[0];

            DuoPacketWriter.Write((int)PACKET_TYPE.ELEMENTAL_INFO);
            // The receiver always reads twelve ints in the same x-major order. Every cell must
            // therefore be non-null for the two sides to stay aligned.
            for (int x = 0; x < 4; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    if (GameBoard[x, y] != null)
                    {
                        DuoPacketWriter.Write((int)GameBoard[x, y].CellElement);
                    }
                }
            }

            if ((DuoNetworkSession.RemoteGamers.Count > 0) && (DuoNetworkSession.RemoteGamers[0] != null))
            {
                gamer.SendData(DuoPacketWriter, SendDataOptions.ReliableInOrder, DuoNetworkSession.RemoteGamers[0]);
                DuoNetworkSession.Update();
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Per-frame pump. It updates the session, which can raise the hooked events, and then
        /// either sends local turn data or reads one remote packet, depending on ActiveTurn.
        /// </summary>
        public void UpdateNetworkSession()
        {
            if (DuoNetworkSession == null)
            {
                return ;
            }

            bool NeedToSend = false;
            bool ReliableMessage = false;
            // Session events such as GamerJoined and GamerLeft are raised during this Update call,
            // so the handlers run before the code below.
            DuoNetworkSession.Update();

            if (DuoNetworkSession == null)
            {
                return;
            }

            LocalNetworkGamer LocalPlayer;
            // With no local gamer there is nobody to send or receive as, so the frame ends here.
            if (DuoNetworkSession.LocalGamers.Count > 0)
            {
                LocalPlayer = DuoNetworkSession.LocalGamers[0];
            }
            else
            {
                return ;
            }

            // During the local turn this branch only sends. Incoming packets wait in the queue
            // until ActiveTurn turns false.
            if (ActiveTurn)
            {
                // An end of turn takes priority over a cursor update. Its packet always carries
                // the board X and Y, even when the cursor is off the board, and is sent reliably;
                // the flag is cleared as soon as the packet is queued.
                if (EndOfTurn)
                {
                    DuoPacketWriter.Write((int)PACKET_TYPE.END_TURN);
                    DuoPacketWriter.Write(Player1SelectedCard);
                    DuoPacketWriter.Write(Player1OnBoard);
                    DuoPacketWriter.Write(Player1BoardX);
                    DuoPacketWriter.Write(Player1BoardY);
                    NeedToSend = true;
                    ReliableMessage = true;
                    EndOfTurn = false;
                }
                else if ((OldPlayer1BoardX != Player1BoardX 
                    || OldPlayer1BoardY != Player1BoardY 
                    || OldPlayer1SelectedCard != Player1SelectedCard 
                    || OldPlayer1OnBoard != Player1OnBoard)
                    && Environment.TickCount - LastPacketTime >= ForcedPacketDelay)
                {
                    DuoPacketWriter.Write((int)PACKET_TYPE.CURSOR_LOCATION);
                    DuoPacketWriter.Write(Player1SelectedCard);
                    DuoPacketWriter.Write(Player1OnBoard);
                    // Board coordinates are written only when the cursor is on the board, and the
                    // receiving case reads them only when it receives true. Moving from card 2 to
                    // card 3 in the hand sends the type, 3 and false.
                    if (Player1OnBoard)
                    {
                        DuoPacketWriter.Write(Player1BoardX);
                        DuoPacketWriter.Write(Player1BoardY);
                    }

                    // The sent state is recorded so the next frame sends again only on a further
                    // change.
                    OldPlayer1BoardX = Player1BoardX;
                    OldPlayer1BoardY = Player1BoardY;
                    OldPlayer1OnBoard = Player1OnBoard;
                    OldPlayer1SelectedCard = Player1SelectedCard;

                    NeedToSend = true;
                }

                if (NeedToSend)
                {
                    LastPacketTime = Environment.TickCount;

                    if (ReliableMessage)
                    {
                        // Without a recipient argument the data goes to every gamer in the
                        // session, which here is the one opponent.
                        LocalPlayer.SendData(DuoPacketWriter, SendDataOptions.Reliable);
                    }
                    else
                    {
                        // Unreliable delivery is enough for cursor updates, since each later
                        // packet carries the whole cursor state anyway.
                        LocalPlayer.SendData(DuoPacketWriter, SendDataOptions.None);
                    }
                }

            }
            else
            {
                //Non-Local Player is Playing, so take in the packets
                if (LocalPlayer.IsDataAvailable)
                {
                    NetworkGamer sender;
                    LocalPlayer.ReceiveData(DuoPacketReader, out sender);
                    // The leading type int decides how many fields the case below reads.
                    PACKET_TYPE PacketTypeID = (PACKET_TYPE)DuoPacketReader.ReadInt32();
                    switch(PacketTypeID)
                    {
                        case PACKET_TYPE.CURSOR_LOCATION:
                            Player2SelectedCard = DuoPacketReader.ReadInt32();
                            Player2OnBoard = DuoPacketReader.ReadBoolean();
                            if(Player2OnBoard)
                            {
                                Player2BoardX = DuoPacketReader.ReadInt32();
                                Player2BoardY = DuoPacketReader.ReadInt32();
                            }
                            break;
                        case PACKET_TYPE.END_TURN:
                            Player2SelectedCard = DuoPacketReader.ReadInt32();
                            Player2OnBoard = DuoPacketReader.ReadBoolean();
                            Player2BoardX = DuoPacketReader.ReadInt32();
                            Player2BoardY = DuoPacketReader.ReadInt32();
                            // Reuses EndOfTurn to tell MakeNetworkMove to press the button once
                            // the local cursor has reached the remote position.
                            EndOfTurn = true;
                            break;
                        case PACKET_TYPE.THANKYOU:
                            Thankyou = true;
                            break;
                        case PACKET_TYPE.WHOS_TURN:
                            WhoStarts = DuoPacketReader.ReadInt32();
                            break;
                        case PACKET_TYPE.ELEMENTAL_INFO:
                            {
                                for (int x = 0; x < 4; x++)
                                {
                                    for (int y = 0; y < 3; y++)
                                    {
                                        // Writes into the field board's existing cells in the
                                        // sender's x-major order and casts each int back to an
                                        // element.
                                        GameBoard[x, y].CellElement = (CARD_ELEMENTS)DuoPacketReader.ReadInt32();
                                    }
                                }
                                GotBoardElements = true;
                            }
                            break;
                        case PACKET_TYPE.DECK_INFO:
                            {
                                //Read in Card details.
                                //Not neccesary to read original Elemental Attribute, since the card name can uniquely define
                                //what element they are.

                                for (int i = 0; i < 6; i++)
                                {
                                    // Reads the six names written by SendDeckInfo and records each
                                    // as last seen with the current opponent's name.
                                    Player2Cards[i] = DuoPacketReader.ReadString();

                                    //Update our card last seen database, Since Player #2 is sharing the deck
                                    //with us.
                                    SystemVars.g_PlayerOneProfile.SetCardLastSeen(Player2Cards[i],Player2Name);
                                }
                                Player2GotCards = true;
                                //And ACK packet with a THANK YOU!
                                SendThankyou();
                            }
                            
                            break;
                        case PACKET_TYPE.STOLEN_CARDS:
                            {
                                int TotalStolen;
                                TotalStolen = DuoPacketReader.ReadInt32();
                                // The count is checked before any name is read, so a bad count
                                // cannot index past the end of LostCards. A rejected packet
                                // changes nothing, and the next ReceiveData refills the reader
                                // anyway.
                                if (TotalStolen < 0 || TotalStolen > LostCards.Length)
                                {
                                    break;
                                }
                                for (int i = 0; i < TotalStolen; i++)
                                {
                                    LostCards[i] = DuoPacketReader.ReadString();
                                }
                                // Only the first TotalStolen entries are replaced; later entries
                                // may still hold names from an earlier packet.
                                TotalLostCards = TotalStolen;
                                LostCardsReceived = true;
                            }
                            break;
                        case PACKET_TYPE.REQUEST_REMATCH:
                            PlayerWantsRematch = true;
                            break;
                    }

                }
            }
            
        }
        
        /// <summary>
        /// Turns the remote cursor into at most one simulated input per 125 ms, steering the local
        /// Player1 cursor one step toward the remote one. The timestamp advances even when no
        /// action is returned.
        /// </summary>
        public INPUT_ACTIONS MakeNetworkMove()
        {
            if (Environment.TickCount - LastMoveTime < 125)
            {
                return INPUT_ACTIONS.ACTION_NULL;
            }
            LastMoveTime = Environment.TickCount;

            if (Player2OnBoard)
            {
                // The remote cursor is on the board but the local one is still in the hand. The
                // local selection moves toward the remote card and presses the button when they
                // match. With local card 4 and remote card 1, it returns UP three times over about
                // 375 ms and then BUTTON_ONE.
                if (!Player1OnBoard)
                {
                    //We are on the GUI selecting cards.
                    if (Player1SelectedCard == Player2SelectedCard)
                    {
                        return INPUT_ACTIONS.ACTION_BUTTON_ONE;
                    }
                    else if (Player1SelectedCard > Player2SelectedCard)
                    {
                        return INPUT_ACTIONS.ACTION_UP;
                    }
                    else if (Player1SelectedCard < Player2SelectedCard)
                    {
                        return INPUT_ACTIONS.ACTION_DOWN;
                    }
                }
                else
                {
                    //Board Movement
                    if (Player1BoardX > Player2BoardX)
                    {
                        return INPUT_ACTIONS.ACTION_LEFT;
                    }
                    if (Player1BoardX < Player2BoardX)
                    {
                        return INPUT_ACTIONS.ACTION_RIGHT;
                    }
                    if (Player1BoardY > Player2BoardY)
                    {
                        return INPUT_ACTIONS.ACTION_UP;
                    }
                    if (Player1BoardY < Player2BoardY)
                    {
                        return INPUT_ACTIONS.ACTION_DOWN;
                    }

                    // The button is pressed on the board only after an END_TURN packet has arrived
                    // and both coordinates match. The flag is cleared so the placement is pressed
                    // once.
                    if (EndOfTurn)
                    {
                        if (Player1BoardX == Player2BoardX && Player1BoardY == Player2BoardY)
                        {
                            EndOfTurn = false;
                            return INPUT_ACTIONS.ACTION_BUTTON_ONE;
                        }
                    }
                }
            }
            else
            {
                //Handle No Card Selected.
                if (Player1SelectedCard > Player2SelectedCard)
                {
                    return INPUT_ACTIONS.ACTION_UP;
                }
                else if (Player1SelectedCard < Player2SelectedCard)
                {
                    return INPUT_ACTIONS.ACTION_DOWN;
                }
            }

            return INPUT_ACTIONS.ACTION_NULL;
        }

        /// <summary>
        /// Requires an existing session; it clears the ready state through the session.
        /// </summary>
        public void ResetAllReady()
        {
            DuoNetworkSession.ResetReady();
        }

        /// <summary>
        /// Must be called each frame before UpdateNetworkSession, so that cursor changes and the
        /// switch between sending and receiving take effect in that update.
        /// </summary>
        public void SetPlayerNetworkData(bool MyTurn,int SelectedCard,int BoardX, int BoardY, bool OnBoard)
        {
            ActiveTurn = MyTurn;
            Player1SelectedCard = SelectedCard;
            Player1BoardX = BoardX;
            Player1BoardY = BoardY;
            Player1OnBoard = OnBoard;
        }
        //===========================
        private void HookNetworkEvents()
        {
            // Each successful host or join attaches these four handlers to its new session object.
            DuoNetworkSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>(PlayerJoinedEvent);
            DuoNetworkSession.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>(SessionEndedEvent);
            DuoNetworkSession.GamerLeft += new EventHandler<GamerLeftEventArgs>(PlayerLeftEvent);
            DuoNetworkSession.GameEnded += new EventHandler<GameEndedEventArgs>(EndGame);
        }

        //==========================
        //Callbacks
        private void PlayerJoinedEvent(object sender, GamerJoinedEventArgs e)
        { 
            int GamerNum = DuoNetworkSession.AllGamers.IndexOf(e.Gamer);

            // Gamers that are local, or that share the local profile's gamertag, are ignored; only
            // the opponent sets the Player2 fields.
            if (e.Gamer.Gamertag != SystemVars.g_PlayerOneProfile.GetGamerTag() && !e.Gamer.IsLocal)
            {
                Player2Present = true;
                Player2Name = e.Gamer.Gamertag;

                //Refresh Ready State if we are the host
                if (SystemVars.g_NetworkMode == Duodecad.NETWORK_TYPES.HOST)
                {
                    // On the host, ready flags are reset when the opponent arrives, so both
                    // players must confirm readiness again with the two of them present.
                    DuoNetworkSession.ResetReady();
                }
            }
        }

        private void PlayerLeftEvent(object sender, GamerLeftEventArgs e)
        {
            // Any departure ends the game from this object's point of view; the caller reads
            // GameEnded and the message.
            LastNetworkMessage = "Player left the game. " + e.Gamer.Gamertag;
            GameEnded = true;
        }

        private void SessionEndedEvent(object sender, NetworkSessionEndedEventArgs e)
        {
            LastNetworkMessage = "Session Ended. " + e.EndReason;
            GameEnded = true;
        }
        
        //==========================
        //Lobby Functions
        private void RequestGamesList()
        {
            // Only arms the request. DrawNetworkLobby then shows the searching dialog and sets
            // FetchGamesList, and the next ProcessNetworkLobby runs the blocking search, so the
            // dialog is on screen before the search blocks.
            NeedGamesList = true;
            
        }

        /// <summary>
        /// Queues the lobby text and renders it. The list of games goes on the left, and the
        /// details of the highlighted game go in a column starting at x 622. The font depends on
        /// the big-font and simple-font settings.
        /// </summary>
        public void DrawNetworkLobby()
        {
            HS_Text.SetTextFont(HS_Text.MenuHeaderFont);
            HS_Text.AddText("Network Lobby", 302, 140, Color.White, true);

            if (SystemVars.g_UseBigFonts == false)
            {
                if (SystemVars.g_UseSimpleFonts == true)
                {
                    HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                }
                else
                {
                    HS_Text.SetTextFont(HS_Text.MenuMainFont);
                }
            }
            else
            {
                if (SystemVars.g_UseSimpleFonts == true)
                {
                    HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                }
                else
                {
                    HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
                }
            }
            
            HS_Text.AddText(LocalLanguage.NetworkDetails, 622, 210, Color.White, true);

            if (FoundGames.Count < 1)
            {
                HS_Text.AddText(LocalLanguage.NetworkNoGames, 325, 210, Color.White, true);
            }
            else
            {
                string LobbyFound = "";
                // The placeholder token in the localized string is replaced by the number of games
                // found.
                LobbyFound = LocalLanguage.NetworkFoundGames.Replace("%GAMESCOUNT%", FoundGames.Count.ToString());
                HS_Text.AddText(LobbyFound, 325, 210, Color.White, true);

                if (SystemVars.g_UseBigFonts == false)
                {
                    HS_Text.SetTextFont(HS_Text.MenuSmallFont);
                }
                else
                {
                    HS_Text.SetTextFont(HS_Text.MenuMainFont);
                }

                //Just draw what we can to the screen. 
                int DrawTarget = MaxLobbyDrawSize;
                if (DrawTarget > FoundGames.Count)
                {
                    DrawTarget = FoundGames.Count;
                }

                // Rows sit 22 pixels apart, starting at y 252, so the fourth row is drawn at y
                // 318.
                for (int i = 0; i < DrawTarget; i++)
                {

                    // Both sides add the same offset, so this holds exactly when row i is the
                    // highlighted row. That row is drawn in RoyalBlue and gets the detail column.
                    if (i + LobbyScrollOffset == LobbySelectedIndex + LobbyScrollOffset)
                    {
                        HS_Text.AddText(FoundGames[i + LobbyScrollOffset].Host + "'s Game", 332, 252 + (i * 22), Color.RoyalBlue);
                    }
                    else
                    {
                        HS_Text.AddText(FoundGames[i + LobbyScrollOffset].Host + "'s Game", 332, 252 + (i * 22), Color.White);
                    }

                    //Draw Additional Details
                    if (i + LobbyScrollOffset == LobbySelectedIndex + LobbyScrollOffset)
                    {

                        HS_Text.AddText(LocalLanguage.NetworkGameHost + " ", 622, 252, Color.White);
                        HS_Text.AddText(FoundGames[i + LobbyScrollOffset].Host, 775, 252, Color.White);

                        HS_Text.AddText(LocalLanguage.NetworkHasGameStarted, 622, 274, Color.White);
                        if (FoundGames[i + LobbyScrollOffset].Full == true)
                        {
                            HS_Text.AddText(LocalLanguage.GenericYes, 775, 274, Color.White);
                        }
                        else
                        {
                            HS_Text.AddText(LocalLanguage.GenericNo, 775, 274, Color.White);
                        }

                        HS_Text.AddText(LocalLanguage.NetworkMaxCardLevel, 622, 296, Color.White);
                        HS_Text.AddText(FoundGames[i + LobbyScrollOffset].MaxCardLevel.ToString(), 775, 296, Color.White);

                        HS_Text.AddText(LocalLanguage.NetworkGameTradeRules, 622, 318, Color.White);
                        // All trade names are drawn at the same spot. Decoding sets at most one
                        // trade flag, so at most one name appears.
                        if (FoundGames[i + LobbyScrollOffset].GameRules.GameRule_TradeAll == true)
                        {
                            HS_Text.AddText("All", 775, 318, Color.White);
                        }
                        if (FoundGames[i + LobbyScrollOffset].GameRules.GameRule_TradeDifference == true)
                        {
                            HS_Text.AddText("Difference", 775, 318, Color.White);
                        }
                        if (FoundGames[i + LobbyScrollOffset].GameRules.GameRule_TradeDirect == true)
                        {
                            HS_Text.AddText("Direct", 775, 318, Color.White);
                        }
                        if (FoundGames[i + LobbyScrollOffset].GameRules.GameRule_TradeNone == true)
                        {
                            HS_Text.AddText("None", 775, 318, Color.White);
                        }
                        if (FoundGames[i + LobbyScrollOffset].GameRules.GameRule_TradeOne == true)
                        {
                            HS_Text.AddText("One", 775, 318, Color.White);
                        }
                        if (FoundGames[i + LobbyScrollOffset].GameRules.GameRule_TradeRandom == true)
                        {
                            HS_Text.AddText("Random", 775, 318, Color.White);
                        }

                        // Rule names form a grid of two columns, at x 622 and x 752, with four
                        // rows 22 pixels apart. Active rules are drawn in white and inactive ones
                        // in gray.
                        HS_Text.AddText(LocalLanguage.NetworkActiveGameRules, 622, 360, Color.White);

                        //Row 1
                        if (FoundGames[i + LobbyScrollOffset].GameRules.GameRule_Brothers == true)
                        {
                            HS_Text.AddText("¤ Brothers", 622, 382, Color.White);
                        }
                        else
                        {
                            HS_Text.AddText("¤ Brothers", 622, 382, Color.Gray);
                        }

                        if (FoundGames[i + LobbyScrollOffset].GameRules.GameRule_Bully == true)
                        {
                            HS_Text.AddText("¤ Bully", 622, 404, Color.White);
                        }
                        else
                        {
                            HS_Text.AddText("¤ Bully", 622, 404, Color.Gray);
                        }

                        if (FoundGames[i + LobbyScrollOffset].GameRules.GameRule_Combo == true)
                        {
                            HS_Text.AddText("¤ Combo", 622, 426, Color.White);
                        }
                        else
                        {
                            HS_Text.AddText("¤ Combo", 622, 426, Color.Gray);
                        }

                        if (FoundGames[i + LobbyScrollOffset].GameRules.GameRule_Elemental == true)
                        {
                            HS_Text.AddText("¤ Elemental", 622, 448, Color.White);
                        }
                        else
                        {
                            HS_Text.AddText("¤ Elemental", 622, 448, Color.Gray);
                        }

                        //Row 2
                        if (FoundGames[i + LobbyScrollOffset].GameRules.GameRule_Lucky12 == true)
                        {
                            HS_Text.AddText("¤ Lucky 12", 752, 382, Color.White);
                        }
                        else
                        {
                            HS_Text.AddText("¤ Lucky 12", 752, 382, Color.Gray);
                        }

                        if (FoundGames[i + LobbyScrollOffset].GameRules.GameRule_Open == true)
                        {
                            HS_Text.AddText("¤ Open", 752, 404, Color.White);
                        }
                        else
                        {
                            HS_Text.AddText("¤ Open", 752, 404, Color.Gray);
                        }

                        if (FoundGames[i + LobbyScrollOffset].GameRules.GameRule_Plus == true)
                        {
                            HS_Text.AddText("¤ Plus", 752, 426, Color.White);
                        }
                        else
                        {
                            HS_Text.AddText("¤ Plus", 752, 426, Color.Gray);
                        }

                        if (FoundGames[i + LobbyScrollOffset].GameRules.GameRule_Same == true)
                        {
                            HS_Text.AddText("¤ Same", 752, 448, Color.White);
                        }
                        else
                        {
                            HS_Text.AddText("¤ Same", 752, 448, Color.Gray);
                        }
                    }

                }
            }
            // The option row uses the main menu font again, which the list had replaced with the
            // smaller font.
            if (SystemVars.g_UseBigFonts == false)
            {
                if (SystemVars.g_UseSimpleFonts == true)
                {
                    HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                }
                else
                {
                    HS_Text.SetTextFont(HS_Text.MenuMainFont);
                }
            }
            else
            {
                if (SystemVars.g_UseSimpleFonts == true)
                {
                    HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                }
                else
                {
                    HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
                }
            }
            HS_Text.AddText(LocalLanguage.NetworkOptionRefresh, 350, 540, Color.White, true);
            HS_Text.AddText(LocalLanguage.NetworkOptionJoin, 520, 540, Color.White, true);
            HS_Text.AddText(LocalLanguage.NetworkOptionBack, 690, 540, Color.White, true);

            // Flushes all the text queued above in a single render call.
            HS_Text.RenderText();

            // The searching dialog is drawn over the lobby first; FetchGamesList makes the next
            // ProcessNetworkLobby perform the search.
            if (NeedGamesList)
            {
                SystemVars.g_CardOverlay.DrawDialog(SystemVars.g_MainDevice.GraphicsDevice.Viewport.Width / 2, SystemVars.g_MainDevice.GraphicsDevice.Viewport.Height / 2, true, LocalLanguage.SearchingNetwork);
                FetchGamesList = true;
            }
        }

        public enum LOBBY_RETURN_TYPES
        {
            NULL,
            CANCEL,
            JOIN_GAME
        }

        /// <summary>
        /// NeedGamesList means a search has been requested; FetchGamesList means the searching
        /// dialog has been drawn and the search may run.
        /// </summary>
        private bool NeedGamesList = false;
        private bool FetchGamesList = false;

        /// <summary>
        /// Handles one lobby frame: a pending or timed search, cursor movement with scrolling, and
        /// the join, cancel and refresh buttons. It returns JOIN_GAME only after JoinGame succeeds.
        /// </summary>
        public Duodecad.LOBBY_RETURN_TYPES ProcessNetworkLobby(INPUT_ACTIONS Input)
        {   

            // The search runs only after DrawNetworkLobby has shown the dialog. Both flags and the
            // timestamp are reset afterwards, which restarts the 20-second refresh interval.
            if (FetchGamesList)
            {
                //See what games are available, and build a list with details.
                FindNetworkGames();
                LastLobbyUpdate = Environment.TickCount;
                FetchGamesList = false;
                NeedGamesList = false;
            }
            // Once more than LobbyRefreshRate milliseconds have passed, a new search is requested
            // through the same dialog-first path.
            if (Environment.TickCount - LastLobbyUpdate > LobbyRefreshRate)
            {
                RequestGamesList();
            }

            //Process Input
            if (Input == INPUT_ACTIONS.ACTION_DOWN)
            {
                // The highlight moves down within the window until it reaches the eleventh row or
                // the last game; after that the window scrolls instead. With 15 games, row 10 and
                // offset 0, DOWN sets the offset to 1 and selects game 11.
                if (LobbySelectedIndex + 1 < MaxLobbyDrawSize && LobbySelectedIndex + 1 < FoundGames.Count)
                {
                    LobbySelectedIndex++;
                }
                else
                {
                    if (LobbySelectedIndex + LobbyScrollOffset + 1 < FoundGames.Count)
                    {
                        LobbyScrollOffset++;
                    }
                }
            }
            if (Input == INPUT_ACTIONS.ACTION_UP)
            {
                // The highlight moves up within the window. At the top row, the window scrolls
                // back one game, and the clamp below stops it at 0.
                if (LobbySelectedIndex - 1 >= 0)
                {
                    LobbySelectedIndex--;
                }
                else
                {
                    LobbyScrollOffset--;
                }
            }

            if (LobbySelectedIndex < 0)
            {
                LobbySelectedIndex = 0;
            }
            // The offset is capped at the game count minus eleven. With five games that cap is -6,
            // which the next check raises to 0.
            if (LobbyScrollOffset > FoundGames.Count - MaxLobbyDrawSize)
            {
                LobbyScrollOffset = FoundGames.Count - MaxLobbyDrawSize;
            }
            if (LobbyScrollOffset < 0)
            {
                LobbyScrollOffset = 0;
            }

            // Absolute index into FoundGames; other code can read it after this call.
            FinalSelectedIndex = LobbySelectedIndex + LobbyScrollOffset;

            if (Input == INPUT_ACTIONS.ACTION_BUTTON_ONE)
            {
                // A join is attempted only when the index points at an existing entry. A failed
                // join keeps the lobby open and returns NULL.
                if (FoundGames != null && FoundGames.Count > 0 && FinalSelectedIndex < FoundGames.Count)
                {
                    if (JoinGame(FoundGames[FinalSelectedIndex].Host) == true)
                    {
                        return Duodecad.LOBBY_RETURN_TYPES.JOIN_GAME;
                    }
                }
            }

            if (Input == INPUT_ACTIONS.ACTION_BUTTON_TWO)
            {
                return Duodecad.LOBBY_RETURN_TYPES.CANCEL;
            }

            // A manual refresh follows the same dialog-first path as the timed one.
            if (Input == INPUT_ACTIONS.ACTION_BUTTON_THREE)
            {
                RequestGamesList();
            }

            return Duodecad.LOBBY_RETURN_TYPES.NULL;
        }

    }
}
