using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Duodecad
{
    /// <summary>
    /// Static helper class; InitGui must run before DuoMessageBox, because the dialog texture and
    /// the batch are created there.
    /// </summary>
    public static class Gui
    {
        public static Color GuiTextColour = Color.White;

        //Textures for gui rendering we'll need
        private static Texture2D BlueTex = null;
        private static Texture2D DiagBG = null;

        private static SpriteBatch GuiBatch = null;

        public static bool ButtonDown = false;

        public static void InitGui()
        {
			// This texture is replaced immediately by the loaded asset on the next line, so it is
			// released first and only the loaded content is ever used.
			BlueTex = new Texture2D(SystemVars.g_MainDevice.GraphicsDevice, 20, 20); // Create a blue texture, big more than 12X12 to see the colour
			BlueTex.Dispose();
			BlueTex = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\Blue");
            DiagBG = SystemVars.g_MainContentManager.Load<Texture2D>("DATA_2D\\DialogX");

            GuiBatch = new SpriteBatch(SystemVars.g_MainDevice.GraphicsDevice);
        }



        public enum GUI_ALIGN
        {
            GA_LEFT = 0, 
            GA_RIGHT = 1,
            GA_CENTER = 2
        }

        /// <summary>
        /// The x value is the horizontal centre of the dialog and y is its top edge; the background
        /// is drawn from x minus half its width.
        /// </summary>
        public static void DuoMessageBox(Int32 x, Int32 y, string MsgText, GUI_ALIGN align)
        {
            SpriteFont FontRef;

            if (SystemVars.g_UseBigFonts == false)
            {
                FontRef = HS_Text.MenuSmallFont;
            }
            else
            {
                FontRef = HS_Text.MenuMainFont;
            }

            // Simple fonts take priority over the big-font choice, so when the simple flag is set
            // the small simple font is always used.
            if (SystemVars.g_UseSimpleFonts == true)
            {
                FontRef = HS_Text.MenuSmallFontSimple;
            }

            HS_Text.SetTextFont(FontRef);

            // Text is wrapped to 400 pixels before its height is measured, so the vertical
            // centring matches the actual number of lines.
            string text = HS_Text.WrapTextToWidth(MsgText, 400);
            int textheight = HS_Text.GetTextHeight(FontRef, text);

            // Finds the dialog's vertical midpoint, then moves up by half the text height.
            // Example: y = 100, background 200 high, text 60 high gives 200 - 30 + 20 = 190.
            int diagbgY = y + (DiagBG.Height / 2);//we have to re-calc the top-left corner
            int textcentery = diagbgY - (textheight / 2);
            textcentery += 20;//lets not overlap the title of the game, if you have a title
           
            // The text is queued here but only rendered after the background has been drawn, so it
            // appears on top of the panel.
            HS_Text.AddText(text, x, textcentery, Color.White, HS_Text.TEXT_ALIGN.ALIGN_CENTER, true);

            GuiBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            SystemVars.g_BrightnessEffect.Techniques[0].Passes[0].Apply();
            //draw the ugly bg
            GuiBatch.Draw(DiagBG, new Rectangle(x - DiagBG.Width / 2, y, DiagBG.Width, DiagBG.Height), Color.White);
            GuiBatch.End();
            
            HS_Text.RenderText();
        }

    }
}
