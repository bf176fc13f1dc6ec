/*
 * Drives the game's menus through GameHarness by pressing keys and choosing entries. It then
 * checks the visible screen text, the SystemVars globals and private fields read by name through
 * GameHarness.Get. Every test first reaches the main menu, and the tests often change the
 * player-one profile directly to set up a case. The deck and options tests run the game twice: the
 * first run quits through the menu, and the second starts on the same storage folder to check what
 * was saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Duodecad;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Duodecad.Tests
{
    /// <summary>The main menu's jobs, run with the keyboard-driven pad as a player runs them.</summary>
    public class MenuTests
    {
        /// <summary>
        /// Get is handed the Menu type rather than an object, so each screen is looked up on Menu
        /// itself by its field name.
        /// </summary>
        static T Screen<T>(string name) { return GameHarness.Get<T>(typeof(Menu), name); }

        static void Open(GameHarness game, int entry, Menu.MENU_SCREENS screen)
        {
            game.Choose(entry);
            // Both conditions are needed, because the active screen can already match while its
            // fade is still running. The screen's name labels a timeout.
            game.WaitFor(() => SystemVars.g_ActiveMenu == screen && !Menu.WaitingForFade, screen.ToString());
        }

        [Fact]
        public void ShopSellsAnAffordableCardAtItsShownPriceAndNoUnaffordableOne()
        {
            using (GameHarness game = new GameHarness())
            {
                game.StartToMainMenu();
                DuoProfile profile = SystemVars.g_PlayerOneProfile;
                // This sets the balance to exactly 4500 by adding the difference, which is
                // negative when the profile holds more: from 6000 it adds -1500.
                profile.AddCurrency(4500 - profile.GetCurrency());
                Open(game, 3, Menu.MENU_SCREENS.MENU_SHOP);

                List<GameCard> cards = GameHarness.Get<List<GameCard>>(Screen<ShopScreen>("ShopDisplay"), "CardsAvailiable");
                Assert.Equal(SystemVars.g_MainCardDeck.AllCards.Count(c => (int)c.CardBorder + 1 <= 5), cards.Count);
                // This finds the first level-three card. With none, FindIndex gives -1 and
                // cards[row] throws. Down is then pressed once per row above it, one frame at a
                // time.
                int row = cards.FindIndex(c => (int)c.CardBorder + 1 == 3);
                for (int i = 0; i < row; i++) game.Press(Keys.Down, 1);
                GameCard card = cards[row];
                // The shown block is name, price and level on separate lines, so this card costs
                // exactly the 4500 set above.
                Assert.Contains(card.CardName + "\n4500\n3", game.ScreenText());

                int owned = profile.GetCardCount(card);
                game.Press(Keys.Enter);
                Assert.Equal(owned + 1, profile.GetCardCount(card));
                Assert.Equal(0, profile.GetCurrency());
                Assert.True(GameHarness.Get<bool>(SystemVars.g_CardOverlay, "Displaying"));
                // The saved copy is read back at once, so the purchase must reach storage when it
                // happens, not only on exit.
                DuoProfile saved = GameHarness.Saved("Tester");
                Assert.Equal(owned + 1, saved.GetCardCount(card));
                Assert.Equal(0, saved.GetCurrency());

                // A second Enter, with no currency left, must not add another copy.
                game.Press(Keys.Enter);
                Assert.Equal(owned + 1, profile.GetCardCount(card));
                game.Press(Keys.RightShift);
                game.WaitFor(() => SystemVars.g_ActiveMenu == Menu.MENU_SCREENS.MENU_MAIN, "the main menu");
            }
        }

        [Fact]
        public void LibraryStepsThroughEveryCardTogglesThePreviewAndYGoesToProfileStats()
        {
            using (GameHarness game = new GameHarness())
            {
                game.StartToMainMenu();
                DuoProfile profile = SystemVars.g_PlayerOneProfile;
                Open(game, 2, Menu.MENU_SCREENS.MENU_LIBRARY);
                CardLibrary library = Screen<CardLibrary>("CardLibraryScreen");
                List<GameCard> all = SystemVars.g_MainCardDeck.AllCards;

                for (int i = 0; i < all.Count; i++)
                {
                    GameCard card = all[i];
                    // SelectedCard must follow the loop index, so each Right press moves exactly
                    // one card.
                    Assert.Equal(i, GameHarness.Get<int>(library, "SelectedCard"));
                    string text = game.ScreenText();
                    Assert.Contains("Name: " + card.CardName, text);
                    // For a card valued N 3, E 5, S 2, W 7, the block reads "N: 3 E: 5 S: 2 W: 7",
                    // then the sum 17, the element and the owned count. Above that, the level line
                    // is border value plus one with the border name in brackets.
                    Assert.Contains(card.Artist + "\n" + ((int)card.CardBorder + 1) + " [" + card.CardBorder + "]\nN: " + card.NorthValue
                        + " E: " + card.EastValue + " S: " + card.SouthValue + " W: " + card.WestValue + "\n"
                        + (card.NorthValue + card.EastValue + card.SouthValue + card.WestValue) + "\n" + card.CardElement
                        + "\n" + profile.GetCardCount(card) + "\n", text);
                    // Cards the profile has not yet seen show the NotSeenCard face instead of
                    // their own.
                    string face = profile.HaveSeenCard(card.CardName) ? card.CardName : "NotSeenCard";
                    Assert.EndsWith("CARDS\\" + face, GameHarness.Get<Texture2D>(library, "CardFront").Name);
                    game.Press(Keys.Right, 1);
                }
                // The last pass pressed Right on the final card, so the selection must stop there
                // rather than wrap to zero.
                Assert.Equal(all.Count - 1, GameHarness.Get<int>(library, "SelectedCard"));

                game.Press(Keys.Enter);
                Assert.True(GameHarness.Get<bool>(library, "PreviewMode"));
                game.Press(Keys.Enter);
                Assert.False(GameHarness.Get<bool>(library, "PreviewMode"));
                game.Press(Keys.Space);
                Assert.Equal(Menu.MENU_SCREENS.MENU_PROFILE, SystemVars.g_ActiveMenu);
            }
        }

        [Fact]
        public void ProfileStatsShowTheProfileAndYGoesToTheLibrary()
        {
            using (GameHarness game = new GameHarness())
            {
                game.StartToMainMenu();
                DuoProfile profile = SystemVars.g_PlayerOneProfile;
                // Three games are played, two won and one drawn, which the profile screen lists as
                // 3, 2 and 1 in that order.
                profile.PlayerPlayedGame(); profile.PlayerPlayedGame(); profile.PlayerPlayedGame();
                profile.PlayerWonGame(); profile.PlayerWonGame(); profile.PlayerDrewGame();
                profile.AddCurrency(1234 - profile.GetCurrency());
                Open(game, 1, Menu.MENU_SCREENS.MENU_PROFILE);

                Assert.Contains("Tester\n", game.ScreenText());
                // After the three counts come the total card count, fixed here at 7, with the
                // unique count in brackets, then the currency with a cc suffix.
                Assert.Contains("\n3\n2\n1\n7 (" + profile.GetUniqueCardCount() + " Unique)\n1234cc", game.ScreenText());
                game.Press(Keys.Space);
                Assert.Equal(Menu.MENU_SCREENS.MENU_LIBRARY, SystemVars.g_ActiveMenu);
            }
        }

        [Fact]
        public void CustomDeckIsMadeEditedDeletedSavedAndChosenInThePicker()
        {
            string storage;
            string[] mine;
            using (GameHarness game = new GameHarness())
            {
                game.StartToMainMenu();
                // The storage folder is kept so that the second harness below starts on the same
                // saved files.
                storage = game.Storage;
                DuoProfile profile = SystemVars.g_PlayerOneProfile;
                // Twelve empty decks first, so that the picker must scroll to reach the new one.
                for (int i = 0; i < 12; i++)
                {
                    CustomDeckInfo deck = new CustomDeckInfo();
                    deck.SetDeckName("Deck " + i);
                    profile.UpdateCustomCardDeck(deck);
                }
                Open(game, 0, Menu.MENU_SCREENS.MENU_NEW);
                Open(game, 0, Menu.MENU_SCREENS.MENU_GAME_SETUP);
                // Space on game setup opens the deck manager, which is awaited like any menu
                // change.
                game.Press(Keys.Space);
                game.WaitFor(() => SystemVars.g_ActiveMenu == Menu.MENU_SCREENS.MENU_CARD_MGR && !Menu.WaitingForFade, "the deck manager");
                CardManagerScreen manager = Screen<CardManagerScreen>("CardMgrScreen");

                // Space in the deck manager opens text entry through Guide. Typing Mine names a
                // new deck, which lands at index 12, after the twelve made above.
                game.Press(Keys.Space);
                Assert.True(Guide.IsVisible);
                game.Type("Mine");
                Assert.Equal("Mine", profile.GetCustomCardDeck(12).GetDeckName());
                // The deck is re-read on every call rather than held, so each check sees it as the
                // profile holds it at that moment.
                Func<CustomDeckInfo> edited = () => profile.GetCustomCardDeck(12);

                // Into the master list, then add the first six owned cards.
                game.Press(Keys.Down);
                game.Press(Keys.Right);
                // Adds one card by name. Its index in the full deck is compared with the cursor's
                // place, SelectedIndex plus ScrollIndex, and Down or Up is pressed one frame at a
                // time until they meet, then Enter. The loop only ends if each press moves the
                // cursor by one.
                Action<string> add = name =>
                {
                    int target = SystemVars.g_MainCardDeck.AllCards.FindIndex(c => c.CardName == name);
                    Func<int> at = () => GameHarness.Get<int>(manager, "SelectedIndex") + GameHarness.Get<int>(manager, "ScrollIndex");
                    while (at() != target) game.Press(at() < target ? Keys.Down : Keys.Up, 1);
                    game.Press(Keys.Enter);
                };
                // These are the first six owned cards in the profile's own order.
                mine = Enumerable.Range(0, 6).Select(i => profile.GetCardFromIndex(i)).ToArray();
                foreach (string name in mine) add(name);
                Assert.Equal(mine, Enumerable.Range(0, 6).Select(i => edited().GetCardName(i)));

                // Remove the first slot, then put the card back at the end.
                game.Press(Keys.Left);
                // Back in the slot list the cursor must sit at SelectedIndex 1, where Enter
                // removes the first card.
                Assert.Equal(1, GameHarness.Get<int>(manager, "SelectedIndex"));
                game.Press(Keys.Enter);
                // Removing shifts the later cards up one place and leaves "empty slot" at the end:
                // a b c d e f becomes b c d e f, empty slot.
                Assert.Equal(mine.Skip(1).Append("empty slot"), Enumerable.Range(0, 6).Select(i => edited().GetCardName(i)));
                game.Press(Keys.Right);
                add(mine[0]);
                // The expected order rotates to match, so a b c d e f becomes b c d e f a.
                mine = mine.Skip(1).Append(mine[0]).ToArray();
                Assert.True(edited().IsDeckComplete(profile));

                // Delete "Deck 11" through the message box.
                game.Press(Keys.Left);
                while (GameHarness.Get<int>(manager, "SelectedIndex") > 0) game.Press(Keys.Up, 1);
                game.Press(Keys.Left);
                // Left from the top slot moves into the deck list, whose cursor must be on Deck
                // 11, the last of the twelve premade decks.
                Assert.Equal("Deck 11", GameHarness.Get<CustomDeckInfo>(manager, "CustomDeckSelection").GetDeckName());
                game.Press(Keys.RightControl);
                Assert.True(Guide.IsVisible);
                // Typing an empty string answers the message box and deletes the selected deck.
                // The count drops from 13 to 12 and Mine moves from index 12 to 11.
                game.Type("");
                Assert.Equal(12, profile.GetCustomDeckCount());
                Assert.Equal("Mine", profile.GetCustomCardDeck(11).GetDeckName());

                game.Press(Keys.RightShift);
                game.WaitFor(() => SystemVars.g_ActiveMenu == Menu.MENU_SCREENS.MENU_GAME_SETUP && !Menu.WaitingForFade, "game setup");
                game.Press(Keys.RightShift);
                game.WaitFor(() => SystemVars.g_ActiveMenu == Menu.MENU_SCREENS.MENU_NEW && !Menu.WaitingForFade, "the new game menu");
                game.Press(Keys.RightShift);
                // Entries 6 then 1 on the main menu quit the game, so the second harness reads
                // only what this run saved.
                game.Choose(6);
                game.Choose(1);
                game.WaitFor(() => game.Exiting, "the game to exit", 600);
            }
            using (GameHarness game = new GameHarness(storage))
            {
                game.StartToMainMenu();
                DuoProfile profile = SystemVars.g_PlayerOneProfile;
                // Both the deck count and Mine's rotated card order must survive the restart.
                Assert.Equal(12, profile.GetCustomDeckCount());
                Assert.Equal(mine, Enumerable.Range(0, 6).Select(i => profile.GetCustomCardDeck(11).GetCardName(i)));
                // Eight more, so that the deck list is longer than the owned cards.
                for (int i = 12; i < 20; i++)
                {
                    CustomDeckInfo deck = new CustomDeckInfo();
                    deck.SetDeckName("Deck " + i);
                    profile.UpdateCustomCardDeck(deck);
                }

                Open(game, 0, Menu.MENU_SCREENS.MENU_NEW);
                Open(game, 0, Menu.MENU_SCREENS.MENU_GAME_SETUP);
                // Q on game setup starts a match, and the test waits on its state, read from the
                // CardEngine field, until card picking begins.
                game.Press(Keys.Q);
                CardGame match = game.Field<CardGame>("CardEngine");
                game.WaitFor(() => match.CurrentState == CardGame.CARD_GAME_STATES.PICK_CARDS, "the card picker");
                // Space opens the deck list in the picker. With twenty decks in it, eleven Downs
                // from the top reach index 11, which is Mine.
                game.Press(Keys.Space);
                // Right jumps to the end of the deck list and left back to its top.
                game.Press(Keys.Right);
                game.Press(Keys.Left);
                for (int i = 0; i < 11; i++) game.Press(Keys.Down, 1);
                game.Press(Keys.Enter);
                // Player one's match deck must hold Mine's cards in the order saved by the first
                // run.
                Assert.Equal(mine, GameHarness.Get<GameCard[]>(match, "PlayerOneDeck").Select(c => c.CardName));
            }
        }

        [Fact]
        public void OptionsApplyAtOnceAreKeptByBAndAreThereAfterARestart()
        {
            string storage;
            float volume, brightness;
            using (GameHarness game = new GameHarness())
            {
                game.StartToMainMenu();
                // The storage folder is kept so that the second harness restarts on the same saved
                // settings.
                storage = game.Storage;
                Open(game, 4, Menu.MENU_SCREENS.MENU_OPTIONS);
                OptionsScreen options = Screen<OptionsScreen>("OptionScreen");
                // The volume row repeats every millisecond, so a frame that runs two updates steps twice.
                Action<int> row = n => { while (GameHarness.Get<int>(options, "SelectedItem") != n) game.Press(GameHarness.Get<int>(options, "SelectedItem") < n ? Keys.Down : Keys.Up, 1); };
                float before = SystemVars.g_BgmVolume;
                for (int i = 0; i < 10; i++) game.Press(Keys.Left, 1);
                volume = SystemVars.g_BgmVolume;
                // The bounds are three and six below the start, each padded by 0.1, which fits ten
                // presses that step once or twice each as described above.
                Assert.InRange(volume, before - 6.1f, before - 2.9f);
                row(1);
                // Left on row 1 turns sound effects off, Right on row 2 turns big fonts on, and
                // Left on row 4 turns bloom off.
                game.Press(Keys.Left);
                Assert.False(SystemVars.g_SfxEnabled);
                row(2);
                game.Press(Keys.Right);
                Assert.True(SystemVars.g_UseBigFonts);
                row(3);
                for (int i = 0; i < 20; i++) game.Press(Keys.Left, 1);
                brightness = SystemVars.g_MenuBrightnessRGB;
                // Twenty Left presses on row 3 bring brightness into 0.5 to 0.81. The shader
                // parameter must already match to three places, so the change applies at once.
                Assert.InRange(brightness, 0.5f, 0.81f);
                Assert.Equal(brightness, SystemVars.g_BrightnessEffect.Parameters["BrightnessPercent"].GetValueSingle(), 3);
                row(4);
                game.Press(Keys.Left);
                Assert.False(SystemVars.g_EnableBloom);
                // RightShift leaves options with the changes kept, and entries 6 then 1 then quit
                // so that the restart reads them from storage.
                game.Press(Keys.RightShift);
                game.WaitFor(() => SystemVars.g_ActiveMenu == Menu.MENU_SCREENS.MENU_MAIN, "the main menu");
                game.Choose(6);
                game.Choose(1);
                game.WaitFor(() => game.Exiting, "the game to exit", 600);
            }
            using (GameHarness game = new GameHarness(storage))
            {
                game.StartToMainMenu();
                // Every option from the first run must be back, and brightness must reach the
                // shader at start-up, not only when the option changes.
                Assert.Equal(volume, SystemVars.g_BgmVolume, 3);
                Assert.False(SystemVars.g_SfxEnabled);
                Assert.True(SystemVars.g_UseBigFonts);
                Assert.Equal(brightness, SystemVars.g_MenuBrightnessRGB, 3);
                Assert.Equal(brightness, SystemVars.g_BrightnessEffect.Parameters["BrightnessPercent"].GetValueSingle(), 3);
                Assert.False(SystemVars.g_EnableBloom);

                // Start sets the recommended settings for the display (HDTV here).
                Open(game, 4, Menu.MENU_SCREENS.MENU_OPTIONS);
                // Q in options shows a blocking dialog and at once sets big fonts off, brightness
                // to 1 and bloom on, whatever the earlier run saved.
                game.Press(Keys.Q);
                Assert.True(SystemVars.g_BlockingDialogShow);
                Assert.False(SystemVars.g_UseBigFonts);
                Assert.Equal(1f, SystemVars.g_BrightnessEffect.Parameters["BrightnessPercent"].GetValueSingle(), 3);
                Assert.True(SystemVars.g_EnableBloom);
            }
        }

        [Fact]
        public void HelpOpensAndPagesEveryTopic()
        {
            using (GameHarness game = new GameHarness())
            {
                game.StartToMainMenu();
                Open(game, 5, Menu.MENU_SCREENS.MENU_HELP);
                HelpScreens help = Screen<HelpScreens>("HelpSystem");
                // Every topic is paged twice, with g_UseSimpleFonts first off and then on, set
                // directly rather than through the options screen.
                foreach (bool simpleFonts in new[] { false, true })
                {
                    SystemVars.g_UseSimpleFonts = simpleFonts;
                    for (int topic = 0; topic <= 9; topic++)
                    {
                        while (GameHarness.Get<int>(help, "SelectedIndex") != topic)
                            game.Press(GameHarness.Get<int>(help, "SelectedIndex") < topic ? Keys.Down : Keys.Up, 1);
                        game.Press(Keys.Enter);
                        // Enter on an index row must open a topic and leave HelpIndex.
                        Assert.NotEqual(HELP_SCREENS.HelpIndex, GameHarness.Get<HELP_SCREENS>(help, "ActiveScreen"));
                        // A topic that reports zero pages is still visited once.
                        int pages = Math.Max(1, GameHarness.Get<int>(help, "TotalPages"));
                        HashSet<string> shown = new HashSet<string>();
                        for (int page = 0; page < pages; page++)
                        {
                            Assert.Equal(page, GameHarness.Get<int>(help, "PageNumber"));
                            string text = game.ScreenText();
                            // Tutorial pages are told apart by the name of their example image.
                            // Other pages must show a "Help - " heading.
                            if (GameHarness.Get<HELP_SCREENS>(help, "ActiveScreen") == HELP_SCREENS.HelpTutorial)
                                text = GameHarness.Get<Texture2D>(help, "ExampleImage").Name;
                            else
                                Assert.Contains("Help - ", text);
                            shown.Add(text);
                            game.Press(Keys.Right, 1);
                        }
                        // Right on the last page must leave PageNumber there. The set must also
                        // hold one entry per page, so no two pages may look the same.
                        Assert.Equal(pages - 1, GameHarness.Get<int>(help, "PageNumber"));
                        Assert.Equal(pages, shown.Count);
                        game.Press(Keys.RightShift);
                        Assert.Equal(HELP_SCREENS.HelpIndex, GameHarness.Get<HELP_SCREENS>(help, "ActiveScreen"));
                    }
                }
                game.Press(Keys.RightShift);
                game.WaitFor(() => SystemVars.g_ActiveMenu == Menu.MENU_SCREENS.MENU_MAIN, "the main menu");
            }
        }

        [Fact]
        public void BuyFullVersionGoesToAMarketplaceThatSellsNothing()
        {
            using (GameHarness game = new GameHarness())
            {
                game.StartToMainMenu();
                // Console output is captured around Choose(7) and restored in finally even if the
                // choice throws, so later output goes to the real console again.
                TextWriter console = Console.Out;
                StringWriter output = new StringWriter();
                Console.SetOut(output);
                try { game.Choose(7); }
                finally { Console.SetOut(console); }
                // Entry 7 must print a line naming Marketplace, yet the game stays in trial mode
                // on the main menu.
                Assert.Contains("Marketplace", output.ToString());
                Assert.True(Guide.IsTrialMode);
                Assert.Equal(Menu.MENU_SCREENS.MENU_MAIN, SystemVars.g_ActiveMenu);

                // In trial mode, entry 0 and then entry 3 of the next menu must be refused with a
                // blocking dialog.
                game.Choose(0);
                game.Choose(3);
                Assert.True(SystemVars.g_BlockingDialogShow);
                Assert.Equal("Not available in trial mode.", SystemVars.g_DialogText);
            }
        }
    }
}
