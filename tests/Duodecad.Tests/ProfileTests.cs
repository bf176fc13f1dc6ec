/*
 * Saves a DuoProfile to a storage device and loads or deletes it again, checking each step on disk
 * and through the profile's getters. Each test points the DUODECAD_STORAGE environment variable at
 * a fresh temporary root before it asks for a device. The files checked are the profile under
 * "Duodecad/<tag>" and its deck list under "Duodecad/<tag>cdeck.bin". The static
 * SystemVars.g_BlockingDialogShow flag is shared across tests, so it is cleared first and then
 * read to show whether a save or load reported a problem.
 */
using System;
using System.IO;
using Duodecad;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Duodecad.Tests
{
    public class ProfileTests
    {
        [Fact]
        public void SavedProfileIsReadBackThroughTheStorageReplacement()
        {
            // The flag is static and may still be set by an earlier test, so it is cleared before
            // the final assert relies on it.
            SystemVars.g_BlockingDialogShow = false;
            // A new GUID per run keeps each test's files apart from other runs and other tests.
            string root = Path.Combine(Path.GetTempPath(), "duodecad-test-" + Guid.NewGuid());
            // This is set before the selector is called, and the asserts that follow look for the
            // saved files under this root.
            Environment.SetEnvironmentVariable("DUODECAD_STORAGE", root);
            IAsyncResult selector = StorageDevice.BeginShowSelector(PlayerIndex.One, null, null);
            StorageDevice device = StorageDevice.EndShowSelector(selector);

            DuoProfile saved = new DuoProfile();
            saved.NewProfile("Tester");
            saved.PlayerPlayedGame();
            saved.PlayerWonGame();
            // The volume comes from this global at save time, so the loaded profile reports 40
            // even though it never set it.
            SystemVars.g_BgmVolume = 40;
            saved.SaveProfile("Tester", device);

            Assert.True(File.Exists(Path.Combine(root, "Duodecad", "Tester")));
            DuoProfile loaded = new DuoProfile();
            loaded.LoadProfile("Tester", "Failsafe", device, false);

            Assert.Equal("Tester", loaded.GetGamerTag());
            Assert.Equal(1, loaded.GetGamesPlayed());
            Assert.Equal(1, loaded.GetGamesWon());
            Assert.Equal(40, loaded.GetMusicVolume());
            // A profile just made with NewProfile saves no custom decks, so a count of zero comes
            // back.
            Assert.Equal(0, loaded.GetCustomDeckCount());
            Assert.False(SystemVars.g_BlockingDialogShow);
        }

        /// <summary>A new device holding a saved new profile "Tester".</summary>
        static StorageDevice SavedNewProfile(out string root)
        {
            root = Path.Combine(Path.GetTempPath(), "duodecad-test-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("DUODECAD_STORAGE", root);
            StorageDevice device = StorageDevice.EndShowSelector(StorageDevice.BeginShowSelector(PlayerIndex.One, null, null));
            DuoProfile saved = new DuoProfile();
            saved.NewProfile("Tester");
            saved.SaveProfile("Tester", device);
            return device;
        }

        [Fact]
        public void AProfileLoadedWithoutItsDeckFileIsSavedWhole()
        {
            string root;
            StorageDevice device = SavedNewProfile(out root);
            // Removing only the deck file leaves a profile that loads without its deck list.
            File.Delete(Path.Combine(root, "Duodecad", "Testercdeck.bin"));

            DuoProfile loaded = new DuoProfile();
            loaded.LoadProfile("Tester", "Failsafe", device, false);
            // The missing deck file is reported; the profile saved again writes an empty deck list.
            SystemVars.g_BlockingDialogShow = false;
            // This save must write the deck file again, because the reload that follows raises no
            // dialog.
            loaded.SaveProfile("Tester", device);
            Assert.False(SystemVars.g_BlockingDialogShow);
            new DuoProfile().LoadProfile("Tester", "Failsafe", device, false);
            Assert.False(SystemVars.g_BlockingDialogShow);
        }

        [Fact]
        public void KillProfileDeletesTheSavedProfile()
        {
            string root;
            StorageDevice device = SavedNewProfile(out root);
            // A fresh DuoProfile is enough here, since only the tag and the device are passed in.
            new DuoProfile().KillProfile("Tester", device);
            Assert.False(File.Exists(Path.Combine(root, "Duodecad", "Tester")));
        }
    }
}
