#region File Description
//-----------------------------------------------------------------------------
// ProfileStats.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

#endregion

namespace Duodecad
{
    /// <summary>
    /// Read-only screen of player one's profile statistics. It keeps no state beyond its textures,
    /// reads every value from the profile on each draw, and Process only reports where to go next.
    /// </summary>
    public class ProfileStats : GameScreenBase
    {
        Texture2D ScreenSprite = null;
        Texture2D ButtonASprite = null;
        Texture2D ButtonBSprite = null;
        Texture2D ButtonYSprite = null;

        /// <summary>
        /// Set by InitScreen once the base Init succeeds and the textures load; DrawScreen and
        /// Process return early while it is false.
        /// </summary>
        bool InitSuccess = false;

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
            ButtonYSprite = Content.Load<Texture2D>("DATA_2D\\ButtonY");
            InitSuccess = true;
        }

        public void DrawScreen()
        {
            if( !InitSuccess )
            {
                return;
            }

            // Draws the background with the brightness effect, then uses a default batch for the
            // two button icons. Text is queued through HS_Text and drawn by RenderText last, over
            // the sprites.
            SpriteRender.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            SystemVars.g_BrightnessEffect.Techniques[0].Passes[0].Apply();
            //draw our background screen emptyness
            SpriteRender.Draw(ScreenSprite, new Rectangle(128, 72, ScreenSprite.Width, ScreenSprite.Height), Color.White);

            SpriteRender.End();
            //and now the text
            SpriteRender.Begin();
            //draw our buttons
            SpriteRender.Draw(ButtonYSprite, new Rectangle(320, 540, ButtonYSprite.Width, ButtonYSprite.Height), Color.White);
            SpriteRender.Draw(ButtonBSprite, new Rectangle(560, 540, ButtonYSprite.Width, ButtonYSprite.Height), Color.White);
            SpriteRender.End();

            HS_Text.SetTextFont(HS_Text.MenuHeaderFont);
            HS_Text.AddText("Profile Statistics", 302, 140, Color.White, true);
            // Exactly one branch matches any pair of settings, choosing the font for the labels
            // and values below.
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

            // Labels sit at x 325 and their values at x 585 on the same rows, spaced 25 pixels
            // apart, starting from games played at y 280.
            HS_Text.AddText(LocalLanguage.ProfileStatsName, 325, 210, Color.White, true);
            // The gamer tag is drawn without an outline, like every value text on this screen.
            HS_Text.AddText(SystemVars.g_PlayerOneProfile.GetGamerTag(), 325, 235, Color.White, false);

            HS_Text.AddText(LocalLanguage.ProfileStatsGamesPlayed, 325, 280, Color.White, true);
            HS_Text.AddText(LocalLanguage.ProfileStatsGamesWon, 325, 305, Color.White, true);
            HS_Text.AddText("Total Games Drawn: ", 325, 330, Color.White, true);
            HS_Text.AddText(LocalLanguage.ProfileStatsCardsOwned, 325, 355, Color.White, true);
            HS_Text.AddText(LocalLanguage.ProfileStatsCurrency, 325, 380, Color.White, true);

            int GamesPlayed = SystemVars.g_PlayerOneProfile.GetGamesPlayed();
            HS_Text.AddText(GamesPlayed.ToString(), 585, 280, Color.White, false);

            int GamesWon = SystemVars.g_PlayerOneProfile.GetGamesWon();
            HS_Text.AddText(GamesWon.ToString(), 585, 305, Color.White, false);

            int GamesDrawn = SystemVars.g_PlayerOneProfile.GetGamesDrawn();
            HS_Text.AddText(GamesDrawn.ToString(), 585, 330, Color.White, false);

            // Shows the total and unique counts together; for example, 120 owned with 45 distinct
            // reads "120 (45 Unique)".
            HS_Text.AddText((SystemVars.g_PlayerOneProfile.TotalOwnedCards().ToString() + " (" + SystemVars.g_PlayerOneProfile.GetUniqueCardCount() + " Unique)"), 585, 355, Color.White, false);
            // For example, a currency of 250 reads "250cc".
            HS_Text.AddText((SystemVars.g_PlayerOneProfile.GetCurrency().ToString() + "cc"), 585, 380, Color.White, false);

            // Repeats the same four-way choice for the button labels, which sit 30 pixels right of
            // their icons at x 320 and 560.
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

            HS_Text.AddText(LocalLanguage.MenuGotoLibrary, 350, 540, Color.White, true);
            HS_Text.AddText(LocalLanguage.NetworkOptionBack, 590, 540, Color.White, true);

            HS_Text.RenderText();
        }

        /// <summary>
        /// Maps one input action to a navigation result: BUTTON_THREE returns GOTO_CARD_LIBRARY and
        /// BUTTON_TWO returns BACK. Every other action, and any call before a successful init,
        /// returns NULL.
        /// </summary>
        public PROFILE_SCREEN_RETURN_TYPES Process(INPUT_ACTIONS Input)
        {
            if( !InitSuccess )
            {
                return PROFILE_SCREEN_RETURN_TYPES.NULL;
            }

            if( Input == INPUT_ACTIONS.ACTION_BUTTON_THREE )
            {
                return PROFILE_SCREEN_RETURN_TYPES.GOTO_CARD_LIBRARY;
            }

            if( Input == INPUT_ACTIONS.ACTION_BUTTON_TWO )
            {
                return PROFILE_SCREEN_RETURN_TYPES.BACK;
            }

            return PROFILE_SCREEN_RETURN_TYPES.NULL;
        }

    }
}
