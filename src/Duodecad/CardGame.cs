using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SyvoNia;

namespace Duodecad
{
    /// <summary>
    /// GameBoard is indexed [x, y]. x runs from 0 to 3, left to right. y runs from 0 to 2, where y
    /// = 0 is the row with the greatest Ypos (7.0) and y = 2 sits at Ypos 0, so ACTION_UP
    /// decrements nCursorBoardY. WhosTurn, Owner and OriginalOwner all use 1 for the first local
    /// player and 2 for the AI, the second local player or the network peer, and an Owner of 0
    /// marks an empty cell. A live client also sees itself as player 1.
    /// </summary>
    public class CardGame
    {
        //Gameboard: 4 Wide, 3 High

        #region Game States
        public enum CARD_GAME_STATES
        {
            /// <summary>
            /// ProcessDuoGame's default branch returns at once in this state, so nothing advances
            /// until InitDuoGame moves on to PICK_CARDS. ResetGame sets it unless the network is
            /// being preserved, and QuitGame and a local rematch press also set it.
            /// </summary>
            NOT_READY = 0,
            /// <summary>
            /// Player 1 is choosing six cards through PlayerCardPicker. InitDuoGame enters this
            /// state as its last step. A CHOOSE result moves on to WAITING_FOR_PLAYERS, and CANCEL
            /// quits to the menu.
            /// </summary>
            PICK_CARDS = 1,
            /// <summary>
            /// Player 2's deck is being obtained: from the picker again in HOTSEAT and HOTSEAT_2,
            /// from the peer's card names in LIVE, or by random draws in VERSUS_AI, which finishes
            /// in a single update.
            /// </summary>
            WAITING_FOR_PLAYERS = 2,
            /// <summary>
            /// Entered once the board is full and no capture camera move is running. Each update
            /// runs the end-game handler for the mode to settle the card trade, and every handler
            /// leaves through EndGame into REMATCH.
            /// </summary>
            GAME_END = 3,
            /// <summary>
            /// The only state in which ProcessDuoGame leaves its switch and reaches the pause,
            /// network sync, end-of-match check, input, placement and scoring code below it.
            /// </summary>
            IN_GAME = 4,
            PAUSED = 5,
            /// <summary>
            /// Set by EndGame. Shows the result with a yes or no rematch prompt, and the board
            /// keeps orbiting underneath.
            /// </summary>
            REMATCH = 6,
        }

        /// <summary>
        /// Read by both ProcessDuoGame and DrawGameScreen, so update and drawing always act on the
        /// same phase of the match.
        /// </summary>
        public CARD_GAME_STATES CurrentState = CARD_GAME_STATES.NOT_READY;

        /// <summary>
        /// In the two hand modes, nCursorCard (0 to 5) picks a card in the hand of the player whose
        /// turn it is. In ON_BOARD, nCursorBoardX and nCursorBoardY pick a cell. SelectCard
        /// switches to ON_BOARD, and CancelPlacement or PlaceCard switches back to a hand.
        /// </summary>
        public enum CURSOR_MODES
        {
            PLAYER_ONE_HAND = 0,
            PLAYER_TWO_HAND = 1,
            ON_BOARD = 2,
        }

        /// <summary>
        /// Per-card animation phase. PlaceCard sets LEAVING_SCREEN. CalculateCardPositions then
        /// slides the card sideways off screen, moves it 20 units above its cell as GOING_TO_BOARD,
        /// lowers it until it passes the cell and marks it TRANSIT_COMPLETE. Any card not complete
        /// sets TurnWait.
        /// </summary>
        public enum CARD_TRANSIT_STATE
        {                                     
            LEAVING_SCREEN = 0,
            GOING_TO_BOARD = 1,
            TRANSIT_COMPLETE = 2,
        }

        /// <summary>
        /// HOTSEAT gives the second seat to a guest who reads the same pad index as player 1.
        /// HOTSEAT_2 gives it to a second signed-in profile on its own pad, VERSUS_AI to DuoAI and
        /// LIVE to a network peer. The mode decides the input source for player 2, which profiles
        /// receive currency and saves, and how cards change hands at the end.
        /// </summary>
        public enum GAME_MODES
        {
            VERSUS_AI = 0,
            HOTSEAT = 1,
            HOTSEAT_2 = 2,
            LIVE = 3,
            TUTORIAL = 4
        }

        #endregion

        /// <summary>
        /// Is 2d Rendering enabled?
        /// </summary>
        #region Internals
        private const Boolean Render2D = true;
        /// <summary>
        /// Replaced by the rules passed to InitDuoGame and set to null by ResetGame, so it is only
        /// usable between those two calls.
        /// </summary>
        public GameRules Rules = new GameRules();

        /// <summary>
        /// Checked throughout to choose player 2's input source, profile handling, text on the end
        /// screens and which end-game handler runs.
        /// </summary>
        public GAME_MODES GameMode = GAME_MODES.VERSUS_AI;
        private const Boolean RenderSafeMask = false;

        /// <summary>
        /// Board size used by the loops. Several checks below also hard-code this size: x &gt; 3
        /// and y &gt; 2 bounds, KeyGen = y * 4 + x, BoardFull's count above 11, and the twelve cell
        /// and gem meshes. Changing these fields alone therefore does not resize the game.
        /// </summary>
        public static int BOARD_WIDTH = 4;
        public static int BOARD_HEIGHT = 3;
        /// <summary>
        /// Created by InitDuoGame and disposed by ResetGame before the next one is made; the lobby
        /// and rematch screens draw their button art through it.
        /// </summary>
        public SpriteBatch GameSpriteBatch;
        #endregion

        /// <summary>
        /// Below is all objects wanted for the game
        /// </summary>
        #region Models + Textures
        private HS_Object3D GameBoardModel;

        /// <summary>
        /// The full card collection. Decks are filled from it with GetCardByName or GetRandomCard,
        /// and trades look cards up in it by name before storing them in a profile.
        /// </summary>
        public CardDeck CardHandler;
        private Texture2D CardBackTexture;

        /// <summary>
        /// Cell textures for cells held by player 1. CaptureCard and the landing code in
        /// CalculateCardPositions use the first one for an even KeyGen and GreenTexture2 for an odd
        /// one.
        /// </summary>
        private Texture2D GreenTexture;
        /// <summary>
        /// Cell textures for cells held by player 2. They are chosen by the same even or odd KeyGen
        /// rule as the green pair.
        /// </summary>
        private Texture2D BlueTexture;
        private Texture2D GreenTexture2;
        private Texture2D BlueTexture2;

        /// <summary>
        /// Gem colours showing who holds a cell: green for player 1 and red for player 2. Unowned
        /// gems use a white texture that only lives inside InitDuoGame.
        /// </summary>
        private Texture2D GemGreenTexture;
        private Texture2D GemRedTexture;

        /// <summary>
        /// Neutral cell textures and their relief maps. InitDuoGame applies them so the empty board
        /// shows an alternating pattern.
        /// </summary>
        private Texture2D EmptyCell;
        private Texture2D EmptyCell2;
        private Texture2D EmptyCell_n;
        private Texture2D EmptyCell2_n;

        /// <summary>
        /// Three layers handed to the parallax background by InitDuoGame.
        /// </summary>
        private Texture2D DodecaTex;
        private Texture2D DodecaTex2;
        private Texture2D DodecaTex3;

        /// <summary>
        /// Icons for board cell elements, put on each element cell's spinning quad by InitDuoGame
        /// and SetSquareElement.
        /// </summary>
        private Texture2D ElementTexEarth;
        private Texture2D ElementTexFire;
        private Texture2D ElementTexHoly;
        private Texture2D ElementTexIce;
        private Texture2D ElementTexLightning;
        private Texture2D ElementTexMetal;
        private Texture2D ElementTexNature;
        private Texture2D ElementTexShadow;
        private Texture2D ElementTexWater;
        private Texture2D ElementTexWind;

        /// <summary>
        /// GUI art. GameGuiInfoBox's height positions the card info text when the box sits at the
        /// bottom of the screen.
        /// </summary>
        private Texture2D GameGuiTopCornerLeft;
        private Texture2D GameGuiTopCornerRight;
        private Texture2D GameGuiInfoBox;

        /// <summary>
        /// Supplied by InitDuoGame. Every asset load goes through it, including the card top
        /// textures loaded when decks are built.
        /// </summary>
        public ContentManager MainContent;
        public GraphicsDevice MainGfxDevice;
        #endregion
        /// <summary>
        /// Models, textures & other objects end here
        /// </summary>

        #region Players
        public InputHandler PlayerOneInput;
        public InputHandler PlayerTwoInput;
        #endregion

        /// <summary>
        /// Chooses player 2's moves in VERSUS_AI. Each update it is given the cursor, both decks
        /// and the board, and it returns an input action as if from a pad.
        /// </summary>
        public DuoAI AiHandler;

        /// <summary>
        /// Queues the short text messages shown during play: captures, rule triggers, who starts
        /// and praise.
        /// </summary>
        public GameCommentator CommentryHandler;

        public GameGUI GuiHandler;

        /// <summary>
        /// While true, turn input is thrown away and the pause dialog is drawn. START from the
        /// player whose turn it is clears it.
        /// </summary>
        public bool GamePaused = false;

        /// <summary>
        /// Recomputed from scratch by CalculateScores each update as cards in hand plus cells held.
        /// With all twelve cards placed, the two scores sum to 12, for example 7 and 5.
        /// </summary>
        public int Player1Score = 0;
        public int Player2Score = 0;

        /// <summary>
        /// Replaced by the camera passed to InitDuoGame; the board, cursor, card and element models
        /// are all attached to it.
        /// </summary>
        private HS_Camera GameCamera = new HS_Camera();

        /// <summary>
        /// 1 or 2. PlaceCard flips it right after a card is put down and before the capture logic
        /// runs.
        /// </summary>
        public int WhosTurn = 1;

        /// <summary>
        /// DrawInfoWindow and InfoBoxTop form a three-step cycle driven by button three: top, then
        /// bottom, then hidden, then top again.
        /// </summary>
        public bool DrawInfoWindow = true;
        public bool InfoBoxTop = false;

        /// <summary>
        /// Scrolling background. Its colour follows the score, and it flashes when a capturing card
        /// lands.
        /// </summary>
        private Paralax BackgroundHandler = new Paralax();

        public HS_Object3D TestQuad;
        /// <summary>
        /// The 3D pointer drawn beside the hovered hand card or above the hovered cell;
        /// CalculateCursorPosition places it.
        /// </summary>
        public HS_Object3D CursorModel;
        public CURSOR_MODES nCursorMode = CURSOR_MODES.PLAYER_ONE_HAND;
        /// <summary>
        /// Index 0 to 5 into the deck of the player whose turn it is.
        /// </summary>
        public int nCursorCard = 0;
        /// <summary>
        /// Board cursor, with x from 0 to BOARD_WIDTH - 1 and y from 0 to BOARD_HEIGHT - 1. The
        /// ON_BOARD input code clamps each move to that range.
        /// </summary>
        public int nCursorBoardX = 0;
        public int nCursorBoardY = 0;
        /// <summary>
        /// Scroll direction of the background on each axis, always 1 or -1.
        /// </summary>
        private int BackgroundSpeedX = 1;
        private int BackgroundSpeedY = 1;

        /// <summary>
        /// Recreated by InitDuoGame for player 1, then reinitialised for player 2 in the hotseat
        /// modes.
        /// </summary>
        private CardPickerHandler PlayerCardPicker;

        /// <summary>
        /// While CameraEvent is true, DoCamera pulls the camera toward CameraEventPosition while
        /// looking at CameraEventLook; both are set by CaptureCard. The event clears 1500 ms after
        /// CameraEventTimer. The end-of-match check waits for it, and the AI makes no move while it
        /// runs.
        /// </summary>
        private Boolean CameraEvent = false;
        /// <summary>
        /// Orbit angle in degrees for RotateCameraAroundCenter, kept between calls.
        /// </summary>
        private float CameraOrbit = 0.0f;
        /// <summary>
        /// True while the shoulder button is held. DoCamera then uses a fixed overhead view, the
        /// orbit stops, and the end screens hide their text.
        /// </summary>
        private Boolean CameraFocusBoard = false;
        private Microsoft.Xna.Framework.Vector3 CameraEventLook = Microsoft.Xna.Framework.Vector3.Zero;
        private Microsoft.Xna.Framework.Vector3 CameraEventPosition = Microsoft.Xna.Framework.Vector3.Zero;
        private int CameraEventTimer = 0;

        /// <summary>
        /// True while any card is in transit. ProcessDuoGame then only animates cards and returns,
        /// and it also skips DoCamera, so no input is taken until the card lands.
        /// </summary>
        public Boolean TurnWait = false;
        /// <summary>
        /// Set by CaptureCard. The landing code flashes the background and picks a new scroll
        /// direction once, then clears it. While it is pending, ProcessDuoGame does not recompute
        /// the background colour from the score.
        /// </summary>
        public Boolean DoFlash = false;
        /// <summary>
        /// Pending recolour for the cell a card was just placed on. PlaceCard sets the flag for the
        /// placing player and sets TextureCellID to KeyGen + 1. The landing code applies the gem
        /// and cell textures and clears the flag, so the cell changes colour when the card arrives
        /// rather than when it is placed.
        /// </summary>
        public Boolean TextureCellGreen = false;
        public Boolean TextureCellBlue = false;
        public int TextureCellID = -1;

        /// <summary>
        /// Loaded only when strict audio is enabled. Each Play below first checks that flag and the
        /// SFX flag.
        /// </summary>
        private SoundEffect SfxCardPlaced;
        private SoundEffect SfxCursorMove;
        private SoundEffect SfxCardMoving;
        private SoundEffect SfxCardCapture;

        /// <summary>
        /// ComboTurn, CaptureTurn and TotalTurnCaptures are cleared at the start of each in-game
        /// update. ComboTurn limits the "Combo!" message to one, CaptureTurn stops "Capture!" being
        /// added after a special rule has already reported, and TotalTurnCaptures counts
        /// CaptureCard calls to choose the praise message.
        /// </summary>
        private Boolean ComboTurn = false;
        private Boolean CaptureTurn = false;
        private int TotalTurnCaptures = 0;

        /// <summary>
        /// Used when the AI wins in VERSUS_AI. AiCardChoiceLog holds the indices into PlayerOneDeck
        /// the AI takes and is filled with -1 at the end of the match; TotalAiChoices is how many
        /// picks; AiFinishedChoice records that the picks have been removed from the profile.
        /// </summary>
        private Boolean AiFinishedChoice = false;
        private int[] AiCardChoiceLog;
        private int TotalAiChoices = 0;

        /// <summary>
        /// Shifts every cell's X position and the board model left by this amount, so the cells sit
        /// at X = x * 2.5 - 0.25: -0.25, 2.25, 4.75 and 7.25.
        /// </summary>
        private float BoardXOffset = 0.25f;

        /// <summary>
        /// Lets the winner pick prize cards from the loser's deck under the One and Difference
        /// trade rules. Process returns a name for each pick.
        /// </summary>
        private PrizeCardPicker ChooseWinningsDialog = new PrizeCardPicker();

        /// <summary>
        /// Set once the end-game trade has been applied, so the trade runs only once even though
        /// the handlers run every update. A later button one press then moves on to REMATCH.
        /// </summary>
        private Boolean CanEndGame = false;

        /// <summary>
        /// Names of cards won or lost this match, listed on the end screen. ResetGame clears it.
        /// </summary>
        private List<string> CardStrings;

        /// <summary>
        /// Bonus banner text; a length above 1 counts as showing. BonusMessageTimer holds
        /// Environment.TickCount from when it was set, and ProcessDuoGame clears the text once more
        /// than 2100 ms have passed. For example, set at tick 50,000, it is cleared on the first
        /// update after 52,100.
        /// </summary>
        private String BonusMessage = "";
        private int BonusMessageTimer = 0;
        private const int BonusMessageMaxTime = 2100;

        /// <summary>
        /// Taken from SystemVars.g_NetworkHandler by InitDuoGame and kept across a rematch when the
        /// network is preserved.
        /// </summary>
        private Network NetworkHandler;

        private Texture2D SafeMask;


        /// <summary>
        /// The current music cue and the last sound effect cue played.
        /// </summary>
        public Microsoft.Xna.Framework.Audio.Cue GameplayAudioBGM;
        public Microsoft.Xna.Framework.Audio.Cue GameplayAudioSFX;

        private GameTime GameTimeHandler;


        #region Audio Helper Functions
        /// <summary>
        /// Each of these helpers returns at once unless both strict audio and SFX are enabled.
        /// Otherwise it fetches a new cue by name from the gameplay sound bank and plays it.
        /// GameplayAudioSFX only keeps the most recent cue.
        /// </summary>
        public void PlayAudioSfxCapture()
        {
            if (!SystemVars.g_AudioEnabledStrict || !SystemVars.g_SfxEnabled)
                return;

            GameplayAudioSFX = SystemVars.g_XActGameplaySoundBank.GetCue("SFX_Gameplay_Capture");
            GameplayAudioSFX.Play();
        }

        public void PlayAudioSfxNavigate()
        {
            if (!SystemVars.g_AudioEnabledStrict || !SystemVars.g_SfxEnabled)
                return;

            GameplayAudioSFX = SystemVars.g_XActGameplaySoundBank.GetCue("SFX_Gameplay_NavigateCardField");
            GameplayAudioSFX.Play();
        }

        public void PlayAudioSfxPlace()
        {
            if (!SystemVars.g_AudioEnabledStrict || !SystemVars.g_SfxEnabled)
                return;

            GameplayAudioSFX = SystemVars.g_XActGameplaySoundBank.GetCue("SFX_Gameplay_PlaceCard");
            GameplayAudioSFX.Play();
        }

        public void PlayAudioSfxSelect()
        {
            if (!SystemVars.g_AudioEnabledStrict || !SystemVars.g_SfxEnabled)
                return;

            GameplayAudioSFX = SystemVars.g_XActGameplaySoundBank.GetCue("SFX_Gameplay_SelectCard");
            GameplayAudioSFX.Play();
        }
        #endregion

        /// <summary>
        /// Element of the cell the capturing card stands on. It is set at the start of each
        /// CalculateTurn and copied by CaptureCard into the captured cell's ElementalEffect, which
        /// HandleBoardEvents turns into particles.
        /// </summary>
        private CARD_ELEMENTS ElementalCapture = CARD_ELEMENTS.NONE;

        #region Reset Functions
        /// <summary>
        /// Resets all variables for a new game.
        /// </summary>
        public void ResetGame()
        {
            // Full reset: also drops the network handler and returns to NOT_READY.
            ResetGame(false);        
        }

        /// <summary>
        /// Releases the references, graphics objects and per-match counters of the last game. With
        /// PreserveNetwork true, the network handler and CurrentState are kept, so a live rematch
        /// can reinitialise without leaving the session.
        /// </summary>
        public void ResetGame(Boolean PreserveNetwork)
        {
            // Subsystem references are cleared here; InitDuoGame sets every one of them again
            // before use.
            MainContent = null;

            Rules = null;

            DoNotSaveOnTerminate = false;
            SetElementsLive = false;
            CardHandler = null;
            GameCamera = null;
            MainGfxDevice = null;
            BackgroundHandler = null;
            AiHandler = null;
            CommentryHandler = null;
            GameTimeHandler = null;

            // The handler is only dropped for a full reset. InitDuoGame then takes the global one
            // again.
            if (!PreserveNetwork)
                NetworkHandler = null;

            NetworkThisPlayerReadyToEnd = false;
            NetworkOtherPlayerReadyToEnd = false;
            
            // Player 1's hand and turn are the defaults; InitDuoGame then picks the real starting
            // side.
            nCursorMode = CURSOR_MODES.PLAYER_ONE_HAND;
            if (!PreserveNetwork)
                CurrentState = CARD_GAME_STATES.NOT_READY;

            // Per-match currency totals start from zero. CalculateTurn adds capture bonuses to
            // them, and the end of match multiplies them.
            RoundCurrencyP1 = 0;
            RoundCurrencyP2 = 0;
            WhosTurn = 1;

            GamePaused = false;
            // The batch is disposed here, and the field keeps the disposed object until
            // InitDuoGame replaces it.
            if (GameSpriteBatch != null)
                GameSpriteBatch.Dispose();

            if (CardStrings != null)
            {
                CardStrings.Clear();
                CardStrings = null;
            }

            // Each cell's element quad is deleted before the cell is dropped. Cells without an
            // element have a null quad and are skipped.
            if (GameBoard != null)
            {
                for (int x = 0; x < BOARD_WIDTH; x++)
                {
                    for (int y = 0; y < BOARD_HEIGHT; y++)
                    {
                        if (GameBoard[x, y] != null)
                        {
                            if (GameBoard[x, y].ElementQuad != null)
                            {
                                GameBoard[x, y].ElementQuad.DeleteObject();
                                GameBoard[x, y].ElementQuad = null;
                            }
                        }
                        GameBoard[x, y] = null;
                    }
                }
                // A null GameBoard makes InitDuoGame allocate a fresh array.
                GameBoard = null;
            }

            PlayerCardPicker = null;

            // The cursor and board models are deleted here and recreated at the top of InitDuoGame
            // through the same fields.
            if (CursorModel != null)
                CursorModel.DeleteObject();

            if (GameBoardModel != null)
                GameBoardModel.DeleteObject();

            LastCursorPosition = -1;
            // Counters for AI picks, live prize picks and captures start again.
            // RequestedLiveRematch is cleared so the next rematch prompt starts unanswered.
            TotalAiChoices = 0;
            TotalLiveChoices = 0;
            TotalTurnCaptures = 0;
            RequestedLiveRematch = false;
        }

        /// <summary>
        /// Pumps the network session every 20 ms while NewGameLoading is true. InitDuoGame sets the
        /// flag as its first step and clears it just before returning true, so this loops only from
        /// the start of such a call until it completes. Called when no load is in progress, it
        /// returns at once.
        /// </summary>
        public void KeepNetworkAlive()
        {
            while (NewGameLoading)
            {
                if (SystemVars.g_NetworkHandler != null)
                    SystemVars.g_NetworkHandler.UpdateNetworkSession();
                System.Threading.Thread.Sleep(20);
            }
        }
        #endregion

        #region Game Init
        /// <summary>
        /// Init DuoDecad Game.
        /// </summary>
        /// <param name="gamemode">The Game mode to Start in (AI, Hotseat, Hotseat_2, Live, Tutorial</param>
        /// <param name="CardCollection">The Card Struct Containing all info on it.</param>
        /// <param name="DesiredCamera">The BridaLor Camera to Attach Models to.</param>
        /// <param name="content">Content Manager.</param>
        /// <param name="gfxdevice">GFX Device.</param>
        /// <returns>True if successful, Otherwise false.</returns>
        public Boolean InitDuoGame(GAME_MODES gamemode, GameRules DesiredRules, CardDeck CardCollection, HS_Camera DesiredCamera, ContentManager content, GraphicsDevice gfxdevice)
        {
            // Starts a match without preserving the network.
            return InitDuoGame(gamemode, DesiredRules, CardCollection, DesiredCamera, content, gfxdevice, false);
        }

        /// <summary>
        /// Builds a complete match in this order: reset, create models, store the supplied
        /// subsystems, load textures and sounds, set up the cursor and board meshes, create the 12
        /// cells with any rolled elements, create pad input, choose the starting side, then
        /// initialise player 1's card picker. If the picker is cancelled, it calls QuitGame and
        /// returns false. Otherwise it ends in PICK_CARDS and returns true.
        /// </summary>
        public Boolean InitDuoGame(GAME_MODES gamemode, GameRules DesiredRules, CardDeck CardCollection, HS_Camera DesiredCamera, ContentManager content, GraphicsDevice gfxdevice, Boolean PreserveNetwork)
        {
            // Set before ResetGame, so KeepNetworkAlive keeps pumping the session for the whole
            // load.
            NewGameLoading = true;
            // The reset must come first. It deletes the previous cursor and board models through
            // the same fields that are assigned on the next lines.
            ResetGame(PreserveNetwork);
            GameBoardModel = new HS_Object3D(Game1.graphics.GraphicsDevice, Game1.ContentMgr);
            TestQuad = new HS_Object3D(Game1.graphics.GraphicsDevice, Game1.ContentMgr);
            CursorModel = new HS_Object3D(Game1.graphics.GraphicsDevice, Game1.ContentMgr);

            MainContent = content;
            Rules = DesiredRules;
            GameMode = gamemode;
            CardHandler = CardCollection;
            GameCamera = DesiredCamera;
            MainGfxDevice = gfxdevice;
            BackgroundHandler = new Paralax();
            AiHandler = new DuoAI();
            CommentryHandler = new GameCommentator();
            GuiHandler = new GameGUI();
            GameTimeHandler = new GameTime();
            // On a preserved rematch, the existing handler is kept instead of re-reading the
            // global one.
            if (!PreserveNetwork)
                NetworkHandler = SystemVars.g_NetworkHandler;

            ElementalCapture = CARD_ELEMENTS.NONE;

            CommentryHandler.HandleMessages();  //Clear the message window.
            CommentryHandler.DrawMessages();
            InfoBoxTop = SystemVars.g_InfoWindowAtTop;
            GameSpriteBatch = new SpriteBatch(SystemVars.g_MainDevice.GraphicsDevice);
            GameCamera.SetUpVector(new Vector3(0, 1, 0));
            AiHandler.SetAiName();
            CanEndGame = false;
            CardStrings = new List<string>();

            int loop;
            // The four effects stay null when strict audio is off; every later Play checks the
            // same flag first.
            if (SystemVars.g_AudioEnabledStrict)
            {
                SfxCardPlaced = MainContent.Load<SoundEffect>("AUDIO\\SFX\\CardPlaced");
                SfxCursorMove = MainContent.Load<SoundEffect>("AUDIO\\SFX\\CardFlick");
                SfxCardMoving = MainContent.Load<SoundEffect>("AUDIO\\SFX\\CardFly");
                SfxCardCapture = MainContent.Load<SoundEffect>("AUDIO\\SFX\\CardCapture");
            }

            // GenericScreen and the A and B button images are drawn on the lobby and rematch
            // screens.
            GenericScreen = MainContent.Load<Texture2D>("DATA_2D\\GenericScreen");

            GreenTexture = MainContent.Load<Texture2D>("DATA_2D\\boardgreen1");
            BlueTexture = MainContent.Load<Texture2D>("DATA_2D\\boardred1");
            GreenTexture2 = MainContent.Load<Texture2D>("DATA_2D\\boardgreen2");
            BlueTexture2 = MainContent.Load<Texture2D>("DATA_2D\\boardred2");
            
            
            GemRedTexture = MainContent.Load<Texture2D>("DATA_3D\\gem_red");
            GemGreenTexture = MainContent.Load<Texture2D>("DATA_3D\\gem_green");
            // The white gem marks unowned cells. It is only held in this local, for the mesh setup
            // below.
            Texture2D GemWhiteTexture = MainContent.Load<Texture2D>("DATA_3D\\gem_white");

            //Texture's for board cells, First Index is for normal cell. Second Index are for alternate cell.
            EmptyCell = MainContent.Load<Texture2D>("DATA_3D\\DuoBoardCellA"); // I use the first for Cell A and Cell D
            EmptyCell2 = MainContent.Load<Texture2D>("DATA_3D\\DuoBoardCellB"); //The second for Cell B and Cell C
            EmptyCell_n = MainContent.Load<Texture2D>("DATA_3D\\WhiteMarble_N"); // This is normal map for A
            EmptyCell2_n = MainContent.Load<Texture2D>("DATA_3D\\MARBLE-EmpressGreen copy_N"); // This is normal map for B

            DodecaTex = MainContent.Load<Texture2D>("DATA_2D\\Paralax1");
            DodecaTex2 = MainContent.Load<Texture2D>("DATA_2D\\Paralax2");
            DodecaTex3 = MainContent.Load<Texture2D>("DATA_2D\\Paralax3");
            
            ButtonB = MainContent.Load<Texture2D>("DATA_2D\\ButtonB");
            ButtonA = MainContent.Load<Texture2D>("DATA_2D\\ButtonA");


            CardBackTexture = MainContent.Load<Texture2D>("DATA_2D\\CARDS\\CardBack");

            GameGuiTopCornerLeft = MainContent.Load<Texture2D>("DATA_2D\\GameGuiTopCornerLeft");
            GameGuiTopCornerRight = MainContent.Load<Texture2D>("DATA_2D\\GameGuiTopCornerRight");
            GameGuiInfoBox = MainContent.Load<Texture2D>("DATA_2D\\GameGuiInfo");

            ElementTexEarth = MainContent.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementEarth");
            ElementTexFire = MainContent.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementFire");
            ElementTexHoly = MainContent.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementHoly");
            ElementTexIce = MainContent.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementIce");
            ElementTexLightning = MainContent.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementLightning");
            ElementTexMetal = MainContent.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementMetal");
            ElementTexNature = MainContent.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementNature");
            ElementTexShadow = MainContent.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementShadow");
            ElementTexWater = MainContent.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementWater");
            ElementTexWind = MainContent.Load<Texture2D>("DATA_2D\\ELEMENT_ICONS\\ElementWind");

            // The GUI's own assets are set up here, before any in-game draw calls DrawGuiSprites.
            GuiHandler.InitGui();

            // The cursor has three meshes. The pointer and gears use a metal effect with a gold
            // texture, and the middle uses a sphere-map effect with a gem texture. The 270 degree
            // Y rotation is the on-board orientation; CalculateCursorPosition changes it for each
            // cursor mode.
            CursorModel.LoadModel("DATA_3D\\Cursor");
            CursorModel.SetMeshEffect("pointer", "NVIDIA-Metal");
            CursorModel.SetMeshEffectTechnique("pointer", "Textured");
            CursorModel.SetMeshEffect("gears", "NVIDIA-Metal");
            CursorModel.SetMeshEffectTechnique("gears", "Textured");
            CursorModel.SetMeshEffect("middle", "HS_SphereMap");
            CursorModel.SetCustomMeshData("pointer", HS_Textures.GetTexture("GoldBorder"), null);
            CursorModel.SetCustomMeshData("gears", HS_Textures.GetTexture("GoldBorder"), null);
            CursorModel.SetCustomMeshData("middle", HS_Textures.GetTexture("GemSapphire"), null);
            CursorModel.Rotation.X = 0;
            CursorModel.Rotation.Y = MathHelper.ToRadians(270);
            CursorModel.Rotation.Z = 0;
            CursorModel.AttachCamera(GameCamera);

            // The board model holds twelve cell meshes and twelve gem meshes, named cell1 to
            // cell12 and gem1 to gem12, each cell relief-mapped. Here the diffuse textures and
            // relief maps alternate by mesh number, with odd numbers getting cell A art. The cell
            // loop further down textures each cell mesh again with TextureObjectMesh.
            GameBoardModel.LoadModel("DATA_3D\\DuoBoard");
            for (loop = 0; loop < 12; loop++)
            {
                GameBoardModel.SetMeshEffect("cell" + (loop + 1).ToString(), "NVIDIA-ReliefMapping");
                GameBoardModel.SetMeshEffect("gem" + (loop + 1).ToString(), "HS_SphereMap");
                GameBoardModel.SetCustomMeshData("gem" + (loop + 1).ToString(), GemWhiteTexture, null);
                GameBoardModel.SetMeshEffectTechnique("cell" + (loop + 1).ToString(), "normal_mapping");
                GameBoardModel.SetMeshEffectParameter("cell" + (loop + 1).ToString(), "gTileCount", 1.0f);
                if ((loop % 2) == 0)
                {
                    GameBoardModel.SetCustomMeshData("cell" + (loop + 1).ToString(), EmptyCell, null);
                    GameBoardModel.SetMeshEffectParameter("cell" + (loop + 1).ToString(), "gReliefTexture", EmptyCell_n);
                }
                else
                {
                    GameBoardModel.SetMeshEffectParameter("cell" + (loop + 1).ToString(), "gReliefTexture", EmptyCell2_n);
                    GameBoardModel.SetCustomMeshData("cell" + (loop + 1).ToString(), EmptyCell2, null);
                }
            }
            GameBoardModel.SetMeshEffect("board_bottom", "NVIDIA-ReliefMapping");
            GameBoardModel.SetMeshEffect("board_mid", "NVIDIA-ReliefMapping");
            GameBoardModel.SetMeshEffect("slats_merged", "NVIDIA-ReliefMapping");
            GameBoardModel.SetMeshEffect("stuff", "NVIDIA-ReliefMapping");
            GameBoardModel.SetMeshEffect("pipes_merged", "NVIDIA-ReliefMapping");
            GameBoardModel.SetMeshEffect("gears", "NVIDIA-Metal");
            GameBoardModel.SetMeshEffect("plaque", "NVIDIA-Metal");
            GameBoardModel.SetMeshEffect("glass", "HS_SphereMap");

            // Set the Technique's
            GameBoardModel.SetMeshEffectTechnique("board_bottom", "relief_mapping");
            GameBoardModel.SetMeshEffectTechnique("board_mid", "relief_mapping");
            GameBoardModel.SetMeshEffectTechnique("slats_merged", "relief_mapping");
            GameBoardModel.SetMeshEffectTechnique("stuff", "relief_mapping");
            GameBoardModel.SetMeshEffectTechnique("pipes_merged", "parallax_mapping");
            GameBoardModel.SetMeshEffectTechnique("gears", "Textured");
            GameBoardModel.SetMeshEffectTechnique("plaque", "Textured");
            GameBoardModel.SetCustomMeshData("board_bottom", HS_Textures.GetTexture("Wood"), null);
            GameBoardModel.SetCustomMeshData("board_mid", HS_Textures.GetTexture("Wood"), null);
            GameBoardModel.SetCustomMeshData("slats_merged", HS_Textures.GetTexture("Wood"), null);
            GameBoardModel.SetCustomMeshData("stuff", HS_Textures.GetTexture("Wood"), null);
            GameBoardModel.SetCustomMeshData("pipes_merged", HS_Textures.GetTexture("Copper"), null);
            GameBoardModel.SetCustomMeshData("gears", HS_Textures.GetTexture("GoldBorder"), null);
            GameBoardModel.SetCustomMeshData("plaque", HS_Textures.GetTexture("plaque"), null);
            GameBoardModel.SetCustomMeshData("glass", HS_Textures.GetTexture("Glass"), null);
            // Now set the paramters for the techniques.
            GameBoardModel.SetMeshEffectParameter("board_bottom", "gTileCount", 2.0f);
            GameBoardModel.SetMeshEffectParameter("board_bottom", "gReliefTexture", HS_Textures.GetTexture("WoodNormalMap"));
            GameBoardModel.SetMeshEffectParameter("board_mid", "gReliefTexture", HS_Textures.GetTexture("WoodNormalMap"));
            GameBoardModel.SetMeshEffectParameter("slats_merged", "gReliefTexture", HS_Textures.GetTexture("WoodNormalMap"));
            GameBoardModel.SetMeshEffectParameter("stuff", "gReliefTexture", HS_Textures.GetTexture("WoodNormalMap"));
            GameBoardModel.SetMeshEffectParameter("pipes_merged", "gReliefTexture", HS_Textures.GetTexture("CopperNormalMap"));
            GameBoardModel.SetMeshEffectParameter("glass", "gAlphaValue", 0.5f);

            // Rotated 90 degrees about X and placed at (3.5, 3.9, -2.6) after the 0.25 offset.
            // RotateCameraAroundCenter and the projected text take positions from this model.
            GameBoardModel.Rotation.X = MathHelper.ToRadians(90);
            GameBoardModel.PositionObject(3.75f - BoardXOffset, 3.9f, -2.6f);
            GameBoardModel.AttachCamera(GameCamera);

            // The parallax spans the whole viewport and uses the three loaded layers.
            BackgroundHandler.SetParalaxTexture(DodecaTex, MainGfxDevice.Viewport.Width, MainGfxDevice.Viewport.Height, DodecaTex2, DodecaTex3);

            // GameBoard is null after ResetGame, so a new 4 by 3 array is made here; otherwise the
            // existing array's cells are replaced one by one.
            if (GameBoard == null)
                GameBoard = new BoardCell[BOARD_WIDTH, BOARD_HEIGHT];

            int yloop;  //holder for col
            int xloop;  //holder for row

            // Fills each cell with y flipped, so array row BOARD_HEIGHT - 1 - yloop gets Ypos
            // yloop * 3.5: array row 0 sits at Ypos 7.0 and row 2 at 0. SetSquareElement uses the
            // same (2 - y) * 3.5 rule, so elements received over the network line up.
            for (xloop = 0; xloop < BOARD_WIDTH; xloop++)
            {
                for (yloop = 0; yloop < BOARD_HEIGHT; yloop++)
                {
                    GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop] = new BoardCell();
                    // CardID -1 means no card index yet; PlaceCard writes the index of the card
                    // played here.
                    GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].CardID = -1;

                    if (Rules.GameRule_Elemental)
                    {
                        // Next(0, 100) returns 0 to 99 and only 76 to 99 pass, so each cell has
                        // about a 24 percent chance of an element.
                        if (SystemVars.g_RandomGenerator.Next(0, 100) > 75)
                        {
                            // Only the host, or any non-network game, rolls an element. A live
                            // client leaves the cell plain and later receives the host's elements
                            // through SetSquareElement, although the random draw above still
                            // happens on the client.
                            if (GameMode != GAME_MODES.LIVE || (GameMode == GAME_MODES.LIVE && SystemVars.g_NetworkMode == NETWORK_TYPES.HOST))
                            {
                                // Next(1, count) never returns 0, so the chosen element value is
                                // always between 1 and count - 1.
                                GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].CellElement = (CARD_ELEMENTS)SystemVars.g_RandomGenerator.Next(1, (int)CARD_ELEMENTS.count);
                                // The icon is a 1 by 1.5 quad scaled by 1.3, placed at the cell's
                                // X and Y and at Z 0.3.
                                GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].ElementQuad = new HS_Object3D(Game1.graphics.GraphicsDevice, Game1.ContentMgr);
                                GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].ElementQuad.MakeQuad(1.0f, 1.5f);
                                GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].ElementQuad.fScale = 1.3f;
                                GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].ElementQuad.AttachCamera(GameCamera);
                                GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].ElementQuad.Position.X = (xloop * 2.5f) - BoardXOffset;
                                GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].ElementQuad.Position.Y = yloop * 3.5f;
                                GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].ElementQuad.Position.Z = 0.3f;

                                // The cell's element selects the icon texture shown on the quad.
                                switch (GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].CellElement)
                                {
                                    case CARD_ELEMENTS.EARTH:
                                        GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].ElementQuad.TextureObject(ElementTexEarth);
                                        break;
                                    case CARD_ELEMENTS.FIRE:
                                        GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].ElementQuad.TextureObject(ElementTexFire);
                                        break;
                                    case CARD_ELEMENTS.HOLY:
                                        GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].ElementQuad.TextureObject(ElementTexHoly);
                                        break;
                                    case CARD_ELEMENTS.SHADOW:
                                        GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].ElementQuad.TextureObject(ElementTexShadow);
                                        break;
                                    case CARD_ELEMENTS.WATER:
                                        GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].ElementQuad.TextureObject(ElementTexWater);
                                        break;
                                    case CARD_ELEMENTS.WIND:
                                        GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].ElementQuad.TextureObject(ElementTexWind);
                                        break;
                                }
                            }
                            else
                            {
                                GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].CellElement = CARD_ELEMENTS.NONE;
                                GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].ElementQuad = null;
                            }
                        }
                        else
                        {
                            GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].CellElement = CARD_ELEMENTS.NONE;
                            GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].ElementQuad = null;
                        }
                    }
                    else
                        GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].CellElement = CARD_ELEMENTS.NONE;

                    GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].Owner = 0; //not claimed.
                    GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].Xpos = (xloop * 2.5f) - BoardXOffset;
                    GameBoard[xloop, (BOARD_HEIGHT - 1) - yloop].Ypos = (yloop) * 3.5f;
                    // Mesh number n = yloop * 4 + xloop + 1. Because a row is four wide, n's
                    // parity follows xloop, and the row test swaps textures on odd rows, which
                    // gives a checkerboard. On yloop 0, x from 0 to 3 get A, B, A, B; on yloop 1
                    // they get B, A, B, A.
                    if (yloop % 2 == 1)
                    {
                        if ((yloop * 4 + xloop) % 2 == 1)
                        {
                            GameBoardModel.TextureObjectMesh("cell" + (yloop * 4 + xloop + 1).ToString(), EmptyCell);
                        }
                        else
                        {
                            GameBoardModel.TextureObjectMesh("cell" + (yloop * 4 + xloop + 1).ToString(), EmptyCell2);
                        }
                    }
                    else
                    {
                        if ((yloop * 4 + xloop) % 2 == 1)
                        {
                            GameBoardModel.TextureObjectMesh("cell" + (yloop * 4 + xloop + 1).ToString(), EmptyCell2);
                        }
                        else
                        {
                            GameBoardModel.TextureObjectMesh("cell" + (yloop * 4 + xloop + 1).ToString(), EmptyCell);
                        }
                    }
                    // Every gem starts white. Owner colours are applied by CaptureCard, or by the
                    // landing code after a placement.
                    GameBoardModel.TextureObjectMesh("gem" + (yloop * 4 + xloop + 1).ToString(), GemWhiteTexture);
                }
            }

            // Both handlers are created in every mode. On player 2's turn, actions come from DuoAI
            // in VERSUS_AI and from the network in LIVE.
            PlayerOneInput = new InputHandler(INPUT_TYPE.INPUT_PAD);
            PlayerTwoInput = new InputHandler(INPUT_TYPE.INPUT_PAD);

            // Chooses a background scroll direction that differs from the current one.
            NewBackgroundDirection();   //Get Initial Values
            // In LIVE, the host starts on player 1's turn and the client on player 2's until the
            // host's real choice arrives through WhoStarts. Unless the network is preserved, the
            // host also calls HostGame with the rules and card level limit, and both sides attach
            // this game to the handler.
            if (gamemode == GAME_MODES.LIVE)
            {
                if (SystemVars.g_NetworkMode == NETWORK_TYPES.HOST)
                {
                    WhosTurn = 1;
                    this.nCursorMode = CURSOR_MODES.PLAYER_ONE_HAND;
                    if (!PreserveNetwork)
                        NetworkHandler.HostGame(Rules, SystemVars.g_MaxCardLevel);
                }
                else
                {
                    WhosTurn = 2;
                    this.nCursorMode = CURSOR_MODES.PLAYER_TWO_HAND;
                }
                if (!PreserveNetwork)
                    NetworkHandler.AttachMainGameHandler(this);
            }
            else
            {
                // Next(0, 10) gives 0 to 9 and only 6 to 9 pass, so player 1 starts 40 percent of
                // the time and player 2 starts 60 percent.
                if (SystemVars.g_RandomGenerator.Next(0, 10) > 5)
                {
                    WhosTurn = 1;
                    CommentryHandler.AddMessage("Player 1 Starts!");
                    this.nCursorMode = CURSOR_MODES.PLAYER_ONE_HAND;
                }
                else
                {
                    WhosTurn = 2;
                    CommentryHandler.AddMessage("Player 2 Starts!");
                    this.nCursorMode = CURSOR_MODES.PLAYER_TWO_HAND;
                }

            }
            // Player 1 always picks first, as picker slot 1 with the current card level limit. A
            // cancel aborts the whole start-up.
            PlayerCardPicker = new CardPickerHandler();
            if (PlayerCardPicker.Init(PlayerOneInput, GameMode, CardCollection, 1, SystemVars.g_MaxCardLevel) == CARD_PICKER_RETURN_TYPES.CANCEL)
            {
                QuitGame();
                return false;
            }
            // In HOTSEAT the guest shares player 1's controller, so the second pad index is made
            // equal to the first.
            if (gamemode == GAME_MODES.HOTSEAT)
                SystemVars.g_PlayerTwoIndex = SystemVars.g_PlayerOneIndex;

            // The second signed-in profile records a played game here; player 1's profile records
            // it when play actually begins.
            if (gamemode == GAME_MODES.HOTSEAT_2)
                SystemVars.g_PlayerTwoProfile.PlayerPlayedGame();

            // The music cue is prepared here; the in-game update starts it when it is not already
            // playing.
            if (SystemVars.g_AudioEnabledStrict)
                GameplayAudioBGM = SystemVars.g_XActGameplaySoundBank.GetCue("Music_Gameplay");

            // Only after everything is built does the match enter card picking and the loading
            // flag drop, which ends KeepNetworkAlive's loop.
            CurrentState = CARD_GAME_STATES.PICK_CARDS;
            
            NewGameLoading = false;
            return true;
        }
        #endregion

        /// <summary>
        /// Sets one cell's element using array coordinates and, for any value but NONE, builds its
        /// spinning icon quad. The quad's Y uses (2 - y) * 3.5 to match how InitDuoGame places row
        /// y. A live client uses it to copy the host's elements, cell by cell.
        /// </summary>
        public void SetSquareElement(CARD_ELEMENTS Ele, int x, int y)
        {
            this.GameBoard[x, y].CellElement = Ele;
            // NONE only records the element; no quad is built.
            if (Ele == CARD_ELEMENTS.NONE)
                return;

            GameBoard[x, y].ElementQuad = new HS_Object3D(Game1.graphics.GraphicsDevice, Game1.ContentMgr);
            GameBoard[x, y].ElementQuad.MakeQuad(1.0f, 1.5f);
            GameBoard[x, y].ElementQuad.fScale = 1.3f;
            GameBoard[x, y].ElementQuad.AttachCamera(GameCamera);
            GameBoard[x, y].ElementQuad.Position.X = (x * 2.5f) - BoardXOffset;
            GameBoard[x, y].ElementQuad.Position.Y = (2-y) * 3.5f;
            GameBoard[x, y].ElementQuad.Position.Z = 0.3f;

            switch (GameBoard[x, y].CellElement)
            {
                case CARD_ELEMENTS.EARTH:
                    GameBoard[x, y].ElementQuad.TextureObject(ElementTexEarth);
                    break;
                case CARD_ELEMENTS.FIRE:
                    GameBoard[x, y].ElementQuad.TextureObject(ElementTexFire);
                    break;
                case CARD_ELEMENTS.HOLY:
                    GameBoard[x, y].ElementQuad.TextureObject(ElementTexHoly);
                    break;
                case CARD_ELEMENTS.SHADOW:
                    GameBoard[x, y].ElementQuad.TextureObject(ElementTexShadow);
                    break;
                case CARD_ELEMENTS.WATER:
                    GameBoard[x, y].ElementQuad.TextureObject(ElementTexWater);
                    break;
                case CARD_ELEMENTS.WIND:
                    GameBoard[x, y].ElementQuad.TextureObject(ElementTexWind);
                    break;
            }
        }

        #region Render State
        /// <summary>
        /// Restores the device render state through the engine utility. The draw branches call it
        /// after the parallax and again at the end of the in-game draw.
        /// </summary>
        public void RestoreRenderState()
        {            
            HS_Utilities.RestoreGfxRenderState(Game1.graphics.GraphicsDevice);
        }
        #endregion

        #region Rendering

        /// <summary>
        /// Draws the icon quad of each cell that has one; cells with no element have a null quad.
        /// </summary>
        public void DrawElements()
        {
            for (int loop = 0; loop < BOARD_WIDTH; loop++)
            {
                for (int loop2 = 0; loop2 < BOARD_HEIGHT; loop2++)
                {
                    if (GameBoard[loop, loop2].ElementQuad != null)
                        GameBoard[loop, loop2].ElementQuad.DrawObject();
                }
            }
        }

        /// <summary>
        /// Spins each element icon 0.04 radians about Y per call, a full turn in about 157 calls
        /// (2π / 0.04). It is called from the in-game draw, so the spin advances once per drawn
        /// frame.
        /// </summary>
        public void UpdateElements()
        {
            for (int loop = 0; loop < BOARD_WIDTH; loop++)
            {
                for (int loop2 = 0; loop2 < BOARD_HEIGHT; loop2++)
                {
                    if (GameBoard[loop, loop2].ElementQuad != null)
                    {
                        GameBoard[loop, loop2].ElementQuad.Rotation.Y += 0.04f;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the board, all twelve card models from both decks (in hand, in flight or on the
        /// board) and the cursor, turning the cursor 0.02 radians about X each call. Both decks
        /// must be fully built, which holds from IN_GAME onward.
        /// </summary>
        public void Draw3dGameObjects()
        {
            GameBoardModel.DrawObject();
            
            for (int loop = 0; loop < 6; loop++)
            {
                PlayerOneDeck[loop].CardBaseModel.DrawObject();
                PlayerTwoDeck[loop].CardBaseModel.DrawObject();
            }
            
            CursorModel.Rotation.X += 0.02f;
            CursorModel.DrawObject();
        }


        /// <summary>
        /// Renders the current state. Each branch draws the parallax first and restores render
        /// state, then draws 3D objects and sprites, adds text with AddText, and finally calls
        /// RenderText so the queued text appears over everything else.
        /// </summary>
        public void DrawGameScreen()
        {
            int indx;
            switch (CurrentState)
            {
                case CARD_GAME_STATES.REMATCH:
                    BackgroundHandler.Draw();
                    RestoreRenderState();

                    // Picks one of four menu fonts from the big-font and simple-font settings. The
                    // same choice is repeated before each later block of menu text.
                    if (!SystemVars.g_UseBigFonts)
                    {
                        if (SystemVars.g_UseSimpleFonts)
                            HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                        else
                            HS_Text.SetTextFont(HS_Text.MenuMainFont);
                    }
                    else if (SystemVars.g_UseSimpleFonts)
                        HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                    else
                        HS_Text.SetTextFont(HS_Text.MenuMainFontBig);

                    // The outcome is judged from player 1's side: a higher score wins and equal
                    // scores are a draw.
                    if (Player1Score > Player2Score)
                        HS_Text.AddText("You Won!", 640, 250, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                    else if (Player1Score == Player2Score)
                        HS_Text.AddText("It was a draw!", 640, 250, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                    else
                        HS_Text.AddText("You Lost!", 640, 250, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);

                    HS_Text.AddText("Would you like a rematch?", 640, 300, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);

                    // After a live rematch request, the yes line says the game is waiting for the
                    // other player.
                    if (RequestedLiveRematch)
                    {
                        HS_Text.AddText("Yes - Rematch (Waiting for reponse from other player..)", 585, 340, Color.White, HS_Text.TEXT_ALIGN.ALIGN_LEFT, true);
                    }
                    else
                    {
                        HS_Text.AddText("Yes - Rematch", 585, 340, Color.White, HS_Text.TEXT_ALIGN.ALIGN_LEFT, true);
                    }
                    HS_Text.AddText("No - Return to Menu", 585, 380, Color.White, HS_Text.TEXT_ALIGN.ALIGN_LEFT, true);
                    // Button art is drawn beside the yes and no lines at the same heights.
                    GameSpriteBatch.Begin();
                    GameSpriteBatch.Draw(ButtonA, new Vector2(550, 340), Color.White);
                    GameSpriteBatch.Draw(ButtonB, new Vector2(550, 380), Color.White);
                    GameSpriteBatch.End();
                    HS_Text.RenderText();

                    break;
                case CARD_GAME_STATES.GAME_END:
                    BackgroundHandler.Draw();
                    RestoreRenderState();
                    Draw3dGameObjects();

                    // While the shoulder button holds the overhead view, only the 3D scene shows
                    // and all end-game text is hidden.
                    if (!CameraFocusBoard)
                    {
                        GuiHandler.DrawGuiSprites(false, false);


                        HS_Text.SetTextFont(HS_Text.ScoreFont);

                        if (SystemVars.g_UseSimpleFonts)
                            HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);

                        // Player 1's earnings always show. Player 2's show only in HOTSEAT_2 and
                        // LIVE, the modes where player 2 is a real profile that receives currency.
                        HS_Text.AddText("Player 1 Earned: " + RoundCurrencyP1 + "TC", (MainGfxDevice.Viewport.Width / 2), MainGfxDevice.Viewport.Height - SystemVars.g_VertClipArea - 15, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                        if (GameMode == GAME_MODES.HOTSEAT_2 || GameMode == GAME_MODES.LIVE)
                        {
                            HS_Text.AddText("Player 2 Earned: " + RoundCurrencyP2 + "TC", (MainGfxDevice.Viewport.Width / 2), MainGfxDevice.Viewport.Height - SystemVars.g_VertClipArea + 5, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                        }

                        // Player 1 won. Under One or Difference the prize dialog runs; in LIVE it
                        // runs only until this side confirms, followed by a wait message and then
                        // a continue prompt. Under All, Direct or Random the won cards from
                        // CardStrings are listed. Under None only the continue prompt appears.
                        if (Player1Score > Player2Score)
                        {
                            HS_Text.AddText(LocalLanguage.PlayerWonGame, (MainGfxDevice.Viewport.Width / 2), 120, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);

                            if (Rules.GameRule_TradeOne || Rules.GameRule_TradeDifference)
                            {
                                if (GameMode == GAME_MODES.LIVE)
                                {
                                    if (!NetworkThisPlayerReadyToEnd)
                                        ChooseWinningsDialog.Draw();
                                    else if (!NetworkOtherPlayerReadyToEnd)
                                        HS_Text.AddText("Waiting for other player to confirm, please wait", (MainGfxDevice.Viewport.Width / 2), 165, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                                    else
                                        HS_Text.AddText("Press A to continue", (MainGfxDevice.Viewport.Width / 2), 165, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                                }
                                else
                                    ChooseWinningsDialog.Draw();
                            }
                            else
                            {
                                if (!Rules.GameRule_TradeNone)
                                {
                                    if (GameMode == GAME_MODES.LIVE)
                                    {
                                        // In LIVE, the won card list is held back until the other
                                        // player reports ready.
                                        if (!NetworkOtherPlayerReadyToEnd)
                                        {
                                            HS_Text.AddText("Waiting for other player, please wait", (MainGfxDevice.Viewport.Width / 2), 165, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                                        }
                                        else
                                        {
                                            HS_Text.AddText(LocalLanguage.PlayerWonCards, (MainGfxDevice.Viewport.Width / 2), 165, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                                            for (indx = 0; indx < CardStrings.Count; indx++)
                                            {
                                                HS_Text.AddText(CardStrings[indx], (MainGfxDevice.Viewport.Width / 2), (190 + (indx * 25)), Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        HS_Text.AddText(LocalLanguage.PlayerWonCards, (MainGfxDevice.Viewport.Width / 2), 165, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                                        for (indx = 0; indx < CardStrings.Count; indx++)
                                        {
                                            HS_Text.AddText(CardStrings[indx], (MainGfxDevice.Viewport.Width / 2), (190 + (indx * 25)), Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                                        }
                                    }
                                }
                                HS_Text.AddText(LocalLanguage.PressA, (MainGfxDevice.Viewport.Width / 2), MainGfxDevice.Viewport.Height - (SystemVars.g_VertClipArea + 75), Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                            }
                        }
                        else if (Player1Score == Player2Score)
                        {
                            // A draw trades nothing, so only the continue hint is shown.
                            HS_Text.AddText(LocalLanguage.GameDraw, (MainGfxDevice.Viewport.Width / 2), 120, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                            HS_Text.AddText(LocalLanguage.InfoButton1Continue, (MainGfxDevice.Viewport.Width / 2), 175, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                        }
                        else if (GameMode == GAME_MODES.VERSUS_AI)
                        {
                            // VERSUS_AI loss. Under One or Difference, the AI's picks are listed
                            // from AiCardChoiceLog once it has chosen, skipping -1 slots. Under
                            // the other trade rules, the lost cards in CardStrings are listed.
                            HS_Text.AddText(LocalLanguage.PlayerLostGame, (MainGfxDevice.Viewport.Width / 2), 120, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                            if (Rules.GameRule_TradeOne || Rules.GameRule_TradeDifference)
                            {
                                if (AiFinishedChoice)
                                {
                                    HS_Text.AddText(LocalLanguage.PlayerLostCards, (MainGfxDevice.Viewport.Width / 2), 165, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                                    // The log holds at most six picks, so the count is capped
                                    // before it is used to index the log.
                                    if (TotalAiChoices > 6)
                                        TotalAiChoices = 6;
                                    for (indx = 0; indx < TotalAiChoices; indx++)
                                    {
                                        if (AiCardChoiceLog[indx] != -1)
                                            HS_Text.AddText(PlayerOneDeck[AiCardChoiceLog[indx]].CardName, (MainGfxDevice.Viewport.Width / 2), (190 + (indx * 25)), Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                                    }
                                    HS_Text.AddText(LocalLanguage.PressA, (MainGfxDevice.Viewport.Width / 2), MainGfxDevice.Viewport.Height - (SystemVars.g_VertClipArea + 75), Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                                }
                            }
                            else
                            {
                                if (!Rules.GameRule_TradeNone)
                                {
                                    HS_Text.AddText(LocalLanguage.PlayerLostCards, (MainGfxDevice.Viewport.Width / 2), 165, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                                    for (indx = 0; indx < CardStrings.Count; indx++)
                                    {
                                        HS_Text.AddText(CardStrings[indx], (MainGfxDevice.Viewport.Width / 2), (190 + (indx * 25)), Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                                    }
                                }
                                HS_Text.AddText(LocalLanguage.PressA, (MainGfxDevice.Viewport.Width / 2), MainGfxDevice.Viewport.Height - (SystemVars.g_VertClipArea + 75), Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                            }
                        }
                        else if (GameMode == GAME_MODES.HOTSEAT || GameMode == GAME_MODES.HOTSEAT_2)
                        {
                            // Player 2 won a hotseat game. The dialog handles One and Difference;
                            // otherwise the winner's name (the guest in HOTSEAT, the second
                            // profile's tag in HOTSEAT_2) and the won cards are listed.
                            if (Rules.GameRule_TradeOne || Rules.GameRule_TradeDifference)
                            {
                                ChooseWinningsDialog.Draw();
                            }
                            else
                            {
                                String name = "";
                                if (GameMode == GAME_MODES.HOTSEAT)
                                    name = LocalLanguage.PlayerWonSpecific.Replace("%PLAYERNAME%", LocalLanguage.PlayerGuest);
                                else
                                    name = LocalLanguage.PlayerWonSpecific.Replace("%PLAYERNAME%", SystemVars.g_PlayerTwoProfile.GetGamerTag());

                                HS_Text.AddText(name, (MainGfxDevice.Viewport.Width / 2), 165, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                                for (indx = 0; indx < CardStrings.Count; indx++)
                                {
                                    HS_Text.AddText(CardStrings[indx], (MainGfxDevice.Viewport.Width / 2), (190 + (indx * 25)), Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                                }
                                HS_Text.AddText(LocalLanguage.PressA, (MainGfxDevice.Viewport.Width / 2), MainGfxDevice.Viewport.Height - (SystemVars.g_VertClipArea + 75), Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                            }
                        }
                        else
                        {
                            // The remaining case is a LIVE loss. Lost cards are listed once the
                            // peer's list has arrived, or straight away under All and Direct,
                            // where the loser works out its own losses.
                            HS_Text.AddText(LocalLanguage.PlayerLostGame, (MainGfxDevice.Viewport.Width / 2), 120, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                            if (NetworkHandler.LostCardsReceived || Rules.GameRule_TradeAll || Rules.GameRule_TradeDirect)
                            {
                                HS_Text.AddText(LocalLanguage.PlayerLostCards, (MainGfxDevice.Viewport.Width / 2), 165, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                                for (indx = 0; indx < CardStrings.Count; indx++)
                                {
                                    HS_Text.AddText(CardStrings[indx], (MainGfxDevice.Viewport.Width / 2), (190 + (indx * 25)), Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                                }
                            }
                            else
                            {
                                HS_Text.AddText("Wait a moment please...", (MainGfxDevice.Viewport.Width / 2), 165, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                            }
                        }
                        if (!SystemVars.g_UseBigFonts)
                        {
                            if (SystemVars.g_UseSimpleFonts)
                                HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                            else
                                HS_Text.SetTextFont(HS_Text.MenuMainFont);
                        }
                        else if (SystemVars.g_UseSimpleFonts)
                            HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                        else
                            HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
                        // The name and score header is drawn in every end-game view: player 1's
                        // tag on the left, and on the right the AI name, the second profile's tag
                        // or the guest label, depending on mode.
                        HS_Text.AddText(SystemVars.g_PlayerOneProfile.GetGamerTag(), 300, SystemVars.g_VertClipArea + 1, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);

                        if (GameMode == GAME_MODES.VERSUS_AI)
                            HS_Text.AddText(AiHandler.GetAiName(), (MainGfxDevice.Viewport.Width - 300), SystemVars.g_VertClipArea + 1, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                        else if (GameMode == GAME_MODES.HOTSEAT_2 || GameMode == GAME_MODES.LIVE)
                            HS_Text.AddText(SystemVars.g_PlayerTwoProfile.GetGamerTag(), (MainGfxDevice.Viewport.Width - 300), SystemVars.g_VertClipArea + 1, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                        else
                            HS_Text.AddText(LocalLanguage.PlayerGuest, (MainGfxDevice.Viewport.Width - 300), SystemVars.g_VertClipArea + 1, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);

                        HS_Text.SetTextFont(HS_Text.ScoreBigFont);

                        // Scores are offset from the horizontal and vertical clip margins: 148
                        // pixels in from each side and 40 below the top margin, left-aligned for
                        // player 1 and right-aligned for player 2.
                        HS_Text.AddText(Player1Score.ToString(), SystemVars.g_HorClipArea + 148, SystemVars.g_VertClipArea + 40, Color.White, HS_Text.TEXT_ALIGN.ALIGN_LEFT);
                        HS_Text.AddText(Player2Score.ToString(), (MainGfxDevice.Viewport.Width - (SystemVars.g_HorClipArea + 148)), SystemVars.g_VertClipArea + 40, Color.White, HS_Text.TEXT_ALIGN.ALIGN_RIGHT);

                        HS_Text.RenderText();
                    }

                    break;
                case CARD_GAME_STATES.IN_GAME:
                    BackgroundHandler.Draw();
                    RestoreRenderState();
                    Draw3dGameObjects();
                    // Element icons are spun, drawn and hidden under occupied cells only when the
                    // Elemental rule is on.
                    if (Rules.GameRule_Elemental)
                    {
                        UpdateElements();
                        DrawElements();
                        DrawElementalInfo();
                    }
                    SystemVars.g_ParticleSystem.DrawParticles();
                    DrawAttackModifiers();

                    // disableCursor goes to the GUI. It becomes true only when the info window is
                    // shown to a local player (player 1's turn, or either hotseat mode) and the
                    // cursor is in a hand, or is on a cell that holds a card or an element.
                    bool disableCursor = false;
                    if (DrawInfoWindow)
                    {
                        if (WhosTurn == 1 || GameMode == GAME_MODES.HOTSEAT || GameMode == GAME_MODES.HOTSEAT_2)
                        {
                            if (nCursorMode == CURSOR_MODES.PLAYER_ONE_HAND || nCursorMode == CURSOR_MODES.PLAYER_TWO_HAND)
                            {
                                disableCursor = true;
                            }
                            else if (GameBoard[nCursorBoardX, nCursorBoardY].Owner > 0 || GameBoard[nCursorBoardX, nCursorBoardY].CellElement != CARD_ELEMENTS.NONE)
                            {
                                disableCursor = true;
                            }
                        }
                    }
                    GuiHandler.DrawGuiSprites(disableCursor, InfoBoxTop);

                    if (!SystemVars.g_UseBigFonts)
                    {
                        if (SystemVars.g_UseSimpleFonts)
                            HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                        else
                            HS_Text.SetTextFont(HS_Text.MenuMainFont);
                    }
                    else if (SystemVars.g_UseSimpleFonts)
                        HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                    else
                        HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
                    HS_Text.AddText(SystemVars.g_PlayerOneProfile.GetGamerTag(), 300, SystemVars.g_VertClipArea + 1, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                    if (GameMode == GAME_MODES.VERSUS_AI)
                        HS_Text.AddText(AiHandler.GetAiName(), (MainGfxDevice.Viewport.Width - 300), SystemVars.g_VertClipArea + 1, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                    else if (GameMode == GAME_MODES.HOTSEAT)
                        HS_Text.AddText(LocalLanguage.PlayerGuest, (MainGfxDevice.Viewport.Width - 300), SystemVars.g_VertClipArea + 1, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                    else
                        HS_Text.AddText(SystemVars.g_PlayerTwoProfile.GetGamerTag(), (MainGfxDevice.Viewport.Width - 300), SystemVars.g_VertClipArea + 1, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);

                    HS_Text.SetTextFont(HS_Text.ScoreBigFont);

                    HS_Text.AddText(Player1Score.ToString(), SystemVars.g_HorClipArea + 148, SystemVars.g_VertClipArea + 40, Color.White, HS_Text.TEXT_ALIGN.ALIGN_LEFT);
                    HS_Text.AddText(Player2Score.ToString(), (MainGfxDevice.Viewport.Width - (SystemVars.g_HorClipArea + 148)), SystemVars.g_VertClipArea+40, Color.White, HS_Text.TEXT_ALIGN.ALIGN_RIGHT);


                    if (!SystemVars.g_UseBigFonts)
                    {
                        if (SystemVars.g_UseSimpleFonts)
                            HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                        else
                            HS_Text.SetTextFont(HS_Text.MenuMainFont);
                    }
                    else if (SystemVars.g_UseSimpleFonts)
                        HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                    else
                        HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
                    // TempCardData is the card the info box describes: the hovered hand card of
                    // the player whose turn it is, or the card on the hovered cell looked up in
                    // its original owner's deck. It stays null on an empty cell.
                    GameCard TempCardData = null;
                    // The edge values shown include the hovered cell's modifier. For example, a
                    // card with N 5, E 3, S 7, W 2 on a cell with modifier -1 shows N: 4 E: 2 S: 6
                    // W: 1.
                    int AttackMod = this.GetAttackModifier(nCursorBoardX, nCursorBoardY);
                    if (nCursorMode == CURSOR_MODES.PLAYER_ONE_HAND || nCursorMode == CURSOR_MODES.PLAYER_TWO_HAND)
                    {
                        if (WhosTurn == 1)
                        {
                            TempCardData = PlayerOneDeck[nCursorCard];
                        }
                        else
                        {
                            TempCardData = PlayerTwoDeck[nCursorCard];
                        }
                    }
                    else if (GameBoard[nCursorBoardX, nCursorBoardY].Owner > 0)
                    {
                        if (GameBoard[nCursorBoardX, nCursorBoardY].OriginalOwner == 1)
                        {
                            TempCardData = PlayerOneDeck[GameBoard[nCursorBoardX, nCursorBoardY].CardID];
                        }
                        else
                        {
                            TempCardData = PlayerTwoDeck[GameBoard[nCursorBoardX, nCursorBoardY].CardID];
                        }
                    }
                    // The info box shows only on a local player's turn, so it is hidden during an
                    // AI or peer turn.
                    if (DrawInfoWindow)
                    {
                        if (WhosTurn == 1 || GameMode == GAME_MODES.HOTSEAT || GameMode == GAME_MODES.HOTSEAT_2)
                        {
                            int infoheight = 0;

                            // At the top, the text starts 15 pixels below the vertical clip
                            // margin. At the bottom, the box's own height is subtracted from the
                            // clipped screen height.
                            if (InfoBoxTop)
                                infoheight = SystemVars.g_VertClipArea + 15;
                            else
                                infoheight = MainGfxDevice.Viewport.Height - SystemVars.g_VertClipArea - GameGuiInfoBox.Height;

                            if (TempCardData != null)
                            {
                                String message = TempCardData.CardName + "\nElement: " + TempCardData.CardElement.ToString();
                                message += "\nN: " + (AttackMod + TempCardData.NorthValue) + " E: " + (AttackMod + TempCardData.EastValue)
                                + " S: " + (AttackMod + TempCardData.SouthValue) + " W: " + (AttackMod + TempCardData.WestValue);
                                HS_Text.AddText(message, (MainGfxDevice.Viewport.Width / 2), infoheight + 28, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                            }
                            else if (GameBoard[nCursorBoardX, nCursorBoardY].CellElement != CARD_ELEMENTS.NONE)
                            {
                                String message = "Board Element: " + this.GameBoard[nCursorBoardX, nCursorBoardY].CellElement.ToString();
                                HS_Text.AddText(message, (MainGfxDevice.Viewport.Width / 2), infoheight + 58, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                            }
                        }
                    }
                    // The bonus banner goes on the opposite side from the info box: at y 125 when
                    // the box is at the bottom, and 30 pixels above the bottom margin when the box
                    // is at the top.
                    if (BonusMessage.Length > 1)
                    {
                        if (!SystemVars.g_UseBigFonts)
                        {
                            if (SystemVars.g_UseSimpleFonts)
                                HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                            else
                                HS_Text.SetTextFont(HS_Text.MenuMainFont);
                        }
                        else if (SystemVars.g_UseSimpleFonts)
                            HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                        else
                            HS_Text.SetTextFont(HS_Text.MenuMainFontBig);

                        if (!InfoBoxTop)
                            HS_Text.AddText(BonusMessage, (MainGfxDevice.Viewport.Width / 2), 125, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                        else
                            HS_Text.AddText(BonusMessage, (MainGfxDevice.Viewport.Width / 2), (MainGfxDevice.Viewport.Height - (SystemVars.g_VertClipArea + 30)), Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                    }

                    CommentryHandler.DrawMessages();
                    HS_Text.RenderText();

                    // The pause dialog is drawn after the text so it sits over the board.
                    if (GamePaused)
                    {
                        Gui.DuoMessageBox(SystemVars.g_MainDevice.GraphicsDevice.Viewport.Width / 2, 250, SystemVars.g_DialogText, Gui.GUI_ALIGN.GA_CENTER);
                    }
                    RestoreRenderState();

                    break;

                // Card picking draws only the background and the picker screen.
                case CARD_GAME_STATES.PICK_CARDS:

                    BackgroundHandler.Draw();

                    PlayerCardPicker.DrawPickCardsScreen();

                    break;

                case CARD_GAME_STATES.WAITING_FOR_PLAYERS:
                    // Hotseat modes draw the picker again for player 2. LIVE draws a lobby panel
                    // with a host or guest title, the active trade rule and all eight match rules,
                    // with rules that are off drawn in grey.
                    if (GameMode == GAME_MODES.HOTSEAT || GameMode == GAME_MODES.HOTSEAT_2)
                    {
                        PlayerCardPicker.DrawPickCardsScreen();
                    }
                    if (GameMode == GAME_MODES.LIVE)
                    {
                        // xMove lifts the rule rows by 106 pixels and xOffset moves them 50 pixels
                        // right, so the trade rule line lands at (672, 212).
                        int xMove = 106;
                        int xOffset = 50;
                        GameSpriteBatch.Begin();
                        GameSpriteBatch.Draw(GenericScreen, new Rectangle(128, 72, GenericScreen.Width, GenericScreen.Height), Color.White);
                        GameSpriteBatch.Draw(ButtonB, new Rectangle(320, 540, ButtonB.Width, ButtonB.Height), Color.White);
                        GameSpriteBatch.End();
                        HS_Text.SetTextFont(HS_Text.MenuHeaderFont);
                        if (SystemVars.g_NetworkMode == NETWORK_TYPES.HOST)
                            HS_Text.AddText("Network Host", 302, 140, Color.White, true);
                        else
                            HS_Text.AddText("Network Game", 302, 140, Color.White, true);
                        if (!SystemVars.g_UseBigFonts)
                        {
                            if (SystemVars.g_UseSimpleFonts)
                                HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                            else
                                HS_Text.SetTextFont(HS_Text.MenuMainFont);
                        }
                        else if (SystemVars.g_UseSimpleFonts)
                            HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                        else
                            HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
                        HS_Text.AddText(LocalLanguage.NetworkOptionBack, 350, 540, Color.White, true);
                        HS_Text.AddText(LocalLanguage.NetworkGameTradeRules, 622 + xOffset, 318 - xMove, Color.White);
                        if (Rules.GameRule_TradeAll)
                            HS_Text.AddText("All", 775 + xOffset, 318 - xMove, Color.White);
                        if (Rules.GameRule_TradeDifference)
                            HS_Text.AddText("Difference", 775 + xOffset, 318 - xMove, Color.White);
                        if (Rules.GameRule_TradeDirect)
                            HS_Text.AddText("Direct", 775 + xOffset, 318 - xMove, Color.White);
                        if (Rules.GameRule_TradeNone)
                            HS_Text.AddText("None", 775 + xOffset, 318 - xMove, Color.White);
                        if (Rules.GameRule_TradeOne)
                            HS_Text.AddText("One", 775 + xOffset, 318 - xMove, Color.White);
                        if (Rules.GameRule_TradeRandom)
                            HS_Text.AddText("Random", 775 + xOffset, 318 - xMove, Color.White);
                        HS_Text.AddText(LocalLanguage.NetworkActiveGameRules, 622 + xOffset, 360 - xMove, Color.White);
                        if (Rules.GameRule_Brothers)
                            HS_Text.AddText("¤ Brothers", 622 + xOffset, 382 - xMove, Color.White);
                        else
                            HS_Text.AddText("¤ Brothers", 622 + xOffset, 382 - xMove, Color.Gray);
                        if (Rules.GameRule_Bully)
                            HS_Text.AddText("¤ Bully", 622 + xOffset, 404 - xMove, Color.White);
                        else
                            HS_Text.AddText("¤ Bully", 622 + xOffset, 404 - xMove, Color.Gray);
                        if (Rules.GameRule_Combo)
                            HS_Text.AddText("¤ Combo", 622 + xOffset, 426 - xMove, Color.White);
                        else
                            HS_Text.AddText("¤ Combo", 622 + xOffset, 426 - xMove, Color.Gray);
                        if (Rules.GameRule_Elemental)
                            HS_Text.AddText("¤ Elemental", 622 + xOffset, 448 - xMove, Color.White);
                        else
                            HS_Text.AddText("¤ Elemental", 622 + xOffset, 448 - xMove, Color.Gray);
                        if (Rules.GameRule_Lucky12)
                            HS_Text.AddText("¤ Lucky 12", 752 + xOffset, 382 - xMove, Color.White);
                        else
                            HS_Text.AddText("¤ Lucky 12", 752 + xOffset, 382 - xMove, Color.Gray);
                        if (Rules.GameRule_Open)
                            HS_Text.AddText("¤ Open", 752 + xOffset, 404 - xMove, Color.White);
                        else
                            HS_Text.AddText("¤ Open", 752 + xOffset, 404 - xMove, Color.Gray);
                        if (Rules.GameRule_Plus)
                            HS_Text.AddText("¤ Plus", 752 + xOffset, 426 - xMove, Color.White);
                        else
                            HS_Text.AddText("¤ Plus", 752 + xOffset, 426 - xMove, Color.Gray);
                        if (Rules.GameRule_Same)
                            HS_Text.AddText("¤ Same", 752 + xOffset, 448 - xMove, Color.White);
                        else
                            HS_Text.AddText("¤ Same", 752 + xOffset, 448 - xMove, Color.Gray);

                        HS_Text.AddText(SystemVars.g_PlayerOneProfile.GetGamerTag() + "'s Game", 312, 212, Color.White, HS_Text.TEXT_ALIGN.ALIGN_LEFT);

                        // Status line: first waiting for a player to join, then waiting for that
                        // player's cards. Nothing is shown once both have happened.
                        if (NetworkHandler.Player2Present == false)
                        {
                            HS_Text.AddText("Waiting for a player to join.", 312, 488, Color.White, HS_Text.TEXT_ALIGN.ALIGN_LEFT);
                        }
                        else if (NetworkHandler.Player2GotCards == false)
                        {
                            HS_Text.AddText(NetworkHandler.Player2Name + " joined!  Waiting for card selection.", 312, 488, Color.White, HS_Text.TEXT_ALIGN.ALIGN_LEFT);
                        }

                        HS_Text.RenderText();
                    }

                    break;
            }
        }

        #endregion

        #region Card & Game Stuff
        /// <summary>
        /// Returns the first index still in hand for the player whose turn it is. PlaceCard calls
        /// it after flipping WhosTurn, so it picks the next player's card. It returns 0 only when
        /// that hand is empty, which first happens once all twelve cells are filled.
        /// </summary>
        public int GetFreeCardID()
        {
            for (int loop = 0; loop < 6; loop++)
            {
                if (WhosTurn == 1)
                {
                    if (PlayerOneDeck[loop].InHand == true)
                    {
                        return loop;
                    }
                }
                else
                {
                    if (PlayerTwoDeck[loop].InHand == true)
                    {
                        return loop;
                    }
                }

            }

            return 0;
        }
        #endregion

        /// <summary>
        /// Returns to the menu, leaving the network session in LIVE mode (so the peer is told), and
        /// saves profiles unless saving is suppressed. The second profile
        /// is saved only in HOTSEAT_2. The others are a guest, the AI or a temporary network
        /// profile.
        /// </summary>
        private void QuitGame()
        {
            CurrentState = CARD_GAME_STATES.NOT_READY;
            SystemVars.g_EngineState = GAME_STATE.STATE_MENU;
            if (GameMode == GAME_MODES.LIVE && NetworkHandler != null)
                NetworkHandler.QuitGame();

            if (GameplayAudioBGM != null)
                GameplayAudioBGM.Stop(AudioStopOptions.AsAuthored);

            // DoNotSaveOnTerminate is set when a profile has been lost, so no save is attempted
            // for a signed-out profile.
            if (!DoNotSaveOnTerminate)
            {
                if (SystemVars.g_PlayerOneProfile != null)
                    SystemVars.g_PlayerOneProfile.SaveProfile(SystemVars.g_PlayerOneProfile.GetGamerTag(), SystemVars.g_StorageDevice);

                if (SystemVars.g_PlayerTwoProfile != null)
                {
                    if (GameMode != GAME_MODES.LIVE && GameMode != GAME_MODES.HOTSEAT && GameMode != GAME_MODES.VERSUS_AI)
                        SystemVars.g_PlayerTwoProfile.SaveProfile(SystemVars.g_PlayerTwoProfile.GetGamerTag(), SystemVars.g_StorageDevice2);
                }
            }
        }

        /// <summary>
        /// Moves to the rematch prompt; every end-game handler leaves through here.
        /// </summary>
        private void EndGame()
        {
            CurrentState = CARD_GAME_STATES.REMATCH;
        }

        /// <summary>
        /// End-of-match handling for both hotseat modes, one step per call. HOTSEAT goes straight
        /// to the rematch prompt with no card exchange. HOTSEAT_2 runs the prize dialog under One
        /// or Difference, or applies All, Direct, Random or None once, guarded by CanEndGame, and
        /// then waits for button one.
        /// </summary>
        public void ProcessLocalEndGame()
        {
            INPUT_ACTIONS InputAction = INPUT_ACTIONS.ACTION_NULL;
            INPUT_ACTIONS InputAction2 = INPUT_ACTIONS.ACTION_NULL;
            // HOTSEAT skips all trading and the card list and goes straight to the rematch prompt.
            if (GameMode == GAME_MODES.HOTSEAT)
            {
                EndGame();
                return;
            }

            // Number of prize picks: one under One, or the score gap capped at six under
            // Difference. For example, 8 to 4 gives 4 picks and 10 to 2 gives 6.
            if (Rules.GameRule_TradeOne)
                ChooseWinningsDialog.TotalChoices = 1;
            else if (Rules.GameRule_TradeDifference)
            {
                if (Player1Score > Player2Score)
                    ChooseWinningsDialog.TotalChoices = Player1Score - Player2Score;
                else
                    ChooseWinningsDialog.TotalChoices = Player2Score - Player1Score;

                if (ChooseWinningsDialog.TotalChoices > 6)
                    ChooseWinningsDialog.TotalChoices = 6;
            }

            if (Rules.GameRule_TradeOne || Rules.GameRule_TradeDifference)
            {
                if (Player1Score != Player2Score)
                {
                    // Process returns a card name when a pick is made and null otherwise. Each
                    // pick moves one card from the loser's profile to the winner's, and the screen
                    // ends once ChoicesMade reaches TotalChoices.
                    String CardPicked = ChooseWinningsDialog.Process();
                    if (CardPicked != null)
                    {
                        if (Player1Score > Player2Score)
                        {
                            SystemVars.g_PlayerOneProfile.StorePlayerCard(CardHandler.GetCardByName(CardPicked));
                            SystemVars.g_PlayerTwoProfile.RemovePlayerCard(CardPicked);
                        }
                        else
                        {
                            SystemVars.g_PlayerOneProfile.RemovePlayerCard(CardPicked);
                            if (SystemVars.g_PlayerTwoProfile != null)
                                SystemVars.g_PlayerTwoProfile.StorePlayerCard(CardHandler.GetCardByName(CardPicked));
                        }
                        if (ChooseWinningsDialog.ChoicesMade == ChooseWinningsDialog.TotalChoices)
                            EndGame();
                    }
                }
            }

            // Both players' pads are read, so either player can move the camera or continue.
            InputAction = PlayerOneInput.GetInput(SystemVars.g_PlayerOneIndex);
            if (GameMode == GAME_MODES.HOTSEAT)
                InputAction2 = InputAction;
            else
                InputAction2 = PlayerOneInput.GetInput(SystemVars.g_PlayerTwoIndex);

            if (InputAction == INPUT_ACTIONS.ACTION_BUTTON_SHOULDER || InputAction2 == INPUT_ACTIONS.ACTION_BUTTON_SHOULDER)
            {
                DoCamera();
                CameraFocusBoard = true;
            }
            else
            {
                CameraFocusBoard = false;
            }


            // Once the trade has been applied, button one from either player ends this screen.
            if (CanEndGame)
            {
                if (InputAction == INPUT_ACTIONS.ACTION_BUTTON_ONE || InputAction2 == INPUT_ACTIONS.ACTION_BUTTON_ONE)
                {
                    this.EndGame();
                    this.CanEndGame = false;
                    return;
                }
            }

            if (Player1Score > Player2Score)
            {
                // Each trade rule runs only while CanEndGame is false and then sets it, so the
                // cards move exactly once even though this method runs every update.
                if (Rules.GameRule_TradeAll && CanEndGame == false)
                {
                    for (int loop = 0; loop < PlayerTwoDeck.Length; loop++)
                    {
                        SystemVars.g_PlayerOneProfile.StorePlayerCard(CardHandler.GetCardByName(PlayerTwoDeck[loop].CardName));
                        SystemVars.g_PlayerTwoProfile.RemovePlayerCard(PlayerTwoDeck[loop].CardName);
                        CardStrings.Add(PlayerTwoDeck[loop].CardName);
                        CanEndGame = true;
                    }
                }
                if (Rules.GameRule_TradeDirect && CanEndGame == false)
                {
                    for (int x = 0; x < BOARD_WIDTH; x++)
                    {
                        for (int y = 0; y < BOARD_HEIGHT; y++)
                        {
                            if (GameBoard[x, y].OriginalOwner == 2)
                            {
                                SystemVars.g_PlayerOneProfile.StorePlayerCard(CardHandler.GetCardByName(PlayerTwoDeck[GameBoard[x, y].CardID].CardName));
                                SystemVars.g_PlayerTwoProfile.RemovePlayerCard(PlayerTwoDeck[GameBoard[x, y].CardID].CardName);
                                CardStrings.Add(PlayerTwoDeck[GameBoard[x, y].CardID].CardName);
                            }
                        }
                    }
                    CanEndGame = true;
                }
                // Random takes one of the loser's six cards; Next(0, 6) yields an index from 0 to
                // 5.
                if (Rules.GameRule_TradeRandom && CanEndGame == false)
                {
                    String CardPicked = PlayerTwoDeck[SystemVars.g_RandomGenerator.Next(0, 6)].CardName;
                    SystemVars.g_PlayerOneProfile.StorePlayerCard(CardHandler.GetCardByName(CardPicked));
                    SystemVars.g_PlayerTwoProfile.RemovePlayerCard(CardPicked);
                    CardStrings.Add(CardPicked);
                    CanEndGame = true;
                }
                if (Rules.GameRule_TradeNone)
                {
                    this.CanEndGame = true;
                }
            }
            else if (Player1Score == Player2Score)
            {
                // A draw needs button one from player 1 on two updates. The first press, seen
                // here, sets CanEndGame and returns; the next is caught by the CanEndGame test
                // above.
                if (InputAction == INPUT_ACTIONS.ACTION_BUTTON_ONE)
                {
                    this.CanEndGame = true;
                    return;
                }
            }
            else
            {

                // Player 2 won. Each lost card is removed from player 1's profile, stored in the
                // second profile in HOTSEAT_2 and listed in CardStrings.
                if (Rules.GameRule_TradeAll && CanEndGame == false)
                {
                    for (int loop = 0; loop < PlayerTwoDeck.Length; loop++)
                    {
                        SystemVars.g_PlayerOneProfile.RemovePlayerCard(PlayerOneDeck[loop].CardName);
                        if (GameMode == GAME_MODES.HOTSEAT_2)
                            SystemVars.g_PlayerTwoProfile.StorePlayerCard(CardHandler.GetCardByName(PlayerOneDeck[loop].CardName));

                        CardStrings.Add(PlayerOneDeck[loop].CardName);
                        CanEndGame = true;
                    }
                }
                if (Rules.GameRule_TradeDirect && CanEndGame == false)
                {
                    for (int x = 0; x < BOARD_WIDTH; x++)
                    {
                        for (int y = 0; y < BOARD_HEIGHT; y++)
                        {
                            if (GameBoard[x, y].OriginalOwner == 1)
                            {
                                SystemVars.g_PlayerOneProfile.RemovePlayerCard(PlayerOneDeck[GameBoard[x, y].CardID].CardName);

                                if (GameMode == GAME_MODES.HOTSEAT_2)
                                    SystemVars.g_PlayerTwoProfile.StorePlayerCard(CardHandler.GetCardByName(PlayerOneDeck[GameBoard[x, y].CardID].CardName));

                                CardStrings.Add(PlayerOneDeck[GameBoard[x, y].CardID].CardName);
                            }
                        }
                    }
                    CanEndGame = true;
                }
                if (Rules.GameRule_TradeRandom && CanEndGame == false)
                {
                    String CardPicked = PlayerOneDeck[SystemVars.g_RandomGenerator.Next(0, 6)].CardName;
                    SystemVars.g_PlayerOneProfile.RemovePlayerCard(CardPicked);
                    if (GameMode == GAME_MODES.HOTSEAT_2)
                        SystemVars.g_PlayerTwoProfile.StorePlayerCard(CardHandler.GetCardByName(CardPicked));

                    CardStrings.Add(CardPicked);
                    CanEndGame = true;
                }
                if (Rules.GameRule_TradeNone)
                {
                    this.CanEndGame = true;
                }
            }
        }

        /// <summary>
        /// End-of-match handling against the AI, one step per call. A player 1 win only adds cards
        /// to player 1's profile, since the AI has no profile. A loss under One or Difference lets
        /// the AI take random distinct cards from player 1's deck; other trade rules remove cards
        /// as the hotseat handler does. Button one continues once the trade is settled, and the
        /// shoulder button switches to the board view.
        /// </summary>
        public void ProcessVersusAiEndGame()
        {
            INPUT_ACTIONS InputAction = INPUT_ACTIONS.ACTION_NULL;
            if (Player1Score > Player2Score)
            {
                if (Rules.GameRule_TradeOne)
                    ChooseWinningsDialog.TotalChoices = 1;
                else if (Rules.GameRule_TradeDifference)
                {
                    ChooseWinningsDialog.TotalChoices = Player1Score - Player2Score;
                    if (ChooseWinningsDialog.TotalChoices > 6)
                        ChooseWinningsDialog.TotalChoices = 6;
                }

                if (Rules.GameRule_TradeOne || Rules.GameRule_TradeDifference)
                {
                    String CardPicked = ChooseWinningsDialog.Process();
                    if (CardPicked != null)
                    {
                        SystemVars.g_PlayerOneProfile.StorePlayerCard(CardHandler.GetCardByName(CardPicked));
                        if (ChooseWinningsDialog.ChoicesMade == ChooseWinningsDialog.TotalChoices)
                        {
                            EndGame();
                            return;
                        }
                    }
                }

                InputAction = PlayerOneInput.GetInput(SystemVars.g_PlayerOneIndex);
                if (InputAction == INPUT_ACTIONS.ACTION_BUTTON_SHOULDER)
                {
                    DoCamera();
                    CameraFocusBoard = true;
                }
                else
                    CameraFocusBoard = false;

                if (Rules.GameRule_TradeAll && CanEndGame == false)
                {
                    
                    // Won cards are only stored; there is no AI profile to remove them from.
                    for (int loop = 0; loop < PlayerTwoDeck.Length; loop++)
                    {
                        SystemVars.g_PlayerOneProfile.StorePlayerCard(CardHandler.GetCardByName(PlayerTwoDeck[loop].CardName));
                        CardStrings.Add(PlayerTwoDeck[loop].CardName);
                        CanEndGame = true;
                    }
                }
                if (Rules.GameRule_TradeDirect && CanEndGame == false)
                {
                    for (int x = 0; x < BOARD_WIDTH; x++)
                    {
                        for (int y = 0; y < BOARD_HEIGHT; y++)
                        {
                            if (GameBoard[x, y].OriginalOwner == 2)
                            {
                                SystemVars.g_PlayerOneProfile.StorePlayerCard(CardHandler.GetCardByName(PlayerTwoDeck[GameBoard[x, y].CardID].CardName));
                                CardStrings.Add(PlayerTwoDeck[GameBoard[x, y].CardID].CardName);
                            }
                        }
                    }
                    CanEndGame = true;
                }
                if (Rules.GameRule_TradeRandom && CanEndGame == false)
                {
                    String CardPicked = PlayerTwoDeck[SystemVars.g_RandomGenerator.Next(0, 6)].CardName;
                    SystemVars.g_PlayerOneProfile.StorePlayerCard(CardHandler.GetCardByName(CardPicked));
                    CardStrings.Add(CardPicked);
                    CanEndGame = true;
                }
                if (Rules.GameRule_TradeNone)
                {
                    this.CanEndGame = true;
                }
            }
            else
            {
                InputAction = PlayerOneInput.GetInput(SystemVars.g_PlayerOneIndex);
                if (InputAction == INPUT_ACTIONS.ACTION_BUTTON_SHOULDER)
                {
                    DoCamera();
                    CameraFocusBoard = true;
                }
                else
                    CameraFocusBoard = false;

                if (Player1Score == Player2Score)
                {
                    if (InputAction == INPUT_ACTIONS.ACTION_BUTTON_ONE)
                    {
                        this.EndGame();
                        return;
                    }
                }
                else
                {

                    // The AI takes one card under One, or the score gap capped at six under
                    // Difference.
                    if (Rules.GameRule_TradeOne)
                        TotalAiChoices = 1;
                    else if (Rules.GameRule_TradeDifference)
                    {
                        TotalAiChoices = Player2Score - Player1Score;
                        if (TotalAiChoices > 6)
                            TotalAiChoices = 6;
                    }

                    if (Rules.GameRule_TradeOne || Rules.GameRule_TradeDifference)
                    {
                        int ChoiceIndex = 0;
                        // The AI chooses once. The indices go into AiCardChoiceLog, the cards are
                        // removed from player 1's profile, and AiFinishedChoice keeps this block
                        // from running again.
                        if (!AiFinishedChoice)
                        {
                            if (TotalAiChoices > 6)
                                TotalAiChoices = 6;
                            // Six picks take the whole deck in order; fewer picks are drawn at
                            // random, rejecting any index already in the log. The log starts as
                            // all -1, so unfilled slots never match 0 to 5, and since fewer than
                            // six distinct values are needed the loop always ends. For example, 2
                            // picks might draw 4, then 4 again (rejected), then 1.
                            if (TotalAiChoices == 6)
                            {
                                for (int indx = 0; indx < 6; indx++)
                                {
                                    AiCardChoiceLog[indx] = indx;
                                }
                            }
                            else
                            {
                                while (ChoiceIndex != TotalAiChoices)
                                {
                                    int CardID = SystemVars.g_RandomGenerator.Next(0, 6);
                                    Boolean NotYetChosen = true;
                                    for (int indx = 0; indx < TotalAiChoices; indx++)
                                    {
                                        if (AiCardChoiceLog[indx] == CardID)
                                        {
                                            NotYetChosen = false;
                                            break;
                                        }
                                    }
                                    if (NotYetChosen)
                                    {
                                        AiCardChoiceLog[ChoiceIndex] = CardID;
                                        ChoiceIndex++;
                                    }
                                }
                            }
                            for (int indx = 0; indx < TotalAiChoices; indx++)
                            {
                                SystemVars.g_PlayerOneProfile.RemovePlayerCard(PlayerOneDeck[AiCardChoiceLog[indx]].CardName);
                            }
                            AiFinishedChoice = true;
                            TotalAiChoices = 0;
                        }
                        if (InputAction == INPUT_ACTIONS.ACTION_BUTTON_SHOULDER)
                        {
                            DoCamera();
                            CameraFocusBoard = true;
                        }
                        else
                            CameraFocusBoard = false;

                        // Continuing needs both the AI's choice and button one; AiFinishedChoice
                        // is then cleared for the next match.
                        if (InputAction == INPUT_ACTIONS.ACTION_BUTTON_ONE && AiFinishedChoice)
                        {
                            EndGame();
                            AiFinishedChoice = false;
                            return;
                        }
                    }

                    if (Rules.GameRule_TradeAll && CanEndGame == false)
                    {
                        for (int loop = 0; loop < PlayerTwoDeck.Length; loop++)
                        {
                            SystemVars.g_PlayerOneProfile.RemovePlayerCard(PlayerOneDeck[loop].CardName);
                            CardStrings.Add(PlayerOneDeck[loop].CardName);
                            CanEndGame = true;
                        }
                    }
                    if (Rules.GameRule_TradeDirect && CanEndGame == false)
                    {
                        for (int x = 0; x < BOARD_WIDTH; x++)
                        {
                            for (int y = 0; y < BOARD_HEIGHT; y++)
                            {
                                if (GameBoard[x, y].OriginalOwner == 1)
                                {
                                    SystemVars.g_PlayerOneProfile.RemovePlayerCard(PlayerOneDeck[GameBoard[x, y].CardID].CardName);
                                    CardStrings.Add(PlayerOneDeck[GameBoard[x, y].CardID].CardName);
                                }
                            }
                        }
                        CanEndGame = true;
                    }
                    if (Rules.GameRule_TradeRandom && CanEndGame == false)
                    {
                        String CardPicked = PlayerOneDeck[SystemVars.g_RandomGenerator.Next(0, 6)].CardName;
                        SystemVars.g_PlayerOneProfile.RemovePlayerCard(CardPicked);
                        CardStrings.Add(CardPicked);
                        CanEndGame = true;
                    }
                    if (Rules.GameRule_TradeNone)
                    {
                        this.CanEndGame = true;
                    }
                }
            }

            // Shared camera and continue handling: button one moves on once CanEndGame has been
            // set by a trade rule.
            if (InputAction == INPUT_ACTIONS.ACTION_BUTTON_SHOULDER)
            {
                DoCamera();
                CameraFocusBoard = true;
            }
            else
                CameraFocusBoard = false;

            if (InputAction == INPUT_ACTIONS.ACTION_BUTTON_ONE)
            {
                if (this.CanEndGame)
                {
                    this.EndGame();
                    this.CanEndGame = false;
                }
            }

        }

        /// <summary>
        /// Live end-game handshake flags: this side has finished its trade, and the peer has too.
        /// The end screen uses them to choose between the prize dialog, a wait message and the
        /// continue prompt, and ResetGame clears both.
        /// </summary>
        public Boolean NetworkThisPlayerReadyToEnd = false;
        public Boolean NetworkOtherPlayerReadyToEnd = false;
        public Boolean NetworkGameEndBad = false;

        /// <summary>
        /// End-of-match handling for LIVE, one step per call. It waits for the session to reach its
        /// lobby state, with the host requesting END_GAME meanwhile. Each side then settles its own
        /// trade: the winner stores cards and, under One, Difference or Random, sends the names it
        /// took, while the loser removes its own cards, waiting for that list where needed. When
        /// both sides are ready, button one leaves for the rematch prompt.
        /// </summary>
        public void ProcessLiveEndGame()
        {
            this.NetworkHandler.UpdateNetworkSession();
            if (!this.NetworkHandler.IsSessionLobby())
            {
                if (SystemVars.g_NetworkMode == NETWORK_TYPES.HOST)
                    this.NetworkHandler.SetGameMode(NETWORK_GAME_STATES.END_GAME);
                return;
            }

            // ReadyToEnd is set once this side's trade is done. From then on, only the handshake
            // and continue input are handled.
            if (ReadyToEnd)
            {
                INPUT_ACTIONS InputAction = INPUT_ACTIONS.ACTION_NULL;
                InputAction = PlayerOneInput.GetInput(SystemVars.g_PlayerOneIndex);
                if (InputAction == INPUT_ACTIONS.ACTION_BUTTON_SHOULDER)
                {
                    DoCamera();
                    CameraFocusBoard = true;
                }
                else
                    CameraFocusBoard = false;

                this.NetworkThisPlayerReadyToEnd = true;
                // Under None nothing is exchanged, so the rematch prompt follows without waiting
                // for the peer.
                if (this.Rules.GameRule_TradeNone)
                {
                    this.EndGame();
                    return;
                }

                if (this.NetworkHandler.AllPlayersReady() || this.NetworkHandler.GameEnded)
                {
                    this.NetworkOtherPlayerReadyToEnd = true;
                    if (InputAction == INPUT_ACTIONS.ACTION_BUTTON_ONE)
                    {
                        // The temporary profile made for the peer is dropped before leaving.
                        if (SystemVars.g_PlayerTwoProfile != null)
                            SystemVars.g_PlayerTwoProfile = null;
                        this.EndGame();
                        return;
                    }
                }
                
            }
            else
            {
                if (Player1Score > Player2Score)
                {
                    if (Rules.GameRule_TradeOne)
                        ChooseWinningsDialog.TotalChoices = 1;
                    else if (Rules.GameRule_TradeDifference)
                    {
                        ChooseWinningsDialog.TotalChoices = Player1Score - Player2Score;
                        if (ChooseWinningsDialog.TotalChoices > 6)
                            ChooseWinningsDialog.TotalChoices = 6;
                    }

                    if (Rules.GameRule_TradeOne || Rules.GameRule_TradeDifference)
                    {
                        String CardPicked = ChooseWinningsDialog.Process();
                        if (CardPicked != null)
                        {
                            SystemVars.g_PlayerOneProfile.StorePlayerCard(CardHandler.GetCardByName(CardPicked));
                            // Each chosen name is logged in LiveChoiceLog, which has six slots.
                            // When the picks are complete, the count and names are sent to the
                            // loser and this side reports ready.
                            this.LiveChoiceLog[this.TotalLiveChoices] = CardPicked;
                            this.TotalLiveChoices++;
                            if (ChooseWinningsDialog.ChoicesMade == ChooseWinningsDialog.TotalChoices)
                            {
                                this.NetworkHandler.ResetThankyou();
                                this.NetworkHandler.SendStolenCardInfo(this.TotalLiveChoices, this.LiveChoiceLog);
                                ReadyToEnd = true;
                                this.NetworkHandler.SetPlayerReady(true);
                            }
                        }
                    }

                    if (Rules.GameRule_TradeAll)
                    {
                        for (int loop = 0; loop < PlayerTwoDeck.Length; loop++)
                        {
                            SystemVars.g_PlayerOneProfile.StorePlayerCard(CardHandler.GetCardByName(PlayerTwoDeck[loop].CardName));
                            this.NetworkHandler.SetPlayerReady(true);
                            ReadyToEnd = true;
                        }
                    }
                    if (Rules.GameRule_TradeDirect)
                    {
                        for (int x = 0; x < BOARD_WIDTH; x++)
                        {
                            for (int y = 0; y < BOARD_HEIGHT; y++)
                            {
                                if (GameBoard[x, y].OriginalOwner == 2)
                                {
                                    SystemVars.g_PlayerOneProfile.StorePlayerCard(CardHandler.GetCardByName(PlayerTwoDeck[GameBoard[x, y].CardID].CardName));
                                    this.NetworkHandler.SetPlayerReady(true);
                                    ReadyToEnd = true;
                                }
                            }
                        }
                    }

                    if (Rules.GameRule_TradeRandom)
                    {
                        // Random: the winner picks one of the loser's six cards and sends it as a
                        // list, so the loser removes the same card.
                        String CardPicked = PlayerTwoDeck[SystemVars.g_RandomGenerator.Next(0, 6)].CardName;
                        SystemVars.g_PlayerOneProfile.StorePlayerCard(CardHandler.GetCardByName(CardPicked));
                        this.LiveChoiceLog[this.TotalLiveChoices] = CardPicked;
                        this.TotalLiveChoices++;
                        this.NetworkHandler.SendStolenCardInfo(this.TotalLiveChoices, this.LiveChoiceLog);
                        this.NetworkHandler.SetPlayerReady(true);
                        ReadyToEnd = true;
                    }
                    if (Rules.GameRule_TradeNone)
                    {
                        this.NetworkHandler.SetPlayerReady(true);
                        ReadyToEnd = true;
                        return;
                    }
                }
                else if (Player1Score == Player2Score)
                {
                    // A draw trades nothing and marks this side ready at once.
                    this.NetworkHandler.SetPlayerReady(true);
                    ReadyToEnd = true;
                    return;
                }
                else
                {
                    // A loser under All or Direct works out its own losses from its deck and the
                    // board, so no message from the winner is needed.
                    if (Rules.GameRule_TradeAll)
                    {
                        for (int loop = 0; loop < PlayerOneDeck.Length; loop++)
                        {
                            SystemVars.g_PlayerOneProfile.RemovePlayerCard(PlayerOneDeck[loop].CardName);
                            CardStrings.Add(PlayerOneDeck[loop].CardName);
                        }
                        this.NetworkHandler.SetPlayerReady(true);
                        ReadyToEnd = true;
                    }

                    if (Rules.GameRule_TradeNone)
                    {
                        this.NetworkHandler.SetPlayerReady(true);
                        ReadyToEnd = true;
                    }

                    if (Rules.GameRule_TradeDirect)
                    {
                        for (int x = 0; x < BOARD_WIDTH; x++)
                        {
                            for (int y = 0; y < BOARD_HEIGHT; y++)
                            {
                                if (GameBoard[x, y].OriginalOwner == 1)
                                {
                                    SystemVars.g_PlayerOneProfile.RemovePlayerCard(PlayerOneDeck[GameBoard[x, y].CardID].CardName);
                                    CardStrings.Add(PlayerOneDeck[GameBoard[x, y].CardID].CardName);
                                }
                            }
                        }
                        this.NetworkHandler.SetPlayerReady(true);
                        ReadyToEnd = true;
                    }

                    // Under One, Difference and Random, the loser cannot know which cards were
                    // taken until the winner's list arrives. It returns on every update until
                    // LostCardsReceived, then removes and lists each named card.
                    if (Rules.GameRule_TradeOne || Rules.GameRule_TradeDifference || Rules.GameRule_TradeRandom)
                    {
                        if (!this.NetworkHandler.LostCardsReceived)
                            return;

                        for (int indx = 0; indx < this.NetworkHandler.TotalLostCards; indx++)
                        {
                            CardStrings.Add(this.NetworkHandler.LostCards[indx]);
                            SystemVars.g_PlayerOneProfile.RemovePlayerCard(this.NetworkHandler.LostCards[indx]);
                        }

                        this.NetworkHandler.SetPlayerReady(true);
                        ReadyToEnd = true;
                    }
                }
            }
        }
        #region Game Process
        /// <summary>
        /// Counts cells that hold a card; used to size the quit penalty when pausing.
        /// </summary>
        private int GetBoardCardCount()
        {
            int Count = 0;
            for (int x = 0; x < BOARD_WIDTH; x++)
            {
                for (int y = 0; y < BOARD_HEIGHT; y++)
                {
                    if (GameBoard[x, y].Owner > 0)
                        Count++;
                }
            }
            return Count;
        }
        /// <summary>
        /// Processes Game Stuff
        /// </summary>
        public void ProcessDuoGame()
        {

            // One update of the match. Before the state switch it updates particles, checks that
            // the needed profiles are still signed in, moves the background, moves the camera
            // unless a card is in flight, and handles network failure in LIVE. Most states finish
            // inside the switch; only IN_GAME goes on to pause handling, live sync, music, the
            // end-of-match check, input, placement and scoring.
            SystemVars.g_ParticleSystem.UpdateParticles();

            // If a required profile disappears, the match quits without saving and a blocking
            // dialog explains why.
            if (SystemVars.g_PlayerOneProfile == null)
            {
                SystemVars.g_BlockingDialogShow = true;
                SystemVars.g_DialogText = "Lost Profile 1!  Did you sign out?";
                DoNotSaveOnTerminate = true;
                QuitGame();
                return;
            }

            if (this.GameMode == GAME_MODES.HOTSEAT_2 && SystemVars.g_PlayerTwoProfile == null)
            {
                SystemVars.g_BlockingDialogShow = true;
                SystemVars.g_DialogText = "Lost Profile 2!  Did you sign out?";
                DoNotSaveOnTerminate = true;
                QuitGame();
                return;
            }

            // While a capture flash is pending, the background keeps its colour; otherwise it is
            // recomputed from the score each update.
            if (!DoFlash)
                BackgroundHandler.CalculateColour(Player1Score, Player2Score);
            BackgroundHandler.ScrollParalax(BackgroundSpeedX, BackgroundSpeedY);

            // The camera holds still while a card is flying to the board.
            if (!TurnWait)
            {
                DoCamera();
            }
            CARD_PICKER_RETURN_TYPES Result = CARD_PICKER_RETURN_TYPES.NULL;
            // In LIVE, a failed host or an ended session ends the match in every state. An ended
            // session also shows the last network message, clears the peer's temporary profile,
            // quits the network and runs a full reset.
            if (GameMode == GAME_MODES.LIVE)
            {
                if (NetworkHandler.HostFailed)
                {
                    this.QuitGame();
                    return;
                }

                if (NetworkHandler.GameEnded)
                {
                    SystemVars.g_DialogText = "Network Error:\n" + NetworkHandler.LastNetworkMessage;
                    SystemVars.g_BlockingDialogShow = true;
                    SystemVars.g_EngineState = GAME_STATE.STATE_MENU;
                    if (SystemVars.g_PlayerTwoProfile != null)
                        SystemVars.g_PlayerTwoProfile = null;
                    NetworkHandler.QuitGame();
                    ResetGame();
                    return;
                }
            }

            switch (CurrentState)
            {
                case CARD_GAME_STATES.REMATCH:
                    // The board keeps orbiting under the rematch prompt, and the cursor is hidden.
                    INPUT_ACTIONS InputAction = PlayerOneInput.GetInput(SystemVars.g_PlayerOneIndex);
                    this.CalculateCardPositions();
                    RotateCameraAroundCenter();
                    CursorModel.HideObject();
                    if (GameMode == GAME_MODES.LIVE)
                    {
                        NetworkHandler.UpdateNetworkSession();
                        if (NetworkHandler.GameEnded)
                        {
                            if (RequestedLiveRematch)
                            {
                                SystemVars.g_DialogText = "Other player left the game.";
                                SystemVars.g_BlockingDialogShow = true;
                            }
                            this.QuitGame();
                        }

                        // Button one sends one rematch request, and button two quits. After a
                        // request, the match restarts only when the peer also wants a rematch,
                        // reinitialising with the network preserved so the session and state
                        // survive ResetGame.
                        if (!RequestedLiveRematch)
                        {
                            if (InputAction == INPUT_ACTIONS.ACTION_BUTTON_ONE)
                            {
                                RequestedLiveRematch = true;
                                NetworkHandler.SendRematchRequest();
                            }
                            if (InputAction == INPUT_ACTIONS.ACTION_BUTTON_TWO)
                            {
                                QuitGame();
                            }
                        }
                        else if (NetworkHandler.PlayerWantsRematch)
                        {
                            NetworkHandler.ResetNetworkObjectPersistObj();
                            InitDuoGame(GameMode, Rules, CardHandler, GameCamera, MainContent, MainGfxDevice, true);
                        }
                    }
                    else
                    {
                        // Locally, yes returns to NOT_READY and no quits to the menu.
                        if (InputAction == INPUT_ACTIONS.ACTION_BUTTON_ONE)
                        {
                            CurrentState = CARD_GAME_STATES.NOT_READY;
                        }
                        if (InputAction == INPUT_ACTIONS.ACTION_BUTTON_TWO)
                        {
                            QuitGame();
                        }
                    }

                    return;

                case CARD_GAME_STATES.GAME_END:
                    // Cards stay positioned and the camera orbits while the end-game handler for
                    // the mode runs.
                    this.CalculateCardPositions();
                    RotateCameraAroundCenter();
                    CursorModel.HideObject();
                    if (GameMode == GAME_MODES.VERSUS_AI)
                    {
                        ProcessVersusAiEndGame();
                    }
                    if (GameMode == GAME_MODES.LIVE)
                    {
                        ProcessLiveEndGame();
                    }
                    if (GameMode == GAME_MODES.HOTSEAT_2 || GameMode == GAME_MODES.HOTSEAT)
                    {
                        ProcessLocalEndGame();
                    }
                    return;

                case CARD_GAME_STATES.PICK_CARDS:
                    if (GameMode == GAME_MODES.LIVE)
                        NetworkHandler.UpdateNetworkSession();
                    // Card picking. In LIVE the session is pumped while player 1 chooses.
                    Result = PlayerCardPicker.ProcessPickCardsScreen();
                    if (Result == CARD_PICKER_RETURN_TYPES.CHOOSE)
                    {
                        // Player 1's deck is built from the picked names. Each card gets its
                        // model, top texture and the shared back, then sits in a column at X -7.3,
                        // Y 6 - loop * 1.5 (6 down to -1.5) and Z loop * 0.04, so later cards
                        // stack slightly in front.
                        for (int loop = 0; loop < 6; loop++)
                        {
                            PlayerOneDeck[loop] = CardHandler.GetCardByName(this.PlayerCardPicker.ChosenCards.AvailiableCards[loop].CardName);
                            CardDeck.SetCardModel(ref PlayerOneDeck[loop].CardBaseModel, PlayerOneDeck[loop].CardModel);

                            // The top texture asset name is the card's texture file name with its
                            // last four characters removed. For example, "CardA.png" becomes
                            // "CardA", loaded from DATA_2D\\CARDS.
                            String TopTemp = PlayerOneDeck[loop].CardTexture.Substring(0, PlayerOneDeck[loop].CardTexture.Length - 4);
                            PlayerOneDeck[loop].CardTopTexture = MainContent.Load<Texture2D>("DATA_2D\\CARDS\\" + TopTemp);

                            PlayerOneDeck[loop].CardBaseModel.TextureObjectMesh("top", PlayerOneDeck[loop].CardTopTexture);
                            PlayerOneDeck[loop].CardBaseModel.TextureObjectMesh("bottom", CardBackTexture);
                            PlayerOneDeck[loop].CardBaseModel.PositionObject(-7.3f, 6 - (loop * 1.5f), loop * 0.04f);
                            PlayerOneDeck[loop].CardBaseModel.AttachCamera(GameCamera);
                            PlayerOneDeck[loop].CardBaseModel.Rotation.X = MathHelper.ToRadians(68.0f);
                            PlayerOneDeck[loop].CardBaseModel.Rotation.Y = MathHelper.ToRadians(45.0f);
                            PlayerOneDeck[loop].CardBaseModel.fScale = 1.0f;
                        }
                        // The hotseat modes reuse the picker for player 2 as slot 2. The other
                        // modes get player 2's deck in the next state.
                        if (GameMode == GAME_MODES.HOTSEAT_2)
                            PlayerCardPicker.Init(PlayerOneInput, GAME_MODES.HOTSEAT_2, CardHandler, 2, SystemVars.g_MaxCardLevel);
                        else if (GameMode == GAME_MODES.HOTSEAT)
                            PlayerCardPicker.Init(PlayerOneInput, GAME_MODES.HOTSEAT, CardHandler, 2, SystemVars.g_MaxCardLevel);

                        CurrentState = CARD_GAME_STATES.WAITING_FOR_PLAYERS;

                    }
                    if (Result == CARD_PICKER_RETURN_TYPES.CANCEL)
                    {
                        QuitGame();
                        return;
                    }
                    return;

                case CARD_GAME_STATES.WAITING_FOR_PLAYERS:
                    switch (GameMode)
                    {
                        case GAME_MODES.LIVE:
                            NetworkHandler.UpdateNetworkSession();
                            if (NetworkHandler.GameEnded || PlayerOneInput.GetInput(SystemVars.g_PlayerOneIndex) == INPUT_ACTIONS.ACTION_BUTTON_TWO)
                            {
                                QuitGame();
                                return;
                            }
                            // When the peer's six card names have arrived and this side is not yet
                            // ready, player 2's deck is built from them at X 14.3. The second
                            // profile slot is then replaced by a new network profile named after
                            // the peer, after saving any existing local profile there, and this
                            // side reports ready.
                            if (NetworkHandler.LocalPlayerReady == false && NetworkHandler.Player2GotCards == true)
                            {
                                for (int loop = 0; loop < 6; loop++)
                                {
                                    PlayerTwoDeck[loop] = CardHandler.GetCardByName(NetworkHandler.Player2Cards[loop]);
                                    CardDeck.SetCardModel(ref PlayerTwoDeck[loop].CardBaseModel, PlayerTwoDeck[loop].CardModel);

                                    String TopTemp = PlayerTwoDeck[loop].CardTexture.Substring(0, PlayerTwoDeck[loop].CardTexture.Length - 4);
                                    PlayerTwoDeck[loop].CardTopTexture = MainContent.Load<Texture2D>("DATA_2D\\CARDS\\" + TopTemp);

                                    PlayerTwoDeck[loop].CardBaseModel.TextureObjectMesh("top", PlayerTwoDeck[loop].CardTopTexture);
                                    PlayerTwoDeck[loop].CardBaseModel.TextureObjectMesh("bottom", CardBackTexture);
                                    PlayerTwoDeck[loop].CardBaseModel.AttachCamera(GameCamera);
                                    PlayerTwoDeck[loop].CardBaseModel.Rotation.X = MathHelper.ToRadians(112.0f);
                                    PlayerTwoDeck[loop].CardBaseModel.Rotation.Y = MathHelper.ToRadians(130.0f);
                                    PlayerTwoDeck[loop].CardBaseModel.fScale = 1.0f;
                                    PlayerTwoDeck[loop].CardBaseModel.PositionObject(14.3f, 6 - (loop * 1.5f), 0.0f);
                                }

                                if (SystemVars.g_PlayerTwoProfile != null && !SystemVars.g_PlayerTwoProfile.NetPlayer)
                                    SystemVars.g_PlayerTwoProfile.SaveProfile(SystemVars.g_PlayerTwoProfile.GetGamerTag(), SystemVars.g_StorageDevice2);

                                SystemVars.g_PlayerTwoProfile = new DuoProfile();
                                SystemVars.g_PlayerTwoProfile.NewProfile(NetworkHandler.Player2Name);
                                SystemVars.g_PlayerTwoProfile.FirstRun = false;
                                SystemVars.g_PlayerTwoProfile.NetPlayer = true;

                                NetworkHandler.SetPlayerReady(true);
                            }


                            // Until both sides are ready, this side keeps sending its own six card
                            // names each update while the peer is present.
                            if (NetworkHandler.AllPlayersReady() == false)
                            {
                                if (NetworkHandler.Player2Present == true)
                                {
                                    NetworkHandler.SendDeckInfo(PlayerOneDeck[0].CardName, PlayerOneDeck[1].CardName, PlayerOneDeck[2].CardName, PlayerOneDeck[3].CardName, PlayerOneDeck[4].CardName, PlayerOneDeck[5].CardName);
                                }

                            }
                            else
                            {

                                // Only the host starts the game. It switches the session to
                                // IN_GAME, sends the board elements, rolls the starting side
                                // (player 1 40 percent of the time) and sends that too; the client
                                // applies both in the in-game update.
                                if (SystemVars.g_NetworkMode == NETWORK_TYPES.HOST)
                                {
                                    NetworkHandler.SetGameMode(NETWORK_GAME_STATES.IN_GAME);
                                    NetworkHandler.SendElementalInfo(GameBoard);
                                    if (SystemVars.g_RandomGenerator.Next(0, 10) > 5)
                                    {
                                        WhosTurn = 1;
                                        CommentryHandler.AddMessage("Player 1 Starts!");
                                        this.nCursorMode = CURSOR_MODES.PLAYER_ONE_HAND;
                                    }
                                    else
                                    {
                                        WhosTurn = 2;
                                        CommentryHandler.AddMessage("Player 2 Starts!");
                                        this.nCursorMode = CURSOR_MODES.PLAYER_TWO_HAND;
                                    }
                                    NetworkHandler.SendWhoStarts(WhosTurn);
                                }

                                CurrentState = CARD_GAME_STATES.IN_GAME;
                                SystemVars.g_PlayerOneProfile.PlayerPlayedGame();
                                GameStartTime = (float)SystemVars.g_GlobalTime.TotalGameTime.TotalSeconds;
                            }
                            break;

                        case GAME_MODES.HOTSEAT:
                        case GAME_MODES.HOTSEAT_2:
                            // Player 2 picks on the same picker. Choosing builds player 2's deck
                            // at X 14.3 and starts play.
                            Result = PlayerCardPicker.ProcessPickCardsScreen();
                            if (Result == CARD_PICKER_RETURN_TYPES.CHOOSE)
                            {
                                for (int loop = 0; loop < 6; loop++)
                                {
                                    PlayerTwoDeck[loop] = CardHandler.GetCardByName(this.PlayerCardPicker.ChosenCards.AvailiableCards[loop].CardName);
                                    CardDeck.SetCardModel(ref PlayerTwoDeck[loop].CardBaseModel, PlayerTwoDeck[loop].CardModel);

                                    String TopTemp = PlayerTwoDeck[loop].CardTexture.Substring(0, PlayerTwoDeck[loop].CardTexture.Length - 4);
                                    PlayerTwoDeck[loop].CardTopTexture = MainContent.Load<Texture2D>("DATA_2D\\CARDS\\" + TopTemp);

                                    PlayerTwoDeck[loop].CardBaseModel.TextureObjectMesh("top", PlayerTwoDeck[loop].CardTopTexture);
                                    PlayerTwoDeck[loop].CardBaseModel.TextureObjectMesh("bottom", CardBackTexture);
                                    PlayerTwoDeck[loop].CardBaseModel.AttachCamera(GameCamera);
                                    PlayerTwoDeck[loop].CardBaseModel.Rotation.X = MathHelper.ToRadians(112.0f);
                                    PlayerTwoDeck[loop].CardBaseModel.Rotation.Y = MathHelper.ToRadians(130.0f);
                                    PlayerTwoDeck[loop].CardBaseModel.fScale = 1.0f;
                                    PlayerTwoDeck[loop].CardBaseModel.PositionObject(14.3f, 6 - (loop * 1.5f), 0.0f);
                                }
                                SystemVars.g_PlayerOneProfile.PlayerPlayedGame();
                                CurrentState = CARD_GAME_STATES.IN_GAME;
                                GameStartTime = (float)SystemVars.g_GlobalTime.TotalGameTime.TotalSeconds;
                                if (WhosTurn == 1)
                                    nCursorMode = CURSOR_MODES.PLAYER_ONE_HAND;
                                else
                                {
                                    nCursorMode = CURSOR_MODES.PLAYER_TWO_HAND;
                                    // One input from the second pad is read and thrown away before
                                    // play begins.
                                    PlayerTwoInput.GetInput(SystemVars.g_PlayerTwoIndex);
                                }
                            }
                            // Cancelling player 2's pick sends the game back to player 1's picker.
                            if (Result == CARD_PICKER_RETURN_TYPES.CANCEL)
                            {
                                PlayerCardPicker.Init(PlayerOneInput, GAME_MODES.HOTSEAT, CardHandler, 1, SystemVars.g_MaxCardLevel);
                                CurrentState = CARD_GAME_STATES.PICK_CARDS;
                            }
                            break;

                        case GAME_MODES.VERSUS_AI:
                            // The AI deck is limited by player 1's strongest card. The ceiling is
                            // the highest CardBorder in player 1's deck, raised by 0 to 2 when
                            // Next(0, 100) passes 75 (about 24 percent) or by 0 to 1 otherwise,
                            // and capped at 6. For example, a best border of 3, a roll of 80 and
                            // Next(0, 3) returning 2 give a ceiling of 5.
                            int AiLevelCeiling = 0;
                            for (int loop = 0; loop < 6; loop++)
                            {
                                if ((int)this.PlayerOneDeck[loop].CardBorder > AiLevelCeiling)
                                    AiLevelCeiling = (int)this.PlayerOneDeck[loop].CardBorder;
                            }

                            if (SystemVars.g_RandomGenerator.Next(0, 100) > 75)
                                AiLevelCeiling += SystemVars.g_RandomGenerator.Next(0, 3);
                            else
                                AiLevelCeiling += SystemVars.g_RandomGenerator.Next(0, 2);

                            if (AiLevelCeiling > 6)
                                AiLevelCeiling = 6;
                            // A random card above the ceiling is rejected by stepping loop back,
                            // so the same slot is drawn again.
                            for (int loop = 0; loop < 6; loop++)
                            {
                                PlayerTwoDeck[loop] = CardHandler.GetRandomCard();
                                if ((int)this.PlayerTwoDeck[loop].CardBorder > AiLevelCeiling)
                                    loop--;
                                else
                                {
                                    CardDeck.SetCardModel(ref PlayerTwoDeck[loop].CardBaseModel, PlayerTwoDeck[loop].CardModel);

                                    String TopTemp = PlayerTwoDeck[loop].CardTexture.Substring(0, PlayerTwoDeck[loop].CardTexture.Length - 4);
                                    PlayerTwoDeck[loop].CardTopTexture = MainContent.Load<Texture2D>("DATA_2D\\CARDS\\" + TopTemp);

                                    PlayerTwoDeck[loop].CardBaseModel.TextureObjectMesh("top", PlayerTwoDeck[loop].CardTopTexture);
                                    PlayerTwoDeck[loop].CardBaseModel.TextureObjectMesh("bottom", CardBackTexture);
                                    PlayerTwoDeck[loop].CardBaseModel.AttachCamera(GameCamera);
                                    PlayerTwoDeck[loop].CardBaseModel.Rotation.X = MathHelper.ToRadians(112.0f);
                                    PlayerTwoDeck[loop].CardBaseModel.Rotation.Y = MathHelper.ToRadians(130.0f);
                                    PlayerTwoDeck[loop].CardBaseModel.fScale = 1.0f;
                                    PlayerTwoDeck[loop].CardBaseModel.PositionObject(14.3f, 6 - (loop * 1.5f), 0.0f);
                                }
                            }
                            SystemVars.g_PlayerOneProfile.PlayerPlayedGame();
                            CurrentState = CARD_GAME_STATES.IN_GAME;

                            GameStartTime = (float)SystemVars.g_GlobalTime.TotalGameTime.TotalSeconds;

                            break;

                    }
                    // On entering play, player 1's profile records every opposing card as seen,
                    // and the non-network modes announce the starting side chosen by InitDuoGame.
                    if (CurrentState == CARD_GAME_STATES.IN_GAME)
                    {
                        for (int loop = 0; loop < 6; loop++)
                        {
                            SystemVars.g_PlayerOneProfile.StorePlayerSeenCard(PlayerTwoDeck[loop]);
                        }

                        if (GameMode != GAME_MODES.LIVE)
                        {
                            if (WhosTurn == 1)
                            {
                                CommentryHandler.AddMessage("Player 1 Starts!");
                                this.nCursorMode = CURSOR_MODES.PLAYER_ONE_HAND;
                            }
                            else
                            {
                                CommentryHandler.AddMessage("Player 2 Starts!");
                                this.nCursorMode = CURSOR_MODES.PLAYER_TWO_HAND;
                            }
                        }
                    }
                    return;
                case CARD_GAME_STATES.IN_GAME:
                    break;
                default:
                    return;
            }

            INPUT_ACTIONS CurrentInput;
            // Pause handling. The quoted penalty is waived under None or when player 1 is level or
            // ahead. Only VERSUS_AI offers quitting with button three, which takes the penalty
            // from player 1's currency. START from the player whose turn it is resumes play.
            if (GamePaused)
            {
                SystemVars.g_DialogText = "Game Paused\n\nSTART to continue";
                if (Rules.GameRule_TradeNone || Player1Score >= Player2Score)
                    penalty = 0;
                if (GameMode == GAME_MODES.VERSUS_AI)
                {
                    SystemVars.g_DialogText += "\nY to EXIT game.";
                    if (penalty > 0)
                        SystemVars.g_DialogText += "\n(Penalty of " + ((int)penalty).ToString() + "CC)";

                }
                CurrentInput = INPUT_ACTIONS.ACTION_NULL;
                if (WhosTurn == 1)
                    CurrentInput = PlayerOneInput.GetInput(SystemVars.g_PlayerOneIndex);
                else if (GameMode == GAME_MODES.HOTSEAT)
                    CurrentInput = PlayerTwoInput.GetInput(SystemVars.g_PlayerOneIndex);
                else
                    CurrentInput = PlayerTwoInput.GetInput(SystemVars.g_PlayerTwoIndex);

                if (CurrentInput == INPUT_ACTIONS.ACTION_BUTTON_START)
                    GamePaused = false;

                if (CurrentInput == INPUT_ACTIONS.ACTION_BUTTON_THREE)
                {
                    if (GameMode == GAME_MODES.VERSUS_AI)
                    {
                        if (penalty >= 0)
                            SystemVars.g_PlayerOneProfile.RemoveCurrency((int)penalty);
                        QuitGame();
                        return;
                    }
                }
            }

            // A live client copies the host's elements into its board once, when they arrive, and
            // applies the host's starting side. WhoStarts is the host's own view and the host is
            // player 2 here, so WhoStarts 1 makes player 2 start. It is then set to -1 so it
            // applies only once.
            if (GameMode == GAME_MODES.LIVE && SystemVars.g_NetworkMode == NETWORK_TYPES.CLIENT)
            {
                if (!this.SetElementsLive)
                {
                    if (NetworkHandler.GotBoardElements)
                    {
                        for (int x = 0; x < BOARD_WIDTH; x++)
                        {
                            for (int y = 0; y < BOARD_HEIGHT; y++)
                            {
                                this.SetSquareElement(this.NetworkHandler.GetBoardElement(x, y), x, y);
                            }
                        }
                        SetElementsLive = true;
                    }
                }
                if (NetworkHandler.WhoStarts != -1)
                {
                    this.WhosTurn = 1;
                    if (NetworkHandler.WhoStarts == 1)
                    {
                        this.WhosTurn = 2;
                        CommentryHandler.AddMessage("Player 2 Starts!");
                        this.nCursorMode = CURSOR_MODES.PLAYER_TWO_HAND;
                    }
                    else
                    {
                        CommentryHandler.AddMessage("Player 1 Starts!");
                        this.nCursorMode = CURSOR_MODES.PLAYER_ONE_HAND;
                    }
                    NetworkHandler.WhoStarts = -1;
                }
            }

            // Per-update combo, capture message and praise counters start from zero.
            ComboTurn = false;
            CaptureTurn = false;
            TotalTurnCaptures = 0;
            TotalAiChoices = 0;

            // Gameplay music is restarted whenever it is not playing, stopping any menu music
            // first.
            if (GameplayAudioBGM != null)
            {
                if (!GameplayAudioBGM.IsPlaying)
                {
                    if (Menu.GetAudioBgm() != null)
                    {
                        if (Menu.GetAudioBgm().IsPlaying)
                            Menu.GetAudioBgm().Stop(AudioStopOptions.AsAuthored);
                    }
                    GameplayAudioBGM = SystemVars.g_XActGameplaySoundBank.GetCue("Music_Gameplay");
                    GameplayAudioBGM.Play();
                }
            }
            else
            {
                if (Menu.GetAudioBgm() != null)
                {
                    if (Menu.GetAudioBgm().IsPlaying)
                        Menu.GetAudioBgm().Stop(AudioStopOptions.AsAuthored);
                }
                GameplayAudioBGM = SystemVars.g_XActGameplaySoundBank.GetCue("Music_Gameplay");
                GameplayAudioBGM.Play();
            }

            if (BonusMessage.Length > 1)
            {
                if (Environment.TickCount - BonusMessageTimer > BonusMessageMaxTime)
                    BonusMessage = "";
            }

            // While a card is in flight, only the card animation runs: no end-of-match check and
            // no input.
            if (TurnWait == true)
            {
                CalculateCardPositions();
                return;
            }
            // End of match waits for any capture camera event to finish. Currency is multiplied by
            // the win or lose factors; a draw counts as a loss for both.
            if (BoardFull() && !CameraEvent)
            {
                // The music switches to the end-of-battle loop.
                GameplayAudioBGM.Stop(AudioStopOptions.Immediate);
                GameplayAudioBGM = SystemVars.g_XActGameplaySoundBank.GetCue("Music_BattleEndLoop");
                GameplayAudioBGM.Play();

                // Player 1's win records the result and sets up the prize dialog for player 1.
                if (Player1Score > Player2Score)
                {
                    SystemVars.g_PlayerOneProfile.PlayerWonGame();

                    ChooseWinningsDialog.Init(CardHandler, PlayerOneInput, 1);
                    RoundCurrencyP1 = RoundCurrencyP1 * Currency.WinMultiplier;
                    RoundCurrencyP2 = RoundCurrencyP2 * Currency.LoseMultiplier;
                }
                else if (Player1Score != Player2Score)
                {
                    RoundCurrencyP1 = RoundCurrencyP1 * Currency.LoseMultiplier;
                    RoundCurrencyP2 = RoundCurrencyP2 * Currency.WinMultiplier;

                    // When player 2 wins, the dialog is set up for a local second player only in
                    // the hotseat modes; the AI and a network peer make their choices in their own
                    // end-game handlers.
                    if (GameMode == GAME_MODES.HOTSEAT_2)
                        ChooseWinningsDialog.Init(CardHandler, PlayerTwoInput, 2);
                    else if (GameMode == GAME_MODES.HOTSEAT)
                        ChooseWinningsDialog.Init(CardHandler, PlayerOneInput, 2);

                    if (SystemVars.g_PlayerTwoProfile != null && GameMode != GAME_MODES.VERSUS_AI && GameMode != GAME_MODES.HOTSEAT)
                        SystemVars.g_PlayerTwoProfile.PlayerWonGame();
                }
                else
                {
                    SystemVars.g_PlayerOneProfile.PlayerDrewGame();
                    RoundCurrencyP1 = RoundCurrencyP1 * Currency.LoseMultiplier;
                    RoundCurrencyP2 = RoundCurrencyP2 * Currency.LoseMultiplier;
                }
                // Prize choices list the loser's deck.
                if (Rules.GameRule_TradeOne || Rules.GameRule_TradeDifference)
                {
                    for (int loop = 0; loop < PlayerTwoDeck.Length; loop++)
                    {
                        ChooseWinningsDialog.AddPrize((Player1Score >= Player2Score ? PlayerTwoDeck : PlayerOneDeck)[loop].CardName);
                    }
                }

                // The AI's pick log starts with every slot at -1, meaning no pick.
                if (GameMode == GAME_MODES.VERSUS_AI)
                {
                    AiCardChoiceLog = new int[6];
                    for (int indx = 0; indx < 6; indx++)
                    {
                        AiCardChoiceLog[indx] = -1;
                    }
                }

                // A default of one prize pick; the end-game handlers set the real count on each
                // update.
                ChooseWinningsDialog.TotalChoices = 1;
                // LIVE end-game state is reset, and the host asks the session to enter END_GAME.
                // The player data sent says it is not this side's turn, the cursor is at (1, 1)
                // and is not on the board.
                if (GameMode == GAME_MODES.LIVE)
                {
                    LiveChoiceLog = new String[6];
                    ReadyToEnd = false;
                    if (SystemVars.g_NetworkMode == NETWORK_TYPES.HOST)
                        NetworkHandler.SetGameMode(NETWORK_GAME_STATES.END_GAME);
                    NetworkHandler.SetPlayerNetworkData(false, 1, 1, 1, false);
                }

                // The multiplied round totals are added to the profiles. Player 2's total is added
                // only for a real profile, outside VERSUS_AI and HOTSEAT.
                if (SystemVars.g_PlayerOneProfile != null)
                    SystemVars.g_PlayerOneProfile.AddCurrency(RoundCurrencyP1);
                if (SystemVars.g_PlayerTwoProfile != null && GameMode != GAME_MODES.VERSUS_AI && GameMode != GAME_MODES.HOTSEAT)
                {
                    SystemVars.g_PlayerTwoProfile.AddCurrency(RoundCurrencyP2);
                }
                CurrentState = CARD_GAME_STATES.GAME_END;
                return;
            }

            // Capture flips, sounds and particle effects advance before this update's input is
            // handled.
            HandleBoardEvents();
            CommentryHandler.HandleMessages();

            INPUT_ACTIONS UserInput = INPUT_ACTIONS.ACTION_NULL;
            UserInput = PlayerOneInput.GetInput(SystemVars.g_PlayerOneIndex);
            // The triggers and right stick steer the camera, each scaled by 4. In the normal view,
            // a left trigger reading 1.0 moves the camera's target Z from 19 to 23, and a right
            // trigger reading 1.0 moves it to 15.
            CameraZoomIn = PlayerOneInput.AnalogBtnL * 4;
            CameraZoomOut = PlayerOneInput.AnalogBtnR * 4;
            CameraXMod = PlayerOneInput.AnalogRightX * 4;
            CameraYMod = PlayerOneInput.AnalogRightY * 4;

            // In LIVE, this side's turn flag and cursor are sent to the peer every update, then
            // the session is pumped.
            if (GameMode == GAME_MODES.LIVE)
            {
                bool bIsTurn = false;
                bool bCursorOnBoard = false;
                if (WhosTurn == 1)
                    bIsTurn = true;
                if (this.nCursorMode == CURSOR_MODES.ON_BOARD)
                    bCursorOnBoard = true;
                NetworkHandler.SetPlayerNetworkData(bIsTurn, this.nCursorCard, nCursorBoardX, nCursorBoardY, bCursorOnBoard);
                NetworkHandler.UpdateNetworkSession();
            }

            // On player 2's turn, UserInput is replaced by the AI's move, the second pad's input
            // or the peer's move. The AI only moves when no capture camera move is running.
            if (WhosTurn == 2)
            {
                if (GameMode == GAME_MODES.VERSUS_AI)
                {
                    if (this.nCursorMode == CURSOR_MODES.ON_BOARD)
                        AiHandler.SetCursor(nCursorBoardX, nCursorBoardY, false);
                    else
                        AiHandler.SetCursor(-1, nCursorCard, true);
                    AiHandler.SetCardAndBoard(PlayerTwoDeck, PlayerOneDeck, GameBoard, WhosTurn);
                    if (!CameraEvent)
                        UserInput = AiHandler.MakeAiMove();
                }
                else if (this.GameMode == GAME_MODES.HOTSEAT || this.GameMode == GAME_MODES.HOTSEAT_2)
                {
                    if (GameMode == GAME_MODES.HOTSEAT)
                    {
                        UserInput = PlayerTwoInput.GetInput(SystemVars.g_PlayerOneIndex);
                        this.CameraZoomIn = this.PlayerTwoInput.AnalogBtnL * 4;
                        this.CameraZoomOut = this.PlayerTwoInput.AnalogBtnR * 4;
                        this.CameraXMod = this.PlayerTwoInput.AnalogRightX * 4;
                        this.CameraYMod = this.PlayerTwoInput.AnalogRightY * 4;
                    }
                    else
                    {
                        UserInput = PlayerTwoInput.GetInput(SystemVars.g_PlayerTwoIndex);
                        this.CameraZoomIn = this.PlayerTwoInput.AnalogBtnL * 4;
                        this.CameraZoomOut = this.PlayerTwoInput.AnalogBtnR * 4;
                        this.CameraXMod = this.PlayerTwoInput.AnalogRightX * 4;
                        this.CameraYMod = this.PlayerTwoInput.AnalogRightY * 4;
                    }
                }
                else
                    UserInput = NetworkHandler.MakeNetworkMove();
            }

            if (GamePaused)
                UserInput = INPUT_ACTIONS.ACTION_NULL;
            // Pausing sets a penalty of 454 per card on the board; for example, 5 cards give 2270.
            // The pause block above may waive it.
            if (UserInput == INPUT_ACTIONS.ACTION_BUTTON_START && !GamePaused)
            {
                penalty = (GetBoardCardCount() * 454);
                GamePaused = true;
            }
            // Button three cycles the info window: at the top it moves to the bottom, at the
            // bottom it hides, and when hidden it reappears at the top.
            if (UserInput == INPUT_ACTIONS.ACTION_BUTTON_THREE)
            {
                if (this.DrawInfoWindow)
                {
                    if (InfoBoxTop)
                        InfoBoxTop = false;
                    else
                        DrawInfoWindow = false;
                }
                else
                {
                    DrawInfoWindow = true;
                    InfoBoxTop = true;
                }
            }

            if (UserInput == INPUT_ACTIONS.ACTION_BUTTON_SHOULDER)
            {
                CameraFocusBoard = true;
            }
            else
                CameraFocusBoard = false;
            // In a hand, up and down move to the previous or next card still in hand, and button
            // one selects that card.
            if (nCursorMode == CURSOR_MODES.PLAYER_ONE_HAND || nCursorMode == CURSOR_MODES.PLAYER_TWO_HAND)
            {
                if (UserInput == INPUT_ACTIONS.ACTION_UP)
                {
                    this.PlayAudioSfxNavigate();
                    MoveCursorUpSafe();
                }
                if (UserInput == INPUT_ACTIONS.ACTION_DOWN)
                {
                    this.PlayAudioSfxNavigate();
                    MoveCursorDownSafe();
                }
                if (UserInput == INPUT_ACTIONS.ACTION_BUTTON_ONE)
                {
                    this.PlayAudioSfxSelect();
                    SelectCard();
                }
            }
            else
            {

                // On the peer's turn, the cursor card follows the peer's selection when its index
                // is in range.
                if (GameMode == GAME_MODES.LIVE && WhosTurn == 2)
                {
                    if (IsHandIndexInRange(NetworkHandler.Player2SelectedCard))
                        nCursorCard = NetworkHandler.Player2SelectedCard;
                }

                if (nCursorMode == CURSOR_MODES.ON_BOARD)
                {
                    if (UserInput == INPUT_ACTIONS.ACTION_BUTTON_ONE)
                    {
                        // A local placement in LIVE ends the network turn first. A peer's
                        // placement is applied only if its card and cell pass
                        // IsRemotePlacementValid, and it then uses the peer's values instead of
                        // the local cursor.
                        Boolean PlacementValid = true;
                        if (GameMode == GAME_MODES.LIVE)
                        {
                            if (WhosTurn == 1)
                            {
                                NetworkHandler.EndNetworkTurn();
                                NetworkHandler.UpdateNetworkSession();
                            }
                            else
                            {
                                if (IsRemotePlacementValid(NetworkHandler.Player2SelectedCard, NetworkHandler.Player2BoardX, NetworkHandler.Player2BoardY))
                                {
                                    nCursorCard = NetworkHandler.Player2SelectedCard;
                                    nCursorBoardX = NetworkHandler.Player2BoardX;
                                    nCursorBoardY = NetworkHandler.Player2BoardY;
                                }
                                else
                                    PlacementValid = false;
                            }
                        }
                        if (PlacementValid)
                            PlaceCard();
                    }
                    // Button two returns to the hand, and the arrows move the board cursor within
                    // the 4 by 3 grid.
                    if (UserInput == INPUT_ACTIONS.ACTION_BUTTON_TWO)
                    {
                        CancelPlacement();
                    }
                    if (UserInput == INPUT_ACTIONS.ACTION_UP)
                    {
                        if (nCursorBoardY > 0)
                            nCursorBoardY--;
                    }
                    if (UserInput == INPUT_ACTIONS.ACTION_DOWN)
                    {
                        if (nCursorBoardY < BOARD_HEIGHT-1)
                            nCursorBoardY++;
                    }
                    if (UserInput == INPUT_ACTIONS.ACTION_LEFT)
                    {
                        if (nCursorBoardX > 0)
                            nCursorBoardX--;
                    }
                    if (UserInput == INPUT_ACTIONS.ACTION_RIGHT)
                    {
                        if (nCursorBoardX < BOARD_WIDTH-1)
                            nCursorBoardX++;
                    }
                }
            }
            // On the peer's turn, the Selected highlight moves to the peer's chosen card, and the
            // cursor returns to the hand when the peer leaves the board.
            if (GameMode == GAME_MODES.LIVE && WhosTurn == 2)
            {
                if (nCursorCard != NetworkHandler.Player2SelectedCard && IsHandIndexInRange(NetworkHandler.Player2SelectedCard))
                {
                    for (int indx = 0; indx < 6; indx++)
                    {
                        PlayerTwoDeck[indx].Selected = false;
                    }
                    this.nCursorCard = NetworkHandler.Player2SelectedCard;
                    PlayerTwoDeck[this.nCursorCard].Selected = true;
                }
                if (nCursorMode == CURSOR_MODES.ON_BOARD && NetworkHandler.Player2OnBoard == false)
                {
                    nCursorMode = CURSOR_MODES.PLAYER_TWO_HAND;
                }

            }

            // Card positions, the cursor and the scores are recomputed after any placement made
            // this update.
            CalculateCardPositions();
            CalculateCursorPosition();
            CalculateScores();

            // Praise depends on how many cells were captured during this update, including combo
            // captures: 2, 3, 4, or 5 and more.
            if (TotalTurnCaptures >= 5)
            {
                CommentryHandler.AddMessage(LocalLanguage.GamePraiseExceptional);
            }
            else if (TotalTurnCaptures == 4)
            {
                CommentryHandler.AddMessage(LocalLanguage.GamePraiseExcellent);
            }
            else if (TotalTurnCaptures == 3)
            {
                CommentryHandler.AddMessage(LocalLanguage.GamePraiseGreat);
            }
            else if (TotalTurnCaptures == 2)
            {
                CommentryHandler.AddMessage(LocalLanguage.GamePraiseGood);
            }
        }

        /// <summary>
        /// Guards a card index received from the network before it is used to index PlayerTwoDeck.
        /// </summary>
        private Boolean IsHandIndexInRange(int card)
        {
            return card >= 0 && card < PlayerTwoDeck.Length;
        }

        /// <summary>
        /// Checks a peer's placement: the card index is in range, the cell is inside the board and
        /// the card is still in hand. An occupied cell is left to PlaceCard, which ignores it.
        /// </summary>
        private Boolean IsRemotePlacementValid(int card, int x, int y)
        {
            if (!IsHandIndexInRange(card))
                return false;
            if (x < 0 || x >= BOARD_WIDTH || y < 0 || y >= BOARD_HEIGHT)
                return false;
            return PlayerTwoDeck[card] != null && PlayerTwoDeck[card].InHand;
        }

        /// <summary>
        /// Score is cards still in hand plus cells currently held (Owner, not OriginalOwner). A
        /// placement leaves the score unchanged, and each capture moves one point across. For
        /// example, the score starts at 6 to 6, and after player 1 places a card that captures two
        /// it is 8 to 4.
        /// </summary>
        public void CalculateScores()
        {
            Player1Score = 0;
            Player2Score = 0;

            for (int carddecloop = 0; carddecloop < 6; carddecloop++)
            {
                if (PlayerOneDeck[carddecloop].InHand)
                    Player1Score = Player1Score + 1;

                if (PlayerTwoDeck[carddecloop].InHand)
                    Player2Score = Player2Score + 1;
            }

            for (int x = 0; x < BOARD_WIDTH; x++)
            {
                for (int y = 0; y < BOARD_HEIGHT; y++)
                {
                    if (GameBoard[x, y].Owner == 1)
                        Player1Score = Player1Score + 1;
                    else if (GameBoard[x, y].Owner == 2)
                        Player2Score = Player2Score + 1;
                }
            }
        }

        /// <summary>
        /// Puts the hovered card from the current player's hand on the cursor cell if that cell is
        /// empty; an occupied cell does nothing. The card starts its off-screen animation, the cell
        /// records CardID, Owner and OriginalOwner, the turn passes, and the cell's recolour waits
        /// for the landing. Buffs are checked before CalculateTurn so the new card's Brothers and
        /// Bully count, and again afterward for the captured cells.
        /// </summary>
        public void PlaceCard()
        {
            if (GameBoard[nCursorBoardX, nCursorBoardY].Owner == 0)	//Ownership verification
            {
                // KeyGen = y * 4 + x numbers the cells row by row from 0. For cell (2, 1) it is 6,
                // so the meshes recoloured later are cell7 and gem7.
                int KeyGen = (nCursorBoardY * 4) + nCursorBoardX;
                if (WhosTurn == 1)
                {
                    PlayerOneDeck[nCursorCard].CardTransitState = CARD_TRANSIT_STATE.LEAVING_SCREEN;
                    PlayerOneDeck[nCursorCard].Selected = false;
                    PlayerOneDeck[nCursorCard].InHand = false;
                    PlayerOneDeck[nCursorCard].nBoardCellX = nCursorBoardX;
                    PlayerOneDeck[nCursorCard].nBoardCellY = nCursorBoardY;
                    GameBoard[nCursorBoardX, nCursorBoardY].CardID = nCursorCard;
                    GameBoard[nCursorBoardX, nCursorBoardY].Owner = 1; // set owner to player 1
                    GameBoard[nCursorBoardX, nCursorBoardY].OriginalOwner = 1;
                    this.nCursorMode = CURSOR_MODES.PLAYER_TWO_HAND; // Move cursor to Playertwo
                    WhosTurn = 2; // Turn = 2

                    // WhosTurn has already switched, so this picks the next player's first card
                    // still in hand.
                    nCursorCard = GetFreeCardID();

                    TextureCellGreen = true;
                    TextureCellID = KeyGen + 1;
                    if (SystemVars.g_AudioEnabledStrict && SystemVars.g_SfxEnabled)
                    {
                        this.PlayAudioSfxPlace();
                        SfxCardMoving.Play();
                    }
                    CheckSpecialBuffs();
                    CalculateTurn(nCursorBoardX, nCursorBoardY, 1);
                    CheckSpecialBuffs();
                }
                else
                {
                    PlayerTwoDeck[nCursorCard].CardTransitState = CARD_TRANSIT_STATE.LEAVING_SCREEN;
                    PlayerTwoDeck[nCursorCard].Selected = false;
                    PlayerTwoDeck[nCursorCard].InHand = false;
                    PlayerTwoDeck[nCursorCard].nBoardCellX = nCursorBoardX;
                    PlayerTwoDeck[nCursorCard].nBoardCellY = nCursorBoardY;
                    GameBoard[nCursorBoardX, nCursorBoardY].CardID = nCursorCard;
                    GameBoard[nCursorBoardX, nCursorBoardY].Owner = 2;
                    GameBoard[nCursorBoardX, nCursorBoardY].OriginalOwner = 2;
                    this.nCursorMode = CURSOR_MODES.PLAYER_ONE_HAND;
                    WhosTurn = 1;

                    nCursorCard = GetFreeCardID();

                    TextureCellBlue = true;
                    TextureCellID = KeyGen + 1;
                    this.PlayAudioSfxPlace();
                    if (SystemVars.g_AudioEnabledStrict && SystemVars.g_SfxEnabled)
                        SfxCardMoving.Play();
                    CheckSpecialBuffs();
                    CalculateTurn(nCursorBoardX, nCursorBoardY, 2);
                    CheckSpecialBuffs();
                }
            }
        }

        #region Rule And Buff DLC Code
        /// <summary>
        /// Hides the element icon of each occupied element cell, so only the card shows there.
        /// </summary>
        public void DrawElementalInfo()
        {
            if (!Rules.GameRule_Elemental)
                return;

            Vector2 StaticPosition = new Vector2(0, 0);
            Vector3 pos3dTemp = new Vector3();
            Vector3 pos2dTemp = new Vector3();
            Color TextColor = Color.Red;
            for (int x = 0; x < BOARD_WIDTH; x++)
            {
                for (int y = 0; y < BOARD_HEIGHT; y++)
                {
                    if (GameBoard[x, y].Owner > 0 && GameBoard[x, y].CellElement != CARD_ELEMENTS.NONE)
                    {
                        GameCard theCard = this.GetCardFromBoard(x, y);
                        GameBoard[x, y].ElementQuad.HideObject();
                        if (GameBoard[x, y].CellElement == theCard.CardElement)
                        {
                            TextColor = Color.LightGreen;
                        }
                        else
                            TextColor = Color.Red;

                        pos3dTemp.X = GameBoard[x, y].Xpos;
                        pos3dTemp.Y = GameBoard[x, y].Ypos;
                        pos3dTemp.Z = GameBoardModel.Position.Z;

                        pos2dTemp = SystemVars.g_MainDevice.GraphicsDevice.Viewport.Project(pos3dTemp, GameCamera.CameraProjectionMatrix, GameCamera.CameraViewMatrix, Matrix.Identity);

                    }
                }
            }
        }

        /// <summary>
        /// Draws each cell's attack modifier over the cell. The point 3 units above the board at
        /// the cell's position is projected to the screen, and the text goes 15 pixels higher.
        /// Positive is green and negative red. A zero is skipped unless Brothers or Bully is set,
        /// for example when the two cancel out, and is then shown in light blue.
        /// </summary>
        public void DrawAttackModifiers()
        {
            Vector2 StaticPosition = new Vector2(0, 0);
            Vector3 pos3dTemp = new Vector3();
            Vector3 pos2dTemp = new Vector3();
            Color TextColor = Color.Red;
            for (int x = 0; x < BOARD_WIDTH; x++)
            {
                for (int y = 0; y < BOARD_HEIGHT; y++)
                {
                    pos3dTemp.X = GameBoard[x, y].Xpos;
                    pos3dTemp.Y = GameBoard[x, y].Ypos;
                    pos3dTemp.Z = GameBoardModel.Position.Z + 3.0f;

                    pos2dTemp = SystemVars.g_MainDevice.GraphicsDevice.Viewport.Project(pos3dTemp, GameCamera.CameraProjectionMatrix, GameCamera.CameraViewMatrix, Matrix.Identity);
                    StaticPosition.X = pos2dTemp.X;
                    StaticPosition.Y = pos2dTemp.Y-15.0f;


                    if (GetAttackModifier(x, y) == 0)
                    {
                        if (!GameBoard[x, y].Brothers && !GameBoard[x, y].Bully)
                            continue;
                        else
                            TextColor = Color.LightBlue;
                    }
                    if (GetAttackModifier(x, y) > 0)
                        TextColor = Color.Green;
                    else if (GetAttackModifier(x, y) < 0)
                        TextColor = Color.Red;

                    HS_Text.AddText(HS_Text.ScoreFont, GetAttackModifier(x, y).ToString(), (int)StaticPosition.X, (int)StaticPosition.Y, TextColor, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);

                }
            }
        }

        /// <summary>
        /// Writes each cell's coordinates and card values at its projected position, in the
        /// HighlightDebug colour. CalculateTurn sets that colour on the neighbours it checked:
        /// yellow west, red east, blue north and green south.
        /// </summary>
        public void DrawDebugText()
        {
            Vector2 StaticPosition = new Vector2(0, 0);
            Vector3 pos3dTemp = new Vector3();
            Vector3 pos2dTemp = new Vector3();
            GameCard tempCard = new GameCard();
            String DebugMessage = "";
            for (int x = 0; x < BOARD_WIDTH; x++)
            {
                for (int y = 0; y < BOARD_HEIGHT; y++)
                {
                    tempCard = this.GetCardFromBoard(x, y);
                    if (tempCard == null)
                    {
                        DebugMessage = "X: " + x + " Y: " + y + "\nNo Card";
                    }
                    else
                    {
                        DebugMessage = "X: " + x + " Y: " + y + "\nName: " + tempCard.CardName + "\nN: " + tempCard.NorthValue + "\nE: " + tempCard.EastValue
                            + "\nS: " + tempCard.SouthValue + "\nW: " + tempCard.WestValue;
                    }

                    pos3dTemp.X = GameBoard[x, y].Xpos;
                    pos3dTemp.Y = GameBoard[x, y].Ypos;
                    pos3dTemp.Z = GameBoardModel.Position.Z;

                    pos2dTemp = SystemVars.g_MainDevice.GraphicsDevice.Viewport.Project(pos3dTemp, GameCamera.CameraProjectionMatrix, GameCamera.CameraViewMatrix, Matrix.Identity);
                    StaticPosition.X = pos2dTemp.X;
                    StaticPosition.Y = pos2dTemp.Y;
                    HS_Text.WriteText(HS_Text.DebugFont, DebugMessage, (int)StaticPosition.X - 40, (int)StaticPosition.Y - 50, GameBoard[x, y].HighlightDebug);
                }
            }
        }

        /// <summary>
        /// True only when all twelve cells hold a card.
        /// </summary>
        public Boolean BoardFull()
        {
            int CardCounter = 0;
            for (int x = 0; x < BOARD_WIDTH; x++)
            {
                for (int y = 0; y < BOARD_HEIGHT; y++)
                {
                    if (GameBoard[x, y].Owner > 0)
                        CardCounter++;
                }
            }

            if (CardCounter > 11)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Element of a cell, or NONE for coordinates outside the checked range.
        /// </summary>
        public CARD_ELEMENTS GetElementFromBoard(int x, int y)
        {
            if (x < 0 || x > 3 || y < 0 || y > 3)
                return CARD_ELEMENTS.NONE;

            return GameBoard[x, y].CellElement;
        }

        /// <summary>
        /// Bonus added to all four edges of the card on a cell. Under Elemental, an occupied
        /// element cell gives +1 when the card's element matches and -1 otherwise; Brothers adds 1
        /// and Bully subtracts 1, so the range is -2 to +2. For example, a Fire card on a Fire cell
        /// with Bully gets 0.
        /// </summary>
        public int GetAttackModifier(int x, int y)
        {
            if (x < 0 || x > 3 || y < 0 || y > 3)
                return 0;
            int Bonus = 0;
            if (Rules.GameRule_Elemental)
            {
                if (GameBoard[x, y].Owner > 0)
                {
                    // The card comes from its original owner's deck, so a captured card keeps its
                    // own element and values.
                    GameCard theCard = this.GetCardFromBoard(x, y);
                    if (GameBoard[x, y].CellElement != CARD_ELEMENTS.NONE)
                    {
                        if (GameBoard[x, y].CellElement == theCard.CardElement)
                            Bonus++;
                        else
                            Bonus--;
                    }
                }
            }

            if (this.GameBoard[x, y].Brothers)
                Bonus++;
            if (this.GameBoard[x, y].Bully)
                Bonus--;

            return Bonus;
        }

        /// <summary>
        /// A normal placement, not part of a combo.
        /// </summary>
        public void CalculateTurn(int x, int y, int RootPlayer)
        {
            CalculateTurn(x, y, RootPlayer, false);
        }

        /// <summary>
        /// Sets Bully and Brothers flags across the board. A card is bullied when at least two
        /// cards with the same name, held by other owners, touch it. Brothers marks both cells when
        /// a card touches a same-named card held by the same owner. Each check runs only while its
        /// flag is false, so once set, a flag stays set for the match. One message is added for
        /// each kind found.
        /// </summary>
        public void CheckSpecialBuffs()
        {
            if (!Rules.GameRule_Brothers && !Rules.GameRule_Bully)
                return;
            int Owner = -1;
            GameCard CardToCheck = null;
            GameCard UpCard = null;
            GameCard RightCard = null;
            GameCard DownCard = null;
            GameCard LeftCard = null;
            Boolean BullyAlert = false;
            Boolean BrotherAlert = false;
            for (int x = 0; x < BOARD_WIDTH; x++)
            {
                for (int y = 0; y < BOARD_HEIGHT; y++)
                {
                    if (GameBoard[x, y].OriginalOwner > 0)
                    {
                        // GameCards counts the touching cards held by other owners, by name; a
                        // count of 2 or more marks the cell as bullied. For example, a card
                        // flanked left and right by two opposing cards with the same name is
                        // bullied.
                        Dictionary<string, int> GameCards = new Dictionary<string, int>();
                        Owner = GameBoard[x, y].Owner;
                        CardToCheck = this.GetCardFromBoard(x, y);
                        if (Rules.GameRule_Bully && GameBoard[x,y].Bully == false)
                        {
                            if (x > 0)
                            {
                                if (GameBoard[x - 1, y].Owner != Owner)
                                {
                                    LeftCard = GetCardFromBoard(x - 1, y);
                                    if (LeftCard != null)
                                    {
                                        if (GameCards.ContainsKey(LeftCard.CardName))
                                            GameCards[LeftCard.CardName] += 1;
                                        else
                                            GameCards.Add(LeftCard.CardName, 1);
                                    }
                                }
                            }
                            if (x < BOARD_WIDTH - 1)
                            {
                                if (GameBoard[x + 1, y].Owner != Owner)
                                {
                                    RightCard = GetCardFromBoard(x + 1, y);
                                    if (RightCard != null)
                                    {
                                        if (GameCards.ContainsKey(RightCard.CardName))
                                            GameCards[RightCard.CardName] += 1;
                                        else
                                            GameCards.Add(RightCard.CardName, 1);
                                    }
                                }
                            }
                            if (y > 0)
                            {
                                if (GameBoard[x, y - 1].Owner != Owner)
                                {
                                    UpCard = GetCardFromBoard(x, y - 1);
                                    if (UpCard != null)
                                    {
                                        if (GameCards.ContainsKey(UpCard.CardName))
                                            GameCards[UpCard.CardName] += 1;
                                        else
                                            GameCards.Add(UpCard.CardName, 1);
                                    }
                                }
                            }
                            if (y < BOARD_HEIGHT - 1)
                            {
                                if (GameBoard[x, y + 1].Owner != Owner)
                                {
                                    DownCard = GetCardFromBoard(x, y + 1);
                                    if (DownCard != null)
                                    {
                                        if (GameCards.ContainsKey(DownCard.CardName))
                                            GameCards[DownCard.CardName] += 1;
                                        else
                                            GameCards.Add(DownCard.CardName, 1);
                                    }
                                }
                            }

                            // The first name reaching a count of 2 sets Bully and ends the scan.
                            foreach (KeyValuePair<string, int> NameCount in GameCards)
                            {
                                if (NameCount.Value >= 2)
                                {
                                    if (!this.GameBoard[x, y].Bully)
                                    {
                                        this.GameBoard[x, y].Bully = true;
                                        BullyAlert = true;
                                    }
                                    break;
                                }
                                else
                                {
                                    if (this.GameBoard[x, y].Bully)
                                    {
                                        this.GameBoard[x, y].Bully = false;
                                    }
                                }
                            }
                        }

                        // Owner is the current holder, so a captured card can form Brothers with
                        // its new owner's cards.
                        if (Rules.GameRule_Brothers && GameBoard[x, y].Brothers == false)
                        {
                            Boolean FoundPair = false;
                            if (x > 0)
                            {
                                if (GameBoard[x - 1, y].Owner == Owner)
                                {
                                    LeftCard = GetCardFromBoard(x - 1, y);
                                    if (LeftCard != null)
                                    {
                                        if (CardToCheck.CardName == LeftCard.CardName)
                                        {
                                            this.GameBoard[x, y].Brothers = true;
                                            this.GameBoard[x - 1, y].Brothers = true;
                                            FoundPair = true;

                                        }
                                    }
                                }
                            }
                            if (x < BOARD_WIDTH - 1)
                            {
                                if (GameBoard[x + 1, y].Owner == Owner)
                                {
                                    RightCard = GetCardFromBoard(x + 1, y);
                                    if (RightCard != null)
                                    {
                                        if (CardToCheck.CardName == RightCard.CardName)
                                        {
                                            this.GameBoard[x, y].Brothers = true;
                                            this.GameBoard[x + 1, y].Brothers = true;
                                            FoundPair = true;

                                        }

                                    }
                                }
                            }
                            if (y > 0)
                            {
                                if (GameBoard[x, y - 1].Owner == Owner)
                                {
                                    UpCard = GetCardFromBoard(x, y - 1);
                                    if (UpCard != null)
                                    {
                                        if (CardToCheck.CardName == UpCard.CardName)
                                        {
                                            this.GameBoard[x, y].Brothers = true;
                                            this.GameBoard[x, y - 1].Brothers = true;
                                            FoundPair = true;

                                        }

                                    }
                                }
                            }
                            if (y < BOARD_HEIGHT - 1)
                            {
                                if (GameBoard[x, y + 1].Owner == Owner)
                                {
                                    DownCard = GetCardFromBoard(x, y + 1);
                                    if (DownCard != null)
                                    {
                                        if (CardToCheck.CardName == DownCard.CardName)
                                        {
                                            this.GameBoard[x, y].Brothers = true;
                                            this.GameBoard[x, y + 1].Brothers = true;
                                            FoundPair = true;

                                        }

                                    }
                                }
                            }
                            if (FoundPair)
                                BrotherAlert = true;
                            else
                                this.GameBoard[x, y].Brothers = false;
                        }
                    }


                }
            }

            if (BullyAlert)
                CommentryHandler.AddMessage("Bully!");
            if (BrotherAlert)
                CommentryHandler.AddMessage("Brothers!");
        }
        /// <summary>
        /// Resolves captures from the card on (x, y) for RootPlayer. Each neighbour not held by
        /// RootPlayer that has a card is compared: the card's facing edge plus this cell's modifier
        /// must be strictly greater than the neighbour's opposite edge plus the neighbour's
        /// modifier. With at least two such neighbours, Plus, Same and Lucky 12 are then tested on
        /// raw edge values, and currency is paid for the result. Combo is true when
        /// DoSpecialCapture calls this.
        /// </summary>
        public void CalculateTurn(int x, int y, int RootPlayer, Boolean Combo)
        {
            // Calls outside the 4 by 3 board do nothing.
            if (x < 0 || x > 3 || y < 0 || y > 2)
                return;

            int tempx, tempy;
            // Debug colours restart at white on each call.
            for (tempx = 0; tempx < BOARD_WIDTH; tempx++)
            {
                for (tempy = 0; tempy < BOARD_HEIGHT; tempy++)
                {
                    GameBoard[tempx, tempy].HighlightDebug = Color.White;
                }
            }

            int PointsIncrement = 0;
            int InnerIncrement = 0;
            GameCard CurrentCard = null;
            CurrentCard = GetCardFromBoard(x, y);
            int AttackModifier = this.GetAttackModifier(x, y);

            int Competitor = 0; //holder for competitor attack value.
            int CapCount = 0; //How many captures in this turn.
            GameCard CompetitorCard = null; //Holder for second card.
            GameCard CardNorth = null;
            GameCard CardEast = null;
            GameCard CardSouth = null;
            GameCard CardWest = null;
            int CardCounter = 0;

            // This cell's element is used for the capture effect of every card flipped during this
            // call.
            ElementalCapture = GetElementFromBoard(x, y);

            if (x > 0)
            {
                // Only cells not held by RootPlayer are checked. An empty cell returns no card and
                // is skipped, so CardCounter counts only opposing cards that touch this one.
                if (GameBoard[x - 1, y].Owner != RootPlayer)
                {
                    CardWest = GetCardFromBoard(x - 1, y);
                    Competitor = GetAttackModifier(x - 1, y);
                    GameBoard[x - 1, y].HighlightDebug = Color.Yellow;
                    if (CardWest != null)
                    {
                        CardCounter++;
                        // The comparison is strict. West 6 with modifier +1 (7) against East 7
                        // with 0 does not capture, while West 8 would.
                        if ((CurrentCard.WestValue + AttackModifier) > CardWest.EastValue + Competitor)
                        {
                            if (!ComboTurn)
                            {
                                if (Combo)
                                {
                                    CommentryHandler.AddMessage("Combo!");
                                    ComboTurn = true;
                                }
                            }
                            CapCount = CapCount + 1;
                            CaptureCard(x - 1, y, RootPlayer);
                            InnerIncrement = InnerIncrement + Currency.CAPTURE_WORTH;
                        }
                    }
                }
            }
            if (x < BOARD_WIDTH-1)
            {
                if (GameBoard[x + 1, y].Owner != RootPlayer)
                {
                    CardEast = GetCardFromBoard(x + 1, y);
                    Competitor = GetAttackModifier(x + 1, y);
                    GameBoard[x + 1, y].HighlightDebug = Color.Red;
                    if (CardEast != null)
                    {
                        CardCounter++;
                        if ((CurrentCard.EastValue + AttackModifier) > CardEast.WestValue + Competitor)
                        {
                            if (!ComboTurn)
                            {
                                if (Combo)
                                {
                                    CommentryHandler.AddMessage("Combo!");
                                    ComboTurn = true;
                                }
                            }
                            CapCount = CapCount + 1;
                            InnerIncrement = InnerIncrement + Currency.CAPTURE_WORTH;
                            CaptureCard(x + 1, y, RootPlayer);
                        }
                    }
                }
            }
            if (y > 0)
            {
                if (GameBoard[x, y - 1].Owner != RootPlayer)
                {
                    CardNorth = GetCardFromBoard(x, y - 1);
                    Competitor = GetAttackModifier(x, y - 1);
                    GameBoard[x, y - 1].HighlightDebug = Color.Blue;
                    if (CardNorth != null)
                    {
                        CardCounter++;
                        if ((CurrentCard.NorthValue + AttackModifier) > CardNorth.SouthValue + Competitor)
                        {
                            if (!ComboTurn)
                            {
                                if (Combo)
                                {
                                    CommentryHandler.AddMessage("Combo!");
                                    ComboTurn = true;
                                }
                            }
                            CapCount = CapCount + 1;
                            InnerIncrement = InnerIncrement + Currency.CAPTURE_WORTH;
                            CaptureCard(x, y - 1, RootPlayer);
                        }
                    }
                }
            }
            if (y < BOARD_HEIGHT-1)
            {
                if (GameBoard[x, y + 1].Owner != RootPlayer)
                {
                    CardSouth = GetCardFromBoard(x, y + 1);
                    Competitor = GetAttackModifier(x, y + 1);
                    GameBoard[x, y + 1].HighlightDebug = Color.Green;
                    if (CardSouth != null)
                    {
                        CardCounter++;
                        if ((CurrentCard.SouthValue + AttackModifier) > CardSouth.NorthValue + Competitor)
                        {
                            if (!ComboTurn)
                            {
                                if (Combo)
                                {
                                    CommentryHandler.AddMessage("Combo!");
                                    ComboTurn = true;
                                }
                            }
                            CapCount = CapCount + 1;
                            InnerIncrement = InnerIncrement + Currency.CAPTURE_WORTH;
                            CaptureCard(x, y + 1, RootPlayer);
                        }
                    }
                }
            }

            // Capture currency grows with the square of the count. InnerIncrement is CAPTURE_WORTH
            // per capture and is multiplied by CapCount again, so 3 captures pay 9 times
            // CAPTURE_WORTH.
            PointsIncrement = PointsIncrement + (InnerIncrement * CapCount);

            // The special rules need at least two opposing cards touching this one.
            if (CardCounter >= 2)	//Start all wanted bonuses.
            {
                int MatchCount = 0;
                Boolean MatchEast = false, MatchSouth = false, MatchNorth = false, MatchWest = false;
                if (Rules.GameRule_Plus)	//Start plus rule code.
                {
                    // Plus adds each touching pair of edges without modifiers, using -1 for a
                    // missing side, and marks both sides of every pair of equal sums. For example,
                    // north 4 against 6 and east 3 against 7 both sum to 10, so north and east are
                    // captured.
                    PlusRuleHelper[] Plus = new PlusRuleHelper[4];
                    int PairCounter = 0;
                    for (int loop = 0; loop < 4; loop++)
                    {
                        Plus[loop].Value = -1;
                        Plus[loop].Paired = false;
                    }

                    if (CardNorth != null)
                    {
                        Plus[0].Value = CardNorth.SouthValue + CurrentCard.NorthValue;
                    }
                    else
                        Plus[0].Value = -1;
                    if (CardEast != null)
                    {
                        Plus[1].Value = CardEast.WestValue + CurrentCard.EastValue;
                    }
                    else
                        Plus[1].Value = -1;
                    if (CardSouth != null)
                    {
                        Plus[2].Value = CardSouth.NorthValue + CurrentCard.SouthValue;
                    }
                    else
                        Plus[2].Value = -1;
                    if (CardWest != null)
                    {
                        Plus[3].Value = CardWest.EastValue + CurrentCard.WestValue;
                    }
                    else
                        Plus[3].Value = -1;

                    for (int loop = 0; loop < 4; loop++)
                    {
                        if (Plus[loop].Paired == false && Plus[loop].Value != -1)
                        {
                            for (int loop2 = 0; loop2 < 4; loop2++)
                            {
                                if (loop2 != loop)
                                {
                                    if (Plus[loop2].Value != -1)
                                    {
                                        if (Plus[loop].Value == Plus[loop2].Value)
                                        {
                                            Plus[loop].Paired = true;
                                            Plus[loop2].Paired = true;
                                            PairCounter = PairCounter + 2;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // PairCounter rises by 2 for each matching pair found, so any single pair is
                    // enough.
                    if (PairCounter > 1)
                    {
                        PointsIncrement = PointsIncrement + Currency.PLUS_WORTH;
                        if (Plus[0].Paired == true)
                            MatchNorth = true;
                        if (Plus[1].Paired == true)
                            MatchEast = true;
                        if (Plus[2].Paired == true)
                            MatchSouth = true;
                        if (Plus[3].Paired == true)
                            MatchWest = true;

                        CaptureTurn = true;
                        CommentryHandler.AddMessage("Plus!");
                        // The booleans are passed in the parameter order north, south, west, east.
                        // MatchNorth is the y-1 side, MatchSouth y+1, MatchWest x-1 and MatchEast x+1.
                        DoSpecialCapture(MatchNorth, MatchSouth, MatchWest, MatchEast, RootPlayer, x, y);

                    }


                }	// End plus rule code.
                // Same: sides whose touching edges are equal, with two or more required. The flags
                // are reset first, so only this rule's sides are captured.
                if (Rules.GameRule_Same)	//Same rule start code.
                {
                    MatchEast = false;
                    MatchNorth = false;
                    MatchSouth = false;
                    MatchWest = false;
                    MatchCount = 0;
                    if (CardNorth != null)
                    {
                        if (CardNorth.SouthValue == CurrentCard.NorthValue)
                        {
                            MatchNorth = true;
                            MatchCount = MatchCount + 1;
                        }
                    }
                    if (CardWest != null)
                    {
                        if (CardWest.EastValue == CurrentCard.WestValue)
                        {
                            MatchWest = true;
                            MatchCount = MatchCount + 1;
                        }
                    }
                    if (CardSouth != null)
                    {
                        if (CardSouth.NorthValue == CurrentCard.SouthValue)
                        {
                            MatchSouth = true;
                            MatchCount = MatchCount + 1;
                        }
                    }
                    if (CardEast != null)
                    {
                        if (CardEast.WestValue == CurrentCard.EastValue)
                        {
                            MatchEast = true;
                            MatchCount = MatchCount + 1;
                        }
                    }

                    if (MatchCount >= 2)
                    {
                        PointsIncrement = PointsIncrement + Currency.SAME_WORTH;
                        CaptureTurn = true;
                        CommentryHandler.AddMessage("Same!");
                        DoSpecialCapture(MatchNorth, MatchSouth, MatchWest, MatchEast, RootPlayer, x, y);

                    }
                }	// Same rule end code.
                // Lucky 12: sides whose touching edges sum to exactly 12, with two or more
                // required, for example 5 against 7 and 9 against 3.
                if (Rules.GameRule_Lucky12)	// Lucky 12 code Start.
                {
                    MatchEast = false;
                    MatchNorth = false;
                    MatchSouth = false;
                    MatchWest = false;
                    MatchCount = 0;
                    if (CardNorth != null)
                    {
                        if (CardNorth.SouthValue + CurrentCard.NorthValue == 12)
                        {
                            MatchNorth = true;
                            MatchCount = MatchCount + 1;
                        }
                    }
                    if (CardWest != null)
                    {
                        if (CardWest.EastValue + CurrentCard.WestValue == 12)
                        {
                            MatchWest = true;
                            MatchCount = MatchCount + 1;
                        }
                    }
                    if (CardSouth != null)
                    {
                        if (CardSouth.NorthValue + CurrentCard.SouthValue == 12)
                        {
                            MatchSouth = true;
                            MatchCount = MatchCount + 1;
                        }
                    }
                    if (CardEast != null)
                    {
                        if (CardEast.WestValue + CurrentCard.EastValue == 12)
                        {
                            MatchEast = true;
                            MatchCount = MatchCount + 1;
                        }
                    }

                    if (MatchCount >= 2)
                    {
                        PointsIncrement = PointsIncrement + Currency.LUCKY12_WORTH;
                        CaptureTurn = true;
                        CommentryHandler.AddMessage("Lucky 12!");
                        DoSpecialCapture(MatchNorth, MatchSouth, MatchWest, MatchEast, RootPlayer, x, y);

                    }
                }
            }	//End all wanted bonuses.			

            // A plain capture message is added only if no special rule has already reported this
            // update.
            if (!CaptureTurn)
            {
                if (CapCount > 0)
                {
                    CommentryHandler.AddMessage("Capture!");
                    CaptureTurn = true;
                }
            }
            // Payment goes to the placing side. Player 2 is paid only as a real profile, outside
            // VERSUS_AI and HOTSEAT. Each combo step is its own call and pays separately.
            if (PointsIncrement > 0)
            {
                if (RootPlayer == 1)
                {
                    Currency.GivePlayerCurrency(SystemVars.g_PlayerOneProfile, PointsIncrement);
                    this.RoundCurrencyP1 += PointsIncrement;
                }
                else if(SystemVars.g_PlayerTwoProfile != null && GameMode != GAME_MODES.VERSUS_AI && GameMode != GAME_MODES.HOTSEAT)
                {
                    Currency.GivePlayerCurrency(SystemVars.g_PlayerTwoProfile, PointsIncrement);
                    this.RoundCurrencyP2 += PointsIncrement;
                }

                // The bonus banner is shown only for local human players: player 1, or player 2 in
                // HOTSEAT_2.
                if (RootPlayer == 2 && GameMode == GAME_MODES.HOTSEAT_2)
                {
                    BonusMessage = LocalLanguage.Bonus + " +" + PointsIncrement.ToString() + " TC";
                    this.BonusMessageTimer = Environment.TickCount;
                    return;
                }
                if (RootPlayer == 1)
                {
                    BonusMessage = LocalLanguage.Bonus + " +" + PointsIncrement.ToString() + " TC";
                    this.BonusMessageTimer = Environment.TickCount;
                }
            }
        }

        /// <summary>
        /// Captures each matched side and, under the Combo rule, runs CalculateTurn from the
        /// captured cell with Combo set. Each cell is flipped to RootPlayer before its own call,
        /// and only cells not held by RootPlayer can become targets, so a chain of nested calls
        /// never repeats a cell and its depth is bounded by the twelve cells.
        /// </summary>
        public void DoSpecialCapture(Boolean MatchNorth, Boolean MatchSouth, Boolean MatchWest, Boolean MatchEast, int RootPlayer, int x, int y)
        {
            if (MatchNorth == true)
            {

                // North means y - 1 here, matching the CardNorth slot in CalculateTurn.
                CaptureCard(x , y- 1, RootPlayer);
                if (Rules.GameRule_Combo)
                    CalculateTurn(x, y - 1, RootPlayer, true);
            }
            if (MatchEast == true)
            {
                CaptureCard(x + 1, y, RootPlayer);
                if (Rules.GameRule_Combo)
                    CalculateTurn(x + 1, y, RootPlayer, true);
            }
            if (MatchSouth == true)
            {
                CaptureCard(x, y + 1, RootPlayer);
                if (Rules.GameRule_Combo)
                    CalculateTurn(x, y + 1, RootPlayer, true);
            }
            if (MatchWest == true)
            {
                CaptureCard(x - 1, y, RootPlayer);
                if (Rules.GameRule_Combo)
                    CalculateTurn(x - 1, y, RootPlayer, true);
            }
        }

        /// <summary>
        /// Returns the card on a cell from the deck of the player who placed it (OriginalOwner), or
        /// null when the cell is empty or outside the board. Owner only tracks who holds the cell
        /// now.
        /// </summary>
        public GameCard GetCardFromBoard(int x, int y)
        {
            if (x < 0 || x > 3 || y < 0 || y > 2)
                return null;

            if (GameBoard[x, y].OriginalOwner > 0)
            {
                if (GameBoard[x, y].OriginalOwner == 1)
                {
                    return PlayerOneDeck[GameBoard[x, y].CardID];
                }
                else
                {
                    return PlayerTwoDeck[GameBoard[x, y].CardID];
                }
            }
            else
                return null;
        }

        /// <summary>
        /// Gives a cell to NewOwner. It starts the cell's flip, sound and particle effects, stores
        /// the capturing element effect, and recolours the gem and cell at once, using the first
        /// texture for an even KeyGen and the second for an odd one. It then starts a 1.5 second
        /// camera move that looks at the cell from 8 units above, sets DoFlash, and counts toward
        /// TotalTurnCaptures.
        /// </summary>
        public void CaptureCard(int x, int y, int NewOwner)
        {
            int KeyGen = ((y) * 4) + x;
            GameBoard[x, y].Owner = NewOwner;
            GameBoard[x, y].FlipCard = true;
            GameBoard[x, y].FlipSfx = true;
            GameBoard[x, y].FlipGfx = true;
            GameBoard[x, y].ElementalEffect = ElementalCapture;
            if (NewOwner == 1)
            {
                GameBoardModel.TextureObjectMesh("gem" + (KeyGen + 1).ToString(), GemGreenTexture);
                if (KeyGen % 2 == 0)
                {
                    GameBoardModel.TextureObjectMesh("cell" + (KeyGen + 1).ToString(), GreenTexture);
                }
                else
                {
                    GameBoardModel.TextureObjectMesh("cell" + (KeyGen + 1).ToString(), GreenTexture2);
                }
            }
            else
            {
                GameBoardModel.TextureObjectMesh("gem" + (KeyGen + 1).ToString(), GemRedTexture);
                if (KeyGen % 2 == 0)
                {
                    GameBoardModel.TextureObjectMesh("cell" + (KeyGen + 1).ToString(), BlueTexture);
                }
                else
                {
                    GameBoardModel.TextureObjectMesh("cell" + (KeyGen + 1).ToString(), BlueTexture2);
                }
            }

            CameraEventLook.X = GameBoard[x, y].Xpos;
            CameraEventLook.Y = GameBoard[x, y].Ypos;
            CameraEventLook.Z = 0.01f;
            int RandomAngle = SystemVars.g_RandomGenerator.Next(-80, 80);
            float Angle = MathHelper.ToRadians(RandomAngle);
            CameraEventPosition.X = GameBoard[x, y].Xpos;
            CameraEventPosition.Y = GameBoard[x, y].Ypos;
            CameraEventPosition.Z = 8;

            CameraEventTimer = Environment.TickCount;
            CameraEvent = true;
            DoFlash = true;

            TotalTurnCaptures++;
        }
        #endregion
        /// <summary>
        /// Returns the cursor to the current player's hand and clears the card's raised highlight.
        /// </summary>
        public void CancelPlacement()
        {
            if (WhosTurn == 1)
            {
                this.nCursorMode = CURSOR_MODES.PLAYER_ONE_HAND;
                PlayerOneDeck[nCursorCard].Selected = false;
            }
            else
            {
                this.nCursorMode = CURSOR_MODES.PLAYER_TWO_HAND;
                PlayerTwoDeck[nCursorCard].Selected = false;
            }
        }

        /// <summary>
        /// Moves to the next card still in hand. It steps past played cards; if it runs past index
        /// 5, it walks back up to the nearest card still in hand, which can be the starting card.
        /// For example, from 1 with cards 2 and 3 played it lands on 4, and from 1 with 2 to 5
        /// played it returns to 1. At index 5 nothing happens.
        /// </summary>
        public void MoveCursorDownSafe()
        {
            if (nCursorCard < 5)
            {
                nCursorCard++;
                if (WhosTurn == 1)
                {
                    while (PlayerOneDeck[nCursorCard].InHand == false)
                    {
                        nCursorCard++;
                        if (nCursorCard > 5)
                        {
                            nCursorCard = 5;
                            break;
                        }
                    }
                    while (PlayerOneDeck[nCursorCard].InHand == false)
                    {
                        nCursorCard--;
                        if (nCursorCard < 0)
                        {
                            nCursorCard = 0;
                            return;
                        }
                    }
                }
                else
                {
                    while (PlayerTwoDeck[nCursorCard].InHand == false)
                    {
                        nCursorCard++;
                        if (nCursorCard > 5)
                        {
                            nCursorCard = 5;
                            break;
                        }
                    }
                    while (PlayerTwoDeck[nCursorCard].InHand == false)
                    {
                        nCursorCard--;
                        if (nCursorCard < 0)
                        {
                            nCursorCard = 0;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves to the previous card still in hand, mirroring MoveCursorDownSafe. For example,
        /// from 4 with cards 3 and 2 played it lands on 1, and from 4 with 0 to 3 played it returns
        /// to 4. At index 0 nothing happens.
        /// </summary>
        public void MoveCursorUpSafe()
        {
            if (nCursorCard > 0)
            {
                nCursorCard--;
                if (WhosTurn == 1)
                {
                    while (this.PlayerOneDeck[nCursorCard].InHand == false)
                    {
                        nCursorCard--;
                        if (nCursorCard < 0)
                        {
                            nCursorCard = 0;
                            break;
                        }
                    }
                    while (this.PlayerOneDeck[nCursorCard].InHand == false)
                    {
                        nCursorCard++;
                        if (nCursorCard > 5)
                        {
                            nCursorCard = 5;
                            return;
                        }
                    }
                }
                else
                {
                    while (PlayerTwoDeck[nCursorCard].InHand == false)
                    {
                        nCursorCard--;
                        if (nCursorCard < 0)
                        {
                            nCursorCard = 0;
                            break;
                        }
                    }
                    while (PlayerTwoDeck[nCursorCard].InHand == false)
                    {
                        nCursorCard++;
                        if (nCursorCard > 5)
                        {
                            nCursorCard = 5;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the cursor to the board and makes the hovered card the only Selected card in
        /// either hand. CalculateCardPositions draws the selected card raised and enlarged.
        /// </summary>
        public void SelectCard()
        {
            this.nCursorMode = CURSOR_MODES.ON_BOARD;
            for (int loop = 0; loop < 6; loop++)
            {
                PlayerOneDeck[loop].Selected = false;
                PlayerTwoDeck[loop].Selected = false;
            }
            if (WhosTurn == 1)
                PlayerOneDeck[nCursorCard].Selected = true;
            else
                PlayerTwoDeck[nCursorCard].Selected = true;

        }

        /// <summary>
        /// Places the 3D cursor 2.5 units right of player 1's hovered card facing 0 degrees, or 2.5
        /// units left of player 2's hovered card facing 180 degrees, in both cases 0.2 higher than
        /// the card. On the board it sits over the hovered cell at Z 1.5, facing 270 degrees.
        /// </summary>
        public void CalculateCursorPosition()
        {
            switch (this.nCursorMode)
            {
                case CURSOR_MODES.PLAYER_ONE_HAND:
                    this.CursorModel.Rotation.Y = MathHelper.ToRadians(0);
                    this.CursorModel.PositionObject(PlayerOneDeck[nCursorCard].CardBaseModel.Position.X + 2.5f, PlayerOneDeck[nCursorCard].CardBaseModel.Position.Y + 0.2f, PlayerOneDeck[nCursorCard].CardBaseModel.Position.Z);

                    break;
                case CURSOR_MODES.PLAYER_TWO_HAND:
                    this.CursorModel.Rotation.Y = MathHelper.ToRadians(180);
                    this.CursorModel.PositionObject(PlayerTwoDeck[nCursorCard].CardBaseModel.Position.X - 2.5f, PlayerTwoDeck[nCursorCard].CardBaseModel.Position.Y + 0.2f, PlayerTwoDeck[nCursorCard].CardBaseModel.Position.Z);

                    break;
                case CURSOR_MODES.ON_BOARD:
                    this.CursorModel.Rotation.Y = MathHelper.ToRadians(270);
                    this.CursorModel.PositionObject(GameBoard[nCursorBoardX, nCursorBoardY].Xpos, GameBoard[nCursorBoardX, nCursorBoardY].Ypos, 1.5f);

                    break;
            }
        }

        /// <summary>
        /// Advances capture effects for each cell. The flip sound and a square particle burst fire
        /// once. FlipValue grows by 9 degrees per call and resets to 0 after passing 360, which
        /// takes 41 calls. A pending elemental effect spawns its particles once and is then
        /// cleared.
        /// </summary>
        public void HandleBoardEvents()
        {
            float Speed = 9.0f;
            for (int x = 0; x < BOARD_WIDTH; x++)
            {
                for (int y = 0; y < BOARD_HEIGHT; y++)
                {
                    if (GameBoard[x, y].FlipCard == true)
                    {
                        if (GameBoard[x, y].FlipSfx)
                        {
                            this.PlayAudioSfxCapture();
                            GameBoard[x, y].FlipSfx = false;
                        }
                        if (GameBoard[x, y].FlipGfx)
                        {
                            // Particle rectangles start at the cell's top-left corner, 1.25 left
                            // of and 1.75 above its centre, and measure 2.5 by 3.5, the spacing
                            // between cell centres.
                            SystemVars.g_ParticleSystem.CreateSquareCornerSpread("DATA_2D/zoom", new Vector3(GameBoard[x, y].Xpos - 1.25f, GameBoard[x, y].Ypos + 1.75f, 0.3f), new Vector2(2.5f, 3.5f), 0.09f);
                            GameBoard[x, y].FlipGfx = false;
                        }
                        GameBoard[x, y].FlipValue += Speed;
                        if (GameBoard[x, y].FlipValue > 360)
                        {
                            GameBoard[x, y].FlipValue = 0;
                            GameBoard[x, y].FlipCard = false;
                        }
                    }

                    if (GameBoard[x, y].ElementalEffect != CARD_ELEMENTS.NONE)
                    {
                        switch (GameBoard[x, y].ElementalEffect)
                        {
                            case CARD_ELEMENTS.EARTH:
                                SystemVars.g_ParticleSystem.CreateRandomMoveEffect("DATA_2D/EarthEffect", new Vector3(0.04f, 0.04f, 0.0f), new Vector3(GameBoard[x, y].Xpos - 1.25f, GameBoard[x, y].Ypos + 1.75f, 0.3f), new Vector2(2.5f, 3.5f), 1.1f, 1200, 1.7f, new Vector3(0, 0, 0.03f));
                                GameBoard[x, y].ElementalEffect = CARD_ELEMENTS.NONE;
                                break;
                            case CARD_ELEMENTS.HOLY:
                                SystemVars.g_ParticleSystem.CreateRandomMoveEffect("DATA_2D/HolyEffect", new Vector3(0.04f, 0.04f, 0.0f), new Vector3(GameBoard[x, y].Xpos - 1.25f, GameBoard[x, y].Ypos + 1.75f, 0.3f), new Vector2(2.5f, 3.5f), 1.1f, 1200, 1.7f, new Vector3(0, 0, 0.03f));
                                GameBoard[x, y].ElementalEffect = CARD_ELEMENTS.NONE;
                                break;
                            case CARD_ELEMENTS.FIRE:
                                SystemVars.g_ParticleSystem.CreateRandomMoveEffect("DATA_2D/FireEffect", new Vector3(0.04f, 0.04f, 0.0f), new Vector3(GameBoard[x, y].Xpos - 1.25f, GameBoard[x, y].Ypos + 1.75f, 0.3f), new Vector2(2.5f, 3.5f), 1.1f, 1200, 1.7f, new Vector3(0, 0, 0.03f));
                                GameBoard[x, y].ElementalEffect = CARD_ELEMENTS.NONE;
                                break;
                            case CARD_ELEMENTS.WATER:
                                SystemVars.g_ParticleSystem.CreateRandomMoveEffect("DATA_2D/WaterEffect", new Vector3(0.01f, 0.01f, 0.0f), new Vector3(GameBoard[x, y].Xpos - 1.25f, GameBoard[x, y].Ypos + 1.75f, 0.3f), new Vector2(2.5f, 3.5f), 1.6f, 2600, 1.4f, new Vector3(0, 0, 0.0f));
                                GameBoard[x, y].ElementalEffect = CARD_ELEMENTS.NONE;
                                break;
                            case CARD_ELEMENTS.WIND:
                                SystemVars.g_ParticleSystem.CreateRandomMoveEffect("DATA_2D/WindEffect", new Vector3(0.01f, 0.01f, 0.0f), new Vector3(GameBoard[x, y].Xpos - 1.25f, GameBoard[x, y].Ypos + 1.75f, 0.3f), new Vector2(2.5f, 3.5f), 2.0f, 2600, 0.9f, new Vector3(0, 0, 0.30f));
                                GameBoard[x, y].ElementalEffect = CARD_ELEMENTS.NONE;
                                break;
                            case CARD_ELEMENTS.SHADOW:
                                // Shadow particles use standard alpha blending without depth
                                // writes, passed in as an override.
                                BlendModeOverride ShadowBlend = new BlendModeOverride();
                                ShadowBlend.AlphaBlendEnable = true;
                                ShadowBlend.BlendFunc = Microsoft.Xna.Framework.Graphics.BlendFunction.Add;
                                ShadowBlend.DestinationBlend = Blend.InverseSourceAlpha;
                                ShadowBlend.SourceBlend = Blend.SourceAlpha;
                                ShadowBlend.DepthBufferWriteEnable = false;
                                SystemVars.g_ParticleSystem.CreateRandomMoveEffect("DATA_2D/ShadowEffect", new Vector3(0.01f, 0.01f, 0.0f), new Vector3(GameBoard[x, y].Xpos - 1.25f, GameBoard[x, y].Ypos + 1.75f, 0.3f), new Vector2(2.5f, 3.5f), 1.3f, 1200, 2.7f, new Vector3(0, 0, 0.03f), ShadowBlend);
                                GameBoard[x, y].ElementalEffect = CARD_ELEMENTS.NONE;
                                break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Places every card on each call. Hand cards sit in columns at X -6.05 for player 1 and
        /// 13.05 for player 2; the selected or hovered card moves toward the board, rises and
        /// scales to 1.4. Hand rotations depend on the Open rule, whose turn it is, and hotseat.
        /// Cards on the board sit on their cell, turned by its FlipValue and lifted while flipping.
        /// Cards in transit move 0.7 per call.
        /// </summary>
        public void CalculateCardPositions()
        {
            float LrMove = 1.25f;
            float UdMove = 0.7f;
            float zMove = 0.0f;
            float sMove = 0.9f;
            float sselect = 1.4f;
            for (int loop = 0; loop < 6; loop++)
            {
                if (PlayerOneDeck[loop].CardTransitState == CARD_TRANSIT_STATE.TRANSIT_COMPLETE)
                {
                    if (PlayerOneDeck[loop].InHand == true)
                    {
                        if (PlayerOneDeck[loop].Selected == true)
                        {
                            PlayerOneDeck[loop].CardBaseModel.fScale = sselect;
                            // A selected player 1 card sits at X -5.05, Y 8.6 - loop * 1.5, and Z
                            // raised by 1.1.
                            PlayerOneDeck[loop].CardBaseModel.PositionObject(-6.3f + LrMove, 7.7f - (loop * 1.5f) + sMove, zMove + loop * 0.04f + 1.1f);
                        }
                        else
                        {
                            PlayerOneDeck[loop].CardBaseModel.PositionObject(-7.3f + LrMove, 6 - (loop * 1.5f) + sMove, zMove + loop * 0.04f + 0.01f);
                            if (loop == this.nCursorCard && this.nCursorMode == CURSOR_MODES.PLAYER_ONE_HAND)
                            {
                                PlayerOneDeck[loop].CardBaseModel.PositionObject(-6.3f + LrMove, 7.7f - (loop * 1.5f) + sMove, zMove + loop * 0.04f + 1.1f);
                                PlayerOneDeck[loop].CardBaseModel.fScale = sselect;
                            }
                            else
                                PlayerOneDeck[loop].CardBaseModel.fScale = 1.0f;
                        }
                        if (Rules.GameRule_Open)
                        {
                            PlayerOneDeck[loop].CardBaseModel.Rotation.X = MathHelper.ToRadians(68.0f);
                            PlayerOneDeck[loop].CardBaseModel.Rotation.Y = MathHelper.ToRadians(45.0f);
                        }
                        else if (WhosTurn == 1)
                        {
                            PlayerOneDeck[loop].CardBaseModel.Rotation.X = MathHelper.ToRadians(68.0f);
                            PlayerOneDeck[loop].CardBaseModel.Rotation.Y = MathHelper.ToRadians(45.0f);
                            PlayerOneDeck[loop].CardBaseModel.Rotation.Z = MathHelper.ToRadians(0.0f);
                        }
                        else if (this.GameMode == GAME_MODES.HOTSEAT || this.GameMode == GAME_MODES.HOTSEAT_2)
                        {
                            PlayerOneDeck[loop].CardBaseModel.Rotation.X = MathHelper.ToRadians(68.0f);
                            PlayerOneDeck[loop].CardBaseModel.Rotation.Y = MathHelper.ToRadians(45.0f);
                            this.test_delete += 0.05f;
                            PlayerOneDeck[loop].CardBaseModel.Rotation.Z = MathHelper.ToRadians(180.0f);
                        }
                    }
                    else
                    {
                        float FlipValue = GameBoard[PlayerOneDeck[loop].nBoardCellX, PlayerOneDeck[loop].nBoardCellY].FlipValue;
                        float FlipLoc = 0;
                        // While a flip is under way (FlipValue above 0), player 1's board card is
                        // lifted by 1.5; player 2's further down is lifted by 3.
                        if (FlipValue > 0.0f)
                        {
                            FlipLoc = 1.5f;

                        }

                        PlayerOneDeck[loop].CardBaseModel.Rotation.X = MathHelper.ToRadians(90);
                        PlayerOneDeck[loop].CardBaseModel.Rotation.Y = MathHelper.ToRadians(FlipValue);
                        PlayerOneDeck[loop].CardBaseModel.PositionObject(GameBoard[PlayerOneDeck[loop].nBoardCellX, PlayerOneDeck[loop].nBoardCellY].Xpos, GameBoard[PlayerOneDeck[loop].nBoardCellX, PlayerOneDeck[loop].nBoardCellY].Ypos, -0.01f + FlipLoc);
                        PlayerOneDeck[loop].CardBaseModel.fScale = 1.0f;
                    }
                }
                else
                {
                    // Any card still in transit keeps TurnWait set; only a landing clears it.
                    TurnWait = true;
                    if (PlayerOneDeck[loop].CardTransitState == CARD_TRANSIT_STATE.LEAVING_SCREEN)
                    {
                        // Player 1's card slides left 0.7 per call until its projected screen X
                        // falls to -100 or less. It then jumps 20 units above its cell and falls
                        // 0.7 per call, passing the cell's Ypos on the 29th step (20 / 0.7 ≈
                        // 28.6).
                        if (UtilityFunctions.Project3dTo2d(PlayerOneDeck[loop].CardBaseModel.Position.X, PlayerOneDeck[loop].CardBaseModel.Position.Y, PlayerOneDeck[loop].CardBaseModel.Position.Z, GameCamera).X > -100)
                        {

                            PlayerOneDeck[loop].CardBaseModel.PositionObject(PlayerOneDeck[loop].CardBaseModel.Position.X - UdMove, PlayerOneDeck[loop].CardBaseModel.Position.Y, PlayerOneDeck[loop].CardBaseModel.Position.Z);
                        }
                        else
                        {
                            PlayerOneDeck[loop].CardBaseModel.PositionObject(GameBoard[PlayerOneDeck[loop].nBoardCellX, PlayerOneDeck[loop].nBoardCellY].Xpos, GameBoard[PlayerOneDeck[loop].nBoardCellX, PlayerOneDeck[loop].nBoardCellY].Ypos + 20, -0.01f);
                            PlayerOneDeck[loop].CardBaseModel.Rotation.X = MathHelper.ToRadians(90);
                            PlayerOneDeck[loop].CardBaseModel.Rotation.Y = MathHelper.ToRadians(0);
                            PlayerOneDeck[loop].CardTransitState = CARD_TRANSIT_STATE.GOING_TO_BOARD;

                        }
                    }
                    if (PlayerOneDeck[loop].CardTransitState == CARD_TRANSIT_STATE.GOING_TO_BOARD)
                    {
                        PlayerOneDeck[loop].CardBaseModel.PositionObject(PlayerOneDeck[loop].CardBaseModel.Position.X, PlayerOneDeck[loop].CardBaseModel.Position.Y - UdMove, PlayerOneDeck[loop].CardBaseModel.Position.Z);
                        // On landing, the placed sound plays and the owner colour deferred by
                        // PlaceCard is applied, along with any pending background flash.
                        if (PlayerOneDeck[loop].CardBaseModel.Position.Y < GameBoard[PlayerOneDeck[loop].nBoardCellX, PlayerOneDeck[loop].nBoardCellY].Ypos)
                        {
                            PlayerOneDeck[loop].CardTransitState = CARD_TRANSIT_STATE.TRANSIT_COMPLETE;
                            TurnWait = false;
                            if (SystemVars.g_AudioEnabledStrict && SystemVars.g_SfxEnabled)
                                SfxCardPlaced.Play();
                            if (TextureCellBlue)
                            {
                                int KeyGen = TextureCellID - 1;
                                GameBoardModel.TextureObjectMesh("gem" + (KeyGen + 1).ToString(), GemRedTexture);
                                if (KeyGen % 2 == 0)
                                {
                                    GameBoardModel.TextureObjectMesh("cell" + (KeyGen + 1).ToString(), BlueTexture);
                                }
                                else
                                {
                                    GameBoardModel.TextureObjectMesh("cell" + (KeyGen + 1).ToString(), BlueTexture2);
                                }
                                TextureCellBlue = false;
                            }
                            if (TextureCellGreen)
                            {
                                int KeyGen = TextureCellID - 1;
                                GameBoardModel.TextureObjectMesh("gem" + (KeyGen + 1).ToString(), GemGreenTexture);
                                if (KeyGen % 2 == 0)
                                {
                                    GameBoardModel.TextureObjectMesh("cell" + (KeyGen + 1).ToString(), GreenTexture);
                                }
                                else
                                {
                                    GameBoardModel.TextureObjectMesh("cell" + (KeyGen + 1).ToString(), GreenTexture2);
                                }
                                TextureCellGreen = false;
                            }
                            if (DoFlash)
                            {
                                BackgroundHandler.Flash(30);
                                this.NewBackgroundDirection();
                                DoFlash = false;
                            }
                        }
                    }
                }
                if (PlayerTwoDeck[loop].CardTransitState == CARD_TRANSIT_STATE.TRANSIT_COMPLETE)
                {
                    if (PlayerTwoDeck[loop].InHand == true)
                    {
                        if (PlayerTwoDeck[loop].Selected == true)
                        {
                            PlayerTwoDeck[loop].CardBaseModel.PositionObject(13.3f - LrMove, 7.7f - (loop * 1.5f) + sMove, zMove + loop * 0.04f + 1.1f);
                            PlayerTwoDeck[loop].CardBaseModel.fScale = sselect;
                        }
                        else
                        {
                            PlayerTwoDeck[loop].CardBaseModel.PositionObject(14.3f - LrMove, 6 - (loop * 1.5f) + sMove, zMove + loop * 0.04f);
                            if (loop == this.nCursorCard && nCursorMode == CURSOR_MODES.PLAYER_TWO_HAND)
                            {
                                PlayerTwoDeck[loop].CardBaseModel.PositionObject(13.3f - LrMove, 6.7f - (loop * 1.5f) + sMove, zMove + loop * 0.04f + 1.1f);
                                PlayerTwoDeck[loop].CardBaseModel.fScale = sselect;
                            }
                            else
                                PlayerTwoDeck[loop].CardBaseModel.fScale = 1.0f;

                        }
                        if (Rules.GameRule_Open)
                        {
                            PlayerTwoDeck[loop].CardBaseModel.Rotation.X = MathHelper.ToRadians(68.0f);
                            PlayerTwoDeck[loop].CardBaseModel.Rotation.Y = MathHelper.ToRadians(315.0f);
                        }
                        else if (WhosTurn == 1)
                        {
                            PlayerTwoDeck[loop].CardBaseModel.Rotation.X = MathHelper.ToRadians(112.0f);
                            PlayerTwoDeck[loop].CardBaseModel.Rotation.Y = MathHelper.ToRadians(130.0f);

                        }
                        else if (this.GameMode == GAME_MODES.HOTSEAT || this.GameMode == GAME_MODES.HOTSEAT_2)
                        {
                            PlayerTwoDeck[loop].CardBaseModel.Rotation.X = MathHelper.ToRadians(68.0f);
                            PlayerTwoDeck[loop].CardBaseModel.Rotation.Y = MathHelper.ToRadians(315.0f);
                        }
                    }
                    else
                    {
                        float FlipValue = GameBoard[PlayerTwoDeck[loop].nBoardCellX, PlayerTwoDeck[loop].nBoardCellY].FlipValue;
                        float FlipLoc = 0;
                        if (FlipValue > 0.0f)
                        {
                            FlipLoc = 3;

                        }

                        PlayerTwoDeck[loop].CardBaseModel.Rotation.X = MathHelper.ToRadians(90);
                        PlayerTwoDeck[loop].CardBaseModel.Rotation.Y = MathHelper.ToRadians(FlipValue);
                        PlayerTwoDeck[loop].CardBaseModel.PositionObject(GameBoard[PlayerTwoDeck[loop].nBoardCellX, PlayerTwoDeck[loop].nBoardCellY].Xpos, GameBoard[PlayerTwoDeck[loop].nBoardCellX, PlayerTwoDeck[loop].nBoardCellY].Ypos, -0.01f + FlipLoc);
                        PlayerTwoDeck[loop].CardBaseModel.fScale = 1.0f;
                    }
                }
                else
                {
                    TurnWait = true;
                    if (PlayerTwoDeck[loop].CardTransitState == CARD_TRANSIT_STATE.LEAVING_SCREEN)
                    {
                        // Player 2's card leaves to the right until its projected X is at least
                        // the viewport width plus 100.
                        if (UtilityFunctions.Project3dTo2d(PlayerTwoDeck[loop].CardBaseModel.Position.X, PlayerTwoDeck[loop].CardBaseModel.Position.Y, PlayerTwoDeck[loop].CardBaseModel.Position.Z, GameCamera).X < SystemVars.g_MainDevice.GraphicsDevice.Viewport.Width + 100)
                        {

                            PlayerTwoDeck[loop].CardBaseModel.PositionObject(PlayerTwoDeck[loop].CardBaseModel.Position.X + UdMove, PlayerTwoDeck[loop].CardBaseModel.Position.Y, PlayerTwoDeck[loop].CardBaseModel.Position.Z);
                        }
                        else
                        {
                            PlayerTwoDeck[loop].CardBaseModel.PositionObject(GameBoard[PlayerTwoDeck[loop].nBoardCellX, PlayerTwoDeck[loop].nBoardCellY].Xpos, GameBoard[PlayerTwoDeck[loop].nBoardCellX, PlayerTwoDeck[loop].nBoardCellY].Ypos + 20, -0.01f);
                            PlayerTwoDeck[loop].CardBaseModel.Rotation.X = MathHelper.ToRadians(90);
                            PlayerTwoDeck[loop].CardBaseModel.Rotation.Y = MathHelper.ToRadians(0);
                            PlayerTwoDeck[loop].CardTransitState = CARD_TRANSIT_STATE.GOING_TO_BOARD;
                        }
                    }
                    if (PlayerTwoDeck[loop].CardTransitState == CARD_TRANSIT_STATE.GOING_TO_BOARD)
                    {
                        PlayerTwoDeck[loop].CardBaseModel.PositionObject(PlayerTwoDeck[loop].CardBaseModel.Position.X, PlayerTwoDeck[loop].CardBaseModel.Position.Y - UdMove, PlayerTwoDeck[loop].CardBaseModel.Position.Z);
                        if (PlayerTwoDeck[loop].CardBaseModel.Position.Y < GameBoard[PlayerTwoDeck[loop].nBoardCellX, PlayerTwoDeck[loop].nBoardCellY].Ypos)
                        {
                            PlayerTwoDeck[loop].CardTransitState = CARD_TRANSIT_STATE.TRANSIT_COMPLETE;
                            TurnWait = false;
                            if (SystemVars.g_AudioEnabledStrict && SystemVars.g_SfxEnabled)
                                SfxCardPlaced.Play();
                            if (TextureCellBlue)
                            {
                                int KeyGen = TextureCellID - 1;
                                GameBoardModel.TextureObjectMesh("gem" + (KeyGen + 1).ToString(), GemRedTexture);
                                if (KeyGen % 2 == 0)
                                {
                                    GameBoardModel.TextureObjectMesh("cell" + (KeyGen + 1).ToString(), BlueTexture);
                                }
                                else
                                {
                                    GameBoardModel.TextureObjectMesh("cell" + (KeyGen + 1).ToString(), BlueTexture2);
                                }
                                TextureCellBlue = false;
                            }
                            if (TextureCellGreen)
                            {
                                int KeyGen = TextureCellID - 1;
                                GameBoardModel.TextureObjectMesh("gem" + (KeyGen + 1).ToString(), GemGreenTexture);
                                if (KeyGen % 2 == 0)
                                {
                                    GameBoardModel.TextureObjectMesh("cell" + (KeyGen + 1).ToString(), GreenTexture);
                                }
                                else
                                {
                                    GameBoardModel.TextureObjectMesh("cell" + (KeyGen + 1).ToString(), GreenTexture2);
                                }
                                TextureCellGreen = false;
                            }

                            if (DoFlash)
                            {
                                BackgroundHandler.Flash(30);
                                NewBackgroundDirection();
                                DoFlash = false;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Rerolls both scroll directions until at least one differs from before. Next(100) above
        /// 50 (51 to 99) gives -1, so -1 has a 49 percent chance on each axis. For example, from
        /// (1, 1) it keeps rolling until one axis is -1.
        /// </summary>
        private void NewBackgroundDirection()
        {
            int LastX = BackgroundSpeedX;
            int LastY = BackgroundSpeedY;
            while (LastX == BackgroundSpeedX && LastY == BackgroundSpeedY)
            {
                int GotRandomX50 = SystemVars.g_RandomGenerator.Next(100);
                int GotRandomY50 = SystemVars.g_RandomGenerator.Next(100);
                if (GotRandomX50 > 50)
                    BackgroundSpeedX = -1;
                else
                    BackgroundSpeedX = 1;
                if (GotRandomY50 > 50)
                    BackgroundSpeedY = -1;
                else
                    BackgroundSpeedY = 1;
            }
        }



        /// <summary>
        /// Orbits the camera around a point near the board, the board position shifted -0.8 in X
        /// and +0.8 in Z, at radius 18 and height 5 with Z as up. It advances 0.55 degrees per
        /// call, about 655 calls per circle. It does nothing while the shoulder view is held.
        /// </summary>
        private void RotateCameraAroundCenter()
        {
            if (CameraFocusBoard)
                return;

            float BcentreX = 0.0f;
            float BcentreY = 0.0f;
            float BcentreZ = 0.0f;
            float BRadius = 18.0f;
            GameCamera.SetUpVector(new Vector3(0, 0, 1));

            BcentreX = GameBoardModel.Position.X - 0.8f;
            BcentreY = GameBoardModel.Position.Y;
            BcentreZ = GameBoardModel.Position.Z + 0.8f;


            float BnewCamx = BcentreX + ((float)Math.Cos(MathHelper.ToRadians(CameraOrbit))) * BRadius;
            float BnewCamy = BcentreY + ((float)Math.Sin(MathHelper.ToRadians(CameraOrbit))) * BRadius;
            float BnewCamz = 5.0f;

            CameraOrbit = UtilityFunctions.WrapValue(CameraOrbit + 0.55f);

            GameCamera.PointCamera(BcentreX, BcentreY, BcentreZ);
            GameCamera.PositionCamera(BnewCamx, BnewCamy, BnewCamz);

        }

        /// <summary>
        /// Zoom and offset inputs, set on each in-game update from the current player's triggers
        /// and right stick.
        /// </summary>
        public float CameraZoomIn = 0.0f;
        public float CameraZoomOut = 0.0f;

        public float CameraXMod = 0.0f;
        public float CameraYMod = 0.0f;

        /// <summary>
        /// Eases the camera toward a target on each call with SmoothStep. An amount of 0.2 weights
        /// the target by 3(0.2)^2 - 2(0.2)^3 = 0.104, so about 10 percent of the remaining gap
        /// closes per call; 0.11 gives about 3.4 percent. The target is the shoulder overhead view,
        /// a capture close-up for 1.5 seconds, or the normal view, which follows the cursor when
        /// the intelligent camera setting is on.
        /// </summary>
        private void DoCamera()
        {
            if (CameraFocusBoard)
            {
                GameCamera.SetUpVector(new Vector3(0, 1, 0));

                float cpy = 0.0f;
                float cpx = 0.0f;

                float cmx = 3.5f;
                float cmy = 4.5f;
                float cmz = 4.0f;

                // Overhead zoom: the target Z is 14 plus the left trigger minus the right, each
                // already scaled by 4.
                float pz = (14.0f + ((CameraZoomIn) - (CameraZoomOut)));

                cpx = cmx + CameraXMod + 1.0f;
                cpy = cmy + CameraYMod;

                float tCamPX = MathHelper.SmoothStep(GameCamera.GetCameraPosition().X, cmx, 0.2f);
                float tCamPY = MathHelper.SmoothStep(GameCamera.GetCameraPosition().Y, cmy, 0.2f);
                float tCamPZ = MathHelper.SmoothStep(GameCamera.GetCameraPosition().Z, pz, 0.2f);

                float tCamLX = MathHelper.SmoothStep(GameCamera.GetCameraLook().X, cpx, 0.2f);
                float tCamLY = MathHelper.SmoothStep(GameCamera.GetCameraLook().Y, cpy, 0.2f);
                float tCamLZ = MathHelper.SmoothStep(GameCamera.GetCameraLook().Z, cmz, 0.2f);

                GameCamera.PositionCamera(tCamPX, tCamPY, tCamPZ);
                GameCamera.PointCamera(tCamLX, tCamLY, tCamLZ);
                GameCamera.UpdateCamera();
            }
            else
            {

                if (CameraEvent)
                {
                    float SMM = 0.2f;
                    float tCamPX = MathHelper.SmoothStep(GameCamera.GetCameraPosition().X, CameraEventPosition.X, SMM);
                    float tCamPY = MathHelper.SmoothStep(GameCamera.GetCameraPosition().Y, CameraEventPosition.Y, SMM);
                    float tCamPZ = MathHelper.SmoothStep(GameCamera.GetCameraPosition().Z, CameraEventPosition.Z, SMM);

                    float tCamLX = MathHelper.SmoothStep(GameCamera.GetCameraLook().X, CameraEventLook.X, SMM);
                    float tCamLY = MathHelper.SmoothStep(GameCamera.GetCameraLook().Y, CameraEventLook.Y, SMM);
                    float tCamLZ = MathHelper.SmoothStep(GameCamera.GetCameraLook().Z, CameraEventLook.Z, SMM);

                    GameCamera.PositionCamera(tCamPX, tCamPY, tCamPZ);
                    GameCamera.PointCamera(tCamLX, tCamLY, tCamLZ);
                    GameCamera.UpdateCamera();
                    // The capture view ends 1500 ms after CaptureCard started it.
                    if (Environment.TickCount - CameraEventTimer > 1500)
                    {
                        CameraEvent = false;
                        return;
                    }
                }
                else
                {
                    float cpy = 0.0f;
                    float cpx = 0.0f;
                    float cpz = 0.0f;

                    float cmx = 3.5f;
                    float cmy = 4.5f;
                    float cmz = 19.0f + ((CameraZoomIn) - (CameraZoomOut));

                    cpx = cmx + CameraXMod;
                    cpy = cmy + CameraYMod;
                    cpz = 0;

                    float SModifierM = 0.2f; // camera position smoother
                    float SMM = 0.20f; // camera direction smoother
                    // Height and depth ease more slowly (0.11) while the cursor is in a hand.
                    if (this.nCursorMode == CURSOR_MODES.PLAYER_ONE_HAND || this.nCursorMode == CURSOR_MODES.PLAYER_TWO_HAND)
                        SModifierM = 0.11f;

                    if (SystemVars.g_UseIntelligentCamera == true)
                    {

                        if (this.nCursorMode == CURSOR_MODES.PLAYER_ONE_HAND)
                        {
                            cmx = this.CursorModel.Position.X + 0.7f;
                            cmy = this.CursorModel.Position.Y - 1.5f;
                            cmz = 12.0f + ((CameraZoomIn) - (CameraZoomOut));

                            cpx = this.CursorModel.Position.X + CameraXMod + 1.0f;
                            cpy = this.CursorModel.Position.Y + CameraYMod;
                            cpz = this.CursorModel.Position.Z;
                        }

                        if (this.nCursorMode == CURSOR_MODES.PLAYER_TWO_HAND)
                        {
                            cmx = this.CursorModel.Position.X - 0.7f;
                            cmy = this.CursorModel.Position.Y - 1.5f;
                            cmz = 12.0f + ((CameraZoomIn) - (CameraZoomOut));

                            cpx = this.CursorModel.Position.X + CameraXMod + 1.0f;
                            cpy = this.CursorModel.Position.Y + CameraYMod;
                            cpz = this.CursorModel.Position.Z;
                        }

                        if (this.nCursorMode == CURSOR_MODES.ON_BOARD)
                        {
                            cmx = 3.5f;
                            cmy = 4.5f;
                            cmz = 14.0f + ((CameraZoomIn) - (CameraZoomOut));

                            // With board focus set to 1, the look target also follows the cursor
                            // cell, with the horizontal stick offset reversed.
                            if (SystemVars.g_IntelligentBoardFocus == 1)
                            {
                                cpx = this.CursorModel.Position.X - CameraXMod;
                                cpy = this.CursorModel.Position.Y + CameraYMod;
                                cpz = this.CursorModel.Position.Z;
                            }
                        }

                    }
                    float tCamPX = MathHelper.SmoothStep(GameCamera.GetCameraPosition().X, cmx, SMM);
                    float tCamPY = MathHelper.SmoothStep(GameCamera.GetCameraPosition().Y, cmy, SModifierM);
                    float tCamPZ = MathHelper.SmoothStep(GameCamera.GetCameraPosition().Z, cmz, SModifierM);

                    float tCamLX = MathHelper.SmoothStep(GameCamera.GetCameraLook().X, cpx, SMM);
                    float tCamLY = MathHelper.SmoothStep(GameCamera.GetCameraLook().Y, cpy, SModifierM);
                    float tCamLZ = MathHelper.SmoothStep(GameCamera.GetCameraLook().Z, cpz, SModifierM);

                    GameCamera.PositionCamera(tCamPX, tCamPY, tCamPZ);
                    GameCamera.PointCamera(tCamLX, tCamLY, tCamLZ);
                    GameCamera.UpdateCamera();
                }
            }
        }
        #endregion
        /// <summary>
        /// Starts as an array of null cells. InitDuoGame fills it and ResetGame discards it.
        /// </summary>
        public BoardCell[,] GameBoard = new BoardCell[BOARD_WIDTH, BOARD_HEIGHT];
        /// <summary>
        /// Six cards per player, filled when decks are chosen. A card's index here is the CardID
        /// stored in the board cell it is played on.
        /// </summary>
        public GameCard[] PlayerOneDeck = new GameCard[6];
        public GameCard[] PlayerTwoDeck = new GameCard[6];

        private int LastCursorPosition = -1;

        /// <summary>
        /// Names the winner took in LIVE, sent to the loser; a new array is made at each match end.
        /// </summary>
        String[] LiveChoiceLog = new string[6];

        public Texture2D GenericScreen;
        public Boolean SetElementsLive;
        /// <summary>
        /// Currency from captures this match, multiplied by the win or lose factor at the end and
        /// then added to the profile.
        /// </summary>
        public int RoundCurrencyP1;
        public int RoundCurrencyP2;
        /// <summary>
        /// Total game seconds at the moment play began.
        /// </summary>
        private float GameStartTime;
        /// <summary>
        /// When true, QuitGame skips saving profiles.
        /// </summary>
        private Boolean DoNotSaveOnTerminate;
        private Texture2D ButtonB;
        private Texture2D ButtonA;
        /// <summary>
        /// Set when this side has asked the peer for a rematch; it changes the prompt text and what
        /// an ended session reports.
        /// </summary>
        private Boolean RequestedLiveRematch;
        /// <summary>
        /// True from the start of InitDuoGame until it finishes successfully; KeepNetworkAlive
        /// loops on it.
        /// </summary>
        private Boolean NewGameLoading;
        private Boolean ShowEndGameOptions;
        private int TotalLiveChoices;
        /// <summary>
        /// Set once this side's live end-game trade is done.
        /// </summary>
        private Boolean ReadyToEnd;
        /// <summary>
        /// Quit cost while paused: 454 per card on the board, waived when player 1 is level or
        /// ahead or under None.
        /// </summary>
        private float penalty;
        private float test_delete;
    }
}
