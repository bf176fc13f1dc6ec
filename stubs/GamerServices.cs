// A plain stand-in for XNA's Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in, the Guide
// and the marketplace), which MonoGame lacks. Sign-in is local: a gamer is signed in at the lowest
// free PlayerIndex with the gamertag of the setting DUODECAD_GAMERTAG1..4 (default PlayerN).
// The game is unpaid: IsTrialMode is true, ShowMarketplace sells nothing. The keyboard input takes
// the characters typed into the game window (Enter finishes, Escape cancels); the message box is
// printed to the console and answered with Enter (the focus button) or Escape (no choice).
// Callbacks run from the component's Update, after the Guide has closed.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None, Error, Warning, Alert }

    public class GamerPrivileges
    {
        public bool AllowOnlineSessions { get { return true; } }
        public bool AllowPurchaseContent { get { return true; } }
    }

    public class Gamer
    {
        static SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public string Gamertag { get; protected set; }

        public static SignedInGamerCollection SignedInGamers { get { return signedInGamers; } }
    }

    public class SignedInGamer : Gamer
    {
        internal SignedInGamer(PlayerIndex index, string gamertag)
        {
            PlayerIndex = index;
            Gamertag = gamertag;
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();

        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        internal static void RaiseSignedIn(SignedInGamer gamer)
        {
            if (SignedIn != null) SignedIn(null, new SignedInEventArgs(gamer));
        }
    }

    public class SignedInGamerCollection
    {
        readonly SignedInGamer[] gamers = new SignedInGamer[4];

        public int Count { get { int n = 0; foreach (SignedInGamer g in gamers) if (g != null) n++; return n; } }

        public SignedInGamer this[PlayerIndex index] { get { return gamers[(int)index]; } }

        internal SignedInGamer SignInLowestFree()
        {
            int free = Array.IndexOf(gamers, null);
            if (free < 0) return null;
            string tag = Environment.GetEnvironmentVariable("DUODECAD_GAMERTAG" + (free + 1));
            gamers[free] = new SignedInGamer((PlayerIndex)free, string.IsNullOrEmpty(tag) ? "Player" + (free + 1) : tag);
            return gamers[free];
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    /// <summary>A keyboard input or message box open on the Guide; the result is set when it closes.</summary>
    class GuideRequest : IAsyncResult
    {
        public AsyncCallback Callback;
        public string Text = "";
        public int FocusButton;
        public bool IsKeyboard;
        public object Result;

        public object AsyncState { get; set; }
        public System.Threading.WaitHandle AsyncWaitHandle { get; } = new System.Threading.ManualResetEvent(false);
        public bool CompletedSynchronously { get { return false; } }
        public bool IsCompleted { get; set; }
    }

    public static class Guide
    {
        static GuideRequest open;

        /// <summary>The unpaid game is in trial mode; only a test's own call sets this.</summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        public static bool IsVisible { get { return open != null && !open.IsCompleted; } }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            SignedInGamer gamer = Gamer.SignedInGamers.SignInLowestFree();
            if (gamer != null) SignedInGamer.RaiseSignedIn(gamer);
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace: nothing is sold here; the game stays in trial mode.");
        }

        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
            string defaultText, AsyncCallback callback, object state)
        {
            Console.WriteLine("Keyboard input: " + title + ": " + description + " (type in the game window, Enter ends, Escape cancels)");
            return Open(new GuideRequest { Callback = callback, AsyncState = state, Text = defaultText ?? "", IsKeyboard = true });
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return (string)((GuideRequest)result).Result;
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine("Message box: " + title + ": " + text + " [" + string.Join(" | ", buttons) + "] (Enter = "
                + new List<string>(buttons)[focusButton] + ", Escape = none)");
            return Open(new GuideRequest { Callback = callback, AsyncState = state, FocusButton = focusButton });
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)((GuideRequest)result).Result;
        }

        static IAsyncResult Open(GuideRequest request)
        {
            if (IsVisible) throw new InvalidOperationException("The Guide is already visible.");
            open = request;
            return request;
        }

        /// <summary>Typing into the game window while a keyboard input or message box is open.</summary>
        internal static void Type(char character, Keys key)
        {
            GuideRequest request = open;
            if (request == null || request.IsCompleted) return;
            if (key == Keys.Enter)
                Close(request, request.IsKeyboard ? (object)request.Text : request.FocusButton);
            else if (key == Keys.Escape)
                Close(request, null);
            else if (request.IsKeyboard && key == Keys.Back && request.Text.Length > 0)
                request.Text = request.Text.Substring(0, request.Text.Length - 1);
            else if (request.IsKeyboard && !char.IsControl(character))
                request.Text += character;
        }

        static void Close(GuideRequest request, object result)
        {
            request.Result = result;
            request.IsCompleted = true;
            ((System.Threading.ManualResetEvent)request.AsyncWaitHandle).Set();
        }

        /// <summary>Runs the callback of a closed request on the game thread.</summary>
        internal static void Update()
        {
            GuideRequest request = open;
            if (request == null || !request.IsCompleted) return;
            open = null;
            if (request.Callback != null) request.Callback(request);
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
            game.Window.TextInput += (sender, e) => Guide.Type(e.Character, e.Key);
        }

        public override void Update(GameTime gameTime)
        {
            Guide.Update();
        }
    }
}
