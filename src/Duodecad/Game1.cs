/*
 * Runs a two-player card game on the XNA Game loop, taking each run through a fixed sequence:
 * splash video, background asset loading, storage device selection and profile loading for each
 * player, then menu or match processing. Initialize calls base.Initialize, which runs LoadContent,
 * so the deck and SpriteBatch exist before the rest of Initialize. Update then plays the splash
 * until the video stops and starts LoadThread once. While Loading is set, it only drives the
 * loading screen. The bool fields carry the selector, sign-in and profile steps across frames, and
 * shared state lives in the static SystemVars. Draw follows the same phases as Update so each
 * frame renders the phase Update just processed.
 */
#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Threading;
using SyvoNia;
#endregion

namespace Duodecad
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Static so other classes can reach the device manager; Initialize also stores it in
        /// SystemVars.g_MainDevice, and InitGraphicsMode changes its back buffer settings.
        /// </summary>
        public static GraphicsDeviceManager graphics;
        /// <summary>
        /// Assigned from this.Content in Initialize; CacheAssets passes it to HS_Object3D when
        /// building the shared cache object.
        /// </summary>
        public static ContentManager ContentMgr;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Update resets and sets up this engine whenever its CurrentState is NOT_READY, and
        /// processes it on every other frame spent in STATE_GAME.
        /// </summary>
        CardGame CardEngine = new CardGame();
        CardDeck MainDeck = new CardDeck();
        NewCardOverlay CardMsgOverlay = new NewCardOverlay();
        LoadingScreen FirstLoadScreen = new LoadingScreen();
        HS_Camera MainCamera = new HS_Camera();
        /// <summary>
        /// Pending result of the storage device selector. GetStorageDevice and GetStorageDevice2
        /// both use this one field, so it holds one pending selection at a time, and each method
        /// sets it back to null once EndShowSelector has consumed it.
        /// </summary>
        IAsyncResult StorageBrowserResult;

        /// <summary>
        /// Set by LoadProfile1 or LoadProfile2 when they create a new profile instead of loading
        /// one. Update then saves that player's profile once, chosen by RequirePathForPlayer (1 or
        /// 2), and clears the flag.
        /// </summary>
        bool RequireProfilePath = false;
        int RequirePathForPlayer = 1;
        /// <summary>
        /// When true, Initialize builds a player one profile holding every card, Update skips the
        /// sign-in tests around profile setup and the overlay, and the menu is processed and drawn
        /// without a signed-in gamer.
        /// </summary>
        bool ProfileOverride = false;
        /// <summary>
        /// NeedStorageDevice means player one has no usable device yet. GettingStorageDevice means
        /// a selector has been opened and its result is still being polled. The "2" pair tracks the
        /// same two steps for player two.
        /// </summary>
        bool NeedStorageDevice = true;
        bool GettingStorageDevice = false;
        bool NeedStorageDevice2 = true;
        bool GettingStorageDevice2 = false;
        /// <summary>
        /// When true, LoadProfile1 and LoadProfile2 replace the loaded profile's owned cards with
        /// every card in the deck.
        /// </summary>
        bool GiveAllCardsHack = false;
        /// <summary>
        /// StartLoad is cleared as soon as Update starts the load thread, so only one thread is
        /// started. Loading stays true while that thread runs; Update and Draw show only the
        /// loading screen during that time.
        /// </summary>
        bool StartLoad = true;
        bool Loading = false;
        /// <summary>
        /// When true, holding D on a keyboard in the menu gives player one every card in the deck,
        /// and marks each as seen, on every such frame.
        /// </summary>
        bool BetaTestMode = false;
        bool NeedProfile1 = false;
        bool NeedProfile2 = false;
        /// <summary>
        /// Gamertag of the gamer on the chosen pad. LoadProfile uses it both as the new profile's
        /// name and as the file name looked up in the storage container.
        /// </summary>
        string Profile1Gamer = "";
        string Profile2Gamer = "";
        /// <summary>
        /// Recomputed every frame for each local profile's pad; while either flag is true, Update
        /// shows the reconnect dialog and skips menu and match processing.
        /// </summary>
        bool Pad1Disconnected = false;
        bool Pad2Disconnected = false;
        /// <summary>
        /// Set whenever Update reruns device selection. On a later frame, once a connected device
        /// is held again, it shows the new-device dialog and reloads that player's profile from the
        /// new device.
        /// </summary>
        bool BrandNewDevice = false;
        bool BrandNewDevice2 = false;
        /// <summary>
        /// Set by pressing BACK in the menu, this forces the selector to run again even though the
        /// current device is still connected. The selector clears it once a result comes back,
        /// whether or not a device was picked.
        /// </summary>
        bool ReselectDevice = false;
        bool ReselectDevice2 = false;

        /// <summary>
        /// Start at PlayerIndex.Four and are replaced by the pad that signed in before each profile
        /// load. Profile2Index also restores player two's pad at the start of a two-profile hotseat
        /// match.
        /// </summary>
        PlayerIndex Profile1Index = PlayerIndex.Four;
        PlayerIndex Profile2Index = PlayerIndex.Four;
        /// <summary>
        /// Written by the load thread before each stage and copied into the loading screen by
        /// Update on every loading frame.
        /// </summary>
        string LoadStatus = "";
        /// <summary>
        /// Wraps all non-splash drawing with BeginDraw at the start of Draw and Draw at the end,
        /// but only when bloom is enabled and loading has finished.
        /// </summary>
        BloomComponent BloomRenderer = new BloomComponent();

        Video SplashVideo;
        VideoPlayer SplashVideoPlayer;
        Texture2D SplashVideoTexture;
        /// <summary>
        /// While true, Update and Draw handle only the splash video and return early. Update clears
        /// it on the first frame that finds the player stopped.
        /// </summary>
        bool DisplayingSplash = true;

        /// <summary>
        /// Creates the device manager and gamer services, hooks the sign-in events and asks for a
        /// 1280x720 multisampled back buffer.
        /// </summary>
        public Game1()
        {
            NeedStorageDevice = true;
            graphics = new GraphicsDeviceManager(this);

            // Registers the gamer services component that the Guide, SignedInGamer and
            // StorageDevice selector calls in this class use.
            GamerServicesComponent gc = new GamerServicesComponent(this);
            Components.Add(gc);

            Content.RootDirectory = "Content";
            // The second assignment wins, so "ContentXBOX" is the content root until LoadContent
            // sets it back to "Content" before its first load.
            Content.RootDirectory = "ContentXBOX";

            // The SignedIn handler is empty and sign-in is polled in Update instead. SignedOut
            // drops the matching player's profile so that Update runs selection again.
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);

            
            // 1280x720 is the starting mode; InitGraphicsMode can apply another size later.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.IsFullScreen = SystemVars.g_FullScreen;
            graphics.PreferMultiSampling = true;
            // XNA's multisampling is 4 samples; MonoGame would first ask for 32.
            graphics.PreparingDeviceSettings += (sender, e) => e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 4;
            graphics.ApplyChanges();

        }

        /// <summary>
        /// Polled once per call from Update, this runs player one's device selection in two phases.
        /// The first call opens the selector for g_PlayerOneIndex's pad if the Guide is closed, and
        /// later calls wait for IsCompleted and then end it. A connected device goes into
        /// SystemVars.g_StorageDevice and clears NeedStorageDevice; any other outcome leaves the
        /// selector to reopen on a later call.
        /// </summary>
        void GetStorageDevice()
        {
            // Does nothing once a device is held, so Update can call this on every frame without
            // reopening the selector.
            if (NeedStorageDevice)
            {
                if (GettingStorageDevice == false)
                {
                    try
                    {
                        // The selector is opened only when the Guide is closed, and only then is
                        // its result polled; otherwise a later call opens it.
                        if (Guide.IsVisible == false)
                        {
                            // The pad index decides which player the selector is shown for;
                            // GettingStorageDevice is set only after BeginShowSelector returns
                            // without throwing.
                            StorageBrowserResult =
                                StorageDevice.BeginShowSelector(SystemVars.g_PlayerOneIndex, null, null);
                            GettingStorageDevice = true;
                        }
                    }
                    catch (Exception)
                    {
                        // A failed open resets both flags, so the next call tries to open the
                        // selector again.
                        NeedStorageDevice = true;
                        GettingStorageDevice = false;
                    }
                }

                try
                {
                    // Testing IsCompleted first keeps EndShowSelector from being called before the
                    // user has finished in the selector.
                    if (GettingStorageDevice && StorageBrowserResult.IsCompleted)
                    {
                         StorageDevice SelectedDevice = StorageDevice.EndShowSelector(StorageBrowserResult);

                         // A returned device that is not connected clears GettingStorageDevice but
                         // leaves NeedStorageDevice set, so the selector reopens just as it does
                         // for a null result.
                         if (SelectedDevice != null)
                         {
                             if (SelectedDevice.IsConnected)
                             {
                                 SystemVars.g_StorageDevice = SelectedDevice;
                                 NeedStorageDevice = false;
                             }
                             GettingStorageDevice = false;
                         }
                         else
                         {
                             NeedStorageDevice = true;
                             GettingStorageDevice = false;
                         }

                        // Clearing ReselectDevice on any completed result ends a BACK request even
                        // if no device was chosen. Nulling the result frees the shared field for
                        // the next selection.
                        ReselectDevice = false;
                         StorageBrowserResult = null;
                    }
                }
                catch
                {
                    // A failure while ending the selection is shown through the blocking dialog
                    // and restarts selection from the beginning.
                    GettingStorageDevice = false;
                    NeedStorageDevice = true;
                    SystemVars.g_DialogText = "Lost connection to storage device.  Did you pull it out? ..";
                    SystemVars.g_BlockingDialogShow = true;
                }

            }
        }
        /// <summary>
        /// Player two's version of GetStorageDevice. It opens the selector for g_PlayerTwoIndex,
        /// stores the device in SystemVars.g_StorageDevice2 and records its ToString in
        /// DeviceString2. It uses the same shared StorageBrowserResult field.
        /// </summary>
        void GetStorageDevice2()
        {
            if (NeedStorageDevice2)
            {
                if (GettingStorageDevice2 == false)
                {
                    try
                    {
                        if (Guide.IsVisible == false)
                        {
                            StorageBrowserResult =
                                StorageDevice.BeginShowSelector(SystemVars.g_PlayerTwoIndex, null, null);
                            GettingStorageDevice2 = true;
                        }
                    }
                    catch (Exception)
                    {
                        NeedStorageDevice2 = true;
                        GettingStorageDevice2 = false;
                    }
                }

                try
                {
                    if (GettingStorageDevice2 && StorageBrowserResult.IsCompleted)
                    {
                        StorageDevice SelectedDevice = StorageDevice.EndShowSelector(StorageBrowserResult);
                        if (SelectedDevice != null)
                        {
                            if (SelectedDevice.IsConnected)
                            {
                                SystemVars.g_StorageDevice2 = SelectedDevice;
                                NeedStorageDevice2 = false;
                                // DeviceString2 is set only when a connected device is chosen.
                                SystemVars.DeviceString2 = SelectedDevice.ToString();
                            }
                            GettingStorageDevice2 = false;
                        }
                        else
                        {
                            NeedStorageDevice2 = true;
                            GettingStorageDevice2 = false;
                        }
                         StorageBrowserResult = null;
                        // As for player one, a completed result clears ReselectDevice2 whether or
                        // not a device was chosen.
                        ReselectDevice2 = false;
                    }
                }
                catch
                {
                    GettingStorageDevice2 = false;
                    NeedStorageDevice2 = true;
                    SystemVars.g_DialogText = "Lost connection to storage device.  Did you pull it out? ..";
                    SystemVars.g_BlockingDialogShow = true;
                }

            }
        }
        /// <summary>
        /// base.Initialize comes first because the XNA Game class runs LoadContent from it. As a
        /// result, spriteBatch and MainDeck already exist when HS_Text.InitText and OverrideSignIn
        /// use them below.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Global handles are published here so that the static helper classes initialized
            // below can reach the device, the content manager and the card overlay.
            SystemVars.g_MainDevice = graphics;
            SystemVars.g_RootDirectory = "\\";
            SystemVars.g_MainContentManager = this.Content;

            HS_Utilities.RestoreGfxRenderState(graphics.GraphicsDevice);

            graphics.ApplyChanges();

            ContentMgr = this.Content;

            SystemVars.g_RootDirectory = "\\";

            SystemVars.g_CardOverlay = CardMsgOverlay;
            string ContentRoot;

            // The XACT files are opened by file path rather than through the content manager, so
            // they use this literal "Content" root; the engine file resolves to "Content\\Xact
            // Project.xgs".
            ContentRoot = "Content";


            // The audio engine must exist before any sound or wave bank, since each bank is
            // constructed with it.
            SystemVars.g_XActEngine = new AudioEngine(ContentRoot + "\\Xact Project.xgs");

            // The menu and gameplay sounds each get a sound bank paired with a wave bank from the
            // same engine.
            SystemVars.g_XActMenuSoundBank = new SoundBank(SystemVars.g_XActEngine, ContentRoot + "\\Menu.xsb");
            SystemVars.g_XActMenuWaveBank = new WaveBank(SystemVars.g_XActEngine, ContentRoot + "\\Menu.xwb");

            SystemVars.g_XActGameplaySoundBank = new SoundBank(SystemVars.g_XActEngine, ContentRoot + "\\Gameplay.xsb");
            SystemVars.g_XActGameplayWaveBank = new WaveBank(SystemVars.g_XActEngine, ContentRoot + "\\Gameplay.xwb");

            SystemVars.g_MainDevice = graphics;
            Gui.InitGui();
            CardMsgOverlay.InitOverlay();
            // spriteBatch is non-null here only because LoadContent has already run inside
            // base.Initialize.
            HS_Text.InitText(this.Content, this.GraphicsDevice, spriteBatch);

            // OverrideSignIn walks MainDeck, which LoadContent has already filled.
            if (ProfileOverride == true)
            {
                OverrideSignIn();
            }

            // The fade system must be set up before Update and Draw call UpdateScreenFades and
            // RenderScreenFades.
            HS_ScreenFades.InitFadeSystem();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Resets the root from "ContentXBOX" set in the constructor, so this method and the
            // later load thread both resolve assets under "Content".
            this.Content.RootDirectory = "Content";

            // Loaded here for early use and loaded again by LoadThread; because the content
            // manager caches assets by name, the second load finds this one.
            SystemVars.g_BrightnessEffect = Content.Load<Effect>("EFFECTS\\HS_2DBrightness");

            MainCamera.InitCamera(GraphicsDevice);
            // The camera sits at (3.5, 3.5, 19) and points at (3.5, 3.5, 0), so it looks straight
            // down the z axis at that x and y.
            MainCamera.PositionCamera(3.5f, 3.5f, 19);
            MainCamera.PointCamera(3.5f, 3.5f, 0);
            MainCamera.UpdateCamera();

            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // The deck is loaded before CacheAssets and OverrideSignIn read it; CacheAssets
            // reaches it through SystemVars.g_MainCardDeck.
            MainDeck.LoadFullDeck();
            SystemVars.g_MainCardDeck = MainDeck;

            // Playback starts now; Update ends the splash phase when the player reports Stopped.
            SplashVideo = Content.Load<Video>("HS_Splash");
            SplashVideoPlayer = new VideoPlayer();
            // Without looping, the player reaches MediaState.Stopped when the video ends, which is
            // the exit condition Update checks.
            SplashVideoPlayer.IsLooped = false;
            SplashVideoPlayer.Play(SplashVideo);
        }

        /// <summary>
        /// Runs on the worker thread that Update starts after the splash. It loads effects,
        /// textures and cached card assets, applies the brightness setting, records the display
        /// size and sets up the menus and bloom. LoadStatus is updated before each stage for the
        /// loading screen, and Loading is cleared only at the end.
        /// </summary>
        void LoadThread()
        {
            // Update sets Loading before it starts this thread, so it never falls through to the
            // menu code before the thread has run.
            Loading = true;
            LoadStatus = "Initialising Particle Engine..";
            // The particle system takes the current game time and the camera that LoadContent has
            // already positioned.
            SystemVars.g_ParticleSystem = new HS_Particle3D(SystemVars.g_GlobalTime, MainCamera);

            LoadStatus = "Loading HLSL Effects..";
            // HS_Effects.Init runs before any LoadEffect call. Each call then pairs a content path
            // with the name the effect is stored under.
            HS_Effects.Init();

            HS_Effects.LoadEffect("EFFECTS\\HS_SphereMap", "HS_SphereMap", Content);
            HS_Effects.LoadEffect("EFFECTS\\HS_DefaultRender", "HS_DefaultRender", Content);
            HS_Effects.LoadEffect("EFFECTS\\NVIDIA-Metal", "NVIDIA-Metal", Content);
            HS_Effects.LoadEffect("EFFECTS\\NVIDIA-ReliefMapping", "NVIDIA-ReliefMapping", Content);
            SystemVars.g_BrightnessEffect = Content.Load<Effect>("EFFECTS\\HS_2DBrightness");

            LoadStatus = "Caching 2D & 3D Assets..";
            // HS_Textures.Init must precede LoadTexture. Each call maps an asset path to the key
            // under which the texture is stored, such as "DATA_3D\\diamond" as "GemDiamond".
            HS_Textures.Init(Content);

            HS_Textures.LoadTexture("DATA_3D\\Stygian Ore", "IronBorder");
            HS_Textures.LoadTexture("DATA_3D\\gold-sensiable", "GoldBorder");
            HS_Textures.LoadTexture("DATA_3D\\BronzeTexture", "BronzeBorder");
            HS_Textures.LoadTexture("DATA_3D\\White Mica", "PlatinumBorder");
            HS_Textures.LoadTexture("DATA_3D\\DaveSilver", "SilverBorder");
            HS_Textures.LoadTexture("DATA_3D\\Amethyst Alcove", "GemAmethyst");
            HS_Textures.LoadTexture("DATA_3D\\diamond", "GemDiamond");
            HS_Textures.LoadTexture("DATA_3D\\Emerald City", "GemEmerald");
            HS_Textures.LoadTexture("DATA_3D\\Raw Ruby", "GemRuby");
            HS_Textures.LoadTexture("DATA_3D\\Sapphire", "GemSapphire");
            HS_Textures.LoadTexture("DATA_3D\\CopperFoilRich1", "Copper");
            HS_Textures.LoadTexture("DATA_3D\\CopperFoilRich1_n", "CopperNormalMap");
            HS_Textures.LoadTexture("DATA_3D\\DuoWoodFinal", "Wood");
            HS_Textures.LoadTexture("DATA_3D\\DuoWoodFinal_N", "WoodNormalMap");
            HS_Textures.LoadTexture("DATA_3D\\Glass Ceiling", "Glass");
            HS_Textures.LoadTexture("DATA_3D\\plaquetest2", "Plaque");

            // Needs SystemVars.g_MainCardDeck, which LoadContent set before this thread was
            // started.
            CacheAssets();

            LoadStatus = "Loading global settings..";
            // Pushes the current menu brightness into the effect's BrightnessPercent parameter.
            // This uses the effect instance loaded at the start of this method.
            SystemVars.g_BrightnessEffect.Parameters["BrightnessPercent"].SetValue(SystemVars.g_MenuBrightnessRGB);

            // Update compares this detected size with 1280x720 when it picks a profile's first
            // graphics settings.
            SystemVars.g_VisDetectedWidth = graphics.GraphicsDevice.DisplayMode.Width;
            SystemVars.g_VisDetectedHeight = graphics.GraphicsDevice.DisplayMode.Height;

          // The menus are built from the deck, and bloom is set up before its content is loaded.
          Menu.InitMenus(MainDeck);
          BloomRenderer.InitBloomComponent(Content, graphics.GraphicsDevice);
          BloomRenderer.LoadContent();
 
          // Clearing this last means Update and Draw leave the loading phase only after every step
          // above has finished.
          Loading = false;
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            // On shutdown, and only without the override, saves each profile to its own device.
            // Player two's profile is saved only while more than one gamer is signed in.
            if (ProfileOverride == false)
            {
                  if (SignedInGamer.SignedInGamers.Count > 0)
                  {
                      if (SystemVars.g_PlayerOneProfile != null)
                      {
                          SystemVars.g_PlayerOneProfile.SaveProfile(SystemVars.g_PlayerOneProfile.GetGamerTag(), SystemVars.g_StorageDevice);
                      }
                      if ((SignedInGamer.SignedInGamers.Count > 1) && (SystemVars.g_PlayerTwoProfile != null))
                      {
                          SystemVars.g_PlayerTwoProfile.SaveProfile(SystemVars.g_PlayerTwoProfile.GetGamerTag(), SystemVars.g_StorageDevice2);
                      }
                  }
            }
            // Bloom content is released whether or not any profile was saved.
            BloomRenderer.UnloadContent();
        }
        
         /// <summary>
         /// Creates player one's profile named "Profile Override" and gives it every card by ID
         /// from 0 to GetTotalCards() minus one; a deck of 3 cards stores IDs 0, 1 and 2.
         /// </summary>
         void OverrideSignIn()
        {
            SystemVars.g_PlayerOneProfile = new DuoProfile();
            SystemVars.g_PlayerOneProfile.NewProfile("Profile Override");
            for (int c = 0; c < MainDeck.GetTotalCards(); c++)
            {
                SystemVars.g_PlayerOneProfile.StorePlayerCard(MainDeck.GetCardByID(c));
            }

          
        }
         /// <summary>
         /// Compares the signed-out gamer's pad with player one's first, then player two's, and
         /// clears only the first match. The profile is dropped, the index marked invalid and a new
         /// device requested, so Update runs that player's selection again.
         /// </summary>
         void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
         {

             if (e.Gamer.PlayerIndex == SystemVars.g_PlayerOneIndex)
             {
                 SystemVars.g_PlayerOneProfile = null;
                 SystemVars.g_PlayerOneIndexValid = false;
                 NeedStorageDevice = true;
             }
             else if (e.Gamer.PlayerIndex == SystemVars.g_PlayerTwoIndex)
             {
                 SystemVars.g_PlayerTwoProfile = null;
                 SystemVars.g_PlayerTwoIndexValid = false;
                 NeedStorageDevice2 = true;
             }

         }
         /// <summary>
         /// Returns until player one holds a storage device. It then opens the "Duodecad" container
         /// on that device and looks for a file named after the gamertag. A found file is loaded;
         /// otherwise a new profile is created and flagged for Update to save once. If there is no
         /// signed-in gamer, the method returns without a profile.
         /// </summary>
         void LoadProfile1()
         {
             if (NeedStorageDevice == true)
             {
                 return;
             }

             // When the gamertag is null, a new profile is created without opening storage and is
             // flagged to be saved by Update.
             if (Profile1Gamer == null)
             {
                 RequireProfilePath = true;
                 RequirePathForPlayer = 1;

                 SystemVars.g_PlayerOneProfile = new DuoProfile();
                 SystemVars.g_PlayerOneProfile.NewProfile(Profile1Gamer);
                 SystemVars.g_PlayerOneIndex = Profile1Index;
             }
             else
             {
                 // With no signed-in gamer, the method returns before NeedProfile1 is cleared and
                 // leaves player one's profile unset.
                 if (SignedInGamer.SignedInGamers.Count > 0)
                 {
                     bool ProfileFound = false;
                     string Path = null;
                     StorageContainer Container = null;
                     try
                     {
                         Container =
                             HS_Utilities.OpenContainer(SystemVars.g_StorageDevice, "Duodecad");

                         // The profile file name is the gamertag itself, inside the container
                         // opened for the device.
                         Path = Profile1Gamer;
                         if (Container.FileExists(Path))
                         {
                             ProfileFound = true;
                         }
                     }
                     catch
                     {
                         // A container that cannot be opened or checked is not a missing file:
                         // the device is chosen again, so no new profile replaces a saved one.
                         if (Container != null)
                         {
                             Container.Dispose();
                         }
                         NeedStorageDevice = true;
                         SystemVars.g_DialogText = "Lost connection to storage device.  Did you pull it out? ..";
                         SystemVars.g_BlockingDialogShow = true;
                         return;
                     }
                     // The container is disposed before the new profile is made, since nothing
                     // more is read from it here.
                     if (ProfileFound == false)
                     {
                         if (Container != null)
                         {
                             Container.Dispose();
                         }

                         RequireProfilePath = true;
                         RequirePathForPlayer = 1;

                         SystemVars.g_PlayerOneProfile = new DuoProfile();
                         SystemVars.g_PlayerOneProfile.NewProfile(Profile1Gamer);
                         SystemVars.g_PlayerOneIndex = Profile1Index;
                         
                         //Need to create and setup a new profile
                     }
                     else
                     {
                         // The container is closed before LoadProfile, which is given the device
                         // rather than the container.
                         Container.Dispose();

                         //load up the existing file
                         SystemVars.g_PlayerOneProfile = new DuoProfile();
                         // Player one passes true as the last argument here, while LoadProfile2
                         // passes false.
                         SystemVars.g_PlayerOneProfile.LoadProfile(Path, Profile1Gamer, SystemVars.g_StorageDevice,true);

                         SystemVars.g_PlayerOneIndex = Profile1Index;
                     }

                     // The game rules come from player one's profile; LoadProfile2 does not change
                     // them.
                     SystemVars.g_GameRules = SystemVars.g_PlayerOneProfile.GetRulesPrefrence();

                 }
                 else
                 {
                     return;
                 }
             }
             // Owned cards are cleared and then every deck card is stored and marked as seen, with
             // the overlay switched off during the bulk store and on again after it.
             if (GiveAllCardsHack == true)
             {
                 SystemVars.g_CardOverlay.DisableOverlay();

                 SystemVars.g_PlayerOneProfile.ClearOwnedCards();

                 for (int C = 0; C < MainDeck.AllCards.Count; C++)
                 {
                     SystemVars.g_PlayerOneProfile.StorePlayerCard(MainDeck.AllCards[C]);
                     SystemVars.g_PlayerOneProfile.StorePlayerSeenCard(MainDeck.AllCards[C]);
                 }

                 SystemVars.g_CardOverlay.EnableOverlay();
             }
             NeedProfile1 = false;
         }
         /// <summary>
         /// Player two's version of LoadProfile1, using g_StorageDevice2 and Profile2Gamer. Unlike
         /// player one's version, it does not check the signed-in count, does not set the game
         /// rules, passes false to LoadProfile and does not mark cards as seen in the bulk give.
         /// </summary>
         void LoadProfile2()
         {
             if (NeedStorageDevice2 == true)
             {
                 return;
             }

             if (Profile2Gamer == null)
             {
                 RequireProfilePath = true;
                 RequirePathForPlayer = 2;

                 SystemVars.g_PlayerTwoProfile = new DuoProfile();
                 SystemVars.g_PlayerTwoProfile.NewProfile(Profile2Gamer);
                 SystemVars.g_PlayerTwoIndex = Profile2Index;
             }
             else
             {
                 bool ProfileFound = false;
                 string Path = null;
                 StorageContainer Container = null;
                 try
                 {
                     Container =
                         HS_Utilities.OpenContainer(SystemVars.g_StorageDevice2, "Duodecad");

                     // As for player one, the gamertag is the file name in the container.
                     Path = Profile2Gamer;
                     if (Container.FileExists(Path))
                     {
                         ProfileFound = true;
                     }
                 }
                 catch
                 {
                     if (Container != null)
                     {
                         Container.Dispose();
                     }
                     NeedStorageDevice2 = true;
                     SystemVars.g_DialogText = "Lost connection to storage device.  Did you pull it out? ..";
                     SystemVars.g_BlockingDialogShow = true;
                     return;
                 }
                  // A missing file leads to a new profile, and RequirePathForPlayer 2 makes Update
                  // save player two's profile.
                  if (ProfileFound == false)
                  {
                      if (Container != null)
                      {
                         Container.Dispose();
                      }

                      RequireProfilePath = true;
                      RequirePathForPlayer = 2;

                      SystemVars.g_PlayerTwoProfile = new DuoProfile();
                      SystemVars.g_PlayerTwoProfile.NewProfile(Profile2Gamer);
                      SystemVars.g_PlayerTwoIndex = Profile2Index;
                      //Need to create and setup a new profile
                  }
                  else
                  {
                      Container.Dispose();

                      //load up the existing file
                      SystemVars.g_PlayerTwoProfile = new DuoProfile();
                      SystemVars.g_PlayerTwoProfile.LoadProfile(Path, Profile2Gamer, SystemVars.g_StorageDevice2, false);
                      SystemVars.g_PlayerTwoIndex = Profile2Index;
                  }

             }
             // Only owned cards are stored here; the seen-card list is left as it is.
             if (GiveAllCardsHack == true)
             {
                 SystemVars.g_CardOverlay.DisableOverlay();

                 SystemVars.g_PlayerTwoProfile.ClearOwnedCards();

                 for (int C = 0; C < MainDeck.AllCards.Count; C++)
                 {
                     SystemVars.g_PlayerTwoProfile.StorePlayerCard(MainDeck.AllCards[C]);
                 }

                 SystemVars.g_CardOverlay.EnableOverlay();
             }
             NeedProfile2 = false;
         }
         /// <summary>
         /// Left empty; sign-in is detected by polling SignedInGamers in Update instead.
         /// </summary>
         void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
        }
 
        /// <summary>
        /// Loads every card texture and a fixed list of textures through the shared content manager
        /// on the load thread. The content manager returns its cached copy when an asset name is
        /// loaded again, so later loads during play find these assets already loaded. Each card's
        /// model is also loaded into one reused HS_Object3D and textured.
        /// </summary>
        void CacheAssets()
        {
            GameCard TestCard = new GameCard();
            HS_Object3D TestCache = new HS_Object3D(graphics.GraphicsDevice, ContentMgr);

            Texture2D CacheTexture;

            for (int C = 0; C < SystemVars.g_MainCardDeck.GetTotalCards(); C++)
            {
                TestCard = SystemVars.g_MainCardDeck.GetCardByID(C);
                // Drops the last four characters of the card's texture file name; "Knight.png"
                // becomes "Knight" and loads "DATA_2D\\CARDS\\Knight". A name shorter than four
                // characters makes Substring throw.
                string scard = TestCard.CardTexture.Substring(0, TestCard.CardTexture.Length - 4);
                CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\CARDS\\" + scard);

                // The same cache object is reused for every card and passed by ref, so
                // SetCardModel may replace it. Its "top" mesh then gets the card texture.
                CardDeck.SetCardModel(ref TestCache, TestCard.CardModel);
                TestCache.TextureObjectMesh("top", CacheTexture);
            }

            // Each result replaces the one before; these loads are kept only for the content
            // manager's cache.
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\EarthEffect");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\FireEffect");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\HolyEffect");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\ShadowEffect");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\WaterEffect");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\WindEffect");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\zoom");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\GenericScreen");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\boardgreen1");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\boardred1");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\boardgreen2");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\boardred2");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_3D\\gem_red");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_3D\\gem_green");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_3D\\gem_white");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_3D\\DuoBoardCellA");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_3D\\DuoBoardCellB");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_3D\\WhiteMarble_N");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_3D\\MARBLE-EmpressGreen copy_N");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\Paralax1");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\Paralax2");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\Paralax3");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\ButtonB");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\CARDS\\CardBack");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\GameGuiTopCornerLeft");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\GameGuiTopCornerRight");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\GameGuiInfo");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementEarth");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementFire");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementHoly");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementIce");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementLightning");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementMetal");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementNature");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementShadow");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementWater");
            CacheTexture = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementWind");

            }
   
        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Whole milliseconds of the elapsed TimeSpan; a 1.25 s frame gives 1250.
            SystemVars.g_ElapsedTime = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Published so other classes, including the particle system built by the load thread,
            // can read the current frame's time.
            SystemVars.g_GlobalTime = gameTime;

            // Splash phase. The video stop is checked before the buttons, so a press on A, B,
            // Start, X or Y on any pad stops the player this frame, and the next frame sees
            // Stopped and ends the splash.
            if (DisplayingSplash)
            {
                // We'll check a couple of different exit conditions for
                // the video and stop it if they're met.
                if (SplashVideoPlayer.State == MediaState.Stopped)
                {
                    // The video's finished, so we can stop displaying it.
                    DisplayingSplash = false;
                }
                // PlayerIndex 0 is PlayerIndex.One, so this visits all four pads.
                for (PlayerIndex C = 0; C <= PlayerIndex.Four; C++)
                {
                    GamePadState PadStateTest = GamePad.GetState(C);
                    if ((PadStateTest.Buttons.A == ButtonState.Pressed) ||
                        (PadStateTest.Buttons.B == ButtonState.Pressed) ||
                        (PadStateTest.Buttons.Start == ButtonState.Pressed) ||
                        (PadStateTest.Buttons.X == ButtonState.Pressed) ||
                        (PadStateTest.Buttons.Y == ButtonState.Pressed))
                    {
                        // The player pressed a button, so let's quit early.
                        SplashVideoPlayer.Stop();
                    }
                }

                // Returning here keeps loading, sign-in and menus from running until the splash is
                // over.
                base.Update(gameTime);
                return;
            }
            else
            {
                // The first frame after the splash shows the loading screen and starts LoadThread
                // once; clearing StartLoad stops a second thread from being started.
                if (StartLoad == true)
                {

                    FirstLoadScreen.InitScreen();

                    Thread t1 = new Thread(new ThreadStart(LoadThread));
                    Loading = true;
                    t1.Start();
                    StartLoad = false;
                }
            }
            // While the thread loads, only the loading screen runs with no input action, along
            // with the XACT engine, so sound keeps updating; the rest of Update is skipped.
            if (Loading == true)
            {
                FirstLoadScreen.LoadingStatus = LoadStatus;
                FirstLoadScreen.Process(INPUT_ACTIONS.ACTION_NULL);
                SystemVars.g_XActEngine.Update(); 
                base.Update(gameTime);
                return;
            }

            // Profile setup for the players, entered once a gamer is signed in and player one's
            // profile exists, or when the override is on.
            if (((SignedInGamer.SignedInGamers.Count > 0) &&
                (SystemVars.g_PlayerOneProfile != null)) ||
                (ProfileOverride == true))
            {
                // A profile's first run picks display defaults. SDTV needs both width under 1280
                // and height under 720: 640x480 counts as SDTV, while 1280x720 and 1024x768 do
                // not, because their heights are not under 720.
                if (SystemVars.g_PlayerOneProfile.NeedGraphicsSet == true)
                {
                    //check if SDTV
                    if ((SystemVars.g_VisDetectedWidth < 1280) && (SystemVars.g_VisDetectedHeight < 720))
                    {//set defaults
                        SystemVars.g_PlayerOneProfile.SetBloomSetting(true);
                        SystemVars.g_PlayerOneProfile.SetMenuBrightness(0.87f);
                        SystemVars.g_PlayerOneProfile.SetFontsSetting(false);
                        SystemVars.g_PlayerOneProfile.SetSimpleFontsSetting(true);

                        SystemVars.g_UseBigFonts = false;
                        SystemVars.g_UseSimpleFonts = true;
                        SystemVars.g_EnableBloom = true;
                        SystemVars.g_MenuBrightnessRGB = 0.87f;

                        SystemVars.g_DialogText = "We detected an SDTV. We set your visibility options to be easier to see.  You may change this in the options menu.";
                        SystemVars.g_BrightnessEffect.Parameters["BrightnessPercent"].SetValue(SystemVars.g_MenuBrightnessRGB);
 
                    }
                    else
                    {//they probably have an hdtv, use standard settings
                        SystemVars.g_PlayerOneProfile.SetBloomSetting(true);
                        SystemVars.g_PlayerOneProfile.SetMenuBrightness(1f);
                        SystemVars.g_PlayerOneProfile.SetFontsSetting(false);
                        SystemVars.g_PlayerOneProfile.SetSimpleFontsSetting(false);

                        SystemVars.g_UseBigFonts = false;
                        SystemVars.g_UseSimpleFonts = false;
                        SystemVars.g_EnableBloom = true;
                        SystemVars.g_MenuBrightnessRGB = 1f;
                        SystemVars.g_DialogText = "We detected an HDTV. We set your visibility options to standard.  You may change this in the options menu.";
                        SystemVars.g_BrightnessEffect.Parameters["BrightnessPercent"].SetValue(SystemVars.g_MenuBrightnessRGB);
           
                    }
                    

                    // The dialog explains the chosen settings, and clearing NeedGraphicsSet makes
                    // this run once per profile.
                    SystemVars.g_BlockingDialogShow = true;
                    SystemVars.g_PlayerOneProfile.NeedGraphicsSet = false;
                }
                else if ((!SystemVars.g_BlockingDialogShow) && (SystemVars.g_PlayerOneProfile.TotalOwnedCards() < 7)
                    && (SystemVars.g_PlayerOneProfile.NetPlayer == false))
                {
                    // Reached only when no dialog is blocking, player one owns fewer than 7 cards
                    // and is not a net player. A first run gets 7 random cards with a border no
                    // higher than SILVER and a dialog; later frames add one such card each frame
                    // while the owned count stays below 7.
                    if (SystemVars.g_PlayerOneProfile.FirstRun == true)
                    {
                        SystemVars.g_CardOverlay.DisableOverlay();
                        GameCard TestCard = new GameCard();

                        for (int T = 0; T < 7; T++)
                        {
                            TestCard = MainDeck.GetRandomCard();
                            // Borders are compared by enum order, and any card above SILVER is
                            // redrawn until a card at SILVER or below comes up.
                            while (TestCard.CardBorder > CARD_BORDERS.SILVER)
                            {
                                TestCard = MainDeck.GetRandomCard();
                            }
                            SystemVars.g_PlayerOneProfile.StorePlayerCard(TestCard);
                        }

                        SystemVars.g_CardOverlay.EnableOverlay();
                        SystemVars.g_BlockingDialogShow = true;
                        SystemVars.g_DialogText = "As this is the first time you have played with this profile you have been automatically assigned 7 random cards.";
                        SystemVars.g_PlayerOneProfile.FirstRun = false;
                    }
                    else
                    {
                        GameCard TestCard2 = new GameCard();
                        TestCard2 = MainDeck.GetRandomCard();
                        while (TestCard2.CardBorder > CARD_BORDERS.SILVER)
                        {
                            TestCard2 = MainDeck.GetRandomCard();
                        }

                        SystemVars.g_PlayerOneProfile.StorePlayerCard(TestCard2);
                    }
                }

                    // Player two's starter cards follow the same rules, but this check does not
                    // wait for a blocking dialog to close and runs only inside player one's setup
                    // block.
                    if ((SystemVars.g_PlayerTwoProfile != null) && (SystemVars.g_PlayerTwoProfile.TotalOwnedCards() < 7)
                        && (SystemVars.g_PlayerTwoProfile.NetPlayer == false))
                    {
                        if (SystemVars.g_PlayerTwoProfile.FirstRun == true)
                        {
                            SystemVars.g_CardOverlay.DisableOverlay();
                            GameCard TestCard = new GameCard();

                            for (int T = 0; T < 7; T++)
                            {
                                TestCard = MainDeck.GetRandomCard();
                                while (TestCard.CardBorder > CARD_BORDERS.SILVER)
                                {
                                    TestCard = MainDeck.GetRandomCard();
                                }
                                SystemVars.g_PlayerTwoProfile.StorePlayerCard(TestCard);
                            }

                            SystemVars.g_CardOverlay.EnableOverlay();
                            SystemVars.g_BlockingDialogShow = true;
                            SystemVars.g_DialogText = "As this is the first time you have played with this profile you have been automatically assigned 7 random cards.";
                            SystemVars.g_PlayerTwoProfile.FirstRun = false;
                        }
                        else
                        {
                            GameCard TestCard2 = new GameCard();
                            TestCard2 = MainDeck.GetRandomCard();
                            while (TestCard2.CardBorder > CARD_BORDERS.SILVER)
                            {
                                TestCard2 = MainDeck.GetRandomCard();
                            }
                            SystemVars.g_PlayerTwoProfile.StorePlayerCard(TestCard2);
                        }
                    }
                }
            
            // The card overlay is processed every frame unless the override is on.
            if (ProfileOverride == false)
            {
                CardMsgOverlay.ProcessOverlay(); 
            }

            // With no dialog open: BACK in the menu requests a new device for each player whose
            // pad is valid, a requested exit saves both profiles first, and beta mode handles its
            // key.
            if (SystemVars.g_BlockingDialogShow == false)
            {
                if (SystemVars.g_EngineState == GAME_STATE.STATE_MENU)
                {
                    if (SystemVars.g_PlayerOneIndexValid == true)
                    {
                        GamePadState GamePad1State = GamePad.GetState(SystemVars.g_PlayerOneIndex);

                        if (GamePad1State.Buttons.Back == ButtonState.Pressed)
                        {
                            ReselectDevice = true;
                        }
                    }
                    if (SystemVars.g_PlayerTwoIndexValid == true)
                    {
                        GamePadState GamePad2State = GamePad.GetState(SystemVars.g_PlayerTwoIndex);

                        if (GamePad2State.Buttons.Back == ButtonState.Pressed)
                        {
                            ReselectDevice2 = true;
                        }
                    }
                }
                // Each profile is saved to its own device before Exit is called.
                if (SystemVars.g_ExitGame == true)
                {
                    //Save profiles and exit game                
                    if (SystemVars.g_PlayerOneProfile != null)
                    {
                        SystemVars.g_PlayerOneProfile.SaveProfile(SystemVars.g_PlayerOneProfile.GetGamerTag(), SystemVars.g_StorageDevice);
                    }

                    if (SystemVars.g_PlayerTwoProfile != null)
                    {
                        SystemVars.g_PlayerTwoProfile.SaveProfile(SystemVars.g_PlayerTwoProfile.GetGamerTag(), SystemVars.g_StorageDevice2);
                    }

                    this.Exit();

                }

                // Works only in the menu and assumes player one's profile exists.
                if (BetaTestMode == true)
                {
                    if (SystemVars.g_EngineState == GAME_STATE.STATE_MENU)
                    {
                        KeyboardState Status = Keyboard.GetState();

                        if (Status.IsKeyDown(Keys.D))
                        {
                            SystemVars.g_CardOverlay.DisableOverlay();

                            SystemVars.g_PlayerOneProfile.ClearOwnedCards();

                            for (int C = 0; C < MainDeck.AllCards.Count; C++)
                            {
                                SystemVars.g_PlayerOneProfile.StorePlayerCard(MainDeck.AllCards[C]);
                                SystemVars.g_PlayerOneProfile.StorePlayerSeenCard(MainDeck.AllCards[C]);
                            }

                            SystemVars.g_CardOverlay.EnableOverlay();
                        }
                    }
                }
            }
            else
            {
                
                // With a dialog open, Y on either player's pad or a held right Shift key sets
                // ButtonDown. The dialog closes on the first frame after release: press on frame
                // 1, release on frame 2, and it is hidden on frame 2.
                GamePadState gamePad1State = GamePad.GetState(SystemVars.g_PlayerOneIndex);
                if ((gamePad1State.Buttons.Y == ButtonState.Pressed) || (Keyboard.GetState().IsKeyDown(Keys.RightShift)) ||
                    (GamePad.GetState(SystemVars.g_PlayerTwoIndex).Buttons.Y == ButtonState.Pressed))
                {
                    Gui.ButtonDown = true;
                }
                else if (Gui.ButtonDown == true)
                {
                    SystemVars.g_BlockingDialogShow = false;
                    Gui.ButtonDown = false;
                }
                 


            }
            // Saves, once, a profile that LoadProfile1 or LoadProfile2 has just created, to that
            // player's own device.
            if (RequireProfilePath == true)
            {
                if (RequirePathForPlayer == 1)
                {
                    SystemVars.g_PlayerOneProfile.SaveProfile(SystemVars.g_PlayerOneProfile.GetGamerTag(), SystemVars.g_StorageDevice);
                }
                else
                {
                    SystemVars.g_PlayerTwoProfile.SaveProfile(SystemVars.g_PlayerTwoProfile.GetGamerTag(), SystemVars.g_StorageDevice2);
                }

                RequireProfilePath = false;
            }

            // Each prize counter at zero or below awards one random card with exactly the matching
            // border (SAPPHIRE, RUBY or DIAMOND) and resets the counter to its DuoProfile
            // constant. The card is drawn again until the border matches.
            if (SystemVars.g_PlayerOneProfile != null)
            {
                if (SystemVars.g_PlayerOneProfile.GamesTillLevel8Prize <= 0)
                {

                    GameCard TestCard2 = new GameCard();
                    TestCard2 = MainDeck.GetRandomCard();
                    while (TestCard2.CardBorder != CARD_BORDERS.SAPPHIRE)
                    {
                        TestCard2 = MainDeck.GetRandomCard();
                    }
                    SystemVars.g_PlayerOneProfile.StorePlayerCard(TestCard2);
                    SystemVars.g_PlayerOneProfile.GamesTillLevel8Prize = DuoProfile.GAMES_FOR_LEVEL_8_PRIZE;
                }
                if (SystemVars.g_PlayerOneProfile.GamesTillLevel9Prize <= 0)
                {

                    GameCard TestCard2 = new GameCard();
                    TestCard2 = MainDeck.GetRandomCard();
                    while (TestCard2.CardBorder != CARD_BORDERS.RUBY)
                    {
                        TestCard2 = MainDeck.GetRandomCard();
                    }
                    SystemVars.g_PlayerOneProfile.StorePlayerCard(TestCard2);
                    SystemVars.g_PlayerOneProfile.GamesTillLevel9Prize = DuoProfile.GAMES_FOR_LEVEL_9_PRIZE;
                }
                if (SystemVars.g_PlayerOneProfile.GamesTillLevel10Prize <= 0)
                {
                    GameCard TestCard2 = new GameCard();
                    TestCard2 = MainDeck.GetRandomCard();
                    while (TestCard2.CardBorder != CARD_BORDERS.DIAMOND)
                    {
                        TestCard2 = MainDeck.GetRandomCard();
                    }
                    SystemVars.g_PlayerOneProfile.StorePlayerCard(TestCard2);
                    SystemVars.g_PlayerOneProfile.GamesTillLevel10Prize = DuoProfile.GAMES_FOR_LEVEL_10_PRIZE;
                }
            }
            // Player two's prizes follow the same rule as player one's.
            if (SystemVars.g_PlayerTwoProfile != null)
            {
                if (SystemVars.g_PlayerTwoProfile.GamesTillLevel8Prize <= 0)
                {


                    GameCard TestCard2 = new GameCard();
                    TestCard2 = MainDeck.GetRandomCard();
                    while (TestCard2.CardBorder != CARD_BORDERS.SAPPHIRE)
                    {
                        TestCard2 = MainDeck.GetRandomCard();
                    }
                    SystemVars.g_PlayerTwoProfile.StorePlayerCard(TestCard2);
                    SystemVars.g_PlayerTwoProfile.GamesTillLevel8Prize = DuoProfile.GAMES_FOR_LEVEL_8_PRIZE;
                }
                if (SystemVars.g_PlayerTwoProfile.GamesTillLevel9Prize <= 0)
                {


                    GameCard TestCard2 = new GameCard();
                    TestCard2 = MainDeck.GetRandomCard();
                    while (TestCard2.CardBorder != CARD_BORDERS.RUBY)
                    {
                        TestCard2 = MainDeck.GetRandomCard();
                    }
                    SystemVars.g_PlayerTwoProfile.StorePlayerCard(TestCard2);
                    SystemVars.g_PlayerTwoProfile.GamesTillLevel9Prize = DuoProfile.GAMES_FOR_LEVEL_9_PRIZE;
                }
                if (SystemVars.g_PlayerTwoProfile.GamesTillLevel10Prize <= 0)
                {
                    GameCard TestCard2 = new GameCard();
                    TestCard2 = MainDeck.GetRandomCard();
                    while (TestCard2.CardBorder != CARD_BORDERS.DIAMOND)
                    {
                        TestCard2 = MainDeck.GetRandomCard();
                    }
                    SystemVars.g_PlayerTwoProfile.StorePlayerCard(TestCard2);
                    SystemVars.g_PlayerTwoProfile.GamesTillLevel10Prize = DuoProfile.GAMES_FOR_LEVEL_10_PRIZE;
                }
            }
            // ReselectDevice alone enters this block, before any device may exist, so it is tested
            // before IsConnected is read.
            if (((SystemVars.g_PlayerOneProfile != null) && (SystemVars.g_StorageDevice != null)) ||
                (ReselectDevice == true))
            {
                // A lost device or a BACK request restarts selection and marks the device as new,
                // then polls the selector this frame. Once a connected device is held again, the
                // new-device branch below shows its dialog and reloads the profile from it.
                if ((ReselectDevice == true) || (!SystemVars.g_StorageDevice.IsConnected))
                {
                    NeedStorageDevice = true;
                    GetStorageDevice();
                    BrandNewDevice = true;
                }
                else if (BrandNewDevice == true)
                {
                    SystemVars.g_DialogText = "New storage device for saving  selected.\nYou may try to select a different device at any time whilst in the menu by pressing BACK.";
                    SystemVars.g_BlockingDialogShow = true;

                    if (SystemVars.g_StorageDevice != null)
                    {
                        // BrandNewDevice is cleared before LoadProfile1, which returns early if
                        // NeedStorageDevice is still set.
                        BrandNewDevice = false;
                        LoadProfile1();
                    }
                }
            }
            // Player two's device loss and reselection follow the same steps as player one's.
            if (((SystemVars.g_PlayerTwoProfile != null) && (SystemVars.g_StorageDevice2 != null)) ||
                (ReselectDevice2 == true))
            {
                if ((ReselectDevice2 == true) || (!SystemVars.g_StorageDevice2.IsConnected))
                {
                    NeedStorageDevice2 = true;
                    GetStorageDevice2();
                    BrandNewDevice2 = true;
                }
                else if (BrandNewDevice2 == true)
                {
                    SystemVars.g_DialogText = "New storage device for saving selected.\nYou may try to select a different device at any time whilst in the menu by pressing BACK.";
                    SystemVars.g_BlockingDialogShow = true;

                    if (SystemVars.g_StorageDevice2 != null)
                    {

                        // For player two, the profile is loaded before BrandNewDevice2 is cleared.
                        LoadProfile2();
                        BrandNewDevice2 = false;
                    }
                }
            }
            // With no player one profile, runs in order: choose a pad and device, then confirm an
            // index, then sign-in, then load the profile.
            if (SystemVars.g_PlayerOneProfile == null)
            {
                //player one select device
                if (NeedStorageDevice == true)
                {
                    // While no device is held, whichever pad presses A becomes player one and
                    // opens the selector. Once the selector is pending, each pass of this loop
                    // polls it, up to four times a frame.
                    for (PlayerIndex Player = PlayerIndex.One; Player <= PlayerIndex.Four; Player++)
                    {
                        if (GettingStorageDevice == false)
                        {
                            GamePadState gamePad1State = GamePad.GetState(Player);
                            if (gamePad1State.Buttons.A == ButtonState.Pressed)
                            {
                                SystemVars.g_PlayerOneIndex = Player;
                                SystemVars.g_PlayerOneIndexValid = true;

                                GetStorageDevice();
                            }
                        }
                        else
                        {
                            GetStorageDevice();
                        }
                    }
                }
                else
                {
                    // With a device held, an invalid index (for example after a sign-out) is
                    // claimed by A on any pad other than player two's valid one.
                    GettingStorageDevice = false;
                    
                    
                    if (SystemVars.g_PlayerOneIndexValid == false)
                    {
                        for (PlayerIndex Player = PlayerIndex.One; Player <= PlayerIndex.Four; Player++)
                        {
                            if (((Player != SystemVars.g_PlayerTwoIndex) || (SystemVars.g_PlayerTwoIndexValid == false)))
                            {

                    
                                GamePadState gamePad1State = GamePad.GetState(Player);
                                if (gamePad1State.Buttons.A == ButtonState.Pressed)
                                {
                                    SystemVars.g_PlayerOneIndex = Player;
                                    SystemVars.g_PlayerOneIndexValid = true;
                                }
                            }
                        }
                    }
                    else
                    {

                        // Looks up the gamer on player one's pad while the Guide is closed. With
                        // no gamer there, it opens the one-pane sign-in Guide; otherwise it
                        // records the pad and gamertag and loads the profile.
                        if (!Guide.IsVisible)
                        {
                            SignedInGamer PlayerOne = SignedInGamer.SignedInGamers[SystemVars.g_PlayerOneIndex];

                            if (PlayerOne == null)
                            {
                                //player 1 not signed in
                                Guide.ShowSignIn(1, false);
                            }
                            else
                            {
                                Profile1Index = SystemVars.g_PlayerOneIndex;
                                Profile1Gamer = PlayerOne.Gamertag;
                                LoadProfile1();
                            }
                        }
                    }
                }
            }
            else if (SystemVars.g_PlayerTwoProfile == null)
            {
                //player two select device
                if (NeedStorageDevice2 == true)
                {

                    // Player two is handled only after player one has a profile. Any pad except
                    // player one's can claim player two with A and open the selector, and a
                    // pending selector is polled on each pass.
                    for (PlayerIndex Player = PlayerIndex.One; Player <= PlayerIndex.Four; Player++)
                    {
                        if (Player != SystemVars.g_PlayerOneIndex)
                        {
                            if (GettingStorageDevice2 == false)
                            {
                                GamePadState gamePad2State = GamePad.GetState(Player);
                                if (gamePad2State.Buttons.A == ButtonState.Pressed)
                                {
                                    SystemVars.g_PlayerTwoIndex = Player;
                                    SystemVars.g_PlayerTwoIndexValid = true;

                                    GetStorageDevice2();
                                }
                            }
                            else
                            {
                                GetStorageDevice2();
                            }
                        }
                    }
                }
                else
                {
                    // A held device leaves nothing pending for player two's selector.
                    GettingStorageDevice2 = false;
                }
                // The sign-in check runs even while a device is still pending; LoadProfile2
                // returns early until the device is held.
                if (SystemVars.g_PlayerTwoIndexValid == true)
                {
                    if (!Guide.IsVisible)
                    {
                        SignedInGamer PlayerTwo = SignedInGamer.SignedInGamers[SystemVars.g_PlayerTwoIndex];
                        if (PlayerTwo == null)
                        {
                            if (!Guide.IsVisible)
                            {
                                //player 2 not signed in
                                try
                                {
                                    // Any exception from ShowSignIn is ignored, and the check
                                    // repeats on a later frame.
                                    Guide.ShowSignIn(1, false);
                                }
                                catch
                                {
                                }

                            }
                        }
                        else
                        {
                            Profile2Index = SystemVars.g_PlayerTwoIndex;
                            Profile2Gamer = PlayerTwo.Gamertag;

                            LoadProfile2();
                        }
                    }
                }
            }
            // Net players are skipped; only local profiles have their pad connection checked.
            if ((SystemVars.g_PlayerOneProfile != null) && (!SystemVars.g_PlayerOneProfile.NetPlayer))
            {
                GamePadState Pad1 = GamePad.GetState(SystemVars.g_PlayerOneIndex);

                if (!Pad1.IsConnected)
                {
                    Pad1Disconnected = true;
                }
                else
                {
                    Pad1Disconnected = false;
                }
            }
            if ((SystemVars.g_PlayerTwoProfile != null) && (!SystemVars.g_PlayerTwoProfile.NetPlayer))
            {
                GamePadState Pad2 = GamePad.GetState(SystemVars.g_PlayerTwoIndex);

                if (!Pad2.IsConnected)
                {
                    Pad2Disconnected = true;
                }
                else
                {
                    Pad2Disconnected = false;
                }
            }
            
            // A disconnected pad keeps the reconnect dialog up and skips menu and match processing
            // this frame.
            if ((Pad1Disconnected == true) || (Pad2Disconnected == true))
            {
                SystemVars.g_DialogText = "Please reconnect the Controller.";
                SystemVars.g_BlockingDialogShow = true;
            }
            else
            {
                // Dispatches on the engine state; any state other than menu or game exits the
                // game.
                switch (SystemVars.g_EngineState)
                {
                    // Without the override, the sign-in menu runs while no gamer is signed in and
                    // the need-profile menu runs until player one's profile exists; after that,
                    // the active menu runs.
                    case GAME_STATE.STATE_MENU:
                        if (ProfileOverride == true)
                        {
                            Menu.ProcessMenu(SystemVars.g_ActiveMenu);
                        }
                        else if (SignedInGamer.SignedInGamers.Count <= 0)
                        {
                            Menu.ProcessMenu(Menu.MENU_SCREENS.MENU_SIGNIN);
                        }
                        else if (SystemVars.g_PlayerOneProfile == null)
                        {
                            Menu.ProcessMenu(Menu.MENU_SCREENS.MENU_NEED_PROF);
                        }
                        else
                        {
                            Menu.ProcessMenu(SystemVars.g_ActiveMenu);
                        }
                        break;
                    case GAME_STATE.STATE_GAME:
                        // NOT_READY means a new match was requested; the engine is reset and set up
                        // this frame and processed from the next.
                        if (CardEngine.CurrentState == CardGame.CARD_GAME_STATES.NOT_READY)
                        {
                            //reset game and init new one
                            CardEngine.ResetGame();
                            // A Guest match leaves player two on pad One; a 2-profile match reads
                            // the pad that signed in Profile Two.
                            if (SystemVars.g_ActiveGameMode == CardGame.GAME_MODES.HOTSEAT_2)
                                SystemVars.g_PlayerTwoIndex = Profile2Index;
                            CardEngine.InitDuoGame(SystemVars.g_ActiveGameMode, SystemVars.g_GameRules, MainDeck, MainCamera, Content, GraphicsDevice);
                        }
                        else
                        {
                            CardEngine.ProcessDuoGame();
                        }

                        break;
                    default:
                        this.Exit();
                        break;
                }
            }

            // Audio and screen fades update every frame once the splash and loading phases are
            // over.
            SystemVars.g_XActEngine.Update();
            HS_ScreenFades.UpdateScreenFades();
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // During the splash, the current video frame is stretched over the whole viewport;
            // nothing else is drawn.
            if (DisplayingSplash)
            {
                if (SplashVideoPlayer.State != MediaState.Stopped)
                {
                    SplashVideoTexture = SplashVideoPlayer.GetTexture();

                    // Draw the video.
                    Rectangle VideoRectangle = new Rectangle(
                        this.GraphicsDevice.Viewport.X,
                        this.GraphicsDevice.Viewport.Y,
                        this.GraphicsDevice.Viewport.Width,
                        this.GraphicsDevice.Viewport.Height);
                    spriteBatch.Begin();
                    spriteBatch.Draw(
                        SplashVideoTexture,
                        VideoRectangle,
                        Color.White);
                    spriteBatch.End();
                }

                base.Draw(gameTime);
                return;
            }
            else if (SystemVars.g_EnableBloom)
            {
                // Bloom is begun only after loading; the matching BloomRenderer.Draw at the end
                // uses the same two tests.
                if (!Loading)
                {
                    BloomRenderer.BeginDraw();
                }
            }

            // The loading screen is drawn on black while the load thread runs.
            if (Loading == true)
            {
                GraphicsDevice.Clear(Color.Black);
                FirstLoadScreen.DrawScreen();
                
            }
            else
            {
                GraphicsDevice.Clear(Color.Black);

                switch (SystemVars.g_EngineState)
                {
                    case GAME_STATE.STATE_MENU:
                        // Draw uses two cases where Update uses three: unless a gamer is signed in
                        // and player one's profile exists, the sign-in menu is drawn.
                        if (ProfileOverride == true)
                        {
                            Menu.DrawMenu(SystemVars.g_ActiveMenu);
                        }
                        else if ((SignedInGamer.SignedInGamers.Count > 0) && (SystemVars.g_PlayerOneProfile != null))
                        {
                            Menu.DrawMenu(SystemVars.g_ActiveMenu);
                        }
                        else
                        {
                            Menu.DrawMenu(Menu.MENU_SCREENS.MENU_SIGNIN);
                        }
                        break;
                    case GAME_STATE.STATE_GAME:
                        // On the NOT_READY frame, when Update resets the engine, only the black
                        // clear is shown for the game.
                        if (CardEngine.CurrentState != CardGame.CARD_GAME_STATES.NOT_READY)
                        {
                            CardEngine.DrawGameScreen();
                        }
                        break;
                    default:
                        this.Exit();
                        break;
                }



                // The overlay, the blocking dialog and the fades are drawn over the menu or game
                // in that order.
                CardMsgOverlay.DrawOverlay();

                if (SystemVars.g_BlockingDialogShow == true)
                {
                    // The dialog is centred horizontally at a fixed y of 250; a 1280-wide viewport
                    // puts its centre at x 640.
                    Gui.DuoMessageBox((GraphicsDevice.Viewport.Width / 2), 250, SystemVars.g_DialogText, Gui.GUI_ALIGN.GA_CENTER);
                }

                HS_ScreenFades.RenderScreenFades();
            }

            if (SystemVars.g_EnableBloom)
            {
                if (!Loading)
                {
                    // Closes the bloom pass begun at the start of this method.
                    BloomRenderer.Draw(gameTime);
                }
            }

            base.Draw(gameTime);

        }
        /// <summary>
        /// Applies a back buffer size and returns true, or returns false and changes nothing. A
        /// windowed size must fit inside the current desktop mode: 1280x720 on a 1920x1080 desktop
        /// is applied, while 2560x1440 is not. A full-screen size must exactly match one of the
        /// adapter's supported modes.
        /// </summary>
        bool InitGraphicsMode(int iWidth, int iHeight, bool bFullScreen)
        {
            if (!bFullScreen)
            {
                if ((iWidth <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width)
                    && (iHeight <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height))
                {
                    graphics.PreferredBackBufferWidth = iWidth;
                    graphics.PreferredBackBufferHeight = iHeight;
                    graphics.IsFullScreen = bFullScreen;
                    graphics.ApplyChanges();
                    return true;
                }
            }
            else
            {
                foreach (DisplayMode Mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
                {
                    if ((Mode.Width == iWidth) && (Mode.Height == iHeight))
                    {
                        graphics.PreferredBackBufferWidth = iWidth;
                        graphics.PreferredBackBufferHeight = iHeight;
                        graphics.IsFullScreen = bFullScreen;
                        graphics.ApplyChanges();
                        return true;
                    }

                }
            }
            return false;
        }
        
    }
}
