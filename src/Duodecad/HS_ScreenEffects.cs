using System;
using System.Collections.Generic;
using SyvoNia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Duodecad
{
    /// <summary>
    /// One queued notice: a card gained, or a card lost when IsLost is true.
    /// </summary>
    public class CardMessage
    {
        public bool IsLost;
        public string CardName = "";

        public CardMessage(bool Lost, string Name)
        {
            IsLost = Lost;
            CardName = Name;
        }
    }

    /// <summary>
    /// First-in, first-out queue of card notices. Only NewCards[0] is shown: it slides in from the
    /// left, holds, then slides out to the right.
    /// </summary>
    public class NewCardOverlay
    {
        // Internal Variables
        List<CardMessage> NewCards = new List<CardMessage>();
        Texture2D DialogBackground;
        int LastDisplay;
        bool Displaying;
        bool EndDisplay;
        // Input properties
        InputHandler OverlayInput;
        INPUT_ACTIONS ThisAction = INPUT_ACTIONS.ACTION_NULL;
        // Drawing properties
        SpriteBatch OverlayBatch;
        int ScrollOffsetX;
        int x;
        int y;
        /// <summary>
        /// Pixels moved per ProcessOverlay call. From -1280, 71 steps reach -2 and the 72nd clamps
        /// to 0.
        /// </summary>
        const int ScrollSpeed = 18;
        bool ThisLostMessage;
        bool Disable;

        public void InitOverlay()
        {
            DialogBackground = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\DialogX");
            NewCards = new List<CardMessage>();
            OverlayBatch = new SpriteBatch(SystemVars.g_MainDevice.GraphicsDevice);
            // Starts one viewport width to the left, fully off screen.
            ScrollOffsetX = -SystemVars.g_MainDevice.GraphicsDevice.Viewport.Width;
            ThisLostMessage = false;
            OverlayInput = new InputHandler(INPUT_TYPE.INPUT_PAD);
        }

        public void DisableOverlay()
        {
            Disable = true;
        }

        public void EnableOverlay()
        {
            Disable = false;
        }

        public void AddCard(string CardName)
        {
            if (Disable)
                return;
            AddCard(CardName, false);
        }

        public void AddCard(string CardName, bool IsLostMessage)
        {
            if (Disable)
                return;

            ThisLostMessage = IsLostMessage;
            NewCards.Add(new CardMessage(IsLostMessage, CardName));
        }

        /// <summary>
        /// Relies on ProcessOverlay having set x, y and Displaying. Displaying is only true while
        /// NewCards has an entry.
        /// </summary>
        public void DrawOverlay()
        {
            // if we have a new card notify then show it 
            if (Displaying == true)
            {
                OverlayBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
                // g_BrightnessEffect must be loaded before any notice is shown.
                SystemVars.g_BrightnessEffect.Techniques[0].Passes[0].Apply();
                OverlayBatch.Draw(DialogBackground, new Rectangle(x, y, DialogBackground.Width, DialogBackground.Height), Color.White); 
                OverlayBatch.End();

                SpriteFont DialogFont;

                // check if were using big fonts
                if (!SystemVars.g_UseBigFonts)
                {
                    if (SystemVars.g_UseSimpleFonts)
                    {
                        DialogFont = HS_Text.MenuMainFontSimple;
                    }
                    else
                    {
                        DialogFont = HS_Text.DialogFont;
                    }
                }
                else
                {
                    if (SystemVars.g_UseSimpleFonts)
                    {
                        DialogFont = HS_Text.MenuMainFontBigSimple;
                    }
                    else
                    {
                        DialogFont = HS_Text.MenuMainFont;
                    }
                }

                
                // Display the card addition text
                string DrawString = "";
                if (NewCards[0].IsLost)
                {
                    DrawString = DrawString + LocalLanguage.CardLost + "\n";
                }
                else
                {
                    DrawString = DrawString + LocalLanguage.CardGot + "\n";
                }

                // second line is the card name
                DrawString = DrawString + NewCards[0].CardName;

                int Height = HS_Text.GetTextHeight(DialogFont, DrawString);
                int CenterY = y + DialogBackground.Height/2;

                // Centres the two-line text in the dialog, then shifts it 25 pixels down.
                int drawY = CenterY - (Height / 2);
                drawY = drawY + 25;

                // set the font we'll be using for the dialog box
                HS_Text.SetTextFont(DialogFont);

                // add the card name to the dialog 
                HS_Text.AddText(DrawString, x + DialogBackground.Width / 2, drawY, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);
                
                // render the dialog text
                HS_Text.RenderText();
            }
        }

        /// <summary>
        /// Independent of the queue. With center set, x and y mark the dialog's centre. The text is
        /// drawn 85 pixels below the top.
        /// </summary>
        public void DrawDialog(int x, int y, bool center, string text)
        {
            if (center == true)
            {
                x = x - (DialogBackground.Width / 2);
                y = y - (DialogBackground.Height / 2 - HS_Text.GetTextHeight(HS_Text.MenuSmallFont, text) / 2);
                y = y - 5;
            }

            OverlayBatch.Begin();
            OverlayBatch.Draw(DialogBackground, new Rectangle(x, y, DialogBackground.Width, DialogBackground.Height), Color.White);
            OverlayBatch.End();

            HS_Text.WriteText(HS_Text.MenuSmallFont, text, x + DialogBackground.Width / 2 - HS_Text.GetTextWidth(HS_Text.MenuSmallFont, text) / 2, y + 85, Color.White);
        }

        public void ProcessOverlay()
        {
            // Input is read every call, even while no notice is showing.
            ThisAction = OverlayInput.GetInput(SystemVars.g_PlayerOneIndex);

            // if we have a new card notify then show it
            if (Displaying == true)
            {
                // figure position
                x = (SystemVars.g_MainDevice.GraphicsDevice.Viewport.Width / 2) - (DialogBackground.Width / 2);
                // For example, a 720-high viewport with g_VertClipArea 72 puts the top at 648
                // minus the dialog height.
                y = SystemVars.g_MainDevice.GraphicsDevice.Viewport.Height - DialogBackground.Height - SystemVars.g_VertClipArea;
                x = x + ScrollOffsetX;

                // Slide in, clamping so the dialog stops exactly at its centred position.
                if (ScrollOffsetX < 0)
                {
                    if (ScrollOffsetX + ScrollSpeed <= 0)
                    {
                        ScrollOffsetX += ScrollSpeed;
                    }
                    else
                    {
                        ScrollOffsetX = 0;
                    }
                }

                // Check for player input, if they hit button 3 then close this out
                if (ThisAction == INPUT_ACTIONS.ACTION_BUTTON_THREE)
                {
                    EndDisplay = true;
                }

                // LastDisplay holds whole seconds, so the hold lasts between 2 and 3 seconds,
                // slide-in included. A start at 10.7 s ends after 13 s, 2.3 s later.
                TimeSpan ElapsedTime = SystemVars.g_GlobalTime.TotalGameTime;

                // Check if its time to get out
                if (ElapsedTime.TotalSeconds - LastDisplay > 3.0)
                {
                    EndDisplay = true;
                }
                // If we made it here we're scrolling out, so increase until we're off screen
                if (EndDisplay == true)
                {
                    // Slide-out waits until slide-in has finished. An early button press takes
                    // effect once the offset reaches 0.
                    if (ScrollOffsetX >= 0)
                    {
                        ScrollOffsetX += ScrollSpeed;

                        // If were off the screen, reset variables and remove the card from the vector
                        if (ScrollOffsetX > SystemVars.g_MainDevice.GraphicsDevice.Viewport.Width / 2 + 200)
                        {
                            EndDisplay = false;
                            Displaying = false;
                            ScrollOffsetX = -SystemVars.g_MainDevice.GraphicsDevice.Viewport.Width;

                            // The notice is removed only once it is off screen. The next one
                            // starts on the following call through the branch below.
                            NewCards.RemoveAt(0);
                        }
                    }
                }
            }
            // If we don't have a message showing but we have new card notifies then
            // we need to hang on to this time as our starting tic tic
            else if (NewCards.Count > 0)
            {
                LastDisplay = (int)SystemVars.g_GlobalTime.TotalGameTime.TotalSeconds;
                Displaying = true;
                // The position is set now too, as this frame's draw already shows the notice.
                x = (SystemVars.g_MainDevice.GraphicsDevice.Viewport.Width / 2) - (DialogBackground.Width / 2) + ScrollOffsetX;
                y = SystemVars.g_MainDevice.GraphicsDevice.Viewport.Height - DialogBackground.Height - SystemVars.g_VertClipArea;
            }
        }
    }
}
