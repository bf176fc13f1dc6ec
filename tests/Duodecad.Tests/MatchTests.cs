using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Duodecad;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Duodecad.Tests
{
    /// <summary>
    /// The match jobs, played through Game1 with the keyboard-driven pads as a player plays them:
    /// Play Game, a mode, the setup screen, Start, the picker, turns to a full board, the trade,
    /// back to the menu.
    /// </summary>
    public class MatchTests
    {
        public static void Set(object o, string name, object value)
        {
            o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(o, value);
        }

        /// <summary>The names a picker offers, one a card, in order.</summary>
        public static IEnumerable<string> Offered(CardPicker picker)
        {
            return picker.AvailiableCards.SelectMany(c => Enumerable.Repeat(c.CardName, c.CardCount)).OrderBy(n => n);
        }

        /// <summary>The pad keys of one player: A, up, down, left, right.</summary>
        static readonly Keys[] PadOne = { Keys.Enter, Keys.Up, Keys.Down, Keys.Left, Keys.Right };
        static readonly Keys[] PadTwo = { Keys.NumPad0, Keys.NumPad8, Keys.NumPad2, Keys.NumPad4, Keys.NumPad6 };

        static CardGame Engine(GameHarness g) { return g.Field<CardGame>("CardEngine"); }

        /// <summary>Main menu → Play Game → the mode's entry → setup keys → Start; on to the picker.</summary>
        internal static void StartMatch(GameHarness g, int mode, params Keys[] setup)
        {
            g.Choose(0);
            g.Choose(mode);
            g.WaitFor(() => SystemVars.g_ActiveMenu == Menu.MENU_SCREENS.MENU_GAME_SETUP && !Menu.WaitingForFade, "the setup screen");
            foreach (Keys key in setup)
                g.Press(key, 3);
            g.Press(Keys.Q, 30);
            g.WaitFor(() => Engine(g).CurrentState == CardGame.CARD_GAME_STATES.PICK_CARDS, "the card picker");
        }

        /// <summary>Picks six cards row by row (A, and down when a row is used up).</summary>
        static void PickSix(GameHarness g, Keys[] pad, CardGame.CARD_GAME_STATES until)
        {
            object picker = GameHarness.Get<object>(Engine(g), "PlayerCardPicker");
            for (int i = 0; i < 40 && Engine(g).CurrentState != until; i++)
            {
                int before = GameHarness.Get<int>(picker, "Player1CardsTotal");
                g.Press(pad[0], 3);
                if (Engine(g).CurrentState != until && GameHarness.Get<int>(picker, "Player1CardsTotal") == before)
                    g.Press(pad[2], 3);
            }
            Assert.Equal(until, Engine(g).CurrentState);
        }

        /// <summary>Plays every turn of the pad players (the AI plays its own) until the board is
        /// full: A on the first card in hand, the cursor to the first free cell, A.</summary>
        static void PlayToFullBoard(GameHarness g, Keys[] playerOne, Keys[] playerTwo)
        {
            CardGame e = Engine(g);
            for (int i = 0; i < 4000 && e.CurrentState == CardGame.CARD_GAME_STATES.IN_GAME; i++)
            {
                Keys[] pad = e.WhosTurn == 1 ? playerOne : playerTwo;
                if (e.TurnWait || pad == null || e.BoardFull())
                {
                    g.Frames(5);
                    continue;
                }
                if (e.nCursorMode != CardGame.CURSOR_MODES.ON_BOARD)
                {
                    g.Press(pad[0], 3);
                    continue;
                }
                int free = Enumerable.Range(0, 12).First(c => e.GameBoard[c % 4, c / 4].Owner == 0);
                int x = free % 4, y = free / 4;
                if (e.nCursorBoardY != y)
                    g.Press(e.nCursorBoardY > y ? pad[1] : pad[2], 3);
                else if (e.nCursorBoardX != x)
                    g.Press(e.nCursorBoardX > x ? pad[3] : pad[4], 3);
                else
                    g.Press(pad[0], 3);
            }
            // The one-pad mode has no trade and goes on to the rematch screen at once.
            g.WaitFor(() => e.CurrentState == CardGame.CARD_GAME_STATES.GAME_END || e.CurrentState == CardGame.CARD_GAME_STATES.REMATCH, "the end of the match");
        }

        /// <summary>A until the trade is done and the rematch screen shows, then B back to the menu.</summary>
        static void FinishToMenu(GameHarness g, Keys a)
        {
            for (int i = 0; i < 20 && Engine(g).CurrentState == CardGame.CARD_GAME_STATES.GAME_END; i++)
                g.Press(a, 30);
            Assert.Equal(CardGame.CARD_GAME_STATES.REMATCH, Engine(g).CurrentState);
            g.Press(Keys.RightShift, 30);
            Assert.Equal(GAME_STATE.STATE_MENU, SystemVars.g_EngineState);
        }

        static List<string> Seen(DuoProfile p)
        {
            return GameHarness.Get<List<ProfileGameCard>>(p, "PlayerSeenCards").Select(c => c.CardName).ToList();
        }

        [Fact]
        public void VersusAiMatchWithTradeOneIsPlayedTradedAndSaved()
        {
            using (GameHarness g = new GameHarness())
            {
                g.DrawEvery = 8;
                g.StartToMainMenu();
                DuoProfile p1 = SystemVars.g_PlayerOneProfile;
                int owned = p1.TotalOwnedCards(), coins = p1.GetCurrency();
                HashSet<string> seen = new HashSet<string>(Seen(p1));
                // Trade row: None → One; Elemental, Combo, Plus and Same on.
                StartMatch(g, 0, Keys.Down, Keys.Right, Keys.Down, Keys.Enter, Keys.Down, Keys.Enter,
                    Keys.Down, Keys.Down, Keys.Down, Keys.Enter, Keys.Down, Keys.Down, Keys.Enter);
                CardGame e = Engine(g);
                Assert.True(e.Rules.GameRule_TradeOne && e.Rules.GameRule_Elemental && e.Rules.GameRule_Combo
                    && e.Rules.GameRule_Plus && e.Rules.GameRule_Same && !e.Rules.GameRule_Bully);
                PickSix(g, PadOne, CardGame.CARD_GAME_STATES.IN_GAME);
                string[] aiCards = e.PlayerTwoDeck.Select(c => c.CardName).ToArray();
                PlayToFullBoard(g, PadOne, null);
                int p1Score = e.Player1Score, p2Score = e.Player2Score;
                FinishToMenu(g, Keys.Enter);

                int won = p1Score > p2Score ? 1 : 0, drawn = p1Score == p2Score ? 1 : 0;
                int traded = owned + (p1Score > p2Score ? 1 : p1Score < p2Score ? -1 : 0);
                // Back in the menu the game tops a collection up to seven cards.
                Assert.Equal(Math.Max(7, traded), p1.TotalOwnedCards());
                Assert.Equal(1, p1.GetGamesPlayed());
                Assert.Equal(won, p1.GetGamesWon());
                Assert.Equal(drawn, p1.GetGamesDrawn());
                // Bonuses are credited as they happen, then once more times the win or lose factor.
                int multiplier = won == 1 ? Currency.WinMultiplier : Currency.LoseMultiplier;
                Assert.Equal(coins + e.RoundCurrencyP1 + e.RoundCurrencyP1 / multiplier, p1.GetCurrency());
                Assert.All(aiCards, name => Assert.True(p1.HaveSeenCard(name)));
                // Each card is seen once, however often it is met; a card that tops the
                // collection up after a loss is seen too.
                seen.UnionWith(aiCards);
                seen.UnionWith(Enumerable.Range(0, p1.TotalOwnedCards()).Select(i => p1.GetCardFromIndex(i)));
                Assert.Equal(seen.OrderBy(n => n, StringComparer.Ordinal), Seen(p1));

                DuoProfile saved = GameHarness.Saved("Tester");
                Assert.Equal(p1.TotalOwnedCards(), saved.TotalOwnedCards());
                Assert.Equal(p1.GetCurrency(), saved.GetCurrency());
                Assert.Equal(1, saved.GetGamesPlayed());
                Assert.Equal(won, saved.GetGamesWon());
                Assert.Equal(Seen(p1), Seen(saved));
            }
        }

        [Fact]
        public void LocalMatchOnOnePadWithAGuestEndsWithoutTrade()
        {
            using (GameHarness g = new GameHarness())
            {
                g.DrawEvery = 8;
                g.StartToMainMenu();
                DuoProfile p1 = SystemVars.g_PlayerOneProfile;
                int owned = p1.TotalOwnedCards();
                // The trade row is skipped in this mode and the trade forced to None.
                StartMatch(g, 1, Keys.Down, Keys.Right, Keys.Enter);
                Assert.True(Engine(g).Rules.GameRule_TradeNone);
                PickSix(g, PadOne, CardGame.CARD_GAME_STATES.WAITING_FOR_PLAYERS);
                // The guest opens the custom decks (Y), tries one (A) and goes back to the cards.
                g.Press(Keys.Space, 3);
                g.Press(Keys.Enter, 3);
                g.Press(Keys.Space, 3);
                PickSix(g, PadOne, CardGame.CARD_GAME_STATES.IN_GAME);
                PlayToFullBoard(g, PadOne, PadOne);
                int p1Score = Engine(g).Player1Score, p2Score = Engine(g).Player2Score;
                FinishToMenu(g, Keys.Enter);

                Assert.Equal(owned, p1.TotalOwnedCards());
                Assert.Equal(1, p1.GetGamesPlayed());
                Assert.Equal(p1Score > p2Score ? 1 : 0, p1.GetGamesWon());
                Assert.Equal(1, GameHarness.Saved("Tester").GetGamesPlayed());
            }
        }

        [Fact]
        public void LocalTwoPadMatchTradesCardsBetweenTwoSavedProfiles()
        {
            Environment.SetEnvironmentVariable("DUODECAD_GAMERTAG2", "Second");
            using (GameHarness g = new GameHarness())
            {
                g.DrawEvery = 8;
                g.StartToMainMenu();
                // A second player claims pad Two and signs in with a new profile.
                g.Press(Keys.NumPad0, 30);
                g.WaitFor(() => SystemVars.g_PlayerTwoProfile != null && SystemVars.g_PlayerTwoProfile.TotalOwnedCards() >= 7, "player two's profile");
                for (int i = 0; i < 5 && SystemVars.g_BlockingDialogShow; i++)
                    g.Press(Keys.Space, 30);
                DuoProfile p1 = SystemVars.g_PlayerOneProfile, p2 = SystemVars.g_PlayerTwoProfile;
                Assert.Equal("Second", p2.GetGamerTag());
                // A level 4 card for player two, above the level limit set below.
                GameCard gold = SystemVars.g_MainCardDeck.AllCards.First(c => c.CardBorder == CARD_BORDERS.GOLD);
                SystemVars.g_CardOverlay.DisableOverlay();
                p2.StorePlayerCard(gold);
                SystemVars.g_CardOverlay.EnableOverlay();
                int owned1 = p1.TotalOwnedCards(), owned2 = p2.TotalOwnedCards();
                // A Guest match first, which shares pad One, left at its picker (B).
                StartMatch(g, 1);
                g.Press(Keys.RightShift, 30);
                Assert.Equal(GAME_STATE.STATE_MENU, SystemVars.g_EngineState);
                // Level row: no limit → 3 (left nine times); trade row: None → Direct (left).
                StartMatch(g, 2, Enumerable.Repeat(Keys.Left, 9).Concat(new[] { Keys.Down, Keys.Left }).ToArray());
                Assert.Equal(3, SystemVars.g_MaxCardLevel);
                Assert.True(Engine(g).Rules.GameRule_TradeDirect);
                PickSix(g, PadOne, CardGame.CARD_GAME_STATES.WAITING_FOR_PLAYERS);
                // Player two backs out (B), player one picks again; player two is then offered
                // player two's own cards within the limit.
                g.Press(Keys.Decimal, 3);
                Assert.Equal(CardGame.CARD_GAME_STATES.PICK_CARDS, Engine(g).CurrentState);
                PickSix(g, PadOne, CardGame.CARD_GAME_STATES.WAITING_FOR_PLAYERS);
                CardPicker offered = GameHarness.Get<CardPicker>(GameHarness.Get<object>(Engine(g), "PlayerCardPicker"), "PlayerCardPicker");
                Assert.Equal(Enumerable.Range(0, owned2).Select(i => p2.GetCardFromIndex(i)).Where(n => n != gold.CardName).OrderBy(n => n),
                    Offered(offered));
                PickSix(g, PadTwo, CardGame.CARD_GAME_STATES.IN_GAME);
                CardGame e = Engine(g);
                string[] deck1 = e.PlayerOneDeck.Select(c => c.CardName).ToArray(), deck2 = e.PlayerTwoDeck.Select(c => c.CardName).ToArray();
                PlayToFullBoard(g, PadOne, PadTwo);
                int p1Score = e.Player1Score, p2Score = e.Player2Score;
                g.Press(Keys.Enter, 30);
                FinishToMenu(g, Keys.Enter);

                // The winner takes the six cards the loser laid; back in the menu the game tops the
                // loser's collection up to seven cards.
                int moved = p1Score > p2Score ? 6 : p1Score < p2Score ? -6 : 0;
                Assert.Equal(Math.Max(7, owned1 + moved), p1.TotalOwnedCards());
                Assert.Equal(Math.Max(7, owned2 - moved), p2.TotalOwnedCards());
                if (moved != 0)
                    Assert.All(moved > 0 ? deck2 : deck1, name => Assert.True((moved > 0 ? p1 : p2).DoesPlayerOwnCard(name)));
                Assert.Equal(p1.TotalOwnedCards(), GameHarness.Saved("Tester").TotalOwnedCards());
                Assert.Equal(p2.TotalOwnedCards(), GameHarness.Saved("Second").TotalOwnedCards());
                Assert.Equal(1, GameHarness.Saved("Second").GetGamesPlayed());
            }
        }

        [Fact]
        public void PauseResumesAndQuittingTakesThePenaltyBeforeTheSave()
        {
            using (GameHarness g = new GameHarness())
            {
                g.DrawEvery = 8;
                g.StartToMainMenu();
                DuoProfile p1 = SystemVars.g_PlayerOneProfile;
                p1.AddCurrency(5000);
                StartMatch(g, 0, Keys.Down, Keys.Right);
                PickSix(g, PadOne, CardGame.CARD_GAME_STATES.IN_GAME);
                CardGame e = Engine(g);
                g.WaitFor(() => e.WhosTurn == 1 && !e.TurnWait, "player one's turn", 3000);
                // One card of player one's on the board, taken by player two: player one is behind.
                e.nCursorMode = CardGame.CURSOR_MODES.ON_BOARD;
                e.nCursorCard = 0;
                e.nCursorBoardX = Enumerable.Range(0, 4).First(x => e.GameBoard[x, 0].Owner == 0);
                e.nCursorBoardY = 0;
                e.PlaceCard();
                e.GameBoard[e.nCursorBoardX, 0].Owner = 2;
                g.WaitFor(() => e.WhosTurn == 1 && !e.TurnWait, "player one's turn", 3000);
                int cards = Enumerable.Range(0, 12).Count(c => e.GameBoard[c % 4, c / 4].Owner != 0);

                g.Press(Keys.Q, 5);
                Assert.True(e.GamePaused);
                Assert.Contains("Penalty of " + (cards * 454) + "CC", SystemVars.g_DialogText);
                g.Press(Keys.Q, 5);
                Assert.False(e.GamePaused);
                g.Press(Keys.Q, 5);
                int coins = p1.GetCurrency();
                g.Press(Keys.Space, 10);
                Assert.Equal(GAME_STATE.STATE_MENU, SystemVars.g_EngineState);
                Assert.Equal(coins - cards * 454, p1.GetCurrency());
                Assert.Equal(p1.GetCurrency(), GameHarness.Saved("Tester").GetCurrency());
            }
        }
    }
}
