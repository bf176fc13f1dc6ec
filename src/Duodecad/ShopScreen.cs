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

namespace Duodecad
{
    public class ShopScreen : GameScreenBase
    {
        /// <summary>
        /// Highest card level on sale before any wins, compared against CardBorder + 1 together
        /// with LevelBonus.
        /// </summary>
        private const int MAX_CARD_LEVEL = 5;
        /// <summary>
        /// Each full block of this many games won raises the top level for sale by one.
        /// </summary>
        private const int WINS_TO_UNLOCK_TIER = 25;
        /// <summary>
        /// Number of rows shown at once; also the highest row index SelectedCard can reach, plus
        /// one.
        /// </summary>
        private const int MAX_LIST_SIZE = 11;
        private bool InitSuccess;
        private Texture2D ScreenSprite;
        private Texture2D ButtonASprite;
        private Texture2D ButtonBSprite;
        /// <summary>
        /// Cards on sale, filled once by InitScreen and sorted by CardBorder, so the lowest levels
        /// come first.
        /// </summary>
        private List<GameCard> CardsAvailiable;
        /// <summary>
        /// Index in CardsAvailiable of the top visible row; Process keeps it between 0 and Count -
        /// MAX_LIST_SIZE.
        /// </summary>
        private int ListScroll;
        /// <summary>
        /// Highlighted row on screen (0 to MAX_LIST_SIZE - 1), not an index into the list; the card
        /// it points at is CardsAvailiable[SelectedCard + ListScroll].
        /// </summary>
        private int SelectedCard;
        /// <summary>
        /// Whole number of extra levels unlocked, stored as a float so it can be added to
        /// MAX_CARD_LEVEL in comparisons and text.
        /// </summary>
        private float LevelBonus;
        /// <summary>
        /// Set after a purchase and cleared by any other input, so holding button one across frames
        /// buys just one card.
        /// </summary>
        private bool KeyTrap;

        /// <summary>
        /// Must run before DrawScreen or Process; if it fails they do nothing and Process returns
        /// NULL.
        /// </summary>
        public void InitScreen()
        {
            if (!Init())
            {
                InitSuccess = false;
                return;
            }

            ScreenSprite = Content.Load<Texture2D>("DATA_2D\\GenericScreen");
            ButtonASprite = Content.Load<Texture2D>("DATA_2D\\ButtonA");
            ButtonBSprite = Content.Load<Texture2D>("DATA_2D\\ButtonB");
            CardsAvailiable = new List<GameCard>();
            GameCard tempCard = null;
            // Both operands are int, so the division drops the remainder before it becomes a
            // float: 60 wins / 25 gives 2, which opens levels up to 7.
            LevelBonus = (SystemVars.g_PlayerOneProfile.GetGamesWon()) / (WINS_TO_UNLOCK_TIER);
            for(int i = 0; i < SystemVars.g_MainCardDeck.GetTotalCards(); i++)
            {
                tempCard = SystemVars.g_MainCardDeck.GetCardByID(i);
                // A card is listed when its level (CardBorder + 1) is within 5 + LevelBonus and no
                // higher than 8. With a bonus of 2, levels 1 to 7 qualify; with a bonus of 4 or
                // more the cap of 8 applies.
                if ((((int)tempCard.CardBorder + 1) <= ((float)MAX_CARD_LEVEL + LevelBonus)) && (((int)tempCard.CardBorder + 1) <= 8))
                {
                    CardsAvailiable.Add(tempCard);
                }
            }

            // The sort compares only CardBorder, so the order among cards of equal level is not
            // set by this code.
            CardsAvailiable.Sort(delegate(GameCard c1, GameCard c2) { return c1.CardBorder.CompareTo(c2.CardBorder); }); 

            InitSuccess = true;
        }
        public void DrawScreen()
        {
            if (!InitSuccess)
            {
                return;
            }
            // Immediate mode draws at once, so the brightness pass applied next acts on the
            // background; the buttons go in a second batch without it.
            SpriteRender.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            SystemVars.g_BrightnessEffect.Techniques[0].Passes[0].Apply();
            SpriteRender.Draw(ScreenSprite, new Rectangle(128, 72, ScreenSprite.Width, ScreenSprite.Height), Color.White);
            SpriteRender.End();
            SpriteRender.Begin();
            SpriteRender.Draw(ButtonASprite, new Rectangle(320, 540, ButtonBSprite.Width, ButtonBSprite.Height), Color.White);
            SpriteRender.Draw(ButtonBSprite, new Rectangle(530, 540, ButtonASprite.Width, ButtonASprite.Height), Color.White);
            SpriteRender.End();

            HS_Text.SetTextFont(HS_Text.MenuHeaderFont);
            // The x value (1024 - 420) / 2 works out to 302.
            HS_Text.AddText("Card Shop", ((1024 - 420) / 2), 140, Color.White, true);

            if (!SystemVars.g_UseBigFonts)
            {
                if (SystemVars.g_UseSimpleFonts)
                {
                    HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                }
                else
                {
                    HS_Text.SetTextFont(HS_Text.MenuMainFont);
                }
            }
            else
            {
                if (SystemVars.g_UseSimpleFonts)
                {
                    HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                }
                else
                {
                    HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
                }
            }

            // The placeholders are swapped for the live currency and for the current top level,
            // e.g. "7" for a bonus of 2.
            string CreditsText = LocalLanguage.ShopInfoString.Replace("%CREDITS%", SystemVars.g_PlayerOneProfile.GetCurrency().ToString());
            string CardLevelText = LocalLanguage.ShopInfoString2.Replace("%CARDLVL%", ((float)MAX_CARD_LEVEL + LevelBonus).ToString());
            if (SystemVars.g_UseBigFonts)
            {
                HS_Text.AddText(CreditsText, 960, 490, Color.White, HS_Text.TEXT_ALIGN.ALIGN_RIGHT, true);
            }
            else
            {
                HS_Text.AddText(CreditsText, 960, 497, Color.White, HS_Text.TEXT_ALIGN.ALIGN_RIGHT, true);
            }
            HS_Text.AddText(CardLevelText, 525, 161, Color.White, true);

            // Simple fonts are checked last, so they override the big or normal choice for the
            // column headers.
            if (SystemVars.g_UseBigFonts)
            {
                HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
            }
            else
            {
                HS_Text.SetTextFont(HS_Text.MenuMainFont);
            }
            if (SystemVars.g_UseSimpleFonts)
            {
                HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
            }
            HS_Text.AddText(LocalLanguage.ShopAvailiableCards, 325, 210, Color.White, true);
            HS_Text.AddText(LocalLanguage.ShopCardCost, 525, 210, Color.White, true);
            HS_Text.AddText(LocalLanguage.ShopCardLevel, 610, 210, Color.White, true);
            HS_Text.AddText("Card Statistics:", 710, 210, Color.White, true);
            if (SystemVars.g_UseBigFonts)
            {
                HS_Text.SetTextFont(HS_Text.MenuMainFont);
            }
            else
            {
                HS_Text.SetTextFont(HS_Text.MenuSmallFont);
            }
            if (SystemVars.g_UseSimpleFonts)
            {
                HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
            }
            Color DrawColor = Color.AliceBlue;
            // Draws eleven rows starting at ListScroll. Each row is 21 pixels below the last,
            // beginning at y = 250.
            for (int i = 0; i < MAX_LIST_SIZE; i++)
            {
                // ListScroll appears on both sides, so this is true only for the row where i
                // equals SelectedCard.
                if (SelectedCard + ListScroll == i + ListScroll)
                {
                    DrawColor = Color.Violet;
                }
                else
                {
                    DrawColor = Color.White;
                }
                HS_Text.AddText(CardsAvailiable[i + ListScroll].CardName, 325, 250 + (i * 21), DrawColor, true);
                // Price is level × 1.5 × 1000: border 0 (level 1) costs 1500, border 3 (level 4)
                // costs 6000. Process works out the same figure when buying.
                float Price = (((int)CardsAvailiable[i + ListScroll].CardBorder + 1) * 1.5f) * 1000;
                HS_Text.AddText(Price.ToString(), 525, 250 + (i * 21), DrawColor, true);
                int Level = (int)CardsAvailiable[i + ListScroll].CardBorder + 1;
                HS_Text.AddText(Level.ToString(), 610, 250 + (i * 21), DrawColor, true);
            }
            // The statistics column describes the highlighted card, found the same way as in the
            // row loop.
            int SelectedListIndex = SelectedCard + ListScroll;
            HS_Text.AddText(LocalLanguage.ShopCardElement, 710, 250, Color.White, true);
            HS_Text.AddText(CardsAvailiable[SelectedListIndex].CardElement.ToString(), 710, 271, Color.White, true);
            HS_Text.AddText(LocalLanguage.ShopCardValues, 710, 315, Color.White, true);
            HS_Text.AddText("N: " + CardsAvailiable[SelectedListIndex].NorthValue.ToString() + " E: " + CardsAvailiable[SelectedListIndex].EastValue.ToString() + " S: " + CardsAvailiable[SelectedListIndex].SouthValue.ToString() + " W: " + CardsAvailiable[SelectedListIndex].WestValue.ToString(), 710, 336, Color.White, true);
            HS_Text.AddText("Number Owned: " + SystemVars.g_PlayerOneProfile.GetCardCount(CardsAvailiable[SelectedListIndex]),710,380,Color.White,true);

            if (SystemVars.g_UseBigFonts)
            {
                HS_Text.SetTextFont(HS_Text.MenuMainFont);
            }
            else
            {
                HS_Text.SetTextFont(HS_Text.MenuSmallFont);
            }
            if (SystemVars.g_UseSimpleFonts)
            {
                HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
            }

            HS_Text.AddText(LocalLanguage.ShopPurchaseCard, 350, 540, Color.White, true);
            HS_Text.AddText(LocalLanguage.NetworkOptionBack, 560, 540, Color.White, true);

            // Draws all the text queued by AddText calls in this method.
            HS_Text.RenderText();


        }
        /// <summary>
        /// Handles one input action per call. Button one buys, button two leaves the screen, and up
        /// and down move the highlight or scroll.
        /// </summary>
        public SHOP_SCREEN_RETURN_TYPES Process(INPUT_ACTIONS Input)
        {
            if (!InitSuccess)
            {
                return SHOP_SCREEN_RETURN_TYPES.NULL;
            }

            if (Input == INPUT_ACTIONS.ACTION_BUTTON_ONE)
            {
                if (KeyTrap == false)
                {
                    // The same formula as the displayed price, cast to int; the values it gives
                    // are whole numbers (1500, 3000, ...).
                    int Price = (int)((((int)CardsAvailiable[SelectedCard + ListScroll].CardBorder + 1) * 1.5f) * 1000);
                    // The purchase happens only if the player has enough currency; when funds are
                    // short, nothing changes and KeyTrap stays clear.
                    if (Price <= SystemVars.g_PlayerOneProfile.GetCurrency())
                    {
                        SystemVars.g_PlayerOneProfile.StorePlayerCard(CardsAvailiable[SelectedCard + ListScroll]);
                        SystemVars.g_PlayerOneProfile.RemoveCurrency(Price);
                        // Latching here means a held button can't repeat the purchase until some
                        // other input is seen.
                        KeyTrap = true;
                        if (SystemVars.g_PlayerOneProfile != null)
                        {
                            // The profile is saved right after each purchase, so the new card and
                            // the lower balance are kept together.
                            SystemVars.g_PlayerOneProfile.SaveProfile(SystemVars.g_PlayerOneProfile.GetGamerTag(), SystemVars.g_StorageDevice);
                        }
                    }
                }
            }
            else
            {
                // Any input other than button one re-arms purchasing.
                KeyTrap = false;
            }

            if (Input == INPUT_ACTIONS.ACTION_BUTTON_TWO)
            {
                Menu.PlayMenuSfxBack();
                return SHOP_SCREEN_RETURN_TYPES.BACK;
            }
            // The highlight moves down until the last row, then the list scrolls instead. With 15
            // cards, ListScroll stops at 4, since 5 + 11 would pass the count.
            if (Input == INPUT_ACTIONS.ACTION_DOWN)
            {
                if(SelectedCard + 1 < MAX_LIST_SIZE)
                {
                    SelectedCard++;
                }
                else
                {
                    ListScroll++;
                    // The scroll is undone when the window would run past the end of the list.
                    if(ListScroll + MAX_LIST_SIZE > CardsAvailiable.Count)
                    {
                        ListScroll--;
                    }
                }
            }
            if(Input == INPUT_ACTIONS.ACTION_UP)
            {
                if(SelectedCard > 0)
                {
                    SelectedCard--;
                }
                else
                {
                    // At the top row, the list scrolls back, and the step is undone if ListScroll
                    // would go below 0.
                    ListScroll--;
                    if(ListScroll < 0)
                    {
                        ListScroll++;
                    }
                }
            }
            // NULL tells the caller to stay on this screen.
            return SHOP_SCREEN_RETURN_TYPES.NULL;
        }
    }
}
