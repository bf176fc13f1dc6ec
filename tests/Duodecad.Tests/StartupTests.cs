/*
 * Runs the whole game through GameHarness and checks the shared SystemVars state it leaves behind.
 * The tests cover a first start that creates and saves a profile, a second start on the same
 * storage that loads it and saves it on quit, and a container path taken by a plain file, which
 * blocks profile creation for either player. Two smaller checks cover text wrapping at a width
 * below one character and key repeat on a held key.
 */
using System.IO;
using System.Threading.Tasks;
using Duodecad;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Duodecad.Tests
{
    public class StartupTests
    {
        [Fact]
        public void FirstStartReachesTheMainMenuWithANewSavedProfile()
        {
            using (GameHarness game = new GameHarness())
            {
                game.StartToMainMenu();

                Assert.Equal("Tester", SystemVars.g_PlayerOneProfile.GetGamerTag());
                // A new profile owns 7 cards after the first start.
                Assert.Equal(7, SystemVars.g_PlayerOneProfile.TotalOwnedCards());
                Assert.True(File.Exists(Path.Combine(game.Storage, "Duodecad", "Tester")));
                // The deck file must hold at least 8 bytes.
                Assert.True(new FileInfo(Path.Combine(game.Storage, "Duodecad", "Testercdeck.bin")).Length >= 8);
            }
        }

        [Fact]
        public void SecondStartLoadsTheProfileAndQuitSavesIt()
        {
            string storage;
            int cards;
            using (GameHarness first = new GameHarness())
            {
                first.StartToMainMenu();
                storage = first.Storage;
                cards = SystemVars.g_PlayerOneProfile.TotalOwnedCards();
            }
            // Reusing the first run's storage makes this start load the saved profile rather than
            // create one.
            using (GameHarness second = new GameHarness(storage))
            {
                second.StartToMainMenu();
                Assert.Equal(cards, SystemVars.g_PlayerOneProfile.TotalOwnedCards());
                Assert.False(SystemVars.g_PlayerOneProfile.FirstRun);

                second.Choose(6);
                Assert.Equal(Menu.MENU_SCREENS.MENU_QUIT, SystemVars.g_ActiveMenu);
                // The profile file is deleted before quitting, so finding it again afterwards
                // shows that the quit itself saved it.
                File.Delete(Path.Combine(storage, "Duodecad", "Tester"));
                second.Choose(1);
                second.WaitFor(() => second.Exiting, "the game to exit", 600);
                Assert.True(File.Exists(Path.Combine(storage, "Duodecad", "Tester")));
            }
        }

        [Fact]
        public void AContainerThatCannotBeOpenedMakesNoNewProfile()
        {
            string storage = Path.Combine(Path.GetTempPath(), "duodecad-" + System.Guid.NewGuid());
            string container = Path.Combine(storage, "Duodecad");
            Directory.CreateDirectory(storage);
            // An empty file where the container directory belongs keeps the container from
            // opening.
            File.WriteAllText(container, "");
            using (GameHarness game = new GameHarness(storage))
            {
                game.WaitForLoading();
                game.Frames(30);
                game.Press(Keys.Enter, 60);
                // No profile is made, and the blocking dialog is left up instead.
                Assert.Null(SystemVars.g_PlayerOneProfile);
                Assert.True(SystemVars.g_BlockingDialogShow);

                // Once the container opens, choosing the device again makes the new profile.
                File.Delete(container);
                game.Press(Keys.Space, 30);
                game.StartToMainMenu();

                // Player two's container fails the same way.
                Directory.Delete(container, true);
                File.WriteAllText(container, "");
                game.Press(Keys.NumPad0, 60);
                Assert.Null(SystemVars.g_PlayerTwoProfile);
                Assert.True(SystemVars.g_BlockingDialogShow);
                File.Delete(container);
            }
        }

        [Fact]
        public void TextIsWrappedToAWidthNarrowerThanOneCharacter()
        {
            using (GameHarness game = new GameHarness())
            {
                HS_Text.SetTextFont(HS_Text.MenuSmallFont);
                // The wrap runs on a task with a 10-second wait, so a wrap that never returns
                // fails the test instead of hanging it.
                Task<string> wrap = Task.Run(() => HS_Text.WrapTextToWidth("ab", 1));
                Assert.True(wrap.Wait(10000), "the wrap did not return");
                // With a width of 1, each character goes on its own line, so "ab" becomes "a\nb".
                Assert.Equal("a\nb", wrap.Result);
            }
        }

        [Fact]
        public void AHeldShoulderKeyRepeatsAtTheRepeatRate()
        {
            using (GameHarness game = new GameHarness())
            {
                InputHandler keyboard = new InputHandler(INPUT_TYPE.INPUT_KEYBOARD);
                // With a large repeat rate, the second call, made at once, comes before a repeat
                // is due and returns ACTION_NULL.
                keyboard.nRepeatRate = 1000;
                GameHarness.PressedKeys.Add(Keys.W);
                Assert.Equal(INPUT_ACTIONS.ACTION_BUTTON_SHOULDER, keyboard.GetInput(PlayerIndex.One));
                Assert.Equal(INPUT_ACTIONS.ACTION_NULL, keyboard.GetInput(PlayerIndex.One));
            }
        }
    }
}
