/*
 * Runs a browsing screen over the shared card deck. InitScreen loads textures, a preview camera
 * and the first card's model; after that, each frame the caller passes input to Process and
 * renders with DrawScreen. Process moves SelectedCard through the deck and toggles a close-up
 * preview that spins with the analog stick. It also reports when the screen should go back or jump
 * to the profile. DrawScreen reads the same SelectedCard to print the card's details, ownership
 * and the collection completion percentage, then draws the 3D card last. Both do nothing until
 * InitScreen has set InitSuccess.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using SyvoNia;

namespace Duodecad
{
    public class CardLibrary
    {
        private ContentManager Content = null;
        private GraphicsDevice GfxDevice = null;
        private SpriteBatch SpriteRender = null;
        private Texture2D ScreenSprite = null;

        private HS_Object3D CardPreviewObject = null;
        private Texture2D CardBack = null;
        private Texture2D CardFront = null;

        private HS_Camera PreviewCamera;

        private Texture2D ButtonASprite = null;
        private Texture2D ButtonBSprite = null;
        private Texture2D ButtonYSprite = null;

        /// <summary>
        /// Deck index of the shown card, kept between 0 and the deck's card count minus one by the
        /// left and right checks in Process.
        /// </summary>
        private int SelectedCard = 0;
        private bool PreviewMode = false;
        /// <summary>
        /// Assigned only at the end of InitScreen, so Process returns NULL and DrawScreen draws
        /// nothing before that.
        /// </summary>
        private bool InitSuccess = false;
        private bool FadeComplete = false;

        /// <summary>
        /// Static, so every instance shares it; Process fetches a fresh cue before each play
        /// because an XACT cue can be played only once.
        /// </summary>
        private static Cue CardScroll;
        /// <summary>
        /// Starts true so the first Process call reloads card 0's preview; nothing here sets it
        /// back, so that happens once per instance.
        /// </summary>
        private bool FirstDisplay = true;

        public void InitScreen()
        {
            this.Content = SystemVars.g_MainContentManager;
            this.GfxDevice = SystemVars.g_MainDevice.GraphicsDevice;

            this.SpriteRender = new SpriteBatch(GfxDevice);

            this.ScreenSprite = Content.Load<Texture2D>(@"DATA_2D\GenericScreen");

            this.CardPreviewObject = new HS_Object3D(Game1.graphics.GraphicsDevice, Game1.ContentMgr);
            this.CardBack = Content.Load<Texture2D>(@"DATA_2D\CARDS\CardBack");

            this.PreviewCamera = new HS_Camera();
            this.PreviewCamera.InitCamera(SystemVars.g_MainDevice.GraphicsDevice);
            // The camera sits at z 12; Process puts the card at z 7 in preview mode and at z -1
            // otherwise, which brings the previewed card nearer.
            this.PreviewCamera.PositionCamera(0, 0, 12);
            this.PreviewCamera.UpdateCamera();
            this.CardPreviewObject.AttachCamera(this.PreviewCamera);

            this.ButtonASprite = Content.Load<Texture2D>(@"DATA_2D\ButtonA");
            this.ButtonBSprite = Content.Load<Texture2D>(@"DATA_2D\ButtonB");
            this.ButtonYSprite = Content.Load<Texture2D>(@"DATA_2D\ButtonY");

            // Gives the preview object a model and textures before anything draws it.
            this.LoadCardPreview(0);

            CardScroll = SystemVars.g_XActMenuSoundBank.GetCue("SFX_Menu_CardScroll");

            InitSuccess = true;
        }

        public void DrawScreen()
        {
            if (!this.InitSuccess)
                return;

            // Latches true on the first draw after a screen fade has finished; Process clears it
            // when the screen returns BACK.
            if ((!HS_ScreenFades.FadeInProgress == true) && (this.FadeComplete == false))
            {
                this.FadeComplete = true;
            }

            // Immediate mode sends each draw straight away, so the brightness pass applied after
            // Begin is still active when the background sprite is drawn.
            SpriteRender.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            SystemVars.g_BrightnessEffect.Techniques[0].Passes[0].Apply();
            SpriteRender.Draw(ScreenSprite, new Rectangle(128, 72, ScreenSprite.Width, ScreenSprite.Height), Color.White);
            SpriteRender.End();

            // A second batch with default settings, so the button icons are drawn without the
            // brightness effect.
            SpriteRender.Begin();
            SpriteRender.Draw(ButtonYSprite, new Rectangle(320, 540, ButtonYSprite.Width, ButtonYSprite.Height), Color.White);
            SpriteRender.Draw(ButtonBSprite, new Rectangle(550, 540, ButtonYSprite.Width, ButtonYSprite.Height), Color.White);
            SpriteRender.Draw(ButtonASprite, new Rectangle(680, 540, ButtonASprite.Width, ButtonASprite.Height), Color.White);
            SpriteRender.End();

            HS_Text.SetTextFont(HS_Text.MenuHeaderFont);
            HS_Text.AddText("Card Library", 302, 140, Color.White, true);

            if (!SystemVars.g_UseBigFonts)
            {
                if (SystemVars.g_UseSimpleFonts)
                    HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                else
                    HS_Text.SetTextFont(HS_Text.MenuMainFont);
            }
            else
            {
                if (SystemVars.g_UseSimpleFonts)
                    HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                else
                    HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
            }

            HS_Text.AddText(LocalLanguage.LibrarySelect, 325, 210, Color.White, true);

            GameCard Card = SystemVars.g_MainCardDeck.GetCardByID(this.SelectedCard);

            HS_Text.AddText(LocalLanguage.LibraryName + " " + Card.CardName, 325, 235, Color.White, false);

            HS_Text.AddText(LocalLanguage.LibraryArtist, 325, 280, Color.White, true);
            HS_Text.AddText(LocalLanguage.LibraryLevel, 325, 305, Color.White, true);
            HS_Text.AddText(LocalLanguage.LibraryStats, 325, 330, Color.White, true);
            HS_Text.AddText(LocalLanguage.LibraryStatsTotal, 325, 355, Color.White, true);
            HS_Text.AddText(LocalLanguage.LibraryElement, 325, 380, Color.White, true);
            HS_Text.AddText(LocalLanguage.LibraryOwned, 325, 405, Color.White, true);
            HS_Text.AddText(LocalLanguage.LibraryLastSeen, 325, 430, Color.White, true);

            HS_Text.AddText(LocalLanguage.LibraryComplete, 325, 475, Color.White, true);

            HS_Text.AddText(Card.Artist, 525, 280, Color.White, false);
            
            // The border enum is shown one-based beside its name, so a border whose value is 2
            // prints as "3 [" plus that border's name.
            int Level = (int)Card.CardBorder + 1;
            HS_Text.AddText(Level.ToString() + " [" + Card.CardBorder + "]", 525, 305, Color.White, false);            

            string Stats = "N: " + Card.NorthValue +
                " E: " + Card.EastValue +
                " S: " + Card.SouthValue +
                " W: " + Card.WestValue;

            HS_Text.AddText(Stats, 525, 330, Color.White, false);
            
            // Sum of the four side values; N 5, E 3, S 7, W 2 gives 17.
            int Total = Card.NorthValue + Card.SouthValue + Card.WestValue + Card.EastValue;

            HS_Text.AddText(Total.ToString(), 525, 355, Color.White, false);
            HS_Text.AddText(Card.CardElement.ToString(), 525, 380, Color.White, false);

            int Owned = SystemVars.g_PlayerOneProfile.GetCardCount(Card);

            HS_Text.AddText(Owned.ToString(), 525, 405, Color.White, false);
            HS_Text.AddText(SystemVars.g_PlayerOneProfile.GetLastSeenOwner(Card.CardName), 525, 430, Color.White, false);

            // The bigger or simpler fonts push the percentage further right, to x 695 instead of
            // 655.
            if (SystemVars.g_UseBigFonts || SystemVars.g_UseSimpleFonts)
            {
                int Comp = GetCompletionPercentage();
                HS_Text.AddText(Comp.ToString() + "%", 695, 475, Color.White, false);
            }
            else
                HS_Text.AddText(GetCompletionPercentage().ToString() + "%", 655, 475, Color.White, false);

            if (!SystemVars.g_UseBigFonts)
            {
                if (SystemVars.g_UseSimpleFonts)
                    HS_Text.SetTextFont(HS_Text.MenuMainFontSimple);
                else
                    HS_Text.SetTextFont(HS_Text.MenuMainFont);
            }
            else
            {
                if (SystemVars.g_UseSimpleFonts)
                    HS_Text.SetTextFont(HS_Text.MenuMainFontBigSimple);
                else
                    HS_Text.SetTextFont(HS_Text.MenuMainFontBig);
            }

            HS_Text.AddText(LocalLanguage.MenuGotoStats, 350, 540, Color.White, true);
            HS_Text.AddText(LocalLanguage.NetworkOptionBack, 580, 540, Color.White, true);
            HS_Text.AddText(LocalLanguage.LibraryPreview, 710, 540, Color.White, true);

            HS_Text.RenderText();

            // Resets the device state left by the sprite and text passes before the 3D card is
            // drawn.
            UtilityFunctions.RestoreRenderState();

            // The card model is drawn last, over the 2D screen.
            if (this.CardPreviewObject != null)
                this.CardPreviewObject.DrawObject();
        }

        /// <summary>
        /// AnalogX is the horizontal analog value; in preview mode each call turns the card by AnalogX
        /// times 4 degrees.
        /// </summary>
        public LIBRARY_SCREEN_RETURN_TYPES Process(INPUT_ACTIONS Input, float AnalogX, float AnalogY)
        {
            if (!this.InitSuccess)
                return LIBRARY_SCREEN_RETURN_TYPES.NULL;

            if (SystemVars.g_MainCardDeck == null)
                return LIBRARY_SCREEN_RETURN_TYPES.NULL;

            // Runs after the deck check above, so the reload only happens once a deck exists.
            if (this.FirstDisplay == true)
            {
                LoadCardPreview(0);
                this.FirstDisplay = false;
            }

            // Button one flips between the side view and the close-up preview.
            if (Input == INPUT_ACTIONS.ACTION_BUTTON_ONE)
            {
                if (this.PreviewMode == true)
                {
                    this.PreviewMode = false;
                }
                else
                {
                    this.PreviewMode = true;
                }
            }

            if (PreviewMode == true)
            {
                // Applied on every call while previewing, so the spin builds up frame by frame
                // from the current Y rotation.
                CardPreviewObject.PositionObject(0f, 0f, 7f);
                CardPreviewObject.Rotation.Y = MathHelper.ToRadians(
                    UtilityFunctions.WrapValue(MathHelper.ToDegrees(CardPreviewObject.Rotation.Y) - AnalogX * 4.0f));
            }
            else
            {
                // Outside preview the pose is set again on every call, so on the next entry to
                // preview the spin starts from 90 degrees on Y.
                CardPreviewObject.PositionObject(3.97f, -0.0f, -1.0f);
                CardPreviewObject.Rotation.Z = MathHelper.ToRadians(90f);
                CardPreviewObject.Rotation.X = MathHelper.ToRadians(90f);
                CardPreviewObject.Rotation.Y = MathHelper.ToRadians(90f);
            }


            // The pose above is updated before these early returns, so the card is already placed
            // on the frame that leaves the screen.
            if (Input == INPUT_ACTIONS.ACTION_BUTTON_THREE)
            {
                return LIBRARY_SCREEN_RETURN_TYPES.GOTO_PROFILE;
            }

            if (Input == INPUT_ACTIONS.ACTION_BUTTON_TWO)
            {
                this.FadeComplete = false;
                return LIBRARY_SCREEN_RETURN_TYPES.BACK;
            }

            if (Input == INPUT_ACTIONS.ACTION_LEFT)
            {
                // Stops at the first card; pressing left on card 0 changes nothing and plays no
                // sound.
                if ((this.SelectedCard - 1) >= 0)
                {
                    this.SelectedCard--;
                    this.LoadCardPreview(this.SelectedCard);
                    if (SystemVars.g_SfxEnabled)
                    {
                        // A new cue is taken for each play, since a played cue cannot be replayed.
                        CardScroll = SystemVars.g_XActMenuSoundBank.GetCue("SFX_Menu_CardScroll");
                        CardScroll.Play();
                    }
                }
            }

            if (Input == INPUT_ACTIONS.ACTION_RIGHT)
            {
                // Stops at the last card, one below the deck's total.
                if ((this.SelectedCard + 1) < SystemVars.g_MainCardDeck.GetTotalCards())
                {
                    this.SelectedCard++;
                    this.LoadCardPreview(this.SelectedCard);
                    if (SystemVars.g_SfxEnabled)
                    {
                        CardScroll = SystemVars.g_XActMenuSoundBank.GetCue("SFX_Menu_CardScroll");
                        CardScroll.Play();
                    }
                }
            }

            return LIBRARY_SCREEN_RETURN_TYPES.NULL;
        }

        private void LoadCardPreview(int Index)
        {
            // Out-of-range indexes leave the current model and textures as they are.
            if (Index < 0 || Index >= SystemVars.g_MainCardDeck.GetTotalCards())
                return;

            GameCard Card = SystemVars.g_MainCardDeck.AllCards[Index];

            CardDeck.SetCardModel(ref this.CardPreviewObject, Card.CardModel);

            // Drops the last four characters, so "Card01.png" becomes "Card01"; the texture name
            // must be at least four characters long.
            string Truncated = Card.CardTexture.Substring(0, Card.CardTexture.Length - 4);

            this.CardFront = SystemVars.g_MainContentManager.Load<Texture2D>(@"DATA_2D\CARDS\" + Truncated);

            // With a loaded profile, a card the player has not seen shows the NotSeenCard face
            // instead of its own; with no profile the real face stays.
            if ((SystemVars.g_PlayerOneProfile != null) && (SystemVars.g_PlayerOneProfile.HaveSeenCard(Card.CardName) == false))
                this.CardFront = SystemVars.g_MainContentManager.Load<Texture2D>(@"DATA_2D\CARDS\NotSeenCard");

            // The front goes on the "top" mesh and the shared back on "bottom".
            this.CardPreviewObject.TextureObjectMesh("top", this.CardFront);
            this.CardPreviewObject.TextureObjectMesh("bottom", this.CardBack);
        }

        /// <summary>
        /// Counts the deck's cards that player one owns, whatever the number of copies; the deck
        /// must hold at least one card, since its count is the divisor.
        /// </summary>
        private int GetCompletionPercentage()
        {
            int TotalCards = SystemVars.g_MainCardDeck.GetTotalCards();
            int OwnedCards = 0;

            for (int i = 0; i < TotalCards; i++)
            {
                if (SystemVars.g_PlayerOneProfile.DoesPlayerOwnCard(SystemVars.g_MainCardDeck.AllCards[i]) == true)
                    OwnedCards++;
            }

            // Integer division rounds down, so 37 owned out of 110 gives 3700 / 110 = 33.
            return (OwnedCards * 100) / TotalCards;
        }
    }
}
