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
            SystemVars.g_BlockingDialogShow = false;
            string root = Path.Combine(Path.GetTempPath(), "duodecad-test-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("DUODECAD_STORAGE", root);
            IAsyncResult selector = StorageDevice.BeginShowSelector(PlayerIndex.One, null, null);
            StorageDevice device = StorageDevice.EndShowSelector(selector);

            DuoProfile saved = new DuoProfile();
            saved.NewProfile("Tester");
            saved.PlayerPlayedGame();
            saved.PlayerWonGame();
            SystemVars.g_BgmVolume = 40;
            saved.SaveProfile("Tester", device);

            Assert.True(File.Exists(Path.Combine(root, "Duodecad", "Tester")));
            DuoProfile loaded = new DuoProfile();
            loaded.LoadProfile("Tester", "Failsafe", device, false);

            Assert.Equal("Tester", loaded.GetGamerTag());
            Assert.Equal(1, loaded.GetGamesPlayed());
            Assert.Equal(1, loaded.GetGamesWon());
            Assert.Equal(40, loaded.GetMusicVolume());
            Assert.Equal(0, loaded.GetCustomDeckCount());
            Assert.False(SystemVars.g_BlockingDialogShow);
        }
    }
}
