using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using SyvoNia;

namespace Duodecad
{
    /// <summary>
    /// Shared mutable game state. Reference fields stay null until startup code assigns them.
    /// </summary>
    public static class SystemVars
    {
        // Engine variables
        public static string g_EngineVersion = "duo1.7.080611";
        public static GraphicsDeviceManager g_MainDevice = null;
        public static ContentManager g_MainContentManager = null;
        public static StorageDevice g_StorageDevice = null;
        public static StorageDevice g_StorageDevice2 = null;
        public static GameTime g_GlobalTime = null;
        public static GAME_STATE g_EngineState = GAME_STATE.STATE_MENU;

        // Current Menu settings
        public static Menu.MENU_SCREENS g_ActiveMenu = Menu.MENU_SCREENS.MENU_MAIN;

        // Current External Game Variables
        public static CardGame.GAME_MODES g_ActiveGameMode = CardGame.GAME_MODES.VERSUS_AI;

        // Current Player Profiles
        public static DuoProfile g_PlayerOneProfile = null;
        public static DuoProfile g_PlayerTwoProfile = null;

        // Gamepad Logic variable for a choice when
        // more than 1 gamepad is connected
        public static PlayerIndex g_PlayerOneIndex = PlayerIndex.One;
        /// <summary>
        /// The Valid flags record whether each index has actually been chosen. The defaults alone
        /// carry no meaning.
        /// </summary>
        public static PlayerIndex g_PlayerTwoIndex = PlayerIndex.Four;
        public static bool g_PlayerOneIndexValid = false;
        public static bool g_PlayerTwoIndexValid = false;

        // Game Settings
        public static bool g_EnableBloom = true;

        // Player Pictures
        public static Texture2D g_PlayerOnePicture = null;
        public static Texture2D g_PlayerTwoPicture = null;

        public static int g_PlayerOneScore = 0;
        public static int g_PlayerTwoScore = 0;
        /// <summary>
        /// A single shared rules instance, created when the class is first used.
        /// </summary>
        public static GameRules g_GameRules = new GameRules();

        // Card Max Level
        public static int g_MaxCardLevel = 12;

        // Card Update Notification
        public static NewCardOverlay g_CardOverlay = null;

        // Card Update Type
        public static bool g_CardOverlayOverride = false;

        // Dialog Box Variable
        public static bool g_BlockingDialogShow = false;
        public static string g_DialogText = "";

        // Network Manager
        public static Network g_NetworkHandler = null;

        // XACT3 Sound engine variables
        public static AudioEngine g_XActEngine = null;

        public static SoundBank g_XActMenuSoundBank = null;
        public static WaveBank g_XActMenuWaveBank = null;
        public static SoundBank g_XActGameplaySoundBank = null;
        public static WaveBank g_XActGameplayWaveBank = null;

        // Audio Options
        public static float g_BgmVolume = 100;
        public static bool g_SfxEnabled = true;
        public static bool g_AudioEnabledStrict = true;




        // Game Options
        public static bool g_InfoWindowAtTop = true;

        // Camera Options
        public static bool g_UseIntelligentCamera = true;
        public static int g_IntelligentBoardFocus = 0;
        public static int g_CameraZoomType = 0; // 0 for 16x9, 1 for 20x12
        public static float g_CameraZoomLevel = 0f;
        public static float g_CameraModX = 0f;
        public static float g_CameraModY = 0f;

        // Screen Options
        public static bool g_FullScreen = false;

        // Do we wish to exit?
        public static bool g_ExitGame = false;

        // Currently not used
        public static string g_RootDirectory = "";

        // basic random generator
        public static Random g_RandomGenerator = new Random();

        /// <summary>
        /// Equal to one tenth of 1280 and 720. NewCardOverlay keeps its notice g_VertClipArea
        /// pixels above the bottom edge.
        /// </summary>
        public static int g_HorClipArea = 128;
        public static int g_VertClipArea = 72;

        public static float g_ElapsedTime = 0;

        // Video calibration settings
        public static int g_VisDetectedWidth = 0;
        public static int g_VisDetectedHeight = 0;

        // Video Brightness, default white
        public static Color g_MenuBrightness = Color.White;
        /// <summary>
        /// g_MenuBrightness and this value are separate fields. Setting one does not update the
        /// other.
        /// </summary>
        public static float g_MenuBrightnessRGB = 1f;
        public static bool g_UseBigFonts = false;
        public static bool g_UseSimpleFonts = true;
        public static bool g_UseBloom = false;

        public static bool g_FirstSetup = false;

        // Brightness control
        public static Effect g_BrightnessEffect = null;

        // Main Game Deck Class
        public static CardDeck g_MainCardDeck = null;

        // Networking Mode
        public static NETWORK_TYPES g_NetworkMode = NETWORK_TYPES.HOST;

        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        public static HS_Particle3D g_ParticleSystem;

        // Needed in special cases where device is swapped out during gameplay
        public static string DeviceString1 = "";
        public static string DeviceString2 = "";
    }
}
