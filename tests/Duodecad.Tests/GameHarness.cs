using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Duodecad;
using Microsoft.Xna.Framework.Input;
using Xunit;

// The game keeps its state in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Duodecad.Tests
{
    /// <summary>
    /// Runs Game1 in this process (under Xvfb) frame by frame, and presses keys the way a player
    /// does: they reach MonoGame's keyboard state, which the pad stand-in reads. Each harness starts
    /// from fresh statics, as a new start of the program does.
    /// </summary>
    sealed class GameHarness : IDisposable
    {
        /// <summary>The keys held down, as the game's window reports them.</summary>
        public static List<Keys> PressedKeys
        {
            get { return (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        public readonly Game1 Game;
        public readonly string Storage;

        public GameHarness(string storage = null, string gamertag = "Tester")
        {
            Storage = storage ?? Path.Combine(Path.GetTempPath(), "duodecad-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("DUODECAD_STORAGE", Storage);
            Environment.SetEnvironmentVariable("DUODECAD_GAMERTAG1", gamertag);
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            ResetStatics();
            Game = new Game1();
            Game.InactiveSleepTime = TimeSpan.Zero;
            Game.RunOneFrame();
        }

        static unsafe void ResetStatics()
        {
            foreach (Type type in typeof(Game1).Assembly.GetTypes())
            {
                if (type.IsGenericTypeDefinition) continue;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!field.IsLiteral && !field.IsInitOnly)
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
                // Reflection runs a type initializer once only; its compiled body runs again.
                if (type.TypeInitializer != null)
                    ((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())();
            }
        }

        static readonly MethodInfo runQueuedGraphicsWork = typeof(Microsoft.Xna.Framework.Game).Assembly
            .GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);

        /// <summary>One turn of the platform's run loop: a frame, then the graphics work that the
        /// game's loading thread hands to the game thread.</summary>
        public int FrameCount;
        /// <summary>Draws one frame in this many (drawing under llvmpipe is slow); 1 draws all.</summary>
        public int DrawEvery = 1;
        void Frame()
        {
            if (++FrameCount % DrawEvery != 0)
                Game.SuppressDraw();
            Game.Tick();
            runQueuedGraphicsWork.Invoke(null, null);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        /// <summary>Steps frames until the condition holds; fails after maxFrames.</summary>
        public void WaitFor(Func<bool> condition, string what, int maxFrames = 1800)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return;
                Frame();
            }
            Assert.Fail("Timed out waiting for " + what + " (engine " + SystemVars.g_EngineState + ", menu "
                + SystemVars.g_ActiveMenu + ", dialog \"" + (SystemVars.g_BlockingDialogShow ? SystemVars.g_DialogText : "") + "\")");
        }

        /// <summary>Holds a key for one frame (a held direction repeats), then lets the game settle.</summary>
        public void Press(Keys key, int settleFrames = 15)
        {
            PressedKeys.Add(key);
            Frames(1);
            PressedKeys.Remove(key);
            Frames(settleFrames);
        }

        /// <summary>Moves the menu cursor down to the entry, as a player watching it does, and selects it.</summary>
        public void Choose(int entry)
        {
            FieldInfo cursor = typeof(Menu).GetField("MenuCursorPos", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
            for (int i = 0; i < 40 && (int)cursor.GetValue(null) != entry; i++)
                Press(Keys.Down);
            Assert.Equal(entry, (int)cursor.GetValue(null));
            Press(Keys.Enter, 60);
        }

        /// <summary>The splash plays out and the loading thread finishes.</summary>
        public void WaitForLoading()
        {
            WaitFor(() => Field<bool>("DisplayingSplash") == false, "the splash to end", 600);
            WaitFor(() => Field<bool>("Loading") == false && Field<bool>("StartLoad") == false, "loading");
        }

        /// <summary>Splash, loading, A claims pad One, sign-in, the first-start dialogs, the main menu.</summary>
        public void StartToMainMenu()
        {
            WaitForLoading();
            Frames(30);
            Press(Keys.Enter, 60);
            WaitFor(() => SystemVars.g_PlayerOneProfile != null, "player one's profile");
            for (int i = 0; i < 5 && (SystemVars.g_BlockingDialogShow || SystemVars.g_PlayerOneProfile.NeedGraphicsSet); i++)
            {
                Frames(30);
                Press(Keys.Space, 30);
            }
            Assert.False(SystemVars.g_BlockingDialogShow);
            Assert.Equal(Menu.MENU_SCREENS.MENU_MAIN, SystemVars.g_ActiveMenu);
        }

        /// <summary>The game has called Exit, which ends the platform's run loop.</summary>
        public bool Exiting
        {
            get
            {
                object platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
                return (int)platform.GetType().GetField("_isExiting", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(platform) > 0;
            }
        }

        /// <summary>Types into the game window, as a player's keyboard does, and ends with a key
        /// (Enter finishes, Escape cancels the Guide's keyboard input or message box).</summary>
        public void Type(string text, Keys end = Keys.Enter)
        {
            MethodInfo raise = typeof(Microsoft.Xna.Framework.GameWindow).GetMethod("OnTextInput", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (char c in text)
                raise.Invoke(Game.Window, new object[] { new Microsoft.Xna.Framework.TextInputEventArgs(c) });
            raise.Invoke(Game.Window, new object[] { new Microsoft.Xna.Framework.TextInputEventArgs(end == Keys.Enter ? '\r' : '\u001b', end) });
            Frames(15);
        }

        /// <summary>The text lines the active menu screen draws, in order, one per line: the
        /// screen is drawn with the text panel away, so its queued lines are left to read.</summary>
        public string ScreenText()
        {
            FieldInfo panel = typeof(HS_Text).GetField("TextPanel", BindingFlags.NonPublic | BindingFlags.Static);
            System.Collections.IList batch = (System.Collections.IList)typeof(HS_Text).GetField("TextBatch", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            object saved = panel.GetValue(null);
            panel.SetValue(null, null);
            try { Menu.DrawMenu(SystemVars.g_ActiveMenu); }
            catch (NullReferenceException) { }
            finally { panel.SetValue(null, saved); }
            List<string> lines = new List<string>();
            foreach (object line in batch) lines.Add((string)line.GetType().GetField("Text").GetValue(line));
            batch.Clear();
            return string.Join("\n", lines);
        }

        /// <summary>A field of an object, or a static field when owner is a Type.</summary>
        public static T Get<T>(object owner, string name)
        {
            Type type = owner as Type ?? owner.GetType();
            return (T)type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).GetValue(owner is Type ? null : owner);
        }

        /// <summary>A profile as it was last saved to the storage folder.</summary>
        public static DuoProfile Saved(string gamertag)
        {
            DuoProfile saved = new DuoProfile();
            saved.LoadProfile(gamertag, "Failsafe", SystemVars.g_StorageDevice, false);
            return saved;
        }

        public T Field<T>(string name)
        {
            return (T)typeof(Game1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
        }

        public void Dispose()
        {
            PressedKeys.Clear();
            Game.Dispose();
            // Disposing a game shuts the sound system down but leaves it marked as started, so the
            // next game of this process would find it broken: mark it not started.
            FieldInfo soundState = typeof(Microsoft.Xna.Framework.Audio.SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
            soundState.SetValue(null, Enum.ToObject(soundState.FieldType, 0));
        }
    }
}
