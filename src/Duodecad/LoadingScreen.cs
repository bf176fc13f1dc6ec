/*
 * Draws a loading screen and maps button two to going back. The screen has a full background, a
 * gear that turns a little every frame, a heading, the caller-set LoadingStatus line and a fixed
 * footer. InitScreen has to succeed first; until then drawing does nothing and input yields NULL.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

namespace Duodecad
{
    public class LoadingScreen : GameScreenBase
    {
        private bool InitSuccess = false;
        private Texture2D ScreenSprite;
        private Texture2D LoadingGear;

        /// <summary>
        /// Accumulated rotation angle for the gear sprite. It only grows in DrawScreen, so the
        /// turning speed depends on how often that is called.
        /// </summary>
        private float GearRotation;

        /// <summary>
        /// Text set by the caller and drawn under the heading on each DrawScreen.
        /// </summary>
        public string LoadingStatus = "";

        public void InitScreen()
        {
            //Initialize graphics ok? Set flag, otherwise load graphics
            if (!Init())
            {
                InitSuccess = false;
                return;
            }

            ScreenSprite = Content.Load<Texture2D>("DATA_2D\\Loading");
            LoadingGear = Content.Load<Texture2D>("DATA_2D\\LoadingGear");
            InitSuccess = true;
        }

        public void DrawScreen()
        {
            //If init failed abort trying to draw sprite, or else we get fatal error
            if (!InitSuccess)
                return;

            // The elapsed frame time is scaled by 0.8 / 1000 and added to the angle; a zero
            // elapsed time is replaced by 1 before scaling.
            GearRotation += ((SystemVars.g_ElapsedTime == 0) ? 1 : SystemVars.g_ElapsedTime ) / 1000 * 0.8f;
            //Draw stuff!
            SpriteRender.Begin();
            SpriteRender.Draw(ScreenSprite, new Rectangle(0, 0, ScreenSprite.Width, ScreenSprite.Height), Color.White);

            // The origin is the texture centre, so the gear spins about its own middle, and that
            // middle is placed at (g_HorClipArea + 70, g_VertClipArea + 190).
            SpriteRender.Draw(LoadingGear, new Rectangle(SystemVars.g_HorClipArea + 70, SystemVars.g_VertClipArea + 190, LoadingGear.Width, LoadingGear.Height), new Rectangle(0, 0, LoadingGear.Width, LoadingGear.Height), Color.White, GearRotation, new Vector2(LoadingGear.Width / 2f, LoadingGear.Height / 2f), SpriteEffects.None, 0);
            SpriteRender.End();

            HS_Text.SetTextFont(HS_Text.MenuHeaderFont);
            HS_Text.AddText(LocalLanguage.Loading, SystemVars.g_HorClipArea, SystemVars.g_VertClipArea, Color.White, true);
            HS_Text.SetTextFont(HS_Text.MenuMainFont);
            HS_Text.AddText(LoadingStatus, SystemVars.g_HorClipArea, SystemVars.g_VertClipArea + 50, Color.White, true);
            HS_Text.AddText("Check out http://www.updates-site.example for updates, help and support", SystemVars.g_HorClipArea, SystemVars.g_VertClipArea + 525, Color.White);

            HS_Text.RenderText();
        }

        public OPTIONS_SCREEN_RETURN_TYPES Process(INPUT_ACTIONS Input)
        {
            //It would be bad to try and process input before variables are init, so don't process is flag is false.
            if (!InitSuccess)
                return OPTIONS_SCREEN_RETURN_TYPES.NULL;

            // Button two plays the menu back sound and returns BACK; every other input is ignored.
            if (Input == INPUT_ACTIONS.ACTION_BUTTON_TWO)
            {
                Menu.PlayMenuSfxBack();
                return OPTIONS_SCREEN_RETURN_TYPES.BACK;
            }

            return OPTIONS_SCREEN_RETURN_TYPES.NULL;
        }
    }
}
