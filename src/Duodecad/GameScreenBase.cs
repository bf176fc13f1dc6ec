using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Duodecad
{
    /// <summary>
    /// This is basic setup for all screens.
    /// </summary>
    public class GameScreenBase
    {
        public ContentManager Content;
        public GraphicsDevice GfxDevice;
        public SpriteBatch SpriteRender;
        public bool BaseInitSuccess = false;

        /// <summary>
        /// This function loads all the shared data in this class
        /// </summary>
        public bool Init()
        {
            // SystemVars must be populated before Init is called. Each call to Init also creates a
            // new SpriteBatch.
            Content = SystemVars.g_MainContentManager;
            GfxDevice = SystemVars.g_MainDevice.GraphicsDevice;

            SpriteRender = new SpriteBatch(GfxDevice);

            // Initialized successfully!
            BaseInitSuccess = true;
            return BaseInitSuccess;
        }
    }
}
