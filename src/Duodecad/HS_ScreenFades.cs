/*
 * Draws a full-screen texture whose alpha steps toward a target on each update, producing screen
 * fades. InitFadeSystem must run before rendering, because it gets the device, creates the sprite
 * batch and loads the texture. FadeScreen sets the start and target alpha and flags a fade as in
 * progress. UpdateScreenFades then moves FadeAlpha by FadeSpeed per call until it reaches the
 * target. RenderScreenFades draws the overlay at the current alpha whether or not a fade is
 * running.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Duodecad
{
    public static class HS_ScreenFades
    {

        // Screen fade globals
        private static FADE_TYPES FadeType = FADE_TYPES.FADE_SCREEN;
        public static float FadeAlpha = 0.0f;
        private static float FadeDestinationAlpha = 0.0f;
        /// <summary>
        /// Alpha change per update: going from 0 to 1 takes 13 updates, since 12 steps reach 0.96
        /// and the 13th, 1.04, is clamped to 1.
        /// </summary>
        private static float FadeSpeed = 0.08f;
        public static bool FadeIn = true;
        public static bool FadeInProgress = false;
        private static int FadeLength = 1000; // time in ms



        // Our texture for the screen fades
        private static Texture2D ScreenFadeTex = null;
        private static ContentManager Content = null;
        private static GraphicsDevice GfxDevice = null;
        private static SpriteBatch SpriteRender = null;

        /// <summary>
        /// Public functions
        /// </summary>
        public static void InitFadeSystem()
        {
            Content = SystemVars.g_MainContentManager;

            // Get a handle to the graphics device
            GfxDevice = SystemVars.g_MainDevice.GraphicsDevice;

            // Create a sprite batch object
            SpriteRender = new SpriteBatch(GfxDevice);

            ScreenFadeTex = Content.Load<Texture2D>("DATA_2D\\ScreenBlack");
        }

        // Fades the screen
        public static void FadeScreen(FADE_TYPES NewFadeType, bool FadeIn_)
        {
            FadeType = NewFadeType;
            FadeIn = FadeIn_;

            // If we are fading in then set our alpha to 0
            if (FadeIn)
            {
                FadeAlpha = 0.0f;
                FadeDestinationAlpha = 1.0f;
            }
            else
            {
                FadeAlpha = 1.0f;
                FadeDestinationAlpha = 0.0f;
            }

            FadeInProgress = true;
        }
        public static void UpdateScreenFades()
        {
            // If we aren't doing a fade then just return
            if (!FadeInProgress)
                return;

            // Any other fade type falls through, which leaves FadeAlpha and FadeInProgress as they
            // are.
            switch (FadeType)
            {
                case FADE_TYPES.FADE_SCREEN:
                    UpdateFade_FadeScreen();
                    break;
            }
        }

        public static void RenderScreenFades()
        {
            switch (FadeType)
            {
                case FADE_TYPES.FADE_SCREEN:
                    RenderFade_FadeScreen();
                    break;
            }
        }

        /*********************/
        /* Private functions */
        /*********************/

        // Fade screen render function
        private static void RenderFade_FadeScreen()
        {
            // draw screen fade effect
            SpriteRender.Begin();
            // The overlay covers a fixed 1280x720 rectangle rather than the current viewport size,
            // tinted white with FadeAlpha as its alpha.
            SpriteRender.Draw(ScreenFadeTex, new Rectangle(0, 0, 1280, 720), new Color(new Vector4(1.0f, 1.0f, 1.0f, FadeAlpha)));
            SpriteRender.End();

        }

        private static void UpdateFade_FadeScreen()
        {
            // The step direction comes from comparing with the target; when the two are equal,
            // this branch adds FadeSpeed and clamps straight back, so the fade ends in one update.
            if (FadeAlpha <= FadeDestinationAlpha)
            {
                FadeAlpha += FadeSpeed;

                if (FadeAlpha >= FadeDestinationAlpha)
                {
                    // Clamping stops overshoot, for example 0.96 + 0.08 = 1.04 becomes exactly
                    // 1.0, and clearing the flag makes later updates return early.
                    FadeAlpha = FadeDestinationAlpha;
                    FadeInProgress = false;
                }
            }
            else
            {
                FadeAlpha -= FadeSpeed;

                if (FadeAlpha <= FadeDestinationAlpha)
                {
                    FadeAlpha = FadeDestinationAlpha;
                    FadeInProgress = false;
                }
            }
        }

    }
}
