/*
 * Runs a card-picking screen where one player assembles a hand of six cards, either one card at a
 * time from the owned cards under the level limit or all at once from a saved custom deck. Init
 * must run first: it loads textures, sets up the 3D preview card and its camera, and builds the
 * filtered pool, returning CANCEL if fewer than six cards qualify. Each frame the caller then
 * pairs ProcessPickCardsScreen, which reads one input action and returns CHOOSE once six cards sit
 * in ChosenCards or CANCEL on back, with DrawPickCardsScreen. Both recompute the visible list
 * height and share the scroll, selection and preview fields.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Duodecad {
    /// <summary>
    /// Holds the picking state for one picker at a time; the static textures, 3D object, camera,
    /// deck handler and previewed card are shared by every instance and replaced by each Init call.
    /// </summary>
    public class CardPickerHandler {

        #region PickCards Variables
        //Variables for the 'Picking Cards' part
        private int PickCardsScroll = 0; //When showing card list, 'PickCardsSelected + PickCardsScroll = index'
        /// <summary>
        /// Row of the highlight inside the visible window, 0 to ListMaxSize - 1, for the owned-card
        /// list only; custom decks use CustomDeckID instead.
        /// </summary>
        private int PickCardsSelected = 0;


        /// <summary>
        /// Visible row count, capped at 11 and lowered to the entry count when there are fewer;
        /// Init, ProcessPickCardsScreen and DrawPickCardsScreen each recompute it before use.
        /// </summary>
        private int ListMaxSize = 11;
        /// <summary>
        /// Receives the picked card names, one entry per pick; Init replaces it, so callers must
        /// read it after CHOOSE and before the next Init.
        /// </summary>
        public CardPicker ChosenCards = new CardPicker();

        /// <summary>
        /// Compared with 1: the value 1, or hotseat mode, selects the first profile and input
        /// index, anything else the second.
        /// </summary>
        private int PlayerNum = 0;

        private bool Player1FinishedPicking = false;
        private bool Player2FinishedPicking = false;


        private InputHandler PlayerOneInput = null;


        private CardGame.GAME_MODES GameMode = CardGame.GAME_MODES.HOTSEAT;

        private CardPicker PlayerCardPicker = null;
        /// <summary>
        /// Picks made by the current picker, whichever player that is; reaching 6 ends picking.
        /// </summary>
        private int Player1CardsTotal = 0;

        static private Texture2D CardBack = null;
        static private Texture2D CardFront = null;

        static private Texture2D ScreenFrame = null; //Background Frame
        static private Texture2D ScreenMiddle = null; //Transparent card leaderboard rectangle

        /// <summary>
        /// 3D preview of the highlighted card, textured front and back and drawn through
        /// PickerCamera.
        /// </summary>
        static private SyvoNia.HS_Object3D CardObject = null;
        static private SyvoNia.HS_Camera PickerCamera = null;

        /// <summary>
        /// Card whose preview and stats are shown; the draw code reads its name, element and four
        /// side values.
        /// </summary>
        static private GameCard CurrentCard = null;
        static private CardDeck DeckHandler = null;

        private SpriteBatch SpriteRender = null;

        private bool ShowCustom = false;
        /// <summary>
        /// Selected row when custom decks are shown; the deck is this row plus PickCardsScroll. It
        /// keeps its own value separate from PickCardsSelected.
        /// </summary>
        private int CustomDeckID = 0; //Used to find the 'current' card ID selected by the player when viewing custom decks

        /// <summary>
        /// Per-name count of how often each card appears in the shown custom deck, rebuilt on every
        /// draw.
        /// </summary>
        private Dictionary<string, int> CustomDeckCardOccurances = null;

        #endregion

        #region Pick Cards Functions
        /// <summary>
        /// Holds the scroll of whichever view is hidden; the toggle swaps it with PickCardsScroll
        /// so each view returns to its own position.
        /// </summary>
        private int OldScroll = 0; //Used when switching between viewing custom/available cards
        private int OldIndex = 0;
        /// <summary>
        /// Initializes the Card Picker Screen
        /// </summary>
        /// <param name="PlayerOneInput_">The input handler used for picking</param>
        /// <param name="Mode">The current game mode</param>
        /// <param name="CardDeck">Reference to the Card Deck Handler</param>
        /// <param name="PlayerID">The player that is picking</param>
        /// <param name="MaxCardLevel">The maximum card level</param>
        public CARD_PICKER_RETURN_TYPES Init(InputHandler PlayerOneInput_, CardGame.GAME_MODES Mode, CardDeck CardDeck, int PlayerID, int MaxCardLevel) {
            // Resets all picking progress so a reused handler starts with no picks and an empty
            // chosen list.
            PickCardsScroll = 0;
            ListMaxSize = 11; //This is the max amount of cards that will be pulled from the available cards list.
            PickCardsSelected = 0;
            PlayerNum = 0; //0 = Player1, 1 = Player2

            Player1FinishedPicking = false;
            Player2FinishedPicking = false;
            PlayerCardPicker = null;
            Player1CardsTotal = 0;

            ChosenCards = new CardPicker();

            #region PickCards Initialization
            PlayerOneInput = PlayerOneInput_;
            DeckHandler = CardDeck;

            //On Game
            CardObject = new SyvoNia.HS_Object3D(Game1.graphics.GraphicsDevice, Game1.ContentMgr);

            PickerCamera = new SyvoNia.HS_Camera();

            // Disposes the previous SpriteBatch before making a new one, since Init can run again
            // on the same handler.
            if (SpriteRender != null) {
                SpriteRender.Dispose();
            }
            SpriteRender = new SpriteBatch(SystemVars.g_MainDevice.GraphicsDevice);

            //Content Loading
            CardBack = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\CARDS\\CardBack");

            // Placeholder card until the first owned card is looked up below.
            CurrentCard = new GameCard();


            //Camera Setup
            PickerCamera.InitCamera(SystemVars.g_MainDevice.GraphicsDevice);
            // The camera sits 12 units along Z looking at the origin region where the card is
            // placed; UpdateCamera applies the position before the object is attached.
            PickerCamera.PositionCamera(0, 0, 12.0f);
            PickerCamera.UpdateCamera();

            CardObject.AttachCamera(PickerCamera);

            // Places the card to the right of the list and turns it 90 degrees on each axis so its
            // textured face points at the camera.
            CardObject.PositionObject(1.815f, 0.259f, 4.5f);
            CardObject.Rotation.Z = MathHelper.ToRadians(90.0f);
            CardObject.Rotation.X = MathHelper.ToRadians(90.0f);
            CardObject.Rotation.Y = MathHelper.ToRadians(90.0f);

            //Content Loading
            ScreenFrame = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\SafeMask");
            ScreenMiddle = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\CardScreen");
            #endregion

            if (PlayerCardPicker == null) {
                PlayerCardPicker = new CardPicker();
            }

            #region Remove Cards Above Card Level
            //Get the player that is currently picking.. gotta go by passed function.
            PlayerNum = PlayerID;
            // Hotseat always reads the first profile, whatever PlayerID is passed.
            if (PlayerID == 1 || Mode == CardGame.GAME_MODES.HOTSEAT) { //Player 1
                for (int i = 0; i < SystemVars.g_PlayerOneProfile.TotalOwnedCards(); ++i) {
                    CurrentCard = DeckHandler.GetCardByName(SystemVars.g_PlayerOneProfile.GetCardFromIndex(i));

                    // Keeps only cards whose border level, cast to int, is strictly below
                    // SystemVars.g_MaxCardLevel; a card at exactly the limit is left out of the
                    // pool.
                    if ((int)CurrentCard.CardBorder < SystemVars.g_MaxCardLevel) {
                        PlayerCardPicker.AddCard(SystemVars.g_PlayerOneProfile.GetCardFromIndex(i));
                    }
                }
            } else { //Player 2
                for (int i = 0; i < SystemVars.g_PlayerTwoProfile.TotalOwnedCards(); ++i) {
                    CurrentCard = DeckHandler.GetCardByName(SystemVars.g_PlayerTwoProfile.GetCardFromIndex(i));

                    if ((int)CurrentCard.CardBorder < SystemVars.g_MaxCardLevel) {
                        PlayerCardPicker.AddCard(SystemVars.g_PlayerTwoProfile.GetCardFromIndex(i));
                    }
                }
            }
            #endregion

            // A hand needs six cards, so a smaller pool blocks the screen with a dialog and
            // returns CANCEL; this also ensures AvailiableCards[0] exists for the preview load
            // below.
            if (PlayerCardPicker.GetTotalCardCount() < 6) {
                SystemVars.g_DialogText = "You do not have enough cards within the level limit to play this game.";
                SystemVars.g_BlockingDialogShow = true;
                return CARD_PICKER_RETURN_TYPES.CANCEL;
            }

            //manually load the first card that we have available
            CurrentCard = DeckHandler.GetCardByName(PlayerCardPicker.AvailiableCards[0].CardName);
            // Strips the last four characters of the texture file name to get the content asset
            // name, so "Name.png" becomes "Name"; a name shorter than four characters would throw
            // here.
            string CurrCard = CurrentCard.CardTexture.Substring(0, CurrentCard.CardTexture.Length - 4);
            CardDeck.SetCardModel(ref CardObject, CurrentCard.CardModel);
            CardFront = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\CARDS\\" + CurrCard); //Remove the 4 characters from the end of texture (ie '.png')
            CardObject.TextureObjectMesh("bottom", CardBack);
            CardObject.TextureObjectMesh("top", CardFront);

            // Every Init starts in the owned-card view with the first custom deck highlighted.
            GameMode = Mode;
            ShowCustom = false;
            CustomDeckID = 0;

            #region Set ListMaxSize
            // ShowCustom was just cleared, so in Init this always caps the height by the
            // owned-card count; for example 7 qualifying cards give ListMaxSize 7.
            ListMaxSize = 11;
            if (ShowCustom) {
                if (PlayerNum == 1 || GameMode == CardGame.GAME_MODES.HOTSEAT) {
                    if (ListMaxSize > SystemVars.g_PlayerOneProfile.GetCustomDeckCount()) {
                        ListMaxSize = SystemVars.g_PlayerOneProfile.GetCustomDeckCount();
                    }
                } else {
                    if (ListMaxSize > SystemVars.g_PlayerTwoProfile.GetCustomDeckCount()) {
                        ListMaxSize = SystemVars.g_PlayerTwoProfile.GetCustomDeckCount();
                    }
                }
            } else {
                if (ListMaxSize > PlayerCardPicker.AvailiableCards.Count) {
                    ListMaxSize = PlayerCardPicker.AvailiableCards.Count;
                }
            }
            #endregion

            CustomDeckCardOccurances = new Dictionary<string, int>();

            return CARD_PICKER_RETURN_TYPES.OK;
        }

        public void Reset() {
        }


        /// <summary>
        /// Process input for the PickCards screen
        /// </summary>
        /// <returns></returns>
        public CARD_PICKER_RETURN_TYPES ProcessPickCardsScreen() {
            // Set by any move that changes the highlighted entry, so the 3D preview is reloaded
            // only when needed.
            bool UpdateCard = false;

            //Set ListMaxSize
            ListMaxSize = 11;
            if (ShowCustom) {
                if (PlayerNum == 1 || GameMode == CardGame.GAME_MODES.HOTSEAT) {
                    if (ListMaxSize > SystemVars.g_PlayerOneProfile.GetCustomDeckCount()) {
                        ListMaxSize = SystemVars.g_PlayerOneProfile.GetCustomDeckCount();
                    }
                } else {
                    if (ListMaxSize > SystemVars.g_PlayerTwoProfile.GetCustomDeckCount()) {
                        ListMaxSize = SystemVars.g_PlayerTwoProfile.GetCustomDeckCount();
                    }
                }
            } else {
                if (ListMaxSize > PlayerCardPicker.AvailiableCards.Count) {
                    ListMaxSize = PlayerCardPicker.AvailiableCards.Count;
                }
            }

            //Get current player's profile
            DuoProfile Profile = null;
            // The profile used for bounds checks when moving through custom decks.
            if (PlayerNum == 1 || GameMode == CardGame.GAME_MODES.HOTSEAT) {
                Profile = SystemVars.g_PlayerOneProfile;
            } else {
                Profile = SystemVars.g_PlayerTwoProfile;
            }

            //Get player input
            INPUT_ACTIONS action = INPUT_ACTIONS.ACTION_NULL;
            // One shared input handler serves both players; only the controller index passed to
            // GetInput changes.
            if (PlayerNum == 1 || GameMode == CardGame.GAME_MODES.HOTSEAT) {
                action = PlayerOneInput.GetInput(SystemVars.g_PlayerOneIndex);
            } else { //player1input is actually 'player 2 input'
                action = PlayerOneInput.GetInput(SystemVars.g_PlayerTwoIndex);
            }

            #region Analyze Input Actions
            //Toggle between custom decks and available cards
            if (action == INPUT_ACTIONS.ACTION_BUTTON_THREE) { //Needs to be before all the 'ScrollPage' type functions
                // Flipping views also swaps scroll positions, while PickCardsSelected and
                // CustomDeckID each keep their own value untouched.
                ShowCustom = !ShowCustom;
                {
                    // Three-way swap through a temporary so neither scroll value is lost.
                    int TempOldScroll = PickCardsScroll;
                    PickCardsScroll = OldScroll;
                    OldScroll = TempOldScroll;
                }
            }

            //If pressed select, pick the card or custom deck
            if (action == INPUT_ACTIONS.ACTION_BUTTON_ONE) {
                    #region 'Real' Player Select (no custom)

                // The highlighted entry is AvailiableCards[PickCardsSelected + PickCardsScroll];
                // it is taken only if GetCardCount for it is above zero, so dim rows with no
                // copies left ignore select.
                if (ShowCustom == false) {
                        if (PlayerCardPicker.GetCardCount(PlayerCardPicker.AvailiableCards[PickCardsSelected + PickCardsScroll].CardName) > 0) {
                            PlayerCardPicker.RemoveCard(PlayerCardPicker.AvailiableCards[PickCardsSelected + PickCardsScroll].CardName, false);
                            ChosenCards.AddCardSeperate(PlayerCardPicker.AvailiableCards[PickCardsSelected + PickCardsScroll].CardName);
                            Player1CardsTotal++;
                            Menu.PlayMenuSfxSelect();

                            // The sixth pick ends picking at once and returns CHOOSE without
                            // handling any movement this frame.
                            if (Player1CardsTotal == 6) {
                                return CARD_PICKER_RETURN_TYPES.CHOOSE;
                            }
                        }
#endregion
                #region Custom Deck Select
                } else {
                    // A custom deck is accepted only if decks exist, the index CustomDeckID +
                    // PickCardsScroll lies in range and IsDeckComplete holds for the player's
                    // profile; otherwise select does nothing.
                    if (PlayerNum == 1 || GameMode == CardGame.GAME_MODES.HOTSEAT) {
                        if (SystemVars.g_PlayerOneProfile.GetCustomDeckCount() > 0) {
                            if (CustomDeckID + PickCardsScroll >= 0 && CustomDeckID + PickCardsScroll < SystemVars.g_PlayerOneProfile.GetCustomDeckCount()) {
                                if (SystemVars.g_PlayerOneProfile.GetCustomCardDeck(CustomDeckID + PickCardsScroll).IsDeckComplete(SystemVars.g_PlayerOneProfile)) {
                                    // A complete deck supplies all six names at once, bypassing
                                    // PlayerCardPicker counts entirely.
                                    for (int i = 0; i < 6; ++i) {
                                        ChosenCards.AddCardSeperate(SystemVars.g_PlayerOneProfile.GetCustomCardDeck(CustomDeckID + PickCardsScroll).GetCardName(i));
                                    }

                                    // Marks the hand as full so the remaining-picks label reads
                                    // zero.
                                    Player1CardsTotal = 6;

                                    return CARD_PICKER_RETURN_TYPES.CHOOSE;
                                }
                            }
                        }
                    } else {
                        if (SystemVars.g_PlayerTwoProfile.GetCustomDeckCount() > 0) {
                            if (CustomDeckID + PickCardsScroll >= 0 && CustomDeckID + PickCardsScroll < SystemVars.g_PlayerTwoProfile.GetCustomDeckCount()) {
                                if (SystemVars.g_PlayerTwoProfile.GetCustomCardDeck(CustomDeckID + PickCardsScroll).IsDeckComplete(SystemVars.g_PlayerTwoProfile)) {
                                    for (int i = 0; i < 6; ++i) {
                                        ChosenCards.AddCardSeperate(SystemVars.g_PlayerTwoProfile.GetCustomCardDeck(CustomDeckID + PickCardsScroll).GetCardName(i));
                                    }

                                    Player1CardsTotal = 6;

                                    return CARD_PICKER_RETURN_TYPES.CHOOSE;
                                }
                            }
                        }
                    }
                }
                #endregion
            } else if (action == INPUT_ACTIONS.ACTION_BUTTON_TWO) {
                //Back to previous screen
                return CARD_PICKER_RETURN_TYPES.CANCEL;
            }

            // Left and right page through the list by this many entries; the scroll correction
            // further down clamps the result.
            int Jump = 10;

            #region Left || Right
            // Example: 15 cards and 11 rows allow a scroll of at most 4, so from 0 a right press
            // gives 10 and is clamped to 4, moving the highlight from index PickCardsSelected to
            // PickCardsSelected + 4.
            if (action == INPUT_ACTIONS.ACTION_RIGHT) {
                PickCardsScroll+=Jump;

                UpdateCard = true;
                Menu.PlayMenuSfxNavigate();
            }

            //Move back
            if (action == INPUT_ACTIONS.ACTION_LEFT) {
            
                // May go negative here; the correction below clamps it to zero.
                PickCardsScroll-=Jump;
                UpdateCard = true;
                Menu.PlayMenuSfxNavigate();
            }
            #endregion
            #region Up || Down
            //Move down
            if (action == INPUT_ACTIONS.ACTION_DOWN) {
                if (ShowCustom) {
                    // Moves the highlight while it is above the last visible row; on the last row
                    // the whole window scrolls instead.
                    if (CustomDeckID + 1 < ListMaxSize) { //Can move down the selection
                        CustomDeckID++;
                        UpdateCard = true;
                        Menu.PlayMenuSfxNavigate();
                    } else { //Have to move down the entire list
                        // Scrolls only if another deck exists past the highlighted one, keeping
                        // CustomDeckID + PickCardsScroll below the deck count.
                        if (CustomDeckID + PickCardsScroll + 1 < Profile.GetCustomDeckCount()) {
                            PickCardsScroll++;
                            UpdateCard = true;
                            Menu.PlayMenuSfxNavigate();
                        }
                    }
                } else {
                    // Example: with 11 rows and PickCardsSelected at 10, the test 11 < 11 fails,
                    // so the window scrolls instead.
                    if (PickCardsSelected + 1 < ListMaxSize) { //Can move down the selection
                        PickCardsSelected++;
                        UpdateCard = true;
                        Menu.PlayMenuSfxNavigate();
                    } else { //Have to move down the entire list
                        // Continuing the example with 15 cards and scroll 0: 10 + 0 + 1 = 11 < 15,
                        // so scroll becomes 1 and the highlighted index becomes 11.
                        if (PickCardsSelected + PickCardsScroll + 1 < PlayerCardPicker.AvailiableCards.Count) {
                            PickCardsScroll++;
                            UpdateCard = true;
                            Menu.PlayMenuSfxNavigate();
                        }
                    }
                }
            }

            //Move up
            if (action == INPUT_ACTIONS.ACTION_UP) {
                // Moves the highlight up until the top row, then scrolls the window up until
                // scroll reaches zero.
                if (ShowCustom) {
                    if (CustomDeckID - 1 >= 0) { //Can move up the selection
                        CustomDeckID--;
                        UpdateCard = true;
                        Menu.PlayMenuSfxNavigate();
                    } else {
                        if (PickCardsScroll - 1 >= 0) {
                            PickCardsScroll--;
                            UpdateCard = true;
                            Menu.PlayMenuSfxNavigate();
                        }
                    }
                } else {
                    // Same two-step rule for owned cards: move the highlight first, then scroll.
                    if (PickCardsSelected - 1 >= 0) {
                        PickCardsSelected--;
                        UpdateCard = true;
                        Menu.PlayMenuSfxNavigate();
                    } else {
                        if (PickCardsScroll - 1 >= 0) {
                            PickCardsScroll--;
                            UpdateCard = true;
                            Menu.PlayMenuSfxNavigate();
                        }
                    }        
                }
            }
            #endregion
#endregion

            #region corrective scroll settings
            //Correct Scroll
            if (ShowCustom) {
                if (PlayerNum == 1 || GameMode == CardGame.GAME_MODES.HOTSEAT) {
                    // Largest valid scroll is the entry count minus the visible rows, so the last
                    // page is always full; with 20 decks and 11 rows that is 9.
                    if (PickCardsScroll > SystemVars.g_PlayerOneProfile.GetCustomDeckCount() - ListMaxSize) {
                        PickCardsScroll = SystemVars.g_PlayerOneProfile.GetCustomDeckCount() - ListMaxSize;
                    }
                } else {
                    if (PickCardsScroll > SystemVars.g_PlayerTwoProfile.GetCustomDeckCount() - ListMaxSize) {
                        PickCardsScroll = SystemVars.g_PlayerTwoProfile.GetCustomDeckCount() - ListMaxSize;
                    }
                }
            } else {
                // Example: 20 cards and 11 rows cap scroll at 9.
                if (PickCardsScroll > PlayerCardPicker.AvailiableCards.Count - ListMaxSize) {
                    PickCardsScroll = PlayerCardPicker.AvailiableCards.Count - ListMaxSize;
                }
            }
            // When entries are fewer than 11, count - ListMaxSize is zero, and any negative result
            // from a left press is raised to zero here.
            if (PickCardsScroll < 0) {
                PickCardsScroll = 0;
            }
            
            #endregion

            if (UpdateCard && ShowCustom == false) {
                // Reloads the preview for the entry under the highlight. Custom deck view shows
                // no preview, so its scroll never indexes AvailiableCards.
                CurrentCard = DeckHandler.GetCardByName(PlayerCardPicker.AvailiableCards[PickCardsSelected + PickCardsScroll].CardName);

                // Same four-character trim as in Init to get the content asset name.
                string CurrCard = CurrentCard.CardTexture.Substring(0, CurrentCard.CardTexture.Length - 4);
                CardFront = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\CARDS\\" + CurrCard); //Remove the 4 characters from the end of texture (ie '.png')
                // The model is set before texturing, because the textures are applied to the mesh
                // parts named "bottom" and "top".
                CardDeck.SetCardModel(ref CardObject, CurrentCard.CardModel);
                CardObject.TextureObjectMesh("bottom", CardBack);
                CardObject.TextureObjectMesh("top", CardFront);
            }

            // NULL tells the caller picking is still in progress this frame.
            return CARD_PICKER_RETURN_TYPES.NULL;
        }



        /// <summary>
        /// Draws the PickCards screen
        /// </summary>
        public void DrawPickCardsScreen() {
            //Set ListMaxSize
            ListMaxSize = 11;
            // Repeated here so drawing uses the same row count as input handling even if a deck or
            // card count changed in between.
            if (ShowCustom) {
                if (PlayerNum == 1 || GameMode == CardGame.GAME_MODES.HOTSEAT) {
                    if (ListMaxSize > SystemVars.g_PlayerOneProfile.GetCustomDeckCount()) {
                        ListMaxSize = SystemVars.g_PlayerOneProfile.GetCustomDeckCount();
                    }
                } else {
                    if (ListMaxSize > SystemVars.g_PlayerTwoProfile.GetCustomDeckCount()) {
                        ListMaxSize = SystemVars.g_PlayerTwoProfile.GetCustomDeckCount();
                    }
                }
            } else {
                if (ListMaxSize > PlayerCardPicker.AvailiableCards.Count) {
                    ListMaxSize = PlayerCardPicker.AvailiableCards.Count;
                }
            }

#region Draw the main menu

            // Shifts the header and list rows up by 25 pixels; the remaining-picks line and card
            // info use fixed positions.
            int Offset = -25;
            if (PlayerCardPicker == null) {
                return;
            }

            // Immediate mode applies the brightness effect pass for the frame and backdrop sprites
            // drawn in this batch.
            SpriteRender.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            SystemVars.g_BrightnessEffect.Techniques[0].Passes[0].Apply();
            SpriteRender.Draw(ScreenFrame,
                new Rectangle(0, 0, SystemVars.g_MainDevice.GraphicsDevice.Viewport.Width, SystemVars.g_MainDevice.GraphicsDevice.Viewport.Height),
                Color.White);
            // The list panel is drawn at its native size from point (128, 72).
            SpriteRender.Draw(ScreenMiddle, new Rectangle(128, 72, ScreenMiddle.Width, ScreenMiddle.Height), Color.White);
            SpriteRender.End();
            // SpriteBatch leaves its own device states set, and this call sits between the 2D pass
            // and the 3D card draw.
            UtilityFunctions.RestoreRenderState();
            // The 3D preview appears only in the owned-card view; custom decks show a text card
            // list instead.
            if (ShowCustom == false) {
                CardObject.DrawObject();
            }

            // The big-font and simple-font flags together pick one of four menu fonts for all text
            // below.
            if (SystemVars.g_UseBigFonts == false) {
                if (SystemVars.g_UseSimpleFonts) {
                    HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                } else {
                    HS_Text.SetTextFont(HS_Text.MenuMainFont);
                }
            } else {
                if (SystemVars.g_UseSimpleFonts) {
                    HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                } else {
                    HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
                }
            }
            #endregion

            #region Draw PickCards
            // The picking section is drawn only while this flag is false.
            if (Player1FinishedPicking == false) {

#region Draw the selected card
                //Card Front Info
                if (!ShowCustom) {
                    // Name, side values and element of the previewed card, stacked below the 3D
                    // card at x 855.
                    string sCardName = CurrentCard.CardName;
                    string sCardElem = "Element: " + CurrentCard.CardElement.ToString();
                    string sCardValues = "N: " + CurrentCard.NorthValue.ToString() + " E: " + CurrentCard.EastValue.ToString() +
                        " S: " + CurrentCard.SouthValue.ToString() + " W: " + CurrentCard.WestValue.ToString();

                    HS_Text.AddText(sCardName, 855, 513, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                    HS_Text.AddText(sCardValues, 855, 534, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                    HS_Text.AddText(sCardElem, 855, 555, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                } else {
                    HS_Text.AddText("Deck Contains:", 855, 157, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);


                    string CardCheck = "";
                    
                    Color ColorToUse = Color.White;
                    // Cleared each draw so counts reflect only the six names of the currently
                    // highlighted deck.
                    CustomDeckCardOccurances.Clear();
                    bool IncompleteDeck = false;

                    // Each of the six deck slots gets its own line, 21 pixels apart starting at y
                    // 200.
                    for (int i = 0; i < 6; ++i) {
                        ColorToUse = Color.White;
                        
                        if (PlayerNum == 1 || GameMode == CardGame.GAME_MODES.HOTSEAT) {
                            if (SystemVars.g_PlayerOneProfile.GetCustomDeckCount() > 0) {
                                // Highlighted deck index is CustomDeckID + PickCardsScroll, the
                                // same index select uses.
                                CardCheck = SystemVars.g_PlayerOneProfile.GetCustomCardDeck(CustomDeckID + PickCardsScroll).GetCardName(i);
                                if (CustomDeckCardOccurances.ContainsKey(CardCheck)) {
                                    CustomDeckCardOccurances[CardCheck]++;
                                } else {
                                    CustomDeckCardOccurances.Add(CardCheck, 1);
                                }
                                
                                // A slot turns dark red if the card is not owned, or if this is a
                                // later copy beyond the owned count.
                                if (SystemVars.g_PlayerOneProfile.DoesPlayerOwnCard(CardCheck) == false) {
                                    ColorToUse = Color.DarkRed;
                                    IncompleteDeck = true;
                                } else {
                                    // Example: a deck listing one card twice when one copy is
                                    // owned; the first occurrence counts 1, not above 1, and stays
                                    // white, the second counts 2 and turns dark red.
                                    if (SystemVars.g_PlayerOneProfile.GetCardCount(CardCheck) < CustomDeckCardOccurances[CardCheck]) {
                                        ColorToUse = Color.DarkRed;
                                        IncompleteDeck = true;
                                    }
                                }
                                HS_Text.AddText(CardCheck, 855, 200 + i * 21, ColorToUse, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                            }
                        } else {
                            if (SystemVars.g_PlayerTwoProfile.GetCustomDeckCount() > 0) {
                                CardCheck = SystemVars.g_PlayerTwoProfile.GetCustomCardDeck(CustomDeckID + PickCardsScroll).GetCardName(i);
                            
                                if (CustomDeckCardOccurances.ContainsKey(CardCheck)) {
                                    CustomDeckCardOccurances[CardCheck]++;
                                } else {
                                    CustomDeckCardOccurances.Add(CardCheck, 1);
                                }

                                if (SystemVars.g_PlayerTwoProfile.DoesPlayerOwnCard(CardCheck) == false) {
                                    ColorToUse = Color.DarkRed;
                                    IncompleteDeck = true;
                                } else {
                                    if (SystemVars.g_PlayerTwoProfile.GetCardCount(CardCheck) < CustomDeckCardOccurances[CardCheck]) {
                                        ColorToUse = Color.DarkRed;
                                        IncompleteDeck = true;
                                    }
                                }
                                HS_Text.AddText(CardCheck, 855, 200 + i * 21, ColorToUse, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                            }
                        }
                    }

                    // Any red slot adds this warning under the list.
                    if (IncompleteDeck) {
                        HS_Text.AddText("Deck Incomplete", 855, 350, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                    }
                }
#endregion

#region Standard Options/Info
                //Gamertag
                if (PlayerNum == 1) {
                    // Value 1 shows the first profile's gamertag; otherwise hotseat shows the
                    // guest label and other modes the second profile's gamertag.
                    HS_Text.AddText(SystemVars.g_PlayerOneProfile.GetGamerTag(), 432, 168 + Offset, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                } else {
                    if (GameMode == CardGame.GAME_MODES.HOTSEAT) {
                        HS_Text.AddText(LocalLanguage.PlayerGuest, 432, 168 + Offset, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                    } else {
                        HS_Text.AddText(SystemVars.g_PlayerTwoProfile.GetGamerTag(), 432, 168 + Offset, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                    }
                }
                #endregion

                if (ShowCustom) {
                    HS_Text.AddText("Select Custom Deck", 432, 190 + Offset, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                    DuoProfile Profile = null;
                    if (PlayerNum == 1 || GameMode == CardGame.GAME_MODES.HOTSEAT) {
                        Profile = SystemVars.g_PlayerOneProfile;
                    } else {
                        Profile = SystemVars.g_PlayerTwoProfile;
                    }

                    // With no decks ListMaxSize is zero, so only the placeholder line is drawn.
                    if (Profile.GetCustomDeckCount() > 0) {
                        for (int i = 0; i < ListMaxSize; ++i) {
                            // The scroll term cancels, so this matches the row whose index equals
                            // CustomDeckID.
                            if (i + PickCardsScroll == CustomDeckID + PickCardsScroll) {
                                // The highlighted deck is royal blue if complete and dark blue if
                                // not; other rows are white if complete and near black if not.
                                if (Profile.GetCustomCardDeck(i + PickCardsScroll).IsDeckComplete(Profile)) {
                                    HS_Text.AddText(Profile.GetCustomCardDeck(i + PickCardsScroll).GetDeckName(), 427, 240 + (i) * 30 + Offset,
                                    Color.RoyalBlue, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                                } else {
                                    HS_Text.AddText(Profile.GetCustomCardDeck(i + PickCardsScroll).GetDeckName(), 427, 240 + (i) * 30 + Offset,
                                        new Color(0.1f, 0.1f, 0.3f, 1.0f), HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                                }
                                
                            } else {
                                if (Profile.GetCustomCardDeck(i + PickCardsScroll).IsDeckComplete(Profile)) {
                                    HS_Text.AddText(Profile.GetCustomCardDeck(i + PickCardsScroll).GetDeckName(), 427, 240 + (i) * 30 + Offset,
                                    Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                                } else {
                                    HS_Text.AddText(Profile.GetCustomCardDeck(i + PickCardsScroll).GetDeckName(), 427, 240 + (i) * 30 + Offset,
                                    new Color(0.1f, 0.1f, 0.1f, 1.0f), HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                                }
                            }
                        }
                    } else {
                        // Drawn where the first list row would be.
                        HS_Text.AddText("No Custom Decks Found", 427, 240 + Offset, new Color(0.1f, 0.1f, 0.1f, 1.0f),
                                    HS_Text.TEXT_ALIGN.ALIGN_CENTER);

                    }
                } else {
                    HS_Text.AddText(LocalLanguage.PickCards, 432, 190 + Offset, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                    // Shows how many picks remain, e.g. 6 - 2 = 4 after two picks.
                    HS_Text.AddText(LocalLanguage.PickCards2 + " " + (6 - Player1CardsTotal).ToString(),
                        427, 545, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                    
                //Draw cards
                    for (int i = 0; i < ListMaxSize; ++i) {
                        // Matches the row equal to PickCardsSelected; the scroll term cancels out.
                        if (i + PickCardsScroll == PickCardsSelected + PickCardsScroll) {
                            // Rows with no copies left to pick are drawn dark instead of bright,
                            // matching the select rule.
                            if (PlayerCardPicker.GetCardCount(PlayerCardPicker.AvailiableCards[i + PickCardsScroll].CardName) > 0) {
                                HS_Text.AddText(PlayerCardPicker.AvailiableCards[i + PickCardsScroll].CardName + " x " +
                                   PlayerCardPicker.AvailiableCards[i + PickCardsScroll].CardCount.ToString(),
                                   427, 240 + (i) * 30 + Offset,
                                   Color.RoyalBlue, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                            } else {
                                HS_Text.AddText(PlayerCardPicker.AvailiableCards[i + PickCardsScroll].CardName + " x " +
                                   PlayerCardPicker.AvailiableCards[i + PickCardsScroll].CardCount.ToString(), 
                                   427, 240 + (i) * 30 + Offset,
                                   new Color(0.1f, 0.1f, 0.3f, 1.0f), HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                            }
                        } else {
                            if (PlayerCardPicker.GetCardCount(PlayerCardPicker.AvailiableCards[i + PickCardsScroll].CardName) > 0) {
                                HS_Text.AddText(PlayerCardPicker.AvailiableCards[i + PickCardsScroll].CardName + " x " +
                                   PlayerCardPicker.AvailiableCards[i + PickCardsScroll].CardCount.ToString(),
                                   427, 240 + (i) * 30 + Offset,
                                   Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                            } else {
                                HS_Text.AddText(PlayerCardPicker.AvailiableCards[i + PickCardsScroll].CardName + " x " +
                                   PlayerCardPicker.AvailiableCards[i + PickCardsScroll].CardCount.ToString(), 
                                   427, 240 + (i) * 30 + Offset,
                                   new Color(0.1f, 0.1f, 0.1f, 1.0f), HS_Text.TEXT_ALIGN.ALIGN_CENTER);
                            }
                        }
                    }
                }

                // Renders all text added above in one call, after the sprites and 3D card.
                HS_Text.RenderText();
            }
            #endregion
        }
        #endregion
    }
}
