/*
 * Draws a scrolling, tinted background of up to three tiled texture layers. SetParalaxTexture must
 * be called with a non-null first texture before the other methods do anything; it stores the
 * layers, counts how many whole tiles fit the screen and creates the SpriteBatch. ScrollParalax
 * moves each layer by a different share of the same step and wraps the offsets. CalculateColour
 * derives a red-to-green tint from two scores, and Flash turns the tint white for a set time. Draw
 * advances the flash and the fade, then tiles every layer in the current colour.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Duodecad
{
    public class Paralax
    {
        /// <summary>
        /// ParalaxTexture is required; the other two layers are optional and skipped while null.
        /// </summary>
        private Texture2D ParalaxTexture, ParalaxTexture2, ParalaxTexture3;
        private int NumTilesWide, NumTilesHigh, NumTilesWide2, NumTilesHigh2, NumTilesWide3, NumTilesHigh3;
        /// <summary>
        /// Pixel offsets per layer, kept by ScrollParalax within one tile of that layer's texture.
        /// </summary>
        private float OffsetX, OffsetY;
        private float OffsetX2, OffsetY2;
        private float OffsetX3, OffsetY3;
        private SpriteBatch ParalaxSpriteBatch;
        /// <summary>
        /// RenderColour is the target tint; FinalColor is what gets drawn, and it eases back to
        /// RenderColour after a flash.
        /// </summary>
        private Color RenderColour = Color.White;
        private Color FinalColor = Color.White;
        /// <summary>
        /// FlashNow means the layers show white; FlashFade means they are easing back from white.
        /// </summary>
        private bool FlashNow, FlashFade;
        private int LastFlash, FlashLength;

        /// <summary>
        /// Length is in milliseconds, timed with Environment.TickCount from this call.
        /// </summary>
        public void Flash(int Length)
        {
            this.FlashNow = true;
            this.FlashLength = Length;
            this.LastFlash = Environment.TickCount;
        }
        public void SetParalaxColour(Color col)
        {
            // Setting both colours applies the tint at once, with no fade.
            this.RenderColour = col;
            this.FinalColor = col;
        }
        public void SetParalaxTexture(Texture2D Texture, int ScreenWidth, int ScreenHeight, Texture2D Tex2, Texture2D Tex3)
        {
            if (Texture == null)
                return;

            this.ParalaxTexture = Texture;
            // Integer division: an 800-pixel screen with 256-pixel tiles gives 3, and Draw adds
            // one tile on each side.
            this.NumTilesWide = ScreenWidth / ParalaxTexture.Width;
            this.NumTilesHigh = ScreenHeight / ParalaxTexture.Height;

            if (Tex2 != null)
            {
                this.ParalaxTexture2 = Tex2;
                this.NumTilesWide2 = ScreenWidth / ParalaxTexture2.Width;
                this.NumTilesHigh2 = ScreenHeight / ParalaxTexture2.Height;
            }

            if (Tex3 != null)
            {
                this.ParalaxTexture3 = Tex3;
                this.NumTilesWide3 = ScreenWidth / ParalaxTexture3.Width;
                this.NumTilesHigh3 = ScreenHeight / ParalaxTexture3.Height;
            }


            // Each call creates a new SpriteBatch.
            ParalaxSpriteBatch = new SpriteBatch(SystemVars.g_MainDevice.GraphicsDevice);
        }

        public void ScrollParalax(int x, int y)
        {
            if (this.ParalaxTexture == null)
                return;

            // The first layer moves 0.3 of the step, the second 0.5 against it, and the third the
            // full step, with its vertical direction inverted.
            this.OffsetX += x * 0.3f;
            this.OffsetY += y * 0.3f;

            this.OffsetX2 -= x * 0.5f;
            this.OffsetY2 -= y * 0.5f;

            this.OffsetX3 += x;
            this.OffsetY3 -= y;

            // Each check wraps once, so offsets return to between 0 and one tile only while a step
            // is smaller than a tile.
            if (this.OffsetX > this.ParalaxTexture.Width)
                this.OffsetX -= this.ParalaxTexture.Width;
            if (this.OffsetX < 0)
                this.OffsetX += this.ParalaxTexture.Width;

            if (this.OffsetY > this.ParalaxTexture.Height)
                this.OffsetY -= this.ParalaxTexture.Height;
            if (this.OffsetY < 0)
                this.OffsetY += this.ParalaxTexture.Height;

            if (this.ParalaxTexture2 != null)
            {
                if (this.OffsetX2 > this.ParalaxTexture2.Width)
                    this.OffsetX2 -= this.ParalaxTexture2.Width;
                if (this.OffsetX2 < 0)
                    this.OffsetX2 += this.ParalaxTexture2.Width;

                if (this.OffsetY2 > this.ParalaxTexture2.Height)
                    this.OffsetY2 -= this.ParalaxTexture2.Height;
                if (this.OffsetY2 < 0)
                    this.OffsetY2 += this.ParalaxTexture2.Height;
            }

            if (this.ParalaxTexture3 != null)
            {
                if (this.OffsetX3 > this.ParalaxTexture3.Width)
                    this.OffsetX3 -= this.ParalaxTexture3.Width;
                if (this.OffsetX3 < 0)
                    this.OffsetX3 += this.ParalaxTexture3.Width;

                if (this.OffsetY3 > this.ParalaxTexture3.Height)
                    this.OffsetY3 -= this.ParalaxTexture3.Height;
                if (this.OffsetY3 < 0)
                    this.OffsetY3 += this.ParalaxTexture3.Height;
            }
        }

        public void CalculateColour(int p1Score, int p2Score)
        {
            if (this.ParalaxTexture == null)
                return;

            // Each point of lead moves the tint 0.0833 from (0.5, 0.5, 0) toward green for player
            // one or red for player two; 3 to 0 gives red 0.25 and green 0.75, and by a lead of
            // six the channels are at or near their limits.
            float GreenShift = 0.833f * ((p1Score - p2Score) / 10.0f);
            float RedShift = 0.833f * ((p2Score - p1Score) / 10.0f);

            RenderColour = new Color(RedShift + 0.5f, GreenShift + 0.5f, 0.0f);
            // While flashing or fading, only the target changes, and the fade then eases toward
            // it.
            if (FlashNow == false && FlashFade == false)
                FinalColor = RenderColour;
        }

        public void Draw()
        {
            if (this.ParalaxTexture == null)
                return;

            Rectangle ParalaxPosition = new Rectangle();

            if (this.FlashNow == true)
            {
                // Stays white until FlashLength milliseconds have passed since Flash, then fading
                // starts.
                FinalColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                if (Environment.TickCount - this.LastFlash > this.FlashLength)
                {
                    this.FlashNow = false;
                    this.FlashFade = true;
                }
            }
            else
            {
                float renderRed = FinalColor.R / 255.0f;
                float renderGreen = FinalColor.G / 255.0f;
                float renderBlue = FinalColor.B / 255.0f;

                float originalRed = RenderColour.R / 255.0f;
                float originalGreen = RenderColour.G / 255.0f;
                float originalBlue = RenderColour.B / 255.0f;

                // Each Draw lowers every channel by 0.05, so going from white to a red channel of
                // 0.25 takes 15 frames.
                renderRed -= 0.05f;
                renderGreen -= 0.05f;
                renderBlue -= 0.05f;

                // A channel below its target is raised to it at once, since the fade only moves
                // downward.
                if (renderRed < originalRed)
                    renderRed = originalRed;
                if (renderGreen < originalGreen)
                    renderGreen = originalGreen;
                if (renderBlue < originalBlue)
                    renderBlue = originalBlue;

                FinalColor = new Color(renderRed, renderGreen, renderBlue);

                // Clamped channels are set to the target values exactly, so this test ends the
                // fade once all three reach them.
                if (renderRed == originalRed && renderBlue == originalBlue && renderGreen == originalGreen)
                    FlashFade = false;
            }

            ParalaxSpriteBatch.Begin();
            // Tiles run from -1 up to NumTilesWide so that, with an offset of up to one tile, both
            // screen edges stay covered.
            for (int x = -1; x < this.NumTilesWide + 1; x++)
            {
                for (int y = -1; y < this.NumTilesHigh + 1; y++)
                {
                    ParalaxPosition.X = (int)(x * ParalaxTexture.Width + this.OffsetX);
                    ParalaxPosition.Y = (int)(y * ParalaxTexture.Height + this.OffsetY);
                    ParalaxPosition.Width = ParalaxTexture.Width;
                    ParalaxPosition.Height = ParalaxTexture.Height;

                    ParalaxSpriteBatch.Draw(ParalaxTexture, ParalaxPosition, FinalColor);
                }
            }
            // Layers draw in order, so the third lands on top; all three share the same
            // FinalColor.
            if (this.ParalaxTexture2 != null)
            {
                for (int x = -1; x < this.NumTilesWide2 + 1; x++)
                {
                    for (int y = -1; y < this.NumTilesHigh2 + 1; y++)
                    {
                        ParalaxPosition.X = (int)(x * ParalaxTexture2.Width + this.OffsetX2);
                        ParalaxPosition.Y = (int)(y * ParalaxTexture2.Height + this.OffsetY2);
                        ParalaxPosition.Width = ParalaxTexture2.Width;
                        ParalaxPosition.Height = ParalaxTexture2.Height;

                        ParalaxSpriteBatch.Draw(ParalaxTexture2, ParalaxPosition, FinalColor);
                    }
                }
            }
            if (this.ParalaxTexture3 != null)
            {
                for (int x = -1; x < this.NumTilesWide3 + 1; x++)
                {
                    for (int y = -1; y < this.NumTilesHigh3 + 1; y++)
                    {
                        ParalaxPosition.X = (int)(x * ParalaxTexture3.Width + this.OffsetX3);
                        ParalaxPosition.Y = (int)(y * ParalaxTexture3.Height + this.OffsetY3);
                        ParalaxPosition.Width = ParalaxTexture3.Width;
                        ParalaxPosition.Height = ParalaxTexture3.Height;

                        ParalaxSpriteBatch.Draw(ParalaxTexture3, ParalaxPosition, FinalColor);
                    }
                }
            }
            ParalaxSpriteBatch.End();
        }


    }
}
