/*
 * Lets one player pick prize cards from a list. The caller runs Init with the deck, input handler
 * and player number, adds candidates with AddPrize, then calls Process and Draw each frame.
 * Process reads that player's controller and moves CurrentSelection past entries whose CardCount
 * is zero or less. On button one it returns the selected name, removes that card from the
 * CardPicker and counts the choice. Draw shows how many picks remain, the selected card's stats
 * and the picker's owned count, then renders the card model. Process never compares ChoicesMade
 * with TotalChoices; Draw uses their difference only for the on-screen count.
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
using SyvoNia;
namespace Duodecad
{
    public class PrizeCardPicker
    {
        #region variables
        public int TotalChoices = 0;
        public int ChoicesMade = 0;

        /// <summary>
        /// Index into AvailiableCards.AvailiableCards; Init sets it to 0, and after a pick Process
        /// sets it to 0 and moves right.
        /// </summary>
        private int CurrentSelection = 0;
        /// <summary>
        /// A value of 1 reads player one's controller and profile; any other value uses player
        /// two's.
        /// </summary>
        private int PlayerID = 0;

        private SpriteBatch SpriteRender = null;

        private Texture2D CardPreview = null;
        private Texture2D CardPreviewFrame = null;       

        private CardDeck DeckHandler = null;
        private HS_Camera PickerCamera = null;
        private InputHandler PickerInput = null;
        private HS_Object3D CardObject = null;
        CardPicker AvailiableCards = new CardPicker();
        /// <summary>
        /// Replaced on every Draw by the font that matches the big and simple font settings.
        /// </summary>
        private SpriteFont PickerFont = HS_Text.MenuMainFont;
        #endregion

        #region methods
        public void Init(CardDeck DeckManager, InputHandler Input, int PlayerIndex)
        {
            this.TotalChoices = 0;
            this.ChoicesMade = 0;
            this.CurrentSelection = 0;
            this.PlayerID = PlayerIndex;

            // Disposes the batch from an earlier Init, so a repeated Init does not keep the old
            // one alive.
            if (SpriteRender != null)
            {
                SpriteRender.Dispose();
            }
            SpriteRender = new SpriteBatch(SystemVars.g_MainDevice.GraphicsDevice);

            this.CardObject = new HS_Object3D(Game1.graphics.GraphicsDevice, Game1.ContentMgr);          
            this.CardPreviewFrame = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\CardPicker");
            this.PickerInput = Input;

            this.DeckHandler = DeckManager;

            CardObject.PositionObject(0, -0.2f, 3.5f);
            CardObject.Rotation.Z = MathHelper.ToRadians(90);
            CardObject.Rotation.X = MathHelper.ToRadians(90);
            CardObject.Rotation.Y = MathHelper.ToRadians(90);

            PickerCamera = new HS_Camera();
            PickerCamera.InitCamera(SystemVars.g_MainDevice.GraphicsDevice);
            PickerCamera.PositionCamera(0, 0, 12);
            PickerCamera.UpdateCamera();
            CardObject.AttachCamera(PickerCamera);

            // A fresh CardPicker drops the candidates from the previous round.
            AvailiableCards = new CardPicker();
            
        }

        public void AddPrize(string CardName)
        {
            AvailiableCards.AddCardSeperate(CardName);
        }

        public void Draw()
        {
            if (!SystemVars.g_UseBigFonts)
            {
                if (SystemVars.g_UseSimpleFonts)
                {
                    this.PickerFont = HS_Text.MenuMainFontSimple;
                }
                else
                {
                    this.PickerFont = HS_Text.MenuMainFont;
                }
            }
            else
            {
                if (SystemVars.g_UseSimpleFonts)
                {
                    this.PickerFont = HS_Text.MenuMainFontBigSimple;
                }
                else
                {
                    this.PickerFont = HS_Text.MenuMainFontBig;
                }
            }

            string ChooseText = LocalLanguage.ChooseCards;
            // With TotalChoices 3 and ChoicesMade 1, "%CHOICES%" becomes "2".
            ChooseText = ChooseText.Replace("%CHOICES%", (this.TotalChoices - this.ChoicesMade).ToString());

            SpriteRender.Begin();      
            this.SpriteRender.Draw(this.CardPreviewFrame, new Rectangle(385, 90, this.CardPreviewFrame.Width, this.CardPreviewFrame.Height), Color.White);
            this.SpriteRender.End();

            // Centred across the screen: on a 1280-wide viewport, a 300-pixel line starts at 640 -
            // 150 = 490.
            HS_Text.WriteText(this.PickerFont, ChooseText, SystemVars.g_MainDevice.GraphicsDevice.Viewport.Width / 2 - HS_Text.GetTextWidth(this.PickerFont, ChooseText)/2, 160, Color.White);

            if (this.CurrentSelection >= 0 && this.CurrentSelection < this.AvailiableCards.AvailiableCards.Count)
            {
                GameCard Card = DeckHandler.GetCardByName(this.AvailiableCards.AvailiableCards[this.CurrentSelection].CardName);
                string Text = Card.CardName + " - Element: " + Card.CardElement;
                string Stats = "N: " + Card.NorthValue + " E: " + Card.EastValue + " S: " + Card.SouthValue + " W: " + Card.WestValue + " - Owned: ";
                    
                // The owned count is left off when the player is not 1 and there is no player two
                // profile.
                if (this.PlayerID == 1)
                    Stats += SystemVars.g_PlayerOneProfile.GetCardCount(Card);
                else if(SystemVars.g_PlayerTwoProfile != null)
                    Stats += SystemVars.g_PlayerTwoProfile.GetCardCount(Card);

                 // Placed 75 and 50 pixels above the bottom clip margin, so the name sits above
                 // the stats line.
                 HS_Text.WriteText(HS_Text.ScoreFont, Text, 
                    SystemVars.g_MainDevice.GraphicsDevice.Viewport.Width / 2 - HS_Text.GetTextWidth(HS_Text.ScoreFont, Text) / 2,
                    SystemVars.g_MainDevice.GraphicsDevice.Viewport.Height - (SystemVars.g_VertClipArea + 75), Color.White, true);

                 HS_Text.WriteText(HS_Text.ScoreFont, Stats,
                    SystemVars.g_MainDevice.GraphicsDevice.Viewport.Width / 2 - HS_Text.GetTextWidth(HS_Text.ScoreFont, Stats) / 2,
                    SystemVars.g_MainDevice.GraphicsDevice.Viewport.Height - (SystemVars.g_VertClipArea + 50), Color.White, true);
                
            }

            // The texture is the card's CardTexture without its four-character extension.
            string PreviewTexture = DeckHandler.GetCardByName(AvailiableCards.AvailiableCards[CurrentSelection].CardName).CardTexture;
            // The texture is loaded and the model set again on each Draw, for whatever entry is
            // selected.
            this.CardPreview = SystemVars.g_MainContentManager.Load<Texture2D>(@"DATA_2D\CARDS\" + PreviewTexture.Substring(0, PreviewTexture.Length - 4));

            HS_Utilities.RestoreGfxRenderState(Game1.graphics.GraphicsDevice);
            CardDeck.SetCardModel(ref this.CardObject,
                DeckHandler.GetCardByName(this.AvailiableCards.AvailiableCards[this.CurrentSelection].CardName).CardModel);

            // Only the "top" mesh is textured here; no back texture is set.
            this.CardObject.TextureObjectMesh("top", this.CardPreview);
            this.CardObject.DrawObject();
        }

        /// <summary>
        /// Moves left to the nearest entry that still has cards. For counts [1,0,0,2] and selection
        /// 3, it steps 2, 1, 0 and stops at 0. At index 0 it does nothing.
        /// </summary>
        private void MoveLeftSafe()
        {
            if (this.AvailiableCards.AvailiableCards.Count <= 0)
                return;
            if (this.CurrentSelection > 0)
            {
                this.CurrentSelection--;
                while (this.AvailiableCards.AvailiableCards[this.CurrentSelection].CardCount <= 0)
                {
                    this.CurrentSelection--;
                    // Running past the start hands over to MoveRightSafe, which searches from the
                    // other direction.
                    if (this.CurrentSelection < 0)
                    {
                        this.MoveRightSafe();
                        break;
                    }
                }

                // A second pass steps right past any entry with no cards; if it runs off the end,
                // the last index is kept.
                while (this.AvailiableCards.AvailiableCards[this.CurrentSelection].CardCount <= 0)
                {
                    this.CurrentSelection++;
                    if (this.CurrentSelection >= this.AvailiableCards.AvailiableCards.Count)
                    {
                        this.CurrentSelection = this.AvailiableCards.AvailiableCards.Count - 1;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of MoveLeftSafe: for counts [2,0,1] and selection 0, it steps to 1, then 2, and
        /// stops. At the last index it does nothing.
        /// </summary>
        private void MoveRightSafe()
        {
            if (this.AvailiableCards.AvailiableCards.Count <= 0)
                return;
            if (this.CurrentSelection < this.AvailiableCards.AvailiableCards.Count-1)
            {
                this.CurrentSelection++;
                while (this.AvailiableCards.AvailiableCards[this.CurrentSelection].CardCount <= 0)
                {
                    this.CurrentSelection++;
                    if (this.CurrentSelection >= this.AvailiableCards.AvailiableCards.Count)
                    {
                        // Running past the end hands over to MoveLeftSafe.
                        this.MoveLeftSafe();
                        break;
                    }
                }

                // A second pass steps left past entries with no cards; if it runs below zero,
                // index 0 is kept.
                while (this.AvailiableCards.AvailiableCards[this.CurrentSelection].CardCount <= 0)
                {
                    this.CurrentSelection--;
                    if (this.CurrentSelection < 0)
                    {
                        this.CurrentSelection = 0;
                        return;
                    }
                }
            }
        }

        // return name of card to be awarded, or NULL if none chosen
        public string Process()
        {
            INPUT_ACTIONS Action = INPUT_ACTIONS.ACTION_NULL;
            // Input is read from the controller index stored for the chosen player.
            if (this.PlayerID == 1)
                Action = this.PickerInput.GetInput(SystemVars.g_PlayerOneIndex);
            else
                Action = this.PickerInput.GetInput(SystemVars.g_PlayerTwoIndex);

            if (Action == INPUT_ACTIONS.ACTION_LEFT)
                this.MoveLeftSafe();
            if (Action == INPUT_ACTIONS.ACTION_RIGHT)
                this.MoveRightSafe();

            if (Action == INPUT_ACTIONS.ACTION_BUTTON_ONE)
            {
                this.ChoicesMade++;

                string ReturnStr = this.AvailiableCards.AvailiableCards[this.CurrentSelection].CardName;

                // The name was copied before removal so it can still be returned.
                this.AvailiableCards.RemoveCard(
                    this.AvailiableCards.AvailiableCards[this.CurrentSelection].CardName, true);

                // After a pick the selection restarts at 0 and moves right from there to the next
                // entry that still has cards.
                this.CurrentSelection = 0;
                this.MoveRightSafe();

                return ReturnStr;
            }
            // No pick was made on this call.
            return null;
        }
        #endregion
    }
}
