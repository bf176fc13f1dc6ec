using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Duodecad
{
    /// <summary>
    /// Helper class that implements a post-process bloom effect.
    /// </summary>
    public class BloomComponent
    {
        /// <summary>
        /// Defaults to index 6 of BloomSettings.PresetSettings, so that array needs at least seven
        /// entries or construction throws.
        /// </summary>
        BloomSettings settings = BloomSettings.PresetSettings[6];
        /// <summary>
        /// Passes after the one chosen here copy their input without a shader, which puts an
        /// intermediate buffer on screen.
        /// </summary>
        IntermediateBuffer showBuffer = IntermediateBuffer.FinalResult;
        public BloomSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }
        public IntermediateBuffer ShowBuffer
        {
            get { return showBuffer; }
            set { showBuffer = value; }
        }
        /// <summary>
        /// DrawFullscreenQuad compares these values with &lt;, so they must stay in pass order.
        /// </summary>
        public enum IntermediateBuffer
        {
            PreBloom,
            BlurredHorizontally,
            BlurredBothWays,
            FinalResult,
        }
        SpriteBatch spriteBatch;
        Effect bloomExtractEffect;
        Effect bloomCombineEffect;
        Effect gaussianBlurEffect;
        RenderTarget2D sceneRenderTarget;
        RenderTarget2D renderTarget1;
        RenderTarget2D renderTarget2;
        GraphicsDevice TargetGfxDevice;
        ContentManager TargetContentManager;

        /// <summary>
        /// Stores the content manager and graphics device used by the bloom.
        /// </summary>
        public void InitBloomComponent(ContentManager Content, GraphicsDevice GfxDevice)
        {
            TargetContentManager = Content;
            TargetGfxDevice = GfxDevice;
        }

        public void LoadContent()
        {

            // Must run after InitBloomComponent. BeginDraw and Draw do nothing until this has
            // created sceneRenderTarget.
            spriteBatch = new SpriteBatch(TargetGfxDevice);


            bloomExtractEffect = TargetContentManager.Load<Effect>("EFFECTS\\BloomExtract");
            bloomCombineEffect = TargetContentManager.Load<Effect>("EFFECTS\\BloomCombine");
            gaussianBlurEffect = TargetContentManager.Load<Effect>("EFFECTS\\GaussianBlur");

            // Look up the resolution and format of our main backbuffer.
            PresentationParameters pp = TargetGfxDevice.PresentationParameters;

            // Sizes are read once here, so a later back buffer resize needs UnloadContent and
            // LoadContent again.
            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;

            SurfaceFormat format = pp.BackBufferFormat;

            // Create a texture for rendering the main scene, prior to applying bloom.
            sceneRenderTarget = new RenderTarget2D(TargetGfxDevice, width, height, false, format,
                                                  pp.DepthStencilFormat, pp.MultiSampleCount, RenderTargetUsage.DiscardContents);


            // Create two rendertargets for the bloom processing. These are half the
            // size of the backbuffer, in order to minimize fillrate costs. Reducing
            // the resolution in this way doesn't hurt quality, because we are going
            // to be blurring the bloom images in any case.
            width /= 2;

            // For example, 1280x720 gives 640x360 bloom targets. Odd sizes truncate, so 1365 gives
            // 682.
            height /= 2;


            // These targets need no depth buffer because only full-screen quads are drawn into
            // them.
            renderTarget1 = new RenderTarget2D(TargetGfxDevice, width, height, false, format, DepthFormat.None);
            renderTarget2 = new RenderTarget2D(TargetGfxDevice, width, height, false, format, DepthFormat.None);
        }


        /// <summary>
        /// Unloads graphics resources.
        /// </summary>
        public void UnloadContent()
        {
            // Throws if LoadContent has not run. The fields still point at the disposed targets
            // afterwards.
            sceneRenderTarget.Dispose();
            renderTarget1.Dispose();
            renderTarget2.Dispose();
        }



        /// <summary>
        /// Called before drawing the scene, so that it is rendered
        /// into the scene render target.
        /// </summary>
        public void BeginDraw()
        {
            // If we don't have any effect, bail.
            if (TargetGfxDevice == null || sceneRenderTarget == null)
                return;

            // Set the renderTarget as our current rendertarget

            TargetGfxDevice.SetRenderTarget(sceneRenderTarget);
        }


        /// <summary>
        /// Must follow BeginDraw and the scene drawing. It always finishes with the back buffer as
        /// the current target.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            // If we don't have any effect, bail.
            if (TargetGfxDevice == null || sceneRenderTarget == null)
                return;

            // Pass 1: draw the scene into rendertarget 1, using a
            // shader to extract only the brightest parts of the image.

            TargetGfxDevice.SamplerStates[1] = SamplerState.LinearClamp;
            // The parameter names used here and below must match those declared in the effect
            // files.
            bloomExtractEffect.Parameters["BloomThreshold"].SetValue(
                Settings.BloomThreshold);

            DrawFullscreenQuad(sceneRenderTarget, renderTarget1,
                               bloomExtractEffect,
                               IntermediateBuffer.PreBloom);

            // Pass 2: draw from rendertarget 1 into rendertarget 2,
            // using a shader to apply a horizontal gaussian blur filter.
            SetBlurEffectParameters(1.0f / (float)renderTarget1.Width, 0);

            // The offsets set just above are one texel of renderTarget1 wide, for example 1/640 =
            // 0.0015625 for a 640-pixel target.
            DrawFullscreenQuad(renderTarget1, renderTarget2,
                               gaussianBlurEffect,
                               IntermediateBuffer.BlurredHorizontally);

            // Pass 3: draw from rendertarget 2 back into rendertarget 1,
            // using a shader to apply a vertical gaussian blur filter.
            SetBlurEffectParameters(0, 1.0f / (float)renderTarget1.Height);

            // The height of renderTarget1 is used because both bloom targets share the same size.
            DrawFullscreenQuad(renderTarget2, renderTarget1,
                               gaussianBlurEffect,
                               IntermediateBuffer.BlurredBothWays);

            // Pass 4: draw both rendertarget 1 and the original scene
            // image back into the main backbuffer, using a shader that
            // combines them to produce the final bloomed result.
            TargetGfxDevice.SetRenderTarget(null);

            EffectParameterCollection parameters = bloomCombineEffect.Parameters;

            parameters["BloomIntensity"].SetValue(Settings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(Settings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(Settings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(Settings.BaseSaturation);

            // The combine shader reads the original scene from sampler slot 1, while SpriteBatch
            // binds the blurred bloom to slot 0. The LinearClamp set at the start of Draw applies
            // to slot 1.
            TargetGfxDevice.Textures[1] = sceneRenderTarget;

            // The final quad is sized to the viewport, because the back buffer is now the target.
            Viewport viewport = TargetGfxDevice.Viewport;

            DrawFullscreenQuad(renderTarget1, viewport.Width, viewport.Height,
                               bloomCombineEffect,
                               IntermediateBuffer.FinalResult);
        }


        /// <summary>
        /// Helper for drawing a texture into a rendertarget, using
        /// a custom shader to apply postprocessing effects.
        /// </summary>
        void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget,
                                Effect effect, IntermediateBuffer currentBuffer)
        {
            // The target is switched before drawing, so the source texture must never be the same
            // object as renderTarget.
            TargetGfxDevice.SetRenderTarget(renderTarget);

            DrawFullscreenQuad(texture, renderTarget.Width, renderTarget.Height,
                               effect, currentBuffer);
        }


        /// <summary>
        /// Workhorse method for drawing a full-screen postprocessing quad.
        /// </summary>
        void DrawFullscreenQuad(Texture2D texture, int width, int height,
                                Effect effect, IntermediateBuffer currentBuffer)
        {
            // Passes beyond the buffer being shown are drawn without their effect.
            if (showBuffer < currentBuffer)
            {
                // A null effect makes SpriteBatch use its default shader, which gives a plain
                // copy.
                effect = null;
            }

            // Opaque blending replaces every pixel, so contents dropped by DiscardContents never
            // show through.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, effect);
            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);
            spriteBatch.End();
        }

        /// <summary>
        /// Sets the bloom effect parameters to control the strength
        /// and falloff of the gaussian blur and bloom.
        /// </summary>
        void SetBlurEffectParameters(float dx, float dy)
        {
            // Look up the sample weight and offset effect parameters.
            EffectParameter weightsParameter, offsetsParameter;

            // The sample count comes from the shader's array size. An odd count such as 15 gives
            // the centre tap plus 7 pairs and fills indices 0 to 14 exactly.
            weightsParameter = gaussianBlurEffect.Parameters["SampleWeights"];
            offsetsParameter = gaussianBlurEffect.Parameters["SampleOffsets"];

            // Look up how many samples our gaussian blur effect supports.
            int sampleCount = weightsParameter.Elements.Count;

            // Create temporary arrays for computing our filter settings.
            float[] sampleWeights = new float[sampleCount];
            Vector2[] sampleOffsets = new Vector2[sampleCount];

            // The first sample always has a zero offset.
            sampleWeights[0] = ComputeGaussian(0);
            sampleOffsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.
            float totalWeights = sampleWeights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.
            for (int i = 0; i < sampleCount / 2; i++)
            {
                // Store weights for the positive and negative taps.
                float weight = ComputeGaussian(i + 1);

                // Odd indices hold the positive taps and even indices the mirrored negative ones.
                sampleWeights[i * 2 + 1] = weight;
                sampleWeights[i * 2 + 2] = weight;

                totalWeights += weight * 2;

                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly halfway between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nicely in between two texels.
                float sampleOffset = i * 2 + 1.5f;

                // The offsets grow 1.5, 3.5, 5.5 texels and so on, each scaled by the per-texel dx
                // or dy.
                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                sampleOffsets[i * 2 + 1] = delta;
                sampleOffsets[i * 2 + 2] = -delta;
            }

            // Normalize the list of sample weightings, so they will always sum to one.
            for (int i = 0; i < sampleWeights.Length; i++)
            {
                // totalWeights is the centre weight plus twice each pair weight, so after this
                // division the weights sum to 1 and the blur keeps overall brightness.
                sampleWeights[i] /= totalWeights;
            }

            // Tell the effect about our new weighting values.
            weightsParameter.SetValue(sampleWeights);
            offsetsParameter.SetValue(sampleOffsets);
        }


        /// <summary>
        /// Computes a single entry in our Gaussian sample weightings list.
        /// </summary>
        float ComputeGaussian(float n)
        {
            float blurAmount = Settings.BlurAmount;

            // Any constant factor cancels when the weights are normalised; only the falloff
            // matters. With BlurAmount 4, tap 4 weighs exp(-16/32), about 0.61 of the centre.
            // BlurAmount must not be zero.
            return (float)(1.0 / Math.Sqrt(2 * Math.PI * blurAmount) * Math.Exp(-(n * n) / (2 * blurAmount * blurAmount)));
        }
    }
}
