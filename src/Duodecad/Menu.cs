/*
 * Runs the front-end menus: it builds every menu resource once, then each frame turns pad input
 * into cursor moves and screen changes and draws the active screen over a scrolling paralax
 * backdrop with a spinning 3D card. InitMenus must run first; until it reaches its end,
 * MenuSystemInit stays false and both ProcessMenu and DrawMenu return at once. ProcessMenu and
 * DrawMenu take the same MENU_SCREENS value: the simple list screens are handled here with one
 * shared cursor, while the larger screens are handed to their own objects and answer with a return
 * code. A screen change either sets SystemVars.g_ActiveMenu at once or starts a screen fade and
 * parks the target in ScreenAfterFade until the fade ends. Alongside this, two extra music layers
 * fade toward requested volumes on every ProcessMenu call.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SyvoNia;

namespace Duodecad
{
    /// <summary>
    /// All menu state lives in the static fields declared at the end of the class, so the menus,
    /// their cursor, their music cue and their sub-screens are shared by every caller.
    /// </summary>
    public static class Menu
    {
        //API's for resources that menus and main game need
        public static Cue GetAudioBgm() { return MenuAudioBGM; }

        
        //This initialises all the data needed for the menus to work
        public static void InitMenus( CardDeck Carddeck )
        {
            //if we are in here and the main content manager is null, its too soon.  bail out
            if ( SystemVars.g_MainContentManager == null ) { return; }

            // The early return above leaves MenuSystemInit false, so InitMenus can be called again
            // later. From here on, each sub-screen is created and its InitScreen is run before any
            // sprite or model is loaded. The one exception is ShopDisplay, whose InitScreen runs
            // each time the shop is entered from the main menu.
            MenuInput = new InputHandler( INPUT_TYPE.INPUT_PAD );

            // The deck is kept so random cards can be picked for the spinning card behind the list
            // menus, both now and each time Draw3dCard swaps the card face.
            DeckHandler = Carddeck;

            ProfileStatsScreen = new ProfileStats();
            ProfileStatsScreen.InitScreen();
            CardLibraryScreen = new CardLibrary();
            CardLibraryScreen.InitScreen();
            NewGameScreen = new NewGameScreen();
            NewGameScreen.InitScreen();
            OptionScreen = new OptionsScreen();
            OptionScreen.InitScreen();
            ShopDisplay = new ShopScreen();
            HelpSystem = new HelpScreens();
            HelpSystem.InitScreen();
            CardMgrScreen = new CardManagerScreen();
            CardMgrScreen.InitScreen();

            MenuBatch = new SpriteBatch( SystemVars.g_MainDevice.GraphicsDevice );
            MenuParalaxHandler = new Paralax();

            MenuCardObject = new HS_Object3D( Game1.graphics.GraphicsDevice, Game1.ContentMgr );
            MenuCamera = new HS_Camera();

            //Load in menu sprites
            MenuBodySmlSprite = SystemVars.g_MainContentManager.Load<Texture2D>( @"DATA_2D\MenuMain" );
            MenuParalaxSprite = SystemVars.g_MainContentManager.Load<Texture2D>( @"DATA_2D\Paralax1" );
            MenuParalaxSprite2 = SystemVars.g_MainContentManager.Load<Texture2D>( @"DATA_2D\Paralax2" );
            MenuParalaxSprite3 = SystemVars.g_MainContentManager.Load<Texture2D>( @"DATA_2D\Paralax3" );
            MenuGenericSprite = SystemVars.g_MainContentManager.Load<Texture2D>( @"DATA_2D\GenericScreen" );
            MenuGear = SystemVars.g_MainContentManager.Load<Texture2D>( @"DATA_2D\MenuGear" );
            MenuMask = SystemVars.g_MainContentManager.Load<Texture2D>( @"DATA_2D\SafeMask" );
            ButtonA = SystemVars.g_MainContentManager.Load<Texture2D>( @"DATA_2D\ButtonA" );
            ButtonB = SystemVars.g_MainContentManager.Load<Texture2D>( @"DATA_2D\ButtonB" );
            ButtonX = SystemVars.g_MainContentManager.Load<Texture2D>( @"DATA_2D\ButtonX" );
            ButtonY = SystemVars.g_MainContentManager.Load<Texture2D>( @"DATA_2D\ButtonY" );

            // The paralax backdrop is sized to the viewport as it is at init time and layered from
            // the three paralax textures. The tint set on the next line applies to it.
            MenuParalaxHandler.SetParalaxTexture( MenuParalaxSprite, SystemVars.g_MainDevice.GraphicsDevice.Viewport.Width,
                                                    SystemVars.g_MainDevice.GraphicsDevice.Viewport.Height, MenuParalaxSprite2,
                                                    MenuParalaxSprite3 );
            MenuParalaxHandler.SetParalaxColour( new Color( 0.4f, 0.4f, 0.7f ) );

            //init menu camera
            MenuCamera.InitCamera( SystemVars.g_MainDevice.GraphicsDevice );
            // The camera is placed and updated before the card object is attached to it further
            // down.
            MenuCamera.PositionCamera( 0.0f, 0.0f, 12.0f );
            MenuCamera.UpdateCamera();

            //load 3d card model
            MenuCardObject.Rotation.Z = MathHelper.ToRadians( 90.0f );
            MenuCardObject.Rotation.X = MathHelper.ToRadians( 115.0f );
            // Y starts at 90 degrees, inside the 0–100 degree window that Draw3dCard uses to arm
            // CycleCardTex. The first draw therefore arms a swap, and the first new card appears
            // once Y passes 250 degrees, about 178 draws later at 0.9 degrees each.
            MenuCardObject.Rotation.Y = MathHelper.ToRadians( 90.0f );
            CurrentCard = new GameCard();

            // The random card replaces the empty one made above. CurrentCard also feeds the name
            // check in Draw3dCard, which stops the same card being picked twice in a row.
            CurrentCard = DeckHandler.GetRandomCard();
            // Draw3dCard repeats this same order: set the model first, then texture its "top" and
            // "bottom" meshes.
            CardDeck.SetCardModel( ref MenuCardObject, CurrentCard.CardModel );

            MenuCardObject.AttachCamera( MenuCamera );
            MenuCardObject.PositionObject( 3.17f, 0.0f, 3.0f );
            CardBack = SystemVars.g_MainContentManager.Load<Texture2D>( @"DATA_2D\CARDS\CardBack" );
            // The last four characters of the texture name are cut off before loading, because
            // content assets load by name without an extension. For example, "Knight.png" becomes
            // DATA_2D\CARDS\Knight. A CardTexture shorter than four characters makes Substring
            // throw.
            string szTempCardTexture = CurrentCard.CardTexture.Substring( 0, CurrentCard.CardTexture.Length - 4 );
            CardFront = SystemVars.g_MainContentManager.Load<Texture2D>( @"DATA_2D\CARDS\" + szTempCardTexture );
            MenuCardObject.TextureObjectMesh( "bottom", CardBack );
            MenuCardObject.TextureObjectMesh( "top", CardFront );

            //Start playing music
            MenuAudioBGM = SystemVars.g_XActMenuSoundBank.GetCue( "Music_Menu" );
            // Both extra layers are muted before the cue starts playing, so only the base music is
            // heard until a layer is requested.
            MenuAudioBGM.SetVariable( "InteractiveMusic_Layer2", 0.0f );
            MenuAudioBGM.SetVariable( "InteractiveMusic_Layer3", 0.0f );
            MenuAudioBGM.Play();

            // Zeroing both the requested and the current volumes means UpdateMusicLayers starts
            // from silence with nothing to fade. Re-running InitMenus also resets any layer that
            // was left active.
            for ( int i = 0; i < iNumLayers; i++ )
            {
                MenuBgmRequestedVolumeLayers[i] = 0.0f;
                MenuBgmVolumeLayers[i] = 0.0f;
            }

            // Index 0 drives the cue variable InteractiveMusic_Layer2 and index 1 drives
            // InteractiveMusic_Layer3; every place in this class keeps that pairing.
            MenuAudioBGM.SetVariable( "InteractiveMusic_Layer2", MenuBgmVolumeLayers[0] );
            MenuAudioBGM.SetVariable( "InteractiveMusic_Layer3", MenuBgmVolumeLayers[1] );

            // MenuSystemInit is set last, so ProcessMenu and DrawMenu stay inert if any load above
            // throws.
            MenuCursorPos = 0;
            MenuSystemInit = true;
        }


        //Client wants a new layer gets added for the new screen
        public static void ActivateMusicLayer( int Layer, bool Activate )
        {
            // Only indexes 0 and 1 exist, since iNumLayers is 2, and any other value is ignored.
            // This call only records a target; UpdateMusicLayers then moves the real volume toward
            // it a step at a time.
            if ( Layer < 0 || Layer > 1 ) { return; }

            if ( Activate )
            {
                // The target is the BGM volume at the moment of the call. A later change to
                // g_BgmVolume does not move an active layer's target until that layer is activated
                // again.
                MenuBgmRequestedVolumeLayers[Layer] = SystemVars.g_BgmVolume;
            }
            else
            {
                MenuBgmRequestedVolumeLayers[Layer] = 0.0f;
            }
        }


        //Called when we transition backwards or forwards.  Layers can be capped...this handles that
        public static void UpdateMusicLayers()
        {
            //need this here to handle transitions between BGM's
            if ( !MenuAudioBGM.IsPlaying )
            {
                // If the cue has stopped, for instance after StopMenuBGM, a new Music_Menu cue is
                // fetched and started, and the public MenuAudioBGM field then points at the new
                // cue.
                MenuAudioBGM = SystemVars.g_XActMenuSoundBank.GetCue( "Music_Menu" );
                MenuAudioBGM.Play();
            }

            // The targets are compared with the cue's own variable values, while the stepping
            // below works on the cached MenuBgmVolumeLayers array and writes the result back to
            // the cue.
            float fCurrVolumeLayer1 = MenuAudioBGM.GetVariable( "InteractiveMusic_Layer2" );
            float fCurrVolumeLayer2 = MenuAudioBGM.GetVariable( "InteractiveMusic_Layer3" );


            //Set Global
            SystemVars.g_XActEngine.SetGlobalVariable( "VolumeKnob_Music", SystemVars.g_BgmVolume );

            // Each call moves layer 0 by MenuBgmVolumeFadeSpeed toward its target and clamps on
            // overshoot. Example: with target 5.0 and current 0.0, the value goes 1.3, 2.6, 3.9,
            // then 5.2 clamped to 5.0 on the fourth call. Fading from 5.0 down to 0.0 gives 3.7,
            // 2.4, 1.1, then -0.2 clamped to 0.0.
            if ( fCurrVolumeLayer1 != MenuBgmRequestedVolumeLayers[0] )
            {
                if ( MenuBgmVolumeLayers[0] > MenuBgmRequestedVolumeLayers[0] )
                {
                    MenuBgmVolumeLayers[0] -= MenuBgmVolumeFadeSpeed;
                    if ( MenuBgmVolumeLayers[0] < MenuBgmRequestedVolumeLayers[0] )
                    {
                        MenuBgmVolumeLayers[0] = MenuBgmRequestedVolumeLayers[0];
                    }
                }
                else
                {
                    MenuBgmVolumeLayers[0] += MenuBgmVolumeFadeSpeed;
                    if ( MenuBgmVolumeLayers[0] > MenuBgmRequestedVolumeLayers[0] )
                    {
                        MenuBgmVolumeLayers[0] = MenuBgmRequestedVolumeLayers[0];
                    }
                }

                MenuAudioBGM.SetVariable( "InteractiveMusic_Layer2", MenuBgmVolumeLayers[0] );
            }

            // Layer 1 follows the same step-and-clamp rule, written to InteractiveMusic_Layer3.
            if ( fCurrVolumeLayer2 != MenuBgmRequestedVolumeLayers[1] )
            {
                if ( MenuBgmVolumeLayers[1] > MenuBgmRequestedVolumeLayers[1] )
                {
                    MenuBgmVolumeLayers[1] -= MenuBgmVolumeFadeSpeed;
                    if ( MenuBgmVolumeLayers[1] < MenuBgmRequestedVolumeLayers[1] )
                    {
                        MenuBgmVolumeLayers[1] = MenuBgmRequestedVolumeLayers[1];
                    }
                }
                else
                {
                    MenuBgmVolumeLayers[1] += MenuBgmVolumeFadeSpeed;
                    if ( MenuBgmVolumeLayers[1] > MenuBgmRequestedVolumeLayers[1] )
                    {
                        MenuBgmVolumeLayers[1] = MenuBgmRequestedVolumeLayers[1];
                    }
                }

                MenuAudioBGM.SetVariable( "InteractiveMusic_Layer3", MenuBgmVolumeLayers[1] );
            }
        }



        /// <summary>
        /// Each of the three menu sounds fetches a fresh cue and plays it. MenuAudioSFX holds only
        /// the latest cue, and nothing plays when g_AudioEnabledStrict or g_SfxEnabled is false.
        /// </summary>
        public static void PlayMenuSfxNavigate()
        {
            if ( SystemVars.g_AudioEnabledStrict && SystemVars.g_SfxEnabled )
            {
                MenuAudioSFX = SystemVars.g_XActMenuSoundBank.GetCue( "SFX_Menu_Navigate" );
                MenuAudioSFX.Play();
            }
        }


        public static void PlayMenuSfxBack()
        {
            if ( SystemVars.g_AudioEnabledStrict && SystemVars.g_SfxEnabled )
            {
                MenuAudioSFX = SystemVars.g_XActMenuSoundBank.GetCue( "SFX_Menu_Back" );
                MenuAudioSFX.Play();
            }
        }


        public static void PlayMenuSfxSelect()
        {
            if ( SystemVars.g_AudioEnabledStrict && SystemVars.g_SfxEnabled )
            {
                MenuAudioSFX = SystemVars.g_XActMenuSoundBank.GetCue( "SFX_MenuSelect" );
                MenuAudioSFX.Play();
            }
        }


        public static void StopMenuBGM()
        {
            // AsAuthored lets the cue end the way its sound bank defines rather than cutting off
            // at once. UpdateMusicLayers restarts the music the next time ProcessMenu runs.
            if ( MenuAudioBGM.IsPlaying )
            {
                MenuAudioBGM.Stop( AudioStopOptions.AsAuthored );
            }
        }




        /// <summary>
        /// This is called once per frame with the active screen. Music layers are updated before
        /// anything else, even while a fade holds input back, so volumes keep fading during
        /// transitions.
        /// </summary>
        public static void ProcessMenu( MENU_SCREENS Screen )
        {
            if ( !MenuSystemInit ) { return; }

            UpdateMusicLayers();

            // While a transition fade is still running, the frame ends here and no input is read.
            // When the fade ends, the parked ScreenAfterFade becomes the active menu, and this
            // frame goes on to handle input for the Screen argument, which still names the old
            // screen.
            if ( WaitingForFade )
            {
                if ( !HS_ScreenFades.FadeInProgress )
                {
                    SystemVars.g_ActiveMenu = ScreenAfterFade;
                    WaitingForFade = false;
                }
                else
                {
                    return;
                }
            }


            //start fade
            if ( HS_ScreenFades.FadeAlpha >= 0.9f && !HS_ScreenFades.FadeInProgress )
            {
                // Once the fade alpha is at 0.9 or more and no fade is running, a fade is started
                // with false, the opposite flag to the true used when leaving a screen.
                HS_ScreenFades.FadeScreen( FADE_TYPES.FADE_SCREEN, false );
            }


            // While a blocking dialog is shown, input stays ACTION_NULL, so no list branch reacts.
            // Delegated screens still get their Process call, but with no action.
            INPUT_ACTIONS Input = INPUT_ACTIONS.ACTION_NULL;
            if ( !SystemVars.g_BlockingDialogShow )
            {
                Input = MenuInput.GetInput( SystemVars.g_PlayerOneIndex );
            }
            else
            {
                Input = INPUT_ACTIONS.ACTION_NULL;
            }

            // Each list screen sets its own MenuCursorMaxScroll every frame, while delegated
            // screens leave it unchanged; the clamp at the end of this method depends on that
            // value.
            switch ( Screen )
            {
                case MENU_SCREENS.MENU_NEW:
                    // MENU_NEW has five rows, 0 to 4. Moving down past row 4 wraps to 0, and
                    // moving up from row 0 wraps to 4; both play the navigate sound. The network,
                    // main and quit lists use the same wrap rule.
                    MenuCursorMaxScroll = 4;

                    if ( Input == INPUT_ACTIONS.ACTION_DOWN )
                    {
                        if ( MenuCursorPos < MenuCursorMaxScroll )
                        {
                            MenuCursorPos++;
                            PlayMenuSfxNavigate();
                        }
                        else
                        {
                            MenuCursorPos = 0;
                            PlayMenuSfxNavigate();
                        }
                    }

                    if ( Input == INPUT_ACTIONS.ACTION_UP )
                    {
                        if ( MenuCursorPos > 0 )
                        {
                            MenuCursorPos--;
                            PlayMenuSfxNavigate();
                        }
                        else
                        {
                            MenuCursorPos = MenuCursorMaxScroll;
                            PlayMenuSfxNavigate();
                        }
                    }

                    if ( Input == INPUT_ACTIONS.ACTION_BUTTON_TWO )
                    {
                        // Button two resets the cursor so the main menu starts at its top row. It
                        // also clears both music layers, which undoes the layer 1 that the main
                        // menu's first row turns on.
                        MenuCursorPos = 0;
                        ActivateMusicLayer( 1, false );
                        ActivateMusicLayer( 0, false );
                        SystemVars.g_ActiveMenu = MENU_SCREENS.MENU_MAIN;
                        PlayMenuSfxBack();
                    }

                    if ( Input == INPUT_ACTIONS.ACTION_BUTTON_ONE )
                    {
                        // Any confirm flashes the backdrop and gives it a new diagonal scroll
                        // direction before the selected row is acted on.
                        MenuParalaxHandler.Flash( 20 );
                        NewBackgroundDirection();

                        switch ( MenuCursorPos )
                        {
                            case 0:
                                //versus AI
                                SystemVars.g_ActiveGameMode = CardGame.GAME_MODES.VERSUS_AI;
                                // Versus AI and both hotseat modes share one path: set the game
                                // mode, start a fade, and park MENU_GAME_SETUP to be shown once
                                // the fade ends. The path then reruns the setup screen's
                                // InitScreen and raises music layer 0.
                                HS_ScreenFades.FadeScreen( FADE_TYPES.FADE_SCREEN, true );
                                WaitingForFade = true;
                                ScreenAfterFade = MENU_SCREENS.MENU_GAME_SETUP;
                                NewGameScreen.InitScreen();

                                ActivateMusicLayer( 0, true );

                                PlayMenuSfxSelect();
                                break;

                            case 1:
                                //local multiplayer
                                SystemVars.g_ActiveGameMode = CardGame.GAME_MODES.HOTSEAT;
                                HS_ScreenFades.FadeScreen( FADE_TYPES.FADE_SCREEN, true );
                                WaitingForFade = true;
                                ScreenAfterFade = MENU_SCREENS.MENU_GAME_SETUP;
                                NewGameScreen.InitScreen();

                                ActivateMusicLayer( 0, true );

                                PlayMenuSfxSelect();
                                break;

                            case 2:
                                //local multiplayer 2
                                if ( ( SystemVars.g_PlayerOneProfile != null ) && ( SystemVars.g_PlayerTwoProfile != null ) )
                                {
                                    // The second hotseat mode needs both player profiles. Without
                                    // them a confirm does nothing beyond the flash, which matches
                                    // DrawMenu greying this row out in that case.
                                    SystemVars.g_ActiveGameMode = CardGame.GAME_MODES.HOTSEAT_2;
                                    HS_ScreenFades.FadeScreen( FADE_TYPES.FADE_SCREEN, true );
                                    WaitingForFade = true;
                                    ScreenAfterFade = MENU_SCREENS.MENU_GAME_SETUP;
                                    NewGameScreen.InitScreen();

                                    ActivateMusicLayer( 0, true );

                                    PlayMenuSfxSelect();
                                }
                                break;

                            case 3:
                                //live mp
                                if ( Guide.IsTrialMode )
                                {
                                    // Online play is refused in trial mode with a blocking dialog,
                                    // which keeps menu input at ACTION_NULL while
                                    // g_BlockingDialogShow stays true.
                                    SystemVars.g_DialogText = "Not available in trial mode.";
                                    SystemVars.g_BlockingDialogShow = true;
                                }
                                else
                                {
                                    // Player one's index may hold no signed-in gamer (the profile
                                    // override), who has no privileges either.
                                    if ( ( Gamer.SignedInGamers[SystemVars.g_PlayerOneIndex] == null ) || !Gamer.SignedInGamers[SystemVars.g_PlayerOneIndex].Privileges.AllowOnlineSessions )
                                    {
                                        // Because the null test comes first, the Privileges lookup
                                        // is only reached for a slot that holds a gamer.
                                        SystemVars.g_DialogText = "You do not have the required privileges to use network mode.  Do you have an Xbox LIVE Gold subscription?";
                                        SystemVars.g_BlockingDialogShow = true;
                                    }
                                    else
                                    {
                                        // With the privilege present, the network list is entered
                                        // directly, without a fade, and with the cursor on its top
                                        // row. The setup screen is reinitialised here too, ahead
                                        // of hosting.
                                        NewGameScreen.InitScreen();
                                        MenuCursorPos = 0;
                                        SystemVars.g_ActiveMenu = MENU_SCREENS.MENU_NETWORK;

                                        ActivateMusicLayer( 0, true );

                                        PlayMenuSfxSelect();
                                    }
                                }
                                break;

                            case 4:
                                //back
                                MenuCursorPos = 0;

                                // The Back row does the same as button two: both layers off,
                                // cursor to 0, then the main menu.
                                ActivateMusicLayer( 1, false );
                                ActivateMusicLayer( 0, false );

                                SystemVars.g_ActiveMenu = MENU_SCREENS.MENU_MAIN;
                                PlayMenuSfxBack();
                                break;
                        }
                    }
                    break;

                case MENU_SCREENS.MENU_LOBBY:
                    // The network handler runs the lobby and receives this frame's input. In this
                    // class, only the join row of the network list switches to the lobby, and it
                    // creates the handler first.
                    LOBBY_RETURN_TYPES Result = SystemVars.g_NetworkHandler.ProcessNetworkLobby( Input );
                    if ( Result == LOBBY_RETURN_TYPES.CANCEL )
                    {
                        SystemVars.g_ActiveMenu = MENU_SCREENS.MENU_NETWORK;
                        PlayMenuSfxBack();
                    }
                    if ( Result == LOBBY_RETURN_TYPES.JOIN_GAME )
                    {
                        // Joining starts the game at once and leaves MENU_MAIN as the active menu
                        // for whenever menu processing resumes.
                        SystemVars.g_EngineState = GAME_STATE.STATE_GAME;
                        SystemVars.g_ActiveMenu = MENU_SCREENS.MENU_MAIN;
                        PlayMenuSfxSelect();
                    }
                    break;

                case MENU_SCREENS.MENU_NETWORK:
                    // The network list has three rows: host, join and back.
                    MenuCursorMaxScroll = 2;

                    if ( Input == INPUT_ACTIONS.ACTION_DOWN )
                    {
                        if ( MenuCursorPos < MenuCursorMaxScroll )
                        {
                            MenuCursorPos++;
                            PlayMenuSfxNavigate();
                        }
                        else
                        {
                            MenuCursorPos = 0;
                            PlayMenuSfxNavigate();
                        }
                    }

                    if ( Input == INPUT_ACTIONS.ACTION_UP )
                    {
                        if ( MenuCursorPos > 0 )
                        {
                            MenuCursorPos--;
                            PlayMenuSfxNavigate();
                        }
                        else
                        {
                            MenuCursorPos = MenuCursorMaxScroll;
                            PlayMenuSfxNavigate();
                        }
                    }

                    if ( Input == INPUT_ACTIONS.ACTION_BUTTON_TWO )
                    {
                        // Back turns only layer 0 off and returns to MENU_NEW, so layer 1, raised
                        // on the way into the new-game list, keeps playing.
                        MenuCursorPos = 0;

                        ActivateMusicLayer( 0, false );

                        SystemVars.g_ActiveMenu = MENU_SCREENS.MENU_NEW;
                        PlayMenuSfxBack();
                    }

                    if ( Input == INPUT_ACTIONS.ACTION_BUTTON_ONE )
                    {
                        MenuParalaxHandler.Flash( 20 );
                        NewBackgroundDirection();

                        switch ( MenuCursorPos )
                        {
                            case 0:
                                //host
                                if ( SystemVars.g_NetworkHandler != null )
                                {
                                    // Any earlier session is quit before a new Network replaces
                                    // it, so host and join both start from a fresh handler.
                                    SystemVars.g_NetworkHandler.QuitGame();
                                }
                                SystemVars.g_NetworkHandler = new Network();
                                SystemVars.g_NetworkMode = NETWORK_TYPES.HOST;
                                SystemVars.g_ActiveGameMode = CardGame.GAME_MODES.LIVE;
                                // Hosting fades to game setup with LIVE mode and HOST set. Joining
                                // instead goes straight to the lobby without a fade.
                                HS_ScreenFades.FadeScreen( FADE_TYPES.FADE_SCREEN, true );
                                WaitingForFade = true;
                                ScreenAfterFade = MENU_SCREENS.MENU_GAME_SETUP;

                                PlayMenuSfxSelect();
                                break;

                            case 1:
                                //join
                                if ( SystemVars.g_NetworkHandler != null )
                                {
                                    SystemVars.g_NetworkHandler.QuitGame();
                                }

                                SystemVars.g_NetworkHandler = new Network();
                                SystemVars.g_NetworkMode = NETWORK_TYPES.CLIENT;
                                SystemVars.g_ActiveGameMode = CardGame.GAME_MODES.LIVE;
                                SystemVars.g_ActiveMenu = MENU_SCREENS.MENU_LOBBY;

                                PlayMenuSfxSelect();
                                break;

                            case 2:
                                //back
                                SystemVars.g_ActiveMenu = MENU_SCREENS.MENU_NEW;
                                MenuCursorPos = 0;

                                ActivateMusicLayer( 0, false );

                                PlayMenuSfxBack();
                                break;
                        }
                    }
                    break;

                case MENU_SCREENS.MENU_MAIN:
                    // Main menu rows 0 to 6 are play, profile, library, shop, options, help and
                    // quit. Trial mode adds row 7 for buying, which raises the maximum to 7.
                    MenuCursorMaxScroll = 6;

                    if ( Guide.IsTrialMode ) { MenuCursorMaxScroll++; }

                    if ( Input == INPUT_ACTIONS.ACTION_DOWN )
                    {
                        if ( MenuCursorPos < MenuCursorMaxScroll )
                        {
                            MenuCursorPos++;
                            PlayMenuSfxNavigate();
                        }
                        else
                        {
                            MenuCursorPos = 0;
                            PlayMenuSfxNavigate();
                        }
                    }

                    if ( Input == INPUT_ACTIONS.ACTION_UP )
                    {
                        if ( MenuCursorPos > 0 )
                        {
                            MenuCursorPos--;
                            PlayMenuSfxNavigate();
                        }
                        else
                        {
                            MenuCursorPos = MenuCursorMaxScroll;
                            PlayMenuSfxNavigate();
                        }
                    }

                    if ( Input == INPUT_ACTIONS.ACTION_BUTTON_ONE )
                    {
                        MenuParalaxHandler.Flash( 20 );
                        NewBackgroundDirection();

                        switch ( MenuCursorPos )
                        {
                            // This first row switches to MENU_NEW with no fade and raises layer 1.
                            // Several deeper screens raise layer 0, so more layers play the
                            // further in the player goes.
                            case 0:
                                SystemVars.g_ActiveMenu = MENU_SCREENS.MENU_NEW;

                                ActivateMusicLayer( 1, true );

                                PlayMenuSfxSelect();
                                break;

                            case 1:
                                // Profile, library, shop, options and help all fade out first and
                                // show their screen once the fade ends. Layer 0 is raised for
                                // profile and library, while shop, options and help leave it as it
                                // is.
                                HS_ScreenFades.FadeScreen( FADE_TYPES.FADE_SCREEN, true );
                                WaitingForFade = true;
                                ScreenAfterFade = MENU_SCREENS.MENU_PROFILE;

                                ActivateMusicLayer( 0, true );

                                PlayMenuSfxSelect();
                                break;

                            case 2:
                                HS_ScreenFades.FadeScreen( FADE_TYPES.FADE_SCREEN, true );
                                WaitingForFade = true;
                                ScreenAfterFade = MENU_SCREENS.MENU_LIBRARY;

                                PlayMenuSfxSelect();
                                ActivateMusicLayer( 0, true );
                                break;

                            case 3:
                                HS_ScreenFades.FadeScreen( FADE_TYPES.FADE_SCREEN, true );
                                // The shop is reinitialised on every entry, unlike profile,
                                // library, options and help, which were set up once in InitMenus.
                                ShopDisplay.InitScreen();
                                WaitingForFade = true;
                                ScreenAfterFade = MENU_SCREENS.MENU_SHOP;

                                PlayMenuSfxSelect();
                                break;

                            case 4:
                                HS_ScreenFades.FadeScreen( FADE_TYPES.FADE_SCREEN, true );
                                WaitingForFade = true;
                                ScreenAfterFade = MENU_SCREENS.MENU_OPTIONS;
                                // Options is marked live on entry, and its BACK handler sets Dead
                                // back to true.
                                OptionScreen.Dead = false;

                                PlayMenuSfxSelect();
                                break;

                            case 5:
                                HS_ScreenFades.FadeScreen( FADE_TYPES.FADE_SCREEN, true );
                                WaitingForFade = true;
                                ScreenAfterFade = MENU_SCREENS.MENU_HELP;

                                PlayMenuSfxSelect();
                                break;

                            case 6:
                                // Quit opens the confirmation list with the cursor on its first
                                // row, Go Back.
                                MenuCursorPos = 0;
                                SystemVars.g_ActiveMenu = MENU_SCREENS.MENU_QUIT;

                                PlayMenuSfxBack();
                                break;

                            case 7:
                                // Buying needs the purchase privilege of the gamer at player one's
                                // index; otherwise a blocking dialog gives the reason.
                                if ( Gamer.SignedInGamers[SystemVars.g_PlayerOneIndex].Privileges.AllowPurchaseContent )
                                {
                                    Guide.ShowMarketplace( SystemVars.g_PlayerOneIndex );
                                }
                                else
                                {
                                    SystemVars.g_BlockingDialogShow = true;
                                    SystemVars.g_DialogText = "The main account does not " +
                                        "have the correct Priviledges to purchase this game.";
                                }
                                break;
                        }
                    }
                    break;

                case MENU_SCREENS.MENU_QUIT:
                    // The quit list has two rows: row 0 returns to the main menu and row 1 exits.
                    MenuCursorMaxScroll = 1;

                    if ( Input == INPUT_ACTIONS.ACTION_DOWN )
                    {
                        if ( MenuCursorPos < MenuCursorMaxScroll )
                        {
                            MenuCursorPos++;
                            PlayMenuSfxNavigate();
                        }
                        else
                        {
                            MenuCursorPos = 0;
                            PlayMenuSfxNavigate();
                        }
                    }
                    if ( Input == INPUT_ACTIONS.ACTION_UP )
                    {
                        if ( MenuCursorPos > 0 )
                        {
                            MenuCursorPos--;
                            PlayMenuSfxNavigate();
                        }
                        else
                        {
                            MenuCursorPos = MenuCursorMaxScroll;
                            PlayMenuSfxNavigate();
                        }
                    }

                    // Button two returns to the main menu without resetting the cursor, so the
                    // cursor lands on row 0 or 1 there.
                    if ( Input == INPUT_ACTIONS.ACTION_BUTTON_TWO )
                    {
                        SystemVars.g_ActiveMenu = MENU_SCREENS.MENU_MAIN;
                        PlayMenuSfxBack();
                    }

                    if ( Input == INPUT_ACTIONS.ACTION_BUTTON_ONE )
                    {
                        MenuParalaxHandler.Flash( 20 );
                        NewBackgroundDirection();

                        switch ( MenuCursorPos )
                        {
                            case 0:
                                SystemVars.g_ActiveMenu = MENU_SCREENS.MENU_MAIN;
                                PlayMenuSfxSelect();
                                break;

                            case 1:
                                // Quitting starts a fade and sets g_ExitGame; this class only sets
                                // the flag. WaitingForFade is not set here, so menu input is still
                                // read during this fade.
                                HS_ScreenFades.FadeScreen( FADE_TYPES.FADE_SCREEN, true );
                                SystemVars.g_ExitGame = true;

                                ActivateMusicLayer( 0, true );
                                
                                PlayMenuSfxSelect();
                                break;
                        }
                    }
                    break;

                case MENU_SCREENS.MENU_PROFILE:
                    // The profile screen reports either BACK or a jump to the card library. The
                    // jump switches at once without a fade, and the library's GOTO_PROFILE does
                    // the same in the other direction.
                    PROFILE_SCREEN_RETURN_TYPES Return = ProfileStatsScreen.Process( Input );
                    if ( Return == PROFILE_SCREEN_RETURN_TYPES.BACK )
                    {
                        PlayMenuSfxBack();
                        HS_ScreenFades.FadeScreen( FADE_TYPES.FADE_SCREEN, true );
                        WaitingForFade = true;
                        ScreenAfterFade = MENU_SCREENS.MENU_MAIN;

                        ActivateMusicLayer( 0, false );
                    }
                    else
                        if ( Return == PROFILE_SCREEN_RETURN_TYPES.GOTO_CARD_LIBRARY )
                        {
                            SystemVars.g_ActiveMenu = MENU_SCREENS.MENU_LIBRARY;
                            PlayMenuSfxSelect();
                        }
                    break;

                case MENU_SCREENS.MENU_GAME_SETUP:
                    // Setup can go back to MENU_NEW, open the deck manager or start the game. The
                    // first two fade; starting the game does not.
                    NEWGAME_SCREEN_RETURN_TYPES Ret = NewGameScreen.Process( Input );

                    if ( Ret == NEWGAME_SCREEN_RETURN_TYPES.BACK )
                    {
                        PlayMenuSfxBack();
                        HS_ScreenFades.FadeScreen( FADE_TYPES.FADE_SCREEN, true );
                        WaitingForFade = true;
                        ScreenAfterFade = MENU_SCREENS.MENU_NEW;

                        ActivateMusicLayer( 0, false );
                    }
                    else
                        if ( Ret == NEWGAME_SCREEN_RETURN_TYPES.DECK_MGR )
                        {
                            // Opening the deck manager keeps layer 0 on, and the manager's BACK
                            // fades back to setup, so the layer stays up for the whole round trip.
                            PlayMenuSfxBack();
                            HS_ScreenFades.FadeScreen( FADE_TYPES.FADE_SCREEN, true );
                            WaitingForFade = true;
                            ScreenAfterFade = MENU_SCREENS.MENU_CARD_MGR;
                        }
                        else
                            if ( Ret == NEWGAME_SCREEN_RETURN_TYPES.START_GAME )
                            {
                                // Starting a game turns both layers off and hands control to the
                                // game state, leaving MENU_MAIN as the active menu for when the
                                // menus run again.
                                ActivateMusicLayer( 0, false );
                                ActivateMusicLayer( 1, false );

                                SystemVars.g_EngineState = GAME_STATE.STATE_GAME;
                                SystemVars.g_ActiveMenu = MENU_SCREENS.MENU_MAIN;

                                PlayMenuSfxSelect();
                            }
                    break;

                case MENU_SCREENS.MENU_LIBRARY:
                    // Besides the action, the library also receives the right stick's X and Y from
                    // the shared input handler.
                    LIBRARY_SCREEN_RETURN_TYPES LibReturn = CardLibraryScreen.Process( Input, MenuInput.AnalogRightX, MenuInput.AnalogRightY );
                    if ( LibReturn == LIBRARY_SCREEN_RETURN_TYPES.BACK )
                    {
                        HS_ScreenFades.FadeScreen( FADE_TYPES.FADE_SCREEN, true );
                        WaitingForFade = true;
                        ScreenAfterFade = MENU_SCREENS.MENU_MAIN;

                        ActivateMusicLayer( 0, false );

                        PlayMenuSfxBack();
                    }
                    else
                        if ( LibReturn == LIBRARY_SCREEN_RETURN_TYPES.GOTO_PROFILE )
                        {
                            SystemVars.g_ActiveMenu = MENU_SCREENS.MENU_PROFILE;
                            PlayMenuSfxSelect();
                        }
                    break;

                case MENU_SCREENS.MENU_CARD_MGR:
                    CARDMGR_SCREEN_RETURN_TYPES DeckReturn = CardMgrScreen.Process( Input );
                    if ( DeckReturn == CARDMGR_SCREEN_RETURN_TYPES.BACK )
                    {
                        HS_ScreenFades.FadeScreen( FADE_TYPES.FADE_SCREEN, true );
                        WaitingForFade = true;
                        ScreenAfterFade = MENU_SCREENS.MENU_GAME_SETUP;

                        PlayMenuSfxBack();
                    }
                    break;

                case MENU_SCREENS.MENU_OPTIONS:
                    // Options receives the shared InputHandler itself, not just this frame's
                    // action.
                    OPTIONS_SCREEN_RETURN_TYPES OptReturn = OptionScreen.Process( Input, MenuInput );
                    if ( OptReturn == OPTIONS_SCREEN_RETURN_TYPES.BACK )
                    {
                        OptionScreen.Dead = true;
                        // On leaving options, the repeat rate of the shared handler is set to 155,
                        // and the list menus keep reading input through that same handler.
                        MenuInput.nRepeatRate = 155;

                        HS_ScreenFades.FadeScreen( FADE_TYPES.FADE_SCREEN, true );
                        WaitingForFade = true;
                        ScreenAfterFade = MENU_SCREENS.MENU_MAIN;

                        ActivateMusicLayer( 0, false );

                        PlayMenuSfxBack();
                    }
                    break;

                case MENU_SCREENS.MENU_HELP:
                    HELP_SCREEN_RETURN_TYPES HelpReturn = HelpSystem.Process( Input );
                    if ( HelpReturn == HELP_SCREEN_RETURN_TYPES.BACK )
                    {
                        HS_ScreenFades.FadeScreen( FADE_TYPES.FADE_SCREEN, true );
                        WaitingForFade = true;
                        ScreenAfterFade = MENU_SCREENS.MENU_MAIN;

                        ActivateMusicLayer( 0, false );

                        PlayMenuSfxBack();
                    }
                    break;

                case MENU_SCREENS.MENU_SHOP:
                    SHOP_SCREEN_RETURN_TYPES ShopReturn = ShopDisplay.Process( Input );
                    if ( ShopReturn == SHOP_SCREEN_RETURN_TYPES.BACK )
                    {
                        HS_ScreenFades.FadeScreen( FADE_TYPES.FADE_SCREEN, true );
                        WaitingForFade = true;
                        ScreenAfterFade = MENU_SCREENS.MENU_MAIN;

                        ActivateMusicLayer( 0, false );

                        PlayMenuSfxBack();
                    }
                    break;

            }

            // This final clamp keeps the cursor inside 0..MenuCursorMaxScroll, even when the
            // screen changed this frame. Example: with MenuCursorMaxScroll at 4, a position of 5
            // becomes 4 and -1 becomes 0.
            if ( MenuCursorPos < 0 ) { MenuCursorPos = 0; }
            if ( MenuCursorPos > MenuCursorMaxScroll ) { MenuCursorPos = MenuCursorMaxScroll; }
        }







        /// <summary>
        /// The list screens draw Draw2dMenuFrame first, then add each row through DrawMenuText,
        /// then call HS_Text.RenderText. The delegated screens draw themselves. The font set here
        /// is replaced on every row by DrawMenuText.
        /// </summary>
        public static void DrawMenu( MENU_SCREENS Screen )
        {
            if ( !MenuSystemInit ) { return; }

            HS_Text.SetTextFont( HS_Text.MenuMainFont );

            switch ( Screen )
            {
                // The sign-in screen shows two rows of text over the normal frame.
                case MENU_SCREENS.MENU_SIGNIN:

                    Draw2dMenuFrame();
                    DrawMenuText( LocalLanguage.MenuSignin_Waiting, 0 );
                    DrawMenuText( LocalLanguage.MenuSignin_Please, 1 );
                    HS_Text.RenderText();
                    break;


                case MENU_SCREENS.MENU_NEED_PROF:

                    Draw2dMenuFrame();
                    DrawMenuText( LocalLanguage.MenuProfile_text, 0 );
                    break;


                case MENU_SCREENS.MENU_MAIN:

                    Draw2dMenuFrame();

                    DrawMenuText( LocalLanguage.MenuMain_PlayGame, 0 );
                    DrawMenuText( LocalLanguage.MenuMain_ProfileStats, 1 );
                    DrawMenuText( LocalLanguage.MenuMain_CardLib, 2 );
                    DrawMenuText( LocalLanguage.MenuMain_Shop, 3 );
                    DrawMenuText( LocalLanguage.MenuMain_Options, 4 );
                    DrawMenuText( LocalLanguage.MenuMain_Help, 5 );
                    DrawMenuText( LocalLanguage.MenuMain_Quit, 6 );

                    if ( Guide.IsTrialMode )
                    {
                        DrawMenuText( "Buy Full Version!", 7 );
                    }

                    HS_Text.RenderText();
                    break;

                case MENU_SCREENS.MENU_QUIT:

                    Draw2dMenuFrame();

                    DrawMenuText( "Go Back", 0 );
                    DrawMenuText( "Quit Game", 1 );
                    HS_Text.RenderText();
                    break;

                case MENU_SCREENS.MENU_NEW:

                    Draw2dMenuFrame();

                    DrawMenuText( LocalLanguage.MenuNewGame_VersusAI, 0 );
                    DrawMenuText( LocalLanguage.MenuNewGame_Local, 1 );

                    // Row 2 is drawn inactive unless both profiles exist, which matches the check
                    // ProcessMenu makes before accepting that row.
                    if ( ( SystemVars.g_PlayerOneProfile != null ) && ( SystemVars.g_PlayerTwoProfile != null ) )
                    {
                        DrawMenuText( LocalLanguage.MenuNewGame_Local2, 2 );
                    }
                    else
                    {
                        DrawMenuText( LocalLanguage.MenuNewGame_Local2, 2, false );
                    }

                    DrawMenuText( LocalLanguage.MenuNewGame_Live, 3 );

                    DrawMenuText( LocalLanguage.MenuGeneric_Back, 4 );
                    HS_Text.RenderText();
                    break;

                case MENU_SCREENS.MENU_NETWORK:

                    Draw2dMenuFrame();
                    DrawMenuText( LocalLanguage.MenuNetwork_Host, 0 );
                    DrawMenuText( LocalLanguage.MenuNetwork_Join, 1 );
                    DrawMenuText( LocalLanguage.MenuGeneric_Back, 2 );
                    HS_Text.RenderText();
                    break;

                case MENU_SCREENS.MENU_PROFILE:

                    ProfileStatsScreen.DrawScreen();
                    break;

                case MENU_SCREENS.MENU_GAME_SETUP:

                    NewGameScreen.DrawScreen();
                    break;

                case MENU_SCREENS.MENU_CARD_MGR:

                    CardMgrScreen.DrawScreen();
                    break;

                case MENU_SCREENS.MENU_LIBRARY:

                    CardLibraryScreen.DrawScreen();
                    break;

                case MENU_SCREENS.MENU_OPTIONS:

                    OptionScreen.DrawScreen();
                    // After the options screen draws itself, the button-two prompt is drawn over
                    // it at 320, 540.
                    MenuBatch.Begin();
                    MenuBatch.Draw( ButtonB, new Rectangle( 320, 540, ButtonY.Width, ButtonY.Height ), Color.White );
                    MenuBatch.End();
                    break;

                case MENU_SCREENS.MENU_SHOP:

                    ShopDisplay.DrawScreen();
                    break;

                case MENU_SCREENS.MENU_HELP:

                    HelpSystem.DrawScreen();
                    break;


                case MENU_SCREENS.MENU_LOBBY:

                    // The lobby draws the generic panel through the brightness effect; Immediate
                    // mode lets the pass applied after Begin affect that draw. The three button
                    // prompts follow in a plain batch, and then the network handler draws the
                    // lobby contents on top.
                    MenuBatch.Begin( SpriteSortMode.Immediate,BlendState.AlphaBlend );
                    SystemVars.g_BrightnessEffect.Techniques[0].Passes[0].Apply();
                    MenuBatch.Draw( MenuGenericSprite, new Rectangle( 128, 72, MenuGenericSprite.Width, MenuGenericSprite.Height ), Color.White );
                    MenuBatch.End();
                    MenuBatch.Begin();
                    MenuBatch.Draw( ButtonY, new Rectangle( 320, 540, ButtonY.Width, ButtonY.Height ), Color.White );
                    MenuBatch.Draw( ButtonA, new Rectangle( 490, 540, ButtonY.Width, ButtonY.Height ), Color.White );
                    MenuBatch.Draw( ButtonB, new Rectangle( 660, 540, ButtonY.Width, ButtonY.Height ), Color.White );
                    MenuBatch.End();

                    SystemVars.g_NetworkHandler.DrawNetworkLobby();
                    break;
            }
        }



        /// <summary>
        /// Rows drawn through this overload are always active.
        /// </summary>
        private static void DrawMenuText( string szText, int ItemNumber )
        {
            DrawMenuText( szText, ItemNumber, true );
        }



        private static void DrawMenuText( string szText, int ItemNumber, bool Active )
        {

            //select font used by the menu system
            SpriteFont MenuFont = null;

            // Two options pick the font: g_UseBigFonts picks the big or normal size, and
            // g_UseSimpleFonts picks the simple or regular face, giving four combinations.
            if ( !SystemVars.g_UseBigFonts )
            {
                if ( SystemVars.g_UseSimpleFonts )
                {
                    MenuFont = HS_Text.MenuMainFontSimple;
                }
                else
                {
                    MenuFont = HS_Text.MenuMainFont;
                }
            }
            else
            {
                if ( SystemVars.g_UseSimpleFonts )
                {
                    MenuFont = HS_Text.MenuMainFontBigSimple;
                }
                else
                {
                    MenuFont = HS_Text.MenuMainFontBig;
                }
                
            }

            HS_Text.SetTextFont( MenuFont );

            // Rows start 20 pixels higher in trial mode to make room for the eighth row, and each
            // row sits 30 pixels below the one before. Example: row 6 sits at 260 + 180 = 440
            // normally, and in trial mode row 7 sits at 240 + 210 = 450.
            if ( Guide.IsTrialMode ) { MenuTextOffsetY = 240; }
            else
            {
                MenuTextOffsetY = 260;
            }
             
            if ( MenuCursorPos == ItemNumber )
            {
                // Only the selected row moves the gears. They sit 39 pixels left and 14 pixels
                // right of the text centred on x = 450, and 4 pixels below the row's top. Example:
                // 100-pixel text on row 2 outside trial mode gives GearXL 361, GearXR 514 and
                // GearY 324.
                GearXL = ( 450 - ( HS_Text.GetTextWidth( MenuFont, szText ) / 2 ) ) - 39;
                GearXR = ( 450 + ( HS_Text.GetTextWidth( MenuFont, szText ) / 2 ) ) + 14;
                GearY = ( MenuTextOffsetY + ( ItemNumber * 30 ) ) + 4;

                // A selected row uses MenuTextHighlight when active and a dim purple when
                // inactive. An unselected row uses MenuText when active and grey when inactive.
                if ( Active )
                {
                    HS_Text.AddText( szText, 450, MenuTextOffsetY + ( ItemNumber * 30 ), MenuTextHighlight, HS_Text.TEXT_ALIGN.ALIGN_CENTER );
                }
                else
                {
                    HS_Text.AddText( szText, 450, MenuTextOffsetY + ( ItemNumber * 30 ), new Color( 138, 30, 138 ),
                        HS_Text.TEXT_ALIGN.ALIGN_CENTER );
                }
            }
            else
            {
                if ( Active )
                {
                    HS_Text.AddText( szText, 450, MenuTextOffsetY + ( ItemNumber * 30 ), MenuText, HS_Text.TEXT_ALIGN.ALIGN_CENTER );
                }
                else
                {
                    HS_Text.AddText( szText, 450, MenuTextOffsetY + ( ItemNumber * 30 ), new Color( 100, 100, 100 ),
                        HS_Text.TEXT_ALIGN.ALIGN_CENTER );
                }
            }
        }


        /// <summary>
        /// This is the shared backdrop of every list screen, drawn back to front: paralax, the 3D
        /// card, the mask and menu body, then the gears and the version line. The gears are drawn
        /// before this frame's rows are added, so they use the gear positions set on the previous
        /// frame.
        /// </summary>
        private static void Draw2dMenuFrame()
        {
            // The scroll direction chosen by NewBackgroundDirection is passed in every frame.
            MenuParalaxHandler.ScrollParalax( MenuParalaxX, MenuParalaxY );
            MenuParalaxHandler.Draw();
            UtilityFunctions.RestoreRenderState();
            Draw3dCard();

            MenuBatch.Begin( SpriteSortMode.Immediate,BlendState.AlphaBlend );
            // Immediate sort mode makes the brightness pass applied after Begin take effect on the
            // mask and body draws. The body is also tinted by g_MenuBrightness.
            SystemVars.g_BrightnessEffect.Techniques[0].Passes[0].Apply();
            MenuBatch.Draw( MenuMask, new Rectangle( 0, 0, MenuMask.Width, MenuMask.Height ), Color.White );
            MenuBatch.Draw( MenuBodySmlSprite, new Rectangle( 128, 72, MenuBodySmlSprite.Width, MenuBodySmlSprite.Height ), SystemVars.g_MenuBrightness );
            MenuBatch.End();

            //Draw gears
            GearRotation += ( ( SystemVars.g_ElapsedTime == 0.0f ) ? 1.0f : SystemVars.g_ElapsedTime ) / 1000.0f * 0.8f;

            // GearRotation grows by the elapsed milliseconds divided by 1000, times 0.8 radians,
            // which gives 0.8 radians per second. A zero elapsed time counts as 1 ms. Example: a
            // 16 ms frame adds 0.0128 radians.
            MenuBatch.Begin();

            // The gears show only while at least one player profile exists, and the right gear
            // turns the opposite way. Both rotate about the texture's centre, so the +12 and +10
            // offsets set where that centre lands.
            if ( ( SystemVars.g_PlayerOneProfile != null ) || ( SystemVars.g_PlayerTwoProfile != null ) )
            {

                MenuBatch.Draw( MenuGear, new Rectangle( GearXL + 12, GearY + 10,
                    MenuGear.Width, MenuGear.Height ), new Rectangle( 0, 0, MenuGear.Width, MenuGear.Height ),
                    Color.White, GearRotation, new Vector2( (float)MenuGear.Width / 2.0f, (float)MenuGear.Height / 2.0f ), SpriteEffects.None, 0 );

                MenuBatch.Draw( MenuGear, new Rectangle( GearXR + 12, GearY + 10,
                    MenuGear.Width, MenuGear.Height ), new Rectangle( 0, 0, MenuGear.Width, MenuGear.Height ),
                    Color.White, -GearRotation, new Vector2( (float)MenuGear.Width / 2.0f, (float)MenuGear.Height / 2.0f ), SpriteEffects.None, 0 );
            }

            MenuBatch.End();

            string szVersionString = "";
            // With no signed-in gamer, both slots read Not Signed In. Otherwise each slot shows
            // its profile's gamer tag when that profile exists.
            if ( Gamer.SignedInGamers.Count <= 0 )
            {
                szVersionString = "" + SystemVars.g_EngineVersion + " - " + "Profile One: Not Signed In" + " - " + "Profile Two: Not Signed In";
            }
            else
            {
                string szProfile1 = "Not Signed In";
                string szProfile2 = "Not Signed In";

                if ( SystemVars.g_PlayerOneProfile != null ) { szProfile1 = SystemVars.g_PlayerOneProfile.GetGamerTag(); }
                if ( SystemVars.g_PlayerTwoProfile != null ) { szProfile2 = SystemVars.g_PlayerTwoProfile.GetGamerTag(); }

                szVersionString = "" + SystemVars.g_EngineVersion + " - " + "Profile One: " + szProfile1 + " - " + "Profile Two: " + szProfile2;
            }

            HS_Text.SetTextFont( HS_Text.DebugFont );
            // The version line is right-aligned against the viewport's right edge minus
            // g_HorClipArea and 5 more pixels, at y = 80, in the debug font.
            HS_Text.AddText( szVersionString, SystemVars.g_MainDevice.GraphicsDevice.Viewport.Width - ( SystemVars.g_HorClipArea + 5 ), 80, Color.RoyalBlue, HS_Text.TEXT_ALIGN.ALIGN_RIGHT );
        }


        /// <summary>
        /// Picks a new diagonal scroll direction that differs from the current one. Each axis
        /// becomes -1 when Next(100) exceeds 50 (values 51 to 99) and 1 otherwise (values 0 to 50).
        /// The pair is redrawn until it differs from the current pair. Example: from (1, 1), rolls
        /// of 70 and 20 give (-1, 1), which is accepted.
        /// </summary>
        private static void NewBackgroundDirection()
        {
            int X = MenuParalaxX;
            int Y = MenuParalaxY;

            while ( X == MenuParalaxX && Y == MenuParalaxY )
            {
                int RandH = SystemVars.g_RandomGenerator.Next( 100 );
                int RandD = SystemVars.g_RandomGenerator.Next( 100 );

                if ( RandH > 50 ) { X = -1; } else { X = 1; }
                if ( RandD > 50 ) { Y = -1; } else { Y = 1; }
            }

            MenuParalaxX = X;
            MenuParalaxY = Y;
        }


        
        /// <summary>
        /// Spins the card 0.9 degrees about Y on each draw and swaps its face once per turn.
        /// CycleCardTex is armed while Y is between 0 and 100 degrees; once Y passes 250 degrees
        /// the face is swapped and the flag is cleared, so each turn swaps only once.
        /// </summary>
        private static void Draw3dCard()
        {
            MenuCamera.SetUpVector( new Vector3( 0.0f, 1.0f, 0.0f ) );

            if ( CycleCardTex )
            {
                if ( MathHelper.ToDegrees( MenuCardObject.Rotation.Y ) > 250.0f )
                {
                    //while we are in here, set up another random card
                    GameCard TempCard = new GameCard();
                    TempCard = CurrentCard;
                    // New random cards are drawn until one has a different name from the card
                    // shown, so the same card never appears twice in a row.
                    while ( TempCard.CardName == CurrentCard.CardName )
                    {
                        CurrentCard = DeckHandler.GetRandomCard();
                    }

                    // These are the same steps as in InitMenus: strip the four-character suffix,
                    // load the face, set the model, then texture both meshes.
                    string szTempCardTexture = CurrentCard.CardTexture.Substring( 0, CurrentCard.CardTexture.Length - 4 );
                    CardFront = SystemVars.g_MainContentManager.Load<Texture2D>( @"DATA_2D\CARDS\" + szTempCardTexture );
                    CardDeck.SetCardModel( ref MenuCardObject, CurrentCard.CardModel );
                    MenuCardObject.TextureObjectMesh( "top", CardFront );
                    MenuCardObject.TextureObjectMesh( "bottom", CardBack );
                    CycleCardTex = false;
                }
            }
            else
            {
                if ( MathHelper.ToDegrees( MenuCardObject.Rotation.Y ) > 0.0f && MathHelper.ToDegrees( MenuCardObject.Rotation.Y ) < 100.0f )
                {
                    CycleCardTex = true;
                }
            }
 
            MenuCardObject.DrawObject();
            // The rotation is advanced after drawing: converted to degrees, increased by 0.9,
            // passed through WrapValue, then converted back to radians for the next draw.
            MenuCardObject.Rotation.Y = MathHelper.ToRadians( UtilityFunctions.WrapValue( MathHelper.ToDegrees( MenuCardObject.Rotation.Y ) + 0.9f ) );
        }


        /// <summary>
        /// Number of extra music layers; it sizes both volume arrays and bounds the reset loop in
        /// InitMenus.
        /// </summary>
        private const int iNumLayers = 2;

        /// <summary>
        /// Public; it stays false until InitMenus reaches its end.
        /// </summary>
        public static bool MenuSystemInit = false;
        private static SpriteBatch MenuBatch = null;
        private static Paralax MenuParalaxHandler = null;
        private static Texture2D MenuBodySmlSprite = null;
        private static Texture2D MenuParalaxSprite = null;
        private static Texture2D MenuParalaxSprite2 = null;
        private static Texture2D MenuParalaxSprite3 = null;
        private static Texture2D MenuGenericSprite = null;
        private static Texture2D MenuGear = null;
        private static Texture2D ButtonA = null;
        private static Texture2D ButtonB = null;
        private static Texture2D ButtonX = null;
        private static Texture2D ButtonY = null;
        private static Texture2D CardBack = null;
        private static Texture2D CardFront = null;
        private static Texture2D MenuMask = null;
        private static HS_Object3D MenuCardObject = null;
        private static HS_Camera MenuCamera = null;
        private static CardDeck DeckHandler = null;
        private static GameCard CurrentCard = null;
        /// <summary>
        /// Set once the card passes through 0–100 degrees, and cleared after the face is swapped.
        /// </summary>
        private static bool CycleCardTex = false;
        /// <summary>
        /// Shared by all list screens and reset to 0 on most screen changes.
        /// </summary>
        private static int MenuCursorPos = 0;
        /// <summary>
        /// Highest row index of the current list, set on every frame by the list screen being
        /// processed.
        /// </summary>
        private static int MenuCursorMaxScroll = 0;
        private static InputHandler MenuInput = null;
        private static Color MenuText = Color.White;
        private static Color MenuTextHighlight = Color.Violet;
        /// <summary>
        /// Top of row 0; DrawMenuText rewrites it to 240 or 260.
        /// </summary>
        private static int MenuTextOffsetY = 260;
        /// <summary>
        /// Gear positions taken from the last selected row that was drawn.
        /// </summary>
        private static int GearXL = 0;
        private static int GearXR = 0;
        private static int GearY = 0;
        private static float GearRotation = 0.0f;
        /// <summary>
        /// Scroll direction on each axis, always -1 or 1.
        /// </summary>
        private static int MenuParalaxX = 1;
        private static int MenuParalaxY = 1;
        private static ProfileStats ProfileStatsScreen = null;
        private static CardLibrary CardLibraryScreen = null;
        private static NewGameScreen NewGameScreen = null;
        private static OptionsScreen OptionScreen = null;
        private static ShopScreen ShopDisplay = null;
        private static HelpScreens HelpSystem = null;
        private static CardManagerScreen CardMgrScreen = null;
        /// <summary>
        /// Public; UpdateMusicLayers may replace it with a new cue when the old one has stopped.
        /// </summary>
        public static Cue MenuAudioBGM = null;
        private static Cue MenuAudioSFX = null;
        /// <summary>
        /// Current layer volumes, stepped toward the requested volumes on each UpdateMusicLayers
        /// call.
        /// </summary>
        private static float[] MenuBgmVolumeLayers = new float[iNumLayers];
        private static float[] MenuBgmRequestedVolumeLayers = new float[iNumLayers];
        /// <summary>
        /// Volume change per UpdateMusicLayers call for each layer still off its target.
        /// </summary>
        private static float MenuBgmVolumeFadeSpeed = 1.3f;
        /// <summary>
        /// Set when a transition fade starts. ProcessMenu then waits for the fade to end before
        /// showing ScreenAfterFade.
        /// </summary>
        public static bool WaitingForFade = false;
        public static MENU_SCREENS ScreenAfterFade = MENU_SCREENS.MENU_MAIN;

        /// <summary>
        /// SystemVars.g_ActiveMenu holds one of these values, and the same value is passed to both
        /// ProcessMenu and DrawMenu.
        /// </summary>
        public enum MENU_SCREENS
        {
            MENU_MAIN = 0,
            MENU_OPTIONS = 1,
            MENU_CREDITS = 2,
            MENU_NEW = 3,
            MENU_GAME_SETUP = 4,
            MENU_CHOOSE_CARDS = 5,
            MENU_SIGNIN = 6,
            MENU_NEED_PROF = 7,
            MENU_NETWORK = 8,
            MENU_LOBBY = 9,
            MENU_LIBRARY = 10,
            MENU_PROFILE = 11,
            MENU_HELP = 12,
            MENU_SHOP = 13,
            MENU_CARD_MGR = 14,
            MENU_QUIT = 15,
        }
    }
}
