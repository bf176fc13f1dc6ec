using System;
using System.Collections.Generic;
using System.Linq;
using Duodecad;
using Xunit;

namespace Duodecad.Tests
{
    /// <summary>A game started to a match's card picker; the rule tests lay their own boards on it.</summary>
    public sealed class MatchFixture : IDisposable
    {
        internal readonly GameHarness Game = new GameHarness();
        public readonly CardGame Engine;

        public MatchFixture()
        {
            Game.DrawEvery = 8;
            Game.StartToMainMenu();
            MatchTests.StartMatch(Game, 0);
            Engine = Game.Field<CardGame>("CardEngine");
        }

        public void Dispose() { Game.Dispose(); }
    }

    /// <summary>
    /// The rules the matches rest on, through CardGame's and DuoAI's own methods on boards laid
    /// here. Cells are [x, y], x 0-3, y 0-2; y - 1 faces a card's north edge. Cards (N E S W):
    /// Pebblekin 4 3 4 3, Dewdrop 5 3 2 2, Sparkmite 2 6 1 3, Shadepup 3 5 3 5, Cinderfox 2 4 6 5,
    /// Mudling 3 2 5 4, Voidseer 8 6 3 8, Skyhawk 7 5 3 6, Tidecrab 7 3 5 2, Phoenix 8 9 6 9.
    /// </summary>
    public class RuleTests : IClassFixture<MatchFixture>
    {
        readonly CardGame e;
        readonly int[] nextSlot = new int[3];

        public RuleTests(MatchFixture fixture)
        {
            e = fixture.Engine;
            SystemVars.g_PlayerOneProfile.AddCurrency(-SystemVars.g_PlayerOneProfile.GetCurrency());
        }

        GameCard Card(string name)
        {
            GameCard card = e.CardHandler.GetCardByName(name);
            CardDeck.SetCardModel(ref card.CardBaseModel, card.CardModel);
            return card;
        }

        /// <summary>An empty board, both hands full of Pebblekins, and these rules.</summary>
        GameRules Board(CardGame.GAME_MODES mode = CardGame.GAME_MODES.VERSUS_AI)
        {
            GameRules rules = new GameRules();
            e.Rules = rules;
            e.GameMode = mode;
            foreach (BoardCell cell in e.GameBoard)
            {
                cell.CardID = -1; cell.Owner = 0; cell.OriginalOwner = 0; cell.CellElement = CARD_ELEMENTS.NONE;
                cell.Brothers = false; cell.Bully = false; cell.FlipCard = false;
            }
            for (int i = 0; i < 6; i++)
            {
                e.PlayerOneDeck[i] = Card("Pebblekin");
                e.PlayerTwoDeck[i] = Card("Pebblekin");
            }
            nextSlot[1] = nextSlot[2] = 0;
            MatchTests.Set(e, "CameraEvent", false);
            MatchTests.Set(e, "CommentryHandler", new GameCommentator());
            return rules;
        }

        /// <summary>The player lays the named card on the cell, as PlaceCard does for a turn.</summary>
        void Lay(int player, string name, int x, int y)
        {
            int slot = nextSlot[player]++;
            (player == 1 ? e.PlayerOneDeck : e.PlayerTwoDeck)[slot] = Card(name);
            e.WhosTurn = player;
            e.nCursorCard = slot;
            e.nCursorBoardX = x;
            e.nCursorBoardY = y;
            e.PlaceCard();
        }

        int Owner(int x, int y) { return e.GameBoard[x, y].Owner; }

        List<string> Messages()
        {
            return GameHarness.Get<System.Collections.IList>(e.CommentryHandler, "MessageQueue").Cast<GameCommentator.MessageContainer>().Select(m => m.MessageString).ToList();
        }

        [Fact]
        public void HigherEdgeCapturesAndElementsShiftEdgesByOne()
        {
            Board();
            Lay(2, "Pebblekin", 1, 0);
            Lay(1, "Sparkmite", 0, 0);          // east 6 > west 3
            Assert.Equal(1, Owner(1, 0));
            Assert.Equal(20, SystemVars.g_PlayerOneProfile.GetCurrency());
            Lay(2, "Pebblekin", 1, 1);
            Lay(1, "Dewdrop", 0, 1);            // east 3 = west 3: a tie does not capture
            Assert.Equal(2, Owner(1, 1));

            Board().GameRule_Elemental = true;
            e.GameBoard[0, 0].CellElement = CARD_ELEMENTS.WATER;
            e.GameBoard[1, 2].CellElement = CARD_ELEMENTS.WATER;
            Lay(2, "Pebblekin", 1, 0);
            Lay(1, "Dewdrop", 0, 0);            // water on water: 3 + 1 > 3
            Assert.Equal(1, Owner(1, 0));
            Lay(2, "Pebblekin", 2, 2);
            Lay(1, "Cinderfox", 1, 2);          // fire on water: 4 - 1 = 3
            Assert.Equal(2, Owner(2, 2));
            Assert.Equal(-1, e.GetAttackModifier(1, 2));
        }

        [Fact]
        public void SamePlusAndLucky12TakeTwoMatchingSidesAndComboChains()
        {
            foreach (bool combo in new[] { false, true })
            {
                Board().GameRule_Same = true;
                e.Rules.GameRule_Combo = combo;
                Lay(2, "Dewdrop", 0, 1);        // east 3
                Lay(2, "Pebblekin", 2, 1);      // west 3, south 4
                Lay(2, "Sparkmite", 2, 2);      // north 2
                Lay(1, "Pebblekin", 1, 1);      // west 3 = 3, east 3 = 3: Same
                Assert.Equal(1, Owner(0, 1));
                Assert.Equal(1, Owner(2, 1));
                // With Combo the taken Pebblekin attacks on: south 4 > north 2.
                Assert.Equal(combo ? 1 : 2, Owner(2, 2));
                Assert.Contains("Same!", Messages());
                Assert.Equal(combo, Messages().Contains("Combo!"));
            }

            Board().GameRule_Plus = true;
            Lay(2, "Cinderfox", 0, 1);          // east 4: 3 + 4 = 7
            Lay(2, "Mudling", 2, 1);            // west 4: 3 + 4 = 7
            Lay(1, "Pebblekin", 1, 1);
            Assert.Equal(1, Owner(0, 1));
            Assert.Equal(1, Owner(2, 1));
            Assert.Contains("Plus!", Messages());

            Board().GameRule_Lucky12 = true;
            Lay(2, "Cinderfox", 0, 1);          // 8 + 4 = 12
            Lay(2, "Skyhawk", 2, 1);            // 6 + 6 = 12, and 6 does not beat 6
            Lay(1, "Voidseer", 1, 1);
            Assert.Equal(1, Owner(2, 1));
            Assert.Contains("Lucky 12!", Messages());

            // A side that matches the placer's own card does not count.
            Board().GameRule_Same = true;
            Put(1, "Pebblekin", 0, 1);          // east 3 = 3, but player one's
            Put(2, "Pebblekin", 2, 1);          // west 3 = 3
            Put(2, "Cinderfox", 1, 0);          // south 6: no match, no capture
            Lay(1, "Pebblekin", 1, 1);
            Assert.Equal(2, Owner(2, 1));
            Assert.DoesNotContain("Same!", Messages());
        }

        /// <summary>Lays a card without a turn: no captures, no buffs.</summary>
        void Put(int player, string name, int x, int y)
        {
            int slot = nextSlot[player]++;
            GameCard card = Card(name);
            card.InHand = false;
            card.nBoardCellX = x;
            card.nBoardCellY = y;
            (player == 1 ? e.PlayerOneDeck : e.PlayerTwoDeck)[slot] = card;
            e.GameBoard[x, y].CardID = slot;
            e.GameBoard[x, y].Owner = e.GameBoard[x, y].OriginalOwner = player;
        }

        [Fact]
        public void BullyAndBrothersAreFoundOnEveryCell()
        {
            GameRules rules = Board();
            rules.GameRule_Bully = true;
            rules.GameRule_Brothers = true;
            // Two Tidecrabs each between two of player two's Pebblekins; two Sparkmites side by side.
            Put(1, "Tidecrab", 0, 0); Put(2, "Pebblekin", 1, 0); Put(2, "Pebblekin", 0, 1);
            Put(1, "Tidecrab", 3, 0); Put(2, "Pebblekin", 2, 0); Put(2, "Pebblekin", 3, 1);
            Put(1, "Sparkmite", 2, 2); Put(1, "Sparkmite", 3, 2);
            e.CheckSpecialBuffs();
            Assert.True(e.GameBoard[0, 0].Bully);
            Assert.True(e.GameBoard[3, 0].Bully);
            Assert.False(e.GameBoard[1, 0].Bully);
            Assert.Equal(-1, e.GetAttackModifier(0, 0));
            Assert.Equal(1, e.GetAttackModifier(2, 2));
            Assert.Equal(1, e.GetAttackModifier(3, 2));
            Assert.Equal(new[] { "Bully!", "Brothers!" }, Messages());
        }

        [Fact]
        public void AiCountsOnlyCardsItDoesNotOwnAsCaptures()
        {
            Board();
            // [0,0] and [0,2]: player one's weak Sparkmites, taken by the AI. [3,2]: the AI's own
            // Sparkmite (its hand slot 2), taken by player one; player one's slot 2 is a Phoenix.
            Put(1, "Sparkmite", 0, 0); Put(1, "Sparkmite", 0, 2);
            e.GameBoard[0, 0].Owner = e.GameBoard[0, 2].Owner = 2;
            nextSlot[2] = 2;
            Put(2, "Sparkmite", 3, 2);
            e.GameBoard[3, 2].Owner = 1;
            e.PlayerOneDeck[2] = Card("Phoenix");
            for (int i = 0; i < 6; i++) e.PlayerTwoDeck[i].InHand = false;
            e.PlayerTwoDeck[1] = Card("Pebblekin");
            foreach (DuoAI.AI_PERSONALITIES personality in Enum.GetValues(typeof(DuoAI.AI_PERSONALITIES)))
            {
                DuoAI ai = new DuoAI();
                ai.AiPersonality = personality;
                ai.SetCardAndBoard(e.PlayerTwoDeck, e.PlayerOneDeck, e.GameBoard, 2);
                ai.SetCursor(-1, 1, true);
                ai.MakeAiMove();
                // The Pebblekin (south 4) takes the Sparkmite (north 2) from [3,1]; [2,2] ties (3 = 3);
                // [0,1] touches only cards the AI owns.
                Assert.Equal(1, ai.MoveDestCard);
                Assert.Equal(3, ai.MoveDestX);
                Assert.Equal(1, ai.MoveDestY);
            }
        }

        /// <summary>A full board: player one laid the top and middle-left cells, player two the
        /// rest; player one then holds p1Cells of the twelve. One frame of the match ends it.</summary>
        void EndWith(CardGame.GAME_MODES mode, int p1Cells, Action<GameRules> rules, int roundCoins)
        {
            rules(Board(mode));
            string[] names = { "Pebblekin", "Dewdrop", "Sparkmite", "Shadepup", "Cinderfox", "Mudling" };
            for (int c = 0; c < 12; c++)
                Put(c < 6 ? 1 : 2, names[c % 6], c % 4, c / 4);
            for (int c = 0; c < 12; c++)
                e.GameBoard[c % 4, c / 4].Owner = c < p1Cells ? 1 : 2;
            e.RoundCurrencyP1 = e.RoundCurrencyP2 = roundCoins;
            e.TurnWait = false;
            e.CurrentState = CardGame.CARD_GAME_STATES.IN_GAME;
            e.CalculateScores();
            e.ProcessDuoGame();
            Assert.Equal(CardGame.CARD_GAME_STATES.GAME_END, e.CurrentState);
        }

        static DuoProfile NewProfile(string tag, params string[] cards)
        {
            DuoProfile p = new DuoProfile();
            p.NewProfile(tag);
            return p;
        }

        [Fact]
        public void TradesMoveTheLosersCardsAndTheEndCreditsCoinsAndStatsOnce()
        {
            DuoProfile p1 = SystemVars.g_PlayerOneProfile;
            DuoProfile p2 = SystemVars.g_PlayerTwoProfile = NewProfile("Second");
            try
            {
                foreach (string name in new[] { "Pebblekin", "Dewdrop", "Sparkmite", "Shadepup", "Cinderfox", "Mudling" })
                    p2.StorePlayerCard(e.CardHandler.GetCardByName(name));
                int owned1 = p1.TotalOwnedCards(), won1 = p1.GetGamesWon();

                // Two pads, player one wins 7-5, trade All: the six move from player two to one.
                EndWith(CardGame.GAME_MODES.HOTSEAT_2, 7, r => { r.GameRule_TradeNone = false; r.GameRule_TradeAll = true; }, 100);
                e.ProcessDuoGame();
                Assert.Equal(owned1 + 6, p1.TotalOwnedCards());
                Assert.Equal(0, p2.TotalOwnedCards());
                Assert.Equal(won1 + 1, p1.GetGamesWon());
                Assert.Equal(100 * Currency.WinMultiplier, p1.GetCurrency());
                Assert.Equal(100 * Currency.LoseMultiplier, p2.GetCurrency());

                // Player two wins 8-4 with trade One: the prizes are player one's laid cards,
                // and player two's win is paid as a win.
                EndWith(CardGame.GAME_MODES.HOTSEAT_2, 4, r => { r.GameRule_TradeNone = false; r.GameRule_TradeOne = true; }, 10);
                object dialog = GameHarness.Get<object>(e, "ChooseWinningsDialog");
                CardPicker prizes = GameHarness.Get<CardPicker>(dialog, "AvailiableCards");
                Assert.Equal(e.PlayerOneDeck.Select(c => c.CardName).OrderBy(n => n), MatchTests.Offered(prizes));
                Assert.Equal(1, p2.GetGamesWon());
                Assert.Equal(100 * Currency.LoseMultiplier + 10 * Currency.WinMultiplier, p2.GetCurrency());

                // A draw is paid once, the same to both.
                int coins1 = p1.GetCurrency(), coins2 = p2.GetCurrency();
                EndWith(CardGame.GAME_MODES.HOTSEAT_2, 6, r => { }, 10);
                Assert.Equal(coins1 + 10 * Currency.LoseMultiplier, p1.GetCurrency());
                Assert.Equal(coins2 + 10 * Currency.LoseMultiplier, p2.GetCurrency());
                Assert.Equal(1, p1.GetGamesDrawn());

                // Against the AI a signed-in second profile is not paid for the AI's win.
                coins2 = p2.GetCurrency();
                EndWith(CardGame.GAME_MODES.VERSUS_AI, 3, r => { }, 10);
                Assert.Equal(coins2, p2.GetCurrency());
                Assert.Equal(1, p2.GetGamesWon());

                // Random takes any of the six laid cards, the sixth too.
                HashSet<string> taken = new HashSet<string>();
                e.PlayerTwoDeck[5] = Card("Voidseer");
                e.Rules.GameRule_TradeNone = false;
                e.Rules.GameRule_TradeRandom = true;
                e.Player1Score = 7;
                e.Player2Score = 5;
                for (int i = 0; i < 100; i++)
                {
                    MatchTests.Set(e, "CanEndGame", false);
                    e.ProcessVersusAiEndGame();
                    taken.Add(GameHarness.Get<List<string>>(e, "CardStrings").Last());
                }
                Assert.Contains("Voidseer", taken);
                Assert.Equal(6, taken.Count);
            }
            finally
            {
                SystemVars.g_PlayerTwoProfile = null;
            }
        }
    }
}
