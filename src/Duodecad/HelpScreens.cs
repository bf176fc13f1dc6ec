/*
 * Shows the in-game help: an index menu of ten topics, and topic screens made of paged text,
 * images or both. Process takes one input action per call. It moves the highlight on the index,
 * opens a topic, turns pages with left and right, goes back to the index on the second action
 * button, and returns BACK to its caller only from the index. DrawScreen reads the same shared
 * fields (ActiveScreen, PageNumber, TotalPages, SelectedIndex) to draw the background, the back
 * prompt, a header and the current page. InitScreen must succeed before either method does
 * anything. The page counts that Process stores must match the page cases that DrawScreen draws,
 * and several topics split into more pages when big or simple fonts are on.
 */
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
using System.IO.IsolatedStorage;

namespace Duodecad
{      
    /// <summary>
    /// Help screen state machine built on GameScreenBase. It uses that base's Init, Content and
    /// SpriteRender for setup, asset loading and sprite drawing, and keeps all navigation state in
    /// the fields below.
    /// </summary>
    public class HelpScreens : GameScreenBase
    {
        //Properties
        private bool InitSuccess;

        //Textures
        Texture2D ScreenSprite;
        /// <summary>
        /// Which topic is showing. It is set to HelpIndex by InitScreen and by every back action.
        /// Process changes it and DrawScreen switches on it, so both methods must handle every
        /// value the index can select.
        /// </summary>
        HELP_SCREENS ActiveScreen;
        Texture2D PadImage;
        /// <summary>
        /// Shared slot for whichever example picture the current page needs. The tutorial and the
        /// advanced-rules example pages reload it on each draw. It keeps its last value on pages
        /// that don't assign it.
        /// </summary>
        Texture2D ExampleImage;
        Texture2D ButtonB;
        Texture2D ElementTableImg;

        //Stores which menu button is selected
        //Only used when in the index screen
        int SelectedIndex;
        /// <summary>
        /// Zero-based page within the current topic. Process moves it only inside 0..TotalPages-1
        /// and resets it to 0 while the index is active. DrawScreen adds one to it when printing
        /// the header.
        /// </summary>
        int PageNumber;
        /// <summary>
        /// Page count for the active topic. It is written on each Process call from a per-topic
        /// value, some of which depend on the font flags. A value of 0 or 1 means the right action
        /// never advances the page.
        /// </summary>
        int TotalPages;

        /// <summary>
        /// Prepares the screen once. If the base Init fails, no textures are loaded and InitSuccess
        /// stays false, so later DrawScreen and Process calls return at once without touching the
        /// unloaded textures.
        /// </summary>
        public void InitScreen()
        {
            // Init comes first because the Content loads below depend on what it sets up. On
            // failure the method leaves before any load is attempted.
            if (!Init())
            {
                InitSuccess = false;
                return;
            }

            // Background panel. DrawScreen draws it at 128,72 at its native size, so the texture's
            // size sets the panel area.
            ScreenSprite = Content.Load<Texture2D>("DATA_2D\\GenericScreen");
            InitSuccess = true;
            // Every successful init opens on the index. SelectedIndex and PageNumber are not reset
            // here, so on a fresh instance they start at their default of zero.
            ActiveScreen = HELP_SCREENS.HelpIndex;
            PadImage = Content.Load<Texture2D>("DATA_2D\\PadInfo");
            ButtonB = Content.Load<Texture2D>("DATA_2D\\ButtonB");
            ElementTableImg = Content.Load<Texture2D>("DATA_2D\\ElementTable");
            // The -1 sentinel makes the first index row of the next frame start at the base
            // position in DrawScreen.
            LastTextYPos = -1;
        }

        /// <summary>
        /// Draws one frame in layers: the background through the brightness effect, then the back
        /// prompt and element table, then any sprite the topic draws at once, and finally all
        /// queued text through a single RenderText call. Page content is chosen from ActiveScreen
        /// and PageNumber. The font flags pick both the font and how the longer topics are split.
        /// </summary>
        public void DrawScreen()
        {
            // Nothing was loaded if init failed, so drawing would use null textures.
            if (!InitSuccess)
            {
                return;
            }

            //First we'll draw our screen background with the polariser
            SpriteRender.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            // With Immediate sort mode, each Draw goes to the device at once, so the effect pass
            // applied after Begin stays active for the background draw that follows. The batch is
            // closed right after so the later batches use default state.
            SystemVars.g_BrightnessEffect.Techniques[0].Passes[0].Apply();
            // Background at a fixed offset of 128,72. The text coordinates used below, such as
            // 302,140 for headers and 303,212 for body text, lie inside this panel.
            SpriteRender.Draw(ScreenSprite, new Rectangle(128, 72, ScreenSprite.Width, ScreenSprite.Height), Color.White);
            SpriteRender.End();

            //Draw our back button
            SpriteRender.Begin();
            // The tutorial draws its own full image from the top-left corner. It shows neither the
            // B button icon here nor the Back label below.
            if (ActiveScreen != HELP_SCREENS.HelpTutorial)
            {
                SpriteRender.Draw(ButtonB, new Rectangle(320, 540, ButtonB.Width, ButtonB.Height), Color.White);
            }

            //If we're drawing the table of elements it goes under our text
            if (ActiveScreen == HELP_SCREENS.HelpElements)
            {
                // The element table is drawn in the same default batch before any text is
                // rendered, so the header added later appears on top of it.
                SpriteRender.Draw(ElementTableImg, new Rectangle(128, 72, ElementTableImg.Width, ElementTableImg.Height), Color.White);
            }
            SpriteRender.End();
            // Reset each frame so the index rows restart at y 210. Without it, each frame would
            // push the list another 25 pixels per row further down the screen.
            LastTextYPos = -1;

            // Back label, skipped for the tutorial to match the icon above.
            if (ActiveScreen != HELP_SCREENS.HelpTutorial)
            {
                // Four-way font choice from two flags: big plus simple gives
                // MenuMainFontBigSimple, big alone gives MenuMainFontBig, simple alone gives
                // MenuMainFontSimple, and neither gives MenuMainFont. The same block is repeated
                // for each topic's body text.
                if (!SystemVars.g_UseBigFonts)
                {
                    if (SystemVars.g_UseSimpleFonts)
                        HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                    else
                    HS_Text.SetTextFont(HS_Text.MenuMainFont);
                }else
                {
                    if (SystemVars.g_UseSimpleFonts)
                        HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                    else
                        HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
                }
                // The label sits at the icon's y of 540, 30 pixels to the right of the icon's x of
                // 320, so it reads beside the button.
                HS_Text.AddText(LocalLanguage.NetworkOptionBack, 350, 540, Color.White, true);
            }

            //And our text for that screen
            switch (ActiveScreen)
            {
                // Index menu: a header plus ten rows laid out by DrawScreenText, with the row
                // matching SelectedIndex highlighted.
                case HELP_SCREENS.HelpIndex:
                    {
                        // The header uses its own font. The body font is chosen afresh below
                        // because SetTextFont changes the font for every AddText that follows.
                        HS_Text.SetTextFont(HS_Text.MenuHeaderFont);
                        HS_Text.AddText("Help - Index", 302, 140, Color.White, true);

                        if (!SystemVars.g_UseBigFonts)
                        {
                            if (SystemVars.g_UseSimpleFonts)
                                HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                            else
                            HS_Text.SetTextFont(HS_Text.MenuMainFont);
                        }else
                        {
                            if (SystemVars.g_UseSimpleFonts)
                                HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                            else
                                HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
                        }

                        // The second argument is the row index that DrawScreenText compares with
                        // SelectedIndex, and it must equal the case number that Process maps to a
                        // topic. Rows are 25 pixels apart, so row 0 is at y 210, row 1 at 235 and
                        // row 9 at 435.
                        DrawScreenText("Quick Start / The Basics", 0, false, 0);
                        
                        DrawScreenText("Game Controls", 1,false,0);
                        DrawScreenText("Advanced Rules", 2,false,0);
                        DrawScreenText("Visual Tutorial", 3, false, 0);
                        DrawScreenText("Currency", 4,false,0);
                        DrawScreenText("Card Shop",5,false,0);
                        DrawScreenText("Getting New Cards", 6, false, 0);
                        DrawScreenText("Element Table", 7, false, 0);
                        DrawScreenText("Credits", 8, false, 0);
                        // Row 9 is the last row, which is why Process caps SelectedIndex at 9 on
                        // the down action.
                        DrawScreenText("New Features",9,false,0);

                        break;
                    }
                // Single-page topic. Process sets TotalPages to 1 for it, so only case 0 below can
                // ever be reached.
                case HELP_SCREENS.HelpNewFeatures:
                    {
                        HS_Text.SetTextFont(HS_Text.MenuHeaderFont);
                        HS_Text.AddText("Help - New Features", 302, 140, Color.White, true);

                        if (!SystemVars.g_UseBigFonts)
                        {
                            if (SystemVars.g_UseSimpleFonts)
                                HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                            else
                            HS_Text.SetTextFont(HS_Text.MenuMainFont);
                        }else
                        {
                            if (SystemVars.g_UseSimpleFonts)
                                HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                            else
                                HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
                        }
                        // Body text always goes through WrapTextToWidth with width 650 and is
                        // placed at 303,212. The header is at 302,140, which leaves space for it
                        // above the body.
                        switch (PageNumber)
                        {
                            case 0:
                                HS_Text.AddText(HS_Text.WrapTextToWidth("New Features 8th June 2011\n\n" +
                                    "-This Screen Added\n" +
                                    "-Custom Deck Manager added (reachable through new game screen)\n" +
                                    "-Use Y button in Card Selector to see your custom decks\n" +
                                    "-Rematch Options Added\n" +
                                    "-Many minor GUI tweaks and bug fixes\n", 650), 303, 212, Color.White);
                                break;
                        }
                        break;
                    }
                // Element table topic. Its content is the table image already drawn under the
                // text, so only the header is added here. The body font depends only on the
                // big-font flag in this topic.
                case HELP_SCREENS.HelpElements:
                    {
                        HS_Text.SetTextFont(HS_Text.MenuHeaderFont);
                        HS_Text.AddText("Help - Elemental Table", 302, 140, Color.White, true);
                        if (!SystemVars.g_UseBigFonts)
                            HS_Text.SetTextFont(HS_Text.MenuMainFont);
                        else
                            HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
                        break;
                    }
                // Controls topic. The pad picture is drawn at the body-text origin 303,212 in its
                // own batch straight away, so it lies under the header text rendered at the end.
                case HELP_SCREENS.HelpControls:
                    {
                        HS_Text.SetTextFont(HS_Text.MenuHeaderFont);
                        HS_Text.AddText("Help - Controls", 302, 140, Color.White, true);
                        if (!SystemVars.g_UseBigFonts)
                            HS_Text.SetTextFont(HS_Text.MenuMainFont);
                        else
                            HS_Text.SetTextFont(HS_Text.MenuMainFontBig);

                        // This batch ends before RenderText runs, which keeps the image beneath
                        // all text.
                        SpriteRender.Begin();
                        SpriteRender.Draw(PadImage, new Rectangle(303, 212, PadImage.Width, PadImage.Height), Color.White);
                        SpriteRender.End();
                        break;
                    }
                // Tutorial topic. There is no header or text, only one of five full images picked
                // by PageNumber, whose range 0..4 matches the TotalPages of 5 set in Process.
                case HELP_SCREENS.HelpTutorial:
                    {
                        switch (PageNumber)
                        {
                            // This load runs on every frame. The ContentManager returns its cached
                            // asset for a name it has already loaded, so repeated calls reuse the
                            // same texture rather than reading it again.
                            case 0: ExampleImage = Content.Load<Texture2D>("DATA_2D\\duotut1"); break;
                            case 1: ExampleImage = Content.Load<Texture2D>("DATA_2D\\duotut2"); break;
                            case 2: ExampleImage = Content.Load<Texture2D>("DATA_2D\\duotut3"); break;
                            case 3: ExampleImage = Content.Load<Texture2D>("DATA_2D\\duotut4"); break;
                            case 4: ExampleImage = Content.Load<Texture2D>("DATA_2D\\duotut5"); break;
                        }

                        SpriteRender.Begin();
                        // Drawn at 0,0 at native size, over the background panel drawn earlier in
                        // this frame.
                        SpriteRender.Draw(ExampleImage, new Rectangle(0, 0, ExampleImage.Width, ExampleImage.Height), Color.White);
                        SpriteRender.End();
                        break;
                    }
                // Quick start: three text pages, matching the TotalPages of 3 set in Process.
                case HELP_SCREENS.HelpQuickStart:
                    {
                        HS_Text.SetTextFont(HS_Text.MenuHeaderFont);
                        // The header shows PageNumber+1 against TotalPages. For example, page 0
                        // with TotalPages 3 prints "Page 1 of 3". TotalPages holds whatever the
                        // most recent Process call stored.
                        HS_Text.AddText("Help - Quick Start (Page " + (PageNumber + 1).ToString() + " of " + TotalPages.ToString() + ")", 302, 140, Color.White, true);

                        if (!SystemVars.g_UseBigFonts)
                        {
                            if (SystemVars.g_UseSimpleFonts)
                                HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                            else
                            HS_Text.SetTextFont(HS_Text.MenuMainFont);
                        }else
                        {
                            if (SystemVars.g_UseSimpleFonts)
                                HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                            else
                                HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
                        }

                        // The cases run 0..2. A page number outside this range would add no body
                        // text.
                        switch (PageNumber)
                        {
                            case (0):
                                {
                                    HS_Text.AddText(HS_Text.WrapTextToWidth("Weclome to Duodecad!\n\n" +
                                        "Duodecad is a card battling and trading game.  The objective of the game is to win cards off your opponent by beating them with cards you already own.\n\n" +
                                        "Each card has four strength values displayed on it.  The value can be 1 to 9 and B to S.  Higher numbers always beat lower numbers and letters always beat numbers with S being the strongest value in the game.", 650), 303, 212, Color.White);
                                    break;
                                }
                            case (1):
                                {
                                    HS_Text.AddText(HS_Text.WrapTextToWidth("When you place a card on a board cell you are making an aggressive move against any of your opponent's cards in adjacent cells.  The two connecting sides of the cards are compared and if your card is stronger then you capture the card next to you.  If the already placed card matches or beats the strength of your card then it successfully defends and no captures are made.\n\n" +
                                        "You can only capture cards with successful aggressive moves.  Defending will never result in a card capture.", 650), 303, 212, Color.White);

                                    break;
                                }
                            case (2):
                                {
                                    HS_Text.AddText(HS_Text.WrapTextToWidth("A game is completed when all cards are placed and the board is full.  Whoever has control of the most cards on the board at this time is declared the winner.\n\n" +
                                        "Depending on which trade rules are selected the winner will receive cards for the win and the loser will lose cards.  If a player is found owning less than 6 cards the game will automatically dish out more cards to that player to make up their deck.\n" +
                                        "Thats all you need to know to start a basic game.  If you are unsure still please view the visual tutorial.", 650), 303, 212, Color.White);
                                    break;
                                }
                        }
                        break;
                    }
                // Currency topic. Its layout depends on the font flags: with normal fonts all the
                // text fits on one page, and with big or simple fonts it splits over two.
                case HELP_SCREENS.HelpCurrency:
                    {
                        HS_Text.SetTextFont(HS_Text.MenuHeaderFont);

                        // Normal fonts use no page count in the header, because Process sets
                        // TotalPages to 0 in that mode and the page never changes.
                        if (!SystemVars.g_UseBigFonts && !SystemVars.g_UseSimpleFonts)
                        {
                            HS_Text.AddText("Help - Currency " , 302, 140, Color.White, true);
                        }else
                        {
                            HS_Text.AddText("Help - Currency (Page " + (PageNumber + 1).ToString() + " of " + TotalPages.ToString() + ")", 302, 140, Color.White, true);
                        }

                        if (!SystemVars.g_UseBigFonts)
                        {
                            if (SystemVars.g_UseSimpleFonts)
                                HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                            else
                            HS_Text.SetTextFont(HS_Text.MenuMainFont);
                        }else
                        {
                            if (SystemVars.g_UseSimpleFonts)
                                HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                            else
                                HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
                        }
                        // The page cases must agree with the TotalPages values in Process: 2 pages
                        // with big or simple fonts, and a single page 0 otherwise.
                        switch (PageNumber)
                        {
                            case 0:
                                {
                                    // Normal fonts put all four paragraphs on page 0, including
                                    // the Card Shop sentence.
                                    if (!SystemVars.g_UseBigFonts && !SystemVars.g_UseSimpleFonts)
                                    {
                                        HS_Text.AddText(HS_Text.WrapTextToWidth("Currency is earned in Duodecad every time you play a round.\n\n" +
                                        "When you capture a card or activate a special rule (such as plus, same, etc) you earn Card Credits.  These credits are immediately added to your profile.\n\n" +
                                        "At the end of the round the total amount of CC you earned is multiplied and given to you again.  If you win you get a bigger multiplier.  Losing or drawing grants the same bonus.\n\n" +
                                        "CC can be spent in the Card Shop which is accessible from the main menu.", 650), 303, 212, Color.White);
                                    }
                                    else
                                    {
                                        // Big or simple fonts leave the last sentence off page 0
                                        // so it fits. That sentence moves to page 1.
                                        HS_Text.AddText(HS_Text.WrapTextToWidth("Currency is earned in Duodecad every time you play a round.\n\n" +
                                        "When you capture a card or activate a special rule (such as plus, same, etc) you earn Card Credits.  These credits are immediately added to your profile.\n\n" +
                                        "At the end of the round the total amount of CC you earned is multiplied and given to you again.  If you win you get a bigger multiplier.  Losing or drawing grants the same bonus.", 650), 303, 212, Color.White);
                                    }
                                    break;
                                }
                            case 1:
                                {
                                    // Page 1 draws only in the split layout. With normal fonts,
                                    // TotalPages is 0, so PageNumber cannot reach 1 anyway.
                                    if (SystemVars.g_UseBigFonts || SystemVars.g_UseSimpleFonts)
                                    {
                                        HS_Text.AddText(HS_Text.WrapTextToWidth("CC can be spent in the Card Shop which is accessible from the main menu.", 650), 303, 212, Color.White);
                                    }
                                    break;
                                }
                        }
                        break;
                    }
                // Getting cards topic. With big or simple fonts it has three pages. Otherwise it
                // has two, with the last sentence joined onto page 1.
                case HELP_SCREENS.HelpGettingCards:
                    {
                        HS_Text.SetTextFont(HS_Text.MenuHeaderFont);
                        // Unlike the currency and shop topics, this header always shows the page
                        // count, since both layouts have more than one page.
                        HS_Text.AddText("Help - Getting Cards (Page " + (PageNumber + 1).ToString() + " of " + TotalPages.ToString() + ")", 302, 140, Color.White, true);

                        if (!SystemVars.g_UseBigFonts)
                        {
                            if (SystemVars.g_UseSimpleFonts)
                                HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                            else
                            HS_Text.SetTextFont(HS_Text.MenuMainFont);
                        }else
                        {
                            if (SystemVars.g_UseSimpleFonts)
                                HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                            else
                                HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
                        }

                        // This split mirrors the TotalPages choice in Process (3 versus 2).
                        // Changing one side without the other leaves a page that is blank or that
                        // cannot be reached.
                        if ((SystemVars.g_UseBigFonts || SystemVars.g_UseSimpleFonts))
                        {
                            switch (PageNumber)
                            {
                                case 0:
                                    {
                                        HS_Text.AddText(HS_Text.WrapTextToWidth("There are several ways to acquire new cards in Duodecad.\n\n" +
                                            "Firstly, winning games with a trade rule other than \"none\".  This is the main way to obtain cards quickly in Duodecad.\n\n" +
                                            "Secondly there is the card shop which you may buy cards from.  See the help section \"Card Shop\" to find out more.\n\n", 650), 303, 212, Color.White);
                                        break;
                                    }
                                case 1:
                                    {
                                        HS_Text.AddText(HS_Text.WrapTextToWidth("Finally you get automatically awarded higher level cards for playing and winning games.\n\n" +
                                            "For every 20 games you PLAY you will be awarded a random level 8 card.\n" +
                                            "For every 20 games you WIN you will be awarded a random level 9 card.\n" +
                                            "For every 50 games you WIN you will earn a level 10 card.", 650), 303, 212, Color.White);
                                        break;
                                    }
                                case 2:
                                    {
                                        // Third page in the split layout. It holds the closing
                                        // sentence that the normal layout adds to the end of page
                                        // 1.
                                        HS_Text.AddText(HS_Text.WrapTextToWidth("Except for winning them from other players on Xbox LIVE this is the only way to obtain cards higher than level 7.", 650), 303, 212, Color.White);
                                        break;
                                    }
                            }
                        }else
                        {
                            // Normal-font layout with two pages, indexes 0 and 1.
                            switch (PageNumber)
                            {
                                case 0:
                                    {
                                        HS_Text.AddText(HS_Text.WrapTextToWidth("There are several ways to acquire new cards in Duodecad.\n\n" +
                                            "Firstly, winning games with a trade rule other than \"none\".  This is the main way to obtain cards quickly in Duodecad.\n\n" +
                                            "Secondly there is the card shop which you may buy cards from.  See the help section \"Card Shop\" to find out more.\n\n", 650), 303, 212, Color.White);
                                        break;
                                    }
                                case 1:
                                    {
                                        HS_Text.AddText(HS_Text.WrapTextToWidth("Finally you get automatically awarded higher level cards for playing and winning games.\n\n" +
                                            "For every 20 games you PLAY you will be awarded a random level 8 card.\n" +
                                            "For every 20 games you WIN you will be awarded a random level 9 card.\n" +
                                            "For every 50 games you WIN you will earn a level 10 card.\n\n" +
                                            "Except for winning them from other players on Xbox LIVE this is the only way to obtain cards higher than level 7.", 650), 303, 212, Color.White);
                                        break;
                                    }
                            }
                        }
                        break;
                    }
                // Card shop topic. There are two pages with big or simple fonts, and one combined
                // page with normal fonts, for which Process stores 0 pages.
                case HELP_SCREENS.HelpShop:
                    {
                        HS_Text.SetTextFont(HS_Text.MenuHeaderFont);
                        // The page count appears in the header only for the split layout, which is
                        // the one where paging is possible.
                        if (SystemVars.g_UseBigFonts || SystemVars.g_UseSimpleFonts)
                        {
                            HS_Text.AddText("Help - Card Shop (Page " + (PageNumber + 1).ToString() + " of " + TotalPages.ToString() + ")", 302, 140, Color.White, true);
                        }else
                        {
                            HS_Text.AddText("Help - Card Shop", 302, 140, Color.White, true);
                        }

                        if (!SystemVars.g_UseBigFonts)
                        {
                            if (SystemVars.g_UseSimpleFonts)
                                HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                            else
                            HS_Text.SetTextFont(HS_Text.MenuMainFont);
                        }else
                        {
                            if (SystemVars.g_UseSimpleFonts)
                                HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                            else
                                HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
                        }
                        // Must match the TotalPages values in Process: 2 with big or simple fonts,
                        // 0 otherwise.
                        if ((SystemVars.g_UseBigFonts || SystemVars.g_UseSimpleFonts))
                        {
                            switch (PageNumber)
                            {
                                case 0:
                                    {
                                        HS_Text.AddText(HS_Text.WrapTextToWidth("The Card Shop allows you to spend Card Credits to obtain cards.  It is accessible from the main menu.\n\n" +
                                            "When you first start the game you will be able to buy any card that is between levels 1 and 5.  Every 25 games you WIN will unlock a new level tier for you to purchase.  The maxium level of card available in the shop is Level 8.", 650), 303, 212, Color.White);
                                        break;
                                    }
                                case 1:
                                    {
                                        HS_Text.AddText(HS_Text.WrapTextToWidth("The card shop is not intended to be a primary source of cards for your deck (instead, you should try and win them in games).  It is meant as a way to fill in small holes in your collection to help you obtain 100% when you may of lost a few cards.\n\n", 650), 303, 212, Color.White);
                                        break;
                                    }
                            }
                        }else
                        {
                            // Normal fonts show both shop paragraphs and the closing note in one
                            // wrapped block on the single page.
                            HS_Text.AddText(HS_Text.WrapTextToWidth("The Card Shop allows you to spend Card Credits to obtain cards.  It is accessible from the main menu.\n\n" +
                                "When you first start the game you will be able to buy any card that is between levels 1 and 5.  Every 25 games you WIN will unlock a new level tier for you to purchase.  The maxium level of card available in the shop is Level 8.\n\n" +
                                "The card shop is not intended to be a primary source of cards for your deck (instead, you should try and win them in games).  It is meant as a way to fill in small holes in your collection to help you obtain 100% when you may of lost a few cards.\n\n", 650), 303, 212, Color.White);
                        }
                        break;
                    }
                // Credits topic. There are three pages with big or simple fonts and two otherwise.
                // Process picks the matching TotalPages.
                case HELP_SCREENS.HelpCredits:
                    {
                        HS_Text.SetTextFont(HS_Text.MenuHeaderFont);
                        HS_Text.AddText("Help - Credits (Page " + (PageNumber + 1).ToString() + " of " + TotalPages.ToString() + ")", 302, 140, Color.White, true);
                        if (!SystemVars.g_UseBigFonts)
                        {
                            if (SystemVars.g_UseSimpleFonts)
                                HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                            else
                            HS_Text.SetTextFont(HS_Text.MenuMainFont);
                        }else
                        {
                            if (SystemVars.g_UseSimpleFonts)
                                HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                            else
                                HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
                        }

                        // In the split layout, the last two acknowledgement lines move to a third
                        // page. The normal layout joins them onto page 1.
                        if ((SystemVars.g_UseBigFonts || SystemVars.g_UseSimpleFonts))
                        {
                            switch (PageNumber)
                            {
                                case 0:
                                    {
                                        // This page starts at y 208 instead of the 212 used by the
                                        // other body text pages.
                                        HS_Text.AddText(HS_Text.WrapTextToWidth("Programming:\n Alex Carter\n\n3D Artwork:\n Alex Carter\n\n2D Artwork (GUI, Standard Card Deck, etc):\n Jordan Ellis\n Sam Porter (Chinese character card deck)\n\nMusic and SFX:\n  Chris Morgan [http://www.composer.example/XNA]", 650), 303, 208, Color.White);
                                        break;
                                    }
                                case 1:
                                    {
                                        HS_Text.AddText(HS_Text.WrapTextToWidth("Special Thanks\n\n" +
                                            "#xna @ irc.efnet.org\n" +
                                            "NightOwl @ #xna for all his help, specifically with XSI issues\n" +
                                            "Sparkler @ #xna - did some magic to fix the FBX normals in the XNA4.0 build\n\n" +
                                            "http://creators.xna.com\n" +
                                            "http://www.spiralgraphics.biz (Free textures)\n" +
                                            "http://www.photoshoptextures.com (Free textures)\n" +
                                            "http://www.beiz.jp (Free stock photography)",650), 303, 212, Color.White);
                                        break;
                                    }
                                case 2:
                                    {
                                        HS_Text.AddText(HS_Text.WrapTextToWidth("Robin Hale - Reminds me to leave my office\n\n" +
                                            "Uncle Ted and his BBC Micro - started me coding when I was 8.", 650), 303, 212, Color.White);
                                        break;
                                    }
                            }
                        }else
                        {
                            // Normal-font layout with two pages. Page 1 carries all the
                            // acknowledgement lines, spaced more tightly than in the split layout.
                            switch (PageNumber)
                            {
                                case 0:
                                    {
                                        HS_Text.AddText(HS_Text.WrapTextToWidth("Programming:\n Alex Carter\n\n3D Artwork:\n Alex Carter\n\n2D Artwork (GUI, Standard Card Deck, etc):\n Jordan Ellis\n Sam Porter (Chinese character card deck)\n\nMusic and SFX:\n  Chris Morgan [http://www.composer.example/XNA]", 650), 303, 212, Color.White);
                                        break;
                                    }
                                case 1:
                                    {
                                        HS_Text.AddText(HS_Text.WrapTextToWidth("Special Thanks\n\n" +
                                            "#xna @ irc.efnet.org\n" +
                                            "NightOwl @ #xna for all his help, specifically with XSI issues\n" +
                                            "Sparkler @ #xna - did some magic to fix the FBX normals in the XNA4.0 build\n" +
                                            "http://creators.xna.com\n" +
                                            "http://www.spiralgraphics.biz (Free textures)\n" +
                                            "http://www.photoshoptextures.com (Free textures)\n" +
                                            "http://www.beiz.jp (Free stock photography)\n" +
                                            "Robin Hale - Reminds me to leave my office\n" +
                                            "Uncle Ted and his BBC Micro - started me coding when I was 8.", 650), 303, 212, Color.White);
                                        break;
                                    }
                            }
                        }
                        break;
                    }
                // Advanced rules: fourteen pages, cases 0..13, matching the TotalPages of 14 set
                // in Process. The page text refers to the next page in a few places, so the page
                // order matters.
                case HELP_SCREENS.HelpAdvancedRules:
                    {
                        HS_Text.SetTextFont(HS_Text.MenuHeaderFont);
                        HS_Text.AddText("Help - Advanced Rules (Page " + (PageNumber + 1).ToString() + " of " + TotalPages.ToString() + ")", 302, 140, Color.White, true);

                        if (!SystemVars.g_UseBigFonts)
                        {
                            if (SystemVars.g_UseSimpleFonts)
                                HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                            else
                            HS_Text.SetTextFont(HS_Text.MenuMainFont);
                        }else
                        {
                            if (SystemVars.g_UseSimpleFonts)
                                HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                            else
                                HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
                        }

                        switch (PageNumber)
                        {
                            case 0:
                                {
                                    // Intro page. The break sits on the same line as the AddText
                                    // call, which ends the case just as a break on its own line
                                    // would.
                                    HS_Text.AddText(HS_Text.WrapTextToWidth("In this section we'll look at each game and trade rule option available to you in the game.  Please cycle through the different pages for information on each rule.", 650), 303, 212, Color.White); break;
                                }
                            case 1:
                                {
                                    HS_Text.AddText(HS_Text.WrapTextToWidth("The Trade Rules:\n\nWhen you setup a new game you are given the option to select a trade rule for that game.  These rules specify how many and of what card you can win in a game (if any) and how the cards are won.  The following options are available to you:\n\n" +
                                        "Trade None\nNo cards are won or lost at the end of this game.\n\n", 650), 303, 212, Color.White); break;
                                }
                            case 2:
                                {
                                    HS_Text.AddText(HS_Text.WrapTextToWidth("Trade One\nAt the end of the game the winner may choose one card from their opponent's original hand to keep for themself.\n\n" +
                                        "Trade All\nThe loser gives their entire hand to the winner.\n\n" +
                                        "Trade Random\nThe game will pick a card at random from the loser's original hand and give it to the winner.", 650), 303, 212, Color.White);
                                    break;
                                }
                            case 3:
                                {
                                    HS_Text.AddText(HS_Text.WrapTextToWidth("Trade Difference\nAt the end of the game the winning player is allowed to pick a number of cards equal to the value of the difference between the final scores, up to a maxium of 6.  If the winning player was scored 7 and the loser 4 then the winner would win 7-4=3 cards.\n\n" +
                                        "Trade Direct\nAt the end of the game the winner keeps any cards on the board that originally belonged to the loser but were captured by the winner during the game.\n\n", 650), 303, 212, Color.White); break;
                                }
                            case 4:
                                {
                                    HS_Text.AddText(HS_Text.WrapTextToWidth("The Combat Rules:\n\nWhen setting up a new game you may also choose from a variety of rules that directly affect the game play.  Some will greatly affect the game whereas others just add little nuances to the game.\n\nEach of these rules will now be explained in detail.", 650), 303, 212, Color.White); break;
                                }
                            // Plain text page at the full 650 width. The picture for this rule is
                            // on page 6.
                            case 5:
                                {
                                    HS_Text.AddText(HS_Text.WrapTextToWidth("Elemental\nThe elemental rule causes certain cells of the game board to be assigned an element at random at the start of a round.  An elemental cell will have an elemental symbol rotating above it showing which element is assigned to that cell.  When you place a card on an elemental cell that is the same element as the cell it will receive +1 to all strengths.  If you place a non-elemental card, or a card of a different element to the board cell, then it receives -1 to all strengths.", 650), 303, 212, Color.White);
                                    break;
                                }
                            case 6:
                                {
                                    // Pages that show a picture wrap text to 440 instead of 650,
                                    // so the text stays mostly to the left of the image drawn at x
                                    // 738.
                                    HS_Text.AddText(HS_Text.WrapTextToWidth("In the example image on the right the Water Elemental card has been placed on a board cell that had the water property assigned to it.  Because of the +1 bonus the water card successfully captured the fire card despite having equal strengths.\nThe other player might consider using the wind elemental cell to the right of the water card to capture it back..", 440), 303, 212, Color.White);
                                    // Loaded again on each frame this page is shown. The cached
                                    // asset is reused, and ExampleImage keeps this texture after
                                    // the page changes.
                                    ExampleImage = Content.Load<Texture2D>("DATA_2D\\ExampleElemental");

                                    SpriteRender.Begin();
                                    // The example sits at 738,198, near the text's top line of 212
                                    // and to its right, and is drawn at its native size.
                                    SpriteRender.Draw(ExampleImage, new Rectangle(738, 198, ExampleImage.Width, ExampleImage.Height), Color.White);
                                    SpriteRender.End();
                                    break;
                                }
                            case 7:
                                {
                                    // This text points the reader to page 8, which shows the
                                    // picture, so these two cases must stay next to each other.
                                    HS_Text.AddText(HS_Text.WrapTextToWidth("Plus\nThe plus rule allows a new method of capture.  When you place a card that is adjacent to two or more cards belonging to your opponent, the strength on the connecting sides are added together.  If 2 or more connections add to the same total then all the connections that totalled the same are captured even if your strength was less.\n\nPlease see the example on next page.", 650), 303, 212, Color.White);
                                    break;
                                }
                            case 8:
                                {
                                    // Worked example shown with the picture: a side strength of 3
                                    // against two defending sides of 6 gives sums of 9 and 9.
                                    // Because the sums are equal, both neighbours are captured
                                    // even though each single comparison would fail.
                                    HS_Text.AddText(HS_Text.WrapTextToWidth("In this example a Fire Elemental card has been placed next to the Death and Dark Elemental cards.  The Fire Elemental has a strength of 3 against those two cards but they have a strength of 6.  Usually the capture would fail but 3+6 = 9 and as both connecting sides add up to the same \"Plus\" happens and both cards are captured.", 440), 303, 212, Color.White);
                                    ExampleImage = Content.Load<Texture2D>("DATA_2D\\ExamplePlus");

                                    SpriteRender.Begin();
                                    SpriteRender.Draw(ExampleImage, new Rectangle(738, 198, ExampleImage.Width, ExampleImage.Height), Color.White);
                                    SpriteRender.End();
                                    break;
                                }
                            case 9:
                                {
                                    // Text page that points ahead to the picture on page 10.
                                    HS_Text.AddText(HS_Text.WrapTextToWidth("Same\nLike the Plus rule, the Same rule allows a new method of capture.  This time when a card is placed next to 2 or more cards the connecting sides are compared and if 2 connecting sides have the same Strength it is considered to be a \"Same Pair\".  If there are 2 or more Same Pairs then they all are captured.\n\nThe next page contains a visual example.", 650), 303, 212, Color.White);
                                    break;
                                }
                            case 10:
                                {
                                    HS_Text.AddText(HS_Text.WrapTextToWidth("In this example a Geisha card has been placed next to a Death and Djinn card.  The western strength of the Geisha card is 6 which is the same as the defending value of the Death card.  That makes one Same Pair.  The strength of the Geisha against the Djinn is 8 and again the defence of the Djinn is also 8 which is the 2nd pair.  This activates Same and both are captured.", 440), 303, 212, Color.White);
                                    // Same per-frame load and placement as the other example
                                    // pages.
                                    ExampleImage = Content.Load<Texture2D>("DATA_2D\\ExampleSame");

                                    SpriteRender.Begin();
                                    SpriteRender.Draw(ExampleImage, new Rectangle(738, 198, ExampleImage.Width, ExampleImage.Height), Color.White);
                                    SpriteRender.End();
                                    break;
                                }
                            case 11:
                                {
                                    HS_Text.AddText(HS_Text.WrapTextToWidth("Combo\nWhen the Combo rule is active it means any card you successfully capture with a Same or a Plus is treated as if it was a new card you just placed and it may capture additional cards like a new card.\n\nThis rule can be especially devastating when the board is setup right!", 650), 303, 212, Color.White);
                                    break;
                                }
                            case 12:
                                {
                                    HS_Text.AddText(HS_Text.WrapTextToWidth("Lucky 12\nThis rule is exactally the same as Plus, except the connected values MUST add up to 12 for it to activate.\n\n" +
                                        "Brothers\nIf this rule is active then when two identical cards are placed next to each other and both belong to the same player they both receive a +1 strength increase.", 650), 303, 212, Color.White);
                                    break;
                                }
                            // Page 13 is the last reachable page, because Process allows
                            // PageNumber to go only up to TotalPages-1, which is 13.
                            case 13:
                                {
                                    HS_Text.AddText(HS_Text.WrapTextToWidth("Bully\nIf this rule is active then when a card is connected to 2 or more cards of the same type belonging to the opposite player it receives -1 to all its strengths.\n\n" +
                                        "Open\nIf this rule is active then all cards are shown at all times for both players.\n\n" +
                                        "This concludes the explanations of advanced rules.", 650), 303, 212, Color.White); break;
                                }
                        }
                        break;
                    }
            }
            // All text queued above is rendered here, after every sprite batch in this frame, so
            // text appears above the background, the table, the pad image and the example
            // pictures.
            HS_Text.RenderText();
        }

        /// <summary>
        /// Y of the last index row placed in this frame. The value -1 means no row has been placed
        /// yet. DrawScreen resets it before each frame's rows, so each frame lays out the list from
        /// the top.
        /// </summary>
        private int LastTextYPos = -1;
        /// <summary>
        /// Places one index row below the previous one and highlights it when its index equals
        /// SelectedIndex. The row position depends only on the call order within a frame, not on
        /// Index. Outline is passed on to AddText.
        /// </summary>
        private void DrawScreenText(string Text, int Index, bool Outline, int ExtraOffset)
        {
            // All rows share x 302, the same x as the headers, so the list lines up under the
            // title.
            int TextX = 302;
            int BaseYPos = 210;

            int DrawPos=0;


            // The first row of a frame lands at 210. Each later row lands 25 pixels below the one
            // before, so ten rows span 210 to 435.
            if (LastTextYPos == -1)
            {
                DrawPos = BaseYPos;
            }else
            {
                DrawPos = LastTextYPos + 25;
            }
            // ExtraOffset is added after the step and is then stored in LastTextYPos, so it shifts
            // every later row as well. For example, an offset of 10 on the second row puts it at
            // 245 and the third at 270.
            DrawPos += ExtraOffset;
            LastTextYPos  = DrawPos;
            Color Colour = Color.White;

            // The highlight follows SelectedIndex, which Process changes with up and down. All
            // other rows stay white.
            if (Index == SelectedIndex)
                Colour = Color.Violet;

            HS_Text.AddText(Text, TextX, DrawPos, Colour, Outline);
        }

        /// <summary>
        /// Handles one input action against the active topic. It returns BACK only when the second
        /// button is pressed on the index, and NULL in every other case, including when a topic
        /// returns to the index. Each topic case first stores that topic's page count. The shared
        /// left and right paging after the switch then uses it.
        /// </summary>
        public HELP_SCREEN_RETURN_TYPES Process(INPUT_ACTIONS Input)
        {
            // Without a successful InitScreen, no screen state changes are made and the caller
            // gets NULL.
            if (!InitSuccess)
                return HELP_SCREEN_RETURN_TYPES.NULL;

            switch (ActiveScreen)
            {
                case HELP_SCREENS.HelpNewFeatures:
                    {
                        // The page count is rewritten on every call for whichever topic is active,
                        // so it follows the font flags as soon as they change. It must match the
                        // page cases in DrawScreen.
                        TotalPages = 1;
                        if (Input == INPUT_ACTIONS.ACTION_BUTTON_TWO)
                        {
                            Menu.PlayMenuSfxBack();
                            ActiveScreen = HELP_SCREENS.HelpIndex;
                        }
                        break;
                    }
                case HELP_SCREENS.HelpCredits:
                    {
                        // Three pages with big or simple fonts and two otherwise, as drawn by the
                        // credits branches in DrawScreen.
                        if ((SystemVars.g_UseBigFonts || SystemVars.g_UseSimpleFonts))
                        {
                            TotalPages = 3;
                        }
                        else
                        {
                            TotalPages = 2;
                        }

                        // The back action only switches to the index here. PageNumber keeps its
                        // value until the next Process call on the index sets it to 0.
                        if (Input == INPUT_ACTIONS.ACTION_BUTTON_TWO)
                        {
                            Menu.PlayMenuSfxBack();
                            ActiveScreen = HELP_SCREENS.HelpIndex;
                        }
                        break;
                    }
                case HELP_SCREENS.HelpControls:
                    {
                        // Zero pages: on the right action, 0+1 < 0 is false, so the page never
                        // moves off 0.
                        TotalPages = 0;
                        if (Input == INPUT_ACTIONS.ACTION_BUTTON_TWO)
                        {
                            Menu.PlayMenuSfxBack();
                            ActiveScreen = HELP_SCREENS.HelpIndex;
                        }
                        break;
                    }
                case HELP_SCREENS.HelpElements:
                    {
                        TotalPages = 0;
                        if (Input == INPUT_ACTIONS.ACTION_BUTTON_TWO)
                        {
                            Menu.PlayMenuSfxBack();
                            ActiveScreen = HELP_SCREENS.HelpIndex;
                        }
                        break;
                    }
                case HELP_SCREENS.HelpCurrency:
                    {
                        // The split layout has 2 pages. The normal layout stores 0, so it behaves
                        // as one fixed page.
                        if ((SystemVars.g_UseBigFonts || SystemVars.g_UseSimpleFonts))
                        {
                            TotalPages = 2;
                        }
                        else
                        {
                            TotalPages = 0;
                        }

                        if (Input == INPUT_ACTIONS.ACTION_BUTTON_TWO)
                        {
                            Menu.PlayMenuSfxBack();
                            ActiveScreen = HELP_SCREENS.HelpIndex;
                        }
                        break;
                    }
                case HELP_SCREENS.HelpGettingCards:
                    {
                        // Matches the 3 and 2 page layouts drawn for this topic in DrawScreen.
                        if (SystemVars.g_UseBigFonts || SystemVars.g_UseSimpleFonts)
                        {
                            TotalPages = 3;
                        }
                        else
                        {
                            TotalPages = 2;
                        }

                        if (Input == INPUT_ACTIONS.ACTION_BUTTON_TWO)
                        {
                            Menu.PlayMenuSfxBack();
                            ActiveScreen = HELP_SCREENS.HelpIndex;
                        }
                        break;
                    }
                case HELP_SCREENS.HelpTutorial:
                    {
                        // Five pages, one for each tutorial image loaded in DrawScreen.
                        TotalPages = 5;
                        if (Input == INPUT_ACTIONS.ACTION_BUTTON_TWO)
                        {
                            Menu.PlayMenuSfxBack();
                            ActiveScreen = HELP_SCREENS.HelpIndex;
                        }
                        break;
                    }
                case HELP_SCREENS.HelpShop:
                    {
                        // Two pages in the split layout. Otherwise 0, for the single combined
                        // page.
                        if ((SystemVars.g_UseBigFonts || SystemVars.g_UseSimpleFonts))
                        {
                            TotalPages = 2;
                        }
                        else
                        {
                            TotalPages = 0;
                        }
                        if (Input == INPUT_ACTIONS.ACTION_BUTTON_TWO)
                        {
                            Menu.PlayMenuSfxBack();
                            ActiveScreen = HELP_SCREENS.HelpIndex;
                        }
                        break;
                    }
                case HELP_SCREENS.HelpQuickStart:
                    {
                        // Three text pages, for any font setting.
                        TotalPages = 3;
                        if (Input == INPUT_ACTIONS.ACTION_BUTTON_TWO)
                        {
                            Menu.PlayMenuSfxBack();
                            ActiveScreen = HELP_SCREENS.HelpIndex;
                        }
                        break;
                    }
                // Index menu. This is the only state that handles selection, highlight movement
                // and leaving the help screens.
                case HELP_SCREENS.HelpIndex:
                    {
                        // Setting PageNumber to 0 on each index call means any topic opened from
                        // the index starts on its first page. The index draws no pages, so
                        // TotalPages 0 keeps the right action from changing PageNumber here.
                        TotalPages = 0;
                        PageNumber = 0;
                        // Opening a topic changes only ActiveScreen. That topic's TotalPages is
                        // stored on the next call, when its own case runs.
                        if (Input == INPUT_ACTIONS.ACTION_BUTTON_ONE)
                        {
                            Menu.PlayMenuSfxSelect();
                            // The case numbers must match the row indexes passed to
                            // DrawScreenText. For example, row 3 "Visual Tutorial" opens
                            // HelpTutorial. Changing the order in one place without the other
                            // opens the wrong topic.
                            switch (SelectedIndex)
                            {
                                case 0:
                                    {
                                        ActiveScreen = HELP_SCREENS.HelpQuickStart;
                                        break;
                                    }
                                case 1:
                                    {
                                        ActiveScreen = HELP_SCREENS.HelpControls;
                                        break;
                                    }
                                case 2:
                                    {
                                        ActiveScreen = HELP_SCREENS.HelpAdvancedRules;
                                        break;
                                    }
                                case 3:
                                    {
                                        ActiveScreen = HELP_SCREENS.HelpTutorial;
                                        break;
                                    }
                                case 4:
                                    {
                                        ActiveScreen = HELP_SCREENS.HelpCurrency;
                                        break;
                                    }
                                case 5:
                                    {
                                        ActiveScreen = HELP_SCREENS.HelpShop;
                                        break;
                                    }
                                case 6:
                                    {
                                        ActiveScreen = HELP_SCREENS.HelpGettingCards;
                                        break;
                                    }
                                case 7:
                                    {
                                        ActiveScreen = HELP_SCREENS.HelpElements;
                                        break;
                                    }
                                case 8:
                                    {
                                        ActiveScreen = HELP_SCREENS.HelpCredits;
                                        break;
                                    }
                                case 9:
                                    {
                                        ActiveScreen = HELP_SCREENS.HelpNewFeatures;
                                        break;
                                    }
                            }
                        }
                        // The only path that returns BACK, which tells the caller to leave the
                        // help screens.
                        if (Input == INPUT_ACTIONS.ACTION_BUTTON_TWO)
                        {
                            Menu.PlayMenuSfxBack();
                            return HELP_SCREEN_RETURN_TYPES.BACK;
                        }
                        if (Input == INPUT_ACTIONS.ACTION_UP)
                        {
                            // The highlight stops at row 0. The navigate sound plays only when the
                            // highlight actually moves.
                            if ((SelectedIndex - 1) >= 0)
                            {
                                SelectedIndex--;
                                Menu.PlayMenuSfxNavigate();
                            }
                        }
                        if (Input == INPUT_ACTIONS.ACTION_DOWN)
                        {
                            // The upper limit 9 is the last index row. Adding a row means raising
                            // this limit and adding a matching case above.
                            if ((SelectedIndex + 1) <= 9)
                            {
                                SelectedIndex++;
                                Menu.PlayMenuSfxNavigate();
                            }
                        }
                        break;
                    }
                case HELP_SCREENS.HelpAdvancedRules:
                    {
                            // Fourteen pages, cases 0..13 in the advanced rules drawing.
                            TotalPages = 14;
                            if (Input == INPUT_ACTIONS.ACTION_BUTTON_TWO)
                            {
                                Menu.PlayMenuSfxBack();
                                ActiveScreen = HELP_SCREENS.HelpIndex;
                            }
                    break;
                    }
            }

            // Paging runs after the switch for every topic, using the TotalPages just stored.
            // PageNumber never goes below 0, and no sound is played for a page turn.
            if (Input == INPUT_ACTIONS.ACTION_LEFT)
            {
                if ((PageNumber - 1) >= 0)
                {
                    PageNumber--;
                }
            }

            if (Input == INPUT_ACTIONS.ACTION_RIGHT)
            {
                // The page advances only while another page exists. For example, with TotalPages
                // 3, page 1 goes to 2, but page 2 stays because 3 < 3 is false.
                if ((PageNumber + 1) < TotalPages)
                {
                    PageNumber++;
                }
            }

            //Just return NULL (IGNORE) as we're in the help screen
            return HELP_SCREEN_RETURN_TYPES.NULL;
        }
    }
}
