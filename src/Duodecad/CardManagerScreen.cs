#region File Description
//-----------------------------------------------------------------------------
// CardManagerScreen.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.IO;

#endregion

namespace Duodecad
{

    /// <summary>
    /// Drives a two-column editor. The left column shows the selected custom deck of player one's
    /// profile: row 0 is the deck name and rows 1–6 are its card slots. The right column shows a
    /// nine-row window onto the master card deck. Process takes one input action per call, and
    /// DrawScreen renders the state Process leaves behind. Keyboard and message-box results from
    /// the Guide arrive through callbacks that only set fields, and Process acts on those fields on
    /// a later call.
    /// </summary>
    public class CardManagerScreen : GameScreenBase
    {
        private const int MainListSize = 9;//which 9 cards are they allowed to see at once?
        /// <summary>
        /// Set only by InitScreen once the base Init succeeds and all textures load; DrawScreen and
        /// Process do nothing while it is false.
        /// </summary>
        bool InitSuccess = false;


        Texture2D ScreenSprite = null;
        Texture2D ButtonASprite = null;
        Texture2D ButtonBSprite = null;
        Texture2D ButtonXSprite = null;
        Texture2D ButtonYSprite = null;

        //stuff we need
        List<GameCard> CardsAvailiable = null;
        /// <summary>
        /// Position of the shown deck among the profile's custom decks. Process clamps it to
        /// 0..count-1, and to 0 when there are no decks.
        /// </summary>
        int DeckIndex = 0;


        /// <summary>
        /// Refreshed from the profile at the start of each Process call while any deck exists, so a
        /// change to DeckIndex within one call shows up from the next call on.
        /// </summary>
        CustomDeckInfo CustomDeckSelection = null;

        int ScrollIndex = 0;//each time they hit up or down, we bring down the index, wich way to scroll is based on the y index.  Yep.
        int SelectedIndex = 0;//where is the arrow?
        int SelectedCollum = 0;//0 = left, and is selected, 1 = right
        /// <summary>
        /// Holds the row of the column that is not selected. Each column switch swaps it with
        /// SelectedIndex, so going back to a column restores the row it had there.
        /// </summary>
        int PreviousIndex = 0;//this helps us swap the selected index's upon collum swaps

        bool GettingText = false;//are we getting the key board?
        bool MakeNewDeck = false;//make a new custom card deck?
        /// <summary>
        /// Text returned by the keyboard callback; Process uses it as the new deck's name once
        /// MakeNewDeck is set.
        /// </summary>
        string UserInput = "";
        /// <summary>
        /// Set while the delete confirmation box is open and cleared by GetMBResult; Process
        /// ignores input until then.
        /// </summary>
        bool WaitingForDialog = false;

        /// <summary>
        /// Init comes from the base class; if it fails, nothing is loaded and the screen stays
        /// inert.
        /// </summary>
        public void InitScreen()
        {
            if( !Init() )
            {
                InitSuccess = false;
                return;
            }

            ScreenSprite = Content.Load<Texture2D>("DATA_2D\\GenericScreen");
            ButtonASprite = Content.Load<Texture2D>("DATA_2D\\ButtonA");
            ButtonBSprite = Content.Load<Texture2D>("DATA_2D\\ButtonB");
            ButtonXSprite = Content.Load<Texture2D>("DATA_2D\\ButtonX");
            ButtonYSprite = Content.Load<Texture2D>("DATA_2D\\ButtonY");
            CardsAvailiable = new List<GameCard>();
            CustomDeckSelection = new CustomDeckInfo();
            InitSuccess = true;
        }

        public void DrawScreen()
        {
            if( !InitSuccess )
            {
                return;
            }

            // Skips drawing while the Guide overlay, such as the keyboard or a message box, is
            // showing.
            if (Guide.IsVisible == true)
            {
                return;
            }

            // Draws the background with the brightness effect, then uses a default batch for the
            // button icons. Text is queued through HS_Text and drawn by RenderText at the end, so
            // it lands over both.
            SpriteRender.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            SystemVars.g_BrightnessEffect.Techniques[0].Passes[0].Apply();
            
            SpriteRender.Draw(ScreenSprite, new Rectangle(128, 72, ScreenSprite.Width, ScreenSprite.Height), Color.White);

            SpriteRender.End();
            //and now the text
            SpriteRender.Begin();
            //draw our buttons
            SpriteRender.Draw(ButtonYSprite, new Rectangle(310, 540, ButtonYSprite.Width, ButtonYSprite.Height), Color.White);
            SpriteRender.Draw(ButtonXSprite, new Rectangle(540, 540, ButtonXSprite.Width, ButtonXSprite.Height), Color.White);
            SpriteRender.Draw(ButtonBSprite, new Rectangle(720, 540, ButtonBSprite.Width, ButtonBSprite.Height), Color.White);

            // Two A icons sit beside the Remove Card and Add Card labels, because the same input
            // adds or removes depending on the selected column.
            SpriteRender.Draw(ButtonASprite, new Rectangle(320, 490, ButtonASprite.Width, ButtonASprite.Height), Color.White);
            SpriteRender.Draw(ButtonASprite, new Rectangle(635, 490, ButtonASprite.Width, ButtonASprite.Height), Color.White);
            
            SpriteRender.End();

            HS_Text.SetTextFont(HS_Text.MenuHeaderFont);
            HS_Text.AddText("Custom Deck Manager", 302, 140, Color.White, true);
            if( SystemVars.g_UseBigFonts == false && SystemVars.g_UseSimpleFonts == false )
            {
                HS_Text.SetTextFont(HS_Text.MenuMainFont);
            }
            else if( SystemVars.g_UseBigFonts == false && SystemVars.g_UseSimpleFonts == true )
            {
                HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
            }
            else if( SystemVars.g_UseBigFonts == true && SystemVars.g_UseSimpleFonts == false )
            {
                HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
            }
            else if( SystemVars.g_UseBigFonts == true && SystemVars.g_UseSimpleFonts == true )
            {
                HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
            }

            // These calls override the four-way choice above. The font actually used for the lists
            // is MenuMainFontBig with big fonts and MenuMainFont otherwise, replaced by
            // MenuMainFontSimple whenever simple fonts are on.
            if (SystemVars.g_UseBigFonts == true)
            {
                HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
            }
            else
            {
                HS_Text.SetTextFont(HS_Text.MenuMainFont);
            }
            if (SystemVars.g_UseSimpleFonts == true)
            {
                HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
            }

            //do we have any decks?
            if( SystemVars.g_PlayerOneProfile.GetCustomDeckCount() <= 0 )
            {
                // Row 0 of column 0 is the deck-name row; pressing left or right while it is
                // selected changes decks.
                DrawTextByIndex(0, 0, "<- No Decks Defined ->", 307, 215, true);
            }
            else if( CustomDeckSelection != null )
            {
                DrawTextByIndex(0, 0, ("<- " + CustomDeckSelection.GetDeckName() + " ->"), 307, 215, true);
            }
            string TextString = "";
            // Six slot rows follow the name row; for i = 2 the row index is 3 and y is 265 + 2 *
            // 24 = 313.
            for( int i = 0; i < 6; i++ )
            {
                if( CustomDeckSelection == null )
                {
                    break;
                }
                TextString = CustomDeckSelection.GetCardName(i);
                DrawTextByIndex(0, (i + 1), (i + 1).ToString() + ". ", 327, 265+((i)*24), true);
                DrawTextByIndex(0, (i + 1), TextString, 345, 265 + ((i) * 24), true);// we offset the first loop by one to make room for the name of our custom deck
            }

            HS_Text.AddText("Master Card List", 630, 215, Color.White, true);
            for( int i = 0; i < MainListSize; i++ )
            {
                // Row i shows master card ID i + ScrollIndex; with ScrollIndex 10, row 0 shows
                // card 10 and row 8 shows card 18.
                TextString = SystemVars.g_MainCardDeck.GetCardByID(i+ScrollIndex).CardName;
                DrawTextByIndex(1, i, TextString, 635, 265 + ((i) * 24), true);
            }

            // Picks a smaller font for the button labels, with the same simple-font override.
            if (SystemVars.g_UseBigFonts == true)
            {
                HS_Text.SetTextFont(HS_Text.MenuMainFont);
            }
            else
            {
                HS_Text.SetTextFont(HS_Text.MenuSmallFont);
            }
            if (SystemVars.g_UseSimpleFonts == true)
            {
                HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
            }

            HS_Text.AddText("Remove Card", 350, 490, Color.White, true);
            HS_Text.AddText("Add Card", 665, 490, Color.White, true);
            HS_Text.AddText("Create New Deck", 340, 540, Color.White, true);
            HS_Text.AddText("Delete Deck", 570, 540, Color.White, true);
            HS_Text.AddText("Back", 750, 540, Color.White, true);
            
            HS_Text.RenderText();
            
        }

        /// <summary>
        /// Queues one text item, drawn in RoyalBlue when its column and row match the current
        /// selection and in white otherwise.
        /// </summary>
        private void DrawTextByIndex(int collum, int index, string text, int x, int y, bool outline)
        {
            Color Display = Color.White;
            if( collum == SelectedCollum && index == SelectedIndex  )
            {
                Display = Color.RoyalBlue;
            }
            HS_Text.AddText(text, x, y, Display, outline);
        }

        /// <summary>
        /// Steps run in a fixed order: return early while a Guide dialog is pending, refresh the
        /// deck, apply a queued new deck, move the cursor, clamp every index, then handle buttons.
        /// Because of this order, button actions always see clamped indices.
        /// </summary>
        public CARDMGR_SCREEN_RETURN_TYPES Process(INPUT_ACTIONS Input)
        {
            if( !InitSuccess )
            {
                return CARDMGR_SCREEN_RETURN_TYPES.NULL;
            }

            // While the keyboard or the confirmation box is open, input is dropped so indices
            // cannot change before the pending callback runs.
            if( GettingText || WaitingForDialog )
            {
                return CARDMGR_SCREEN_RETURN_TYPES.NULL;
            }

            //update our deck selection
            if( SystemVars.g_PlayerOneProfile.GetCustomDeckCount() > 0 )
            {
                CustomDeckSelection = SystemVars.g_PlayerOneProfile.GetCustomCardDeck(DeckIndex);
            }

            //do we have to make a new deck?
            if( MakeNewDeck )
            {
                CustomDeckInfo deck = new CustomDeckInfo();
                deck.SetDeckName(UserInput);
                SystemVars.g_PlayerOneProfile.UpdateCustomCardDeck(deck);
                //our selection should stay to the last one
                DeckIndex = SystemVars.g_PlayerOneProfile.GetCustomDeckCount() - 1;
                MakeNewDeck = false;
            }

            if( Input == INPUT_ACTIONS.ACTION_LEFT )
            {
                if( SelectedCollum == 1 )
                {
                    SelectedCollum = 0;
                    //Swap our index's
                    int temp = SelectedIndex;
                    SelectedIndex = PreviousIndex;
                    PreviousIndex = temp;
                }
                else//scroll our deck index down
                {
                    // Left on the deck-name row steps back one deck; on slot rows it does nothing.
                    if( SelectedIndex == 0 )
                    {
                        DeckIndex--;
                    }
                }
            }

            if( Input == INPUT_ACTIONS.ACTION_RIGHT )
            {
                if( SelectedCollum == 0 )
                {
                    // On the deck-name row, right steps forward one deck instead of moving to the
                    // master list, so the master list can only be reached from a slot row.
                    if( SelectedIndex == 0 )
                    {
                        DeckIndex++;
                    }
                    else
                    {
                        SelectedCollum = 1;
                        //Swap our index's
                        int temp = SelectedIndex;
                        SelectedIndex = PreviousIndex;
                        PreviousIndex = temp;
                    }
                }
            }

            if( Input == INPUT_ACTIONS.ACTION_UP )
            {
                // In column 1, up at row 0 scrolls the window back one card; in column 0, up at
                // row 0 does nothing.
                if( SelectedIndex - 1 >= 0 )
                {
                    SelectedIndex--;
                }
                else if( SelectedCollum == 1 )
                {
                    ScrollIndex--;
                }
            }

            if( Input == INPUT_ACTIONS.ACTION_DOWN )
            {
                // Down from row 8 scrolls forward. In column 0 the row can reach 7 here, and the
                // clamp below sets it back to 6.
                if( SelectedIndex + 1 < MainListSize )
                {
                    SelectedIndex++;
                }
                else
                {
                    ScrollIndex++;
                }
            }

            //Boundries :< *evil laugh*
            if( DeckIndex >= SystemVars.g_PlayerOneProfile.GetCustomDeckCount() )
            {
                DeckIndex = (SystemVars.g_PlayerOneProfile.GetCustomDeckCount() - 1);
            }

            if( DeckIndex < 0 )
            {
                DeckIndex = 0;
            }

            if( SelectedIndex < 0 )
            {
                SelectedIndex = 0;
            }

            // Column 0 has rows 0..6 (the name plus six slots); column 1 has rows 0..8.
            if( SelectedCollum == 0 )
            {
                if( SelectedIndex > 6 )
                {
                    SelectedIndex = 6;
                }
            }
            else
            {
                if( SelectedIndex >= MainListSize )
                {
                    SelectedIndex = (MainListSize - 1);
                }
            }

            // Caps the window start so nine rows stay filled: with 40 cards the cap is 31, showing
            // IDs 31..39. The lower clamp runs after this, so ScrollIndex never ends negative.
            if( ScrollIndex > (SystemVars.g_MainCardDeck.GetTotalCards() - MainListSize ) )
            {
                ScrollIndex = (SystemVars.g_MainCardDeck.GetTotalCards() - MainListSize);
            }

            if( ScrollIndex < 0 )
            {
                ScrollIndex = 0;
            }
            //button actions

            if( Input == INPUT_ACTIONS.ACTION_BUTTON_ONE )
            {
                if( SelectedCollum == 1 )//add
                {
                    if( SystemVars.g_PlayerOneProfile.GetCustomDeckCount() > 0 )
                    {
                        // Uses the same ID as the highlighted row in DrawScreen, then writes the
                        // changed deck back to the profile.
                        CustomDeckSelection.AddCardToDeck(SystemVars.g_MainCardDeck.GetCardByID(SelectedIndex + ScrollIndex));
                        SystemVars.g_PlayerOneProfile.UpdateCustomCardDeck(CustomDeckSelection);
                    }
                }
                else//remove
                {
                    if( SystemVars.g_PlayerOneProfile.GetCustomDeckCount() > 0 && SelectedIndex != 0 )
                    {
                        // Subtracts one because row 0 is the deck name, so row 1 removes slot 0;
                        // row 0 itself is excluded by the check above.
                        CustomDeckSelection.RemoveCardFromDeck(SelectedIndex - 1);
                        SystemVars.g_PlayerOneProfile.UpdateCustomCardDeck(CustomDeckSelection);
                    }
                }
            }

            if( Input == INPUT_ACTIONS.ACTION_BUTTON_THREE )
            {
                // Does not block: GetTypedChars receives the result, and GettingText halts Process
                // until then.
                Guide.BeginShowKeyboardInput(SystemVars.g_PlayerOneIndex, "Custom Deck Name", "Enter a name for your new deck", "", GetTypedChars, null);
                GettingText = true;
            }

            if( Input == INPUT_ACTIONS.ACTION_BUTTON_FOUR )
            {
                // With no decks, only an informational box is shown, with no callback and no wait
                // flag set.
                if( SystemVars.g_PlayerOneProfile.GetCustomDeckCount() <= 0 )
                {
                    List<String> MBButtons = new List<string>();
                    MBButtons.Add("Ok");

                    Guide.BeginShowMessageBox("Delete Custom Deck", "Please create a deck first.", MBButtons, 0, MessageBoxIcon.Alert, null, null);
                }
                else
                {
                    WaitingForDialog = true;
                    //yea... that's an option, so pop up our dialog

                    List<String> DeleteDeckButtons = new List<string>();
                    DeleteDeckButtons.Add("Ok");
                    DeleteDeckButtons.Add("Cancel");

                    // Button 0 is Ok, which GetMBResult treats as confirmation.
                    Guide.BeginShowMessageBox("Delete Custom Deck", "Are you sure you want to delete this deck?", DeleteDeckButtons, 0, MessageBoxIcon.Alert, GetMBResult, null);
                }

            }
            //shuld we bail?
            if( Input == INPUT_ACTIONS.ACTION_BUTTON_TWO )
            {
                return CARDMGR_SCREEN_RETURN_TYPES.BACK;
            }

            return CARDMGR_SCREEN_RETURN_TYPES.NULL;
        }

        /// <summary>
        /// Stores the entered name and releases input; null or empty text leaves MakeNewDeck false,
        /// so no deck is created.
        /// </summary>
        protected void GetTypedChars(IAsyncResult r)
        {
            UserInput = Guide.EndShowKeyboardInput(r);
            GettingText = false;

            if( UserInput != null && UserInput != "" )
            {
                MakeNewDeck = true;
            }
        }

        protected void GetMBResult(IAsyncResult r)
        {
            // No value means the box closed without a button choice; any value other than 0
            // (Cancel) leaves the decks unchanged.
            int? choice = Guide.EndShowMessageBox(r);

            if( choice.HasValue )
            {
                if( choice.Value == 0 )
                {
                    //remove the deck and clear our nav pointer
                    SystemVars.g_PlayerOneProfile.RemoveCustomCardDeck(DeckIndex);
                    // After a removal, the selection moves to the last remaining deck. When no
                    // decks remain, the shown deck is replaced with an empty one, because Process
                    // only refreshes CustomDeckSelection while decks exist.
                    if( SystemVars.g_PlayerOneProfile.GetCustomDeckCount() > 0 )
                    {
                        DeckIndex = SystemVars.g_PlayerOneProfile.GetCustomDeckCount() - 1;
                    }
                    else
                    {
                        CustomDeckSelection = new CustomDeckInfo();
                    }
                }
            }

            // done
            WaitingForDialog = false;
        }
    }
}
