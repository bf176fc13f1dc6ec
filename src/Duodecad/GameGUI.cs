/*
 * Loads three overlay textures once the base screen initialises, and draws them as the in-game
 * frame. The frame is two corner pieces set 157 pixels in from each side at height 62, plus an
 * optional info box centred across the screen. InitGui has to succeed before DrawGuiSprites is
 * called, because drawing reads each texture's width and height.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Duodecad
{
    public class GameGUI : GameScreenBase
    {
        private bool InitSuccess = false;
        private Texture2D GameGuiTopCornerLeft;
        private Texture2D GameGuiTopCornerRight;
        private Texture2D GameGuiInfoBox;

        private int bInternal;

        public int b
        {
            get { return bInternal; }
            set { }
        }

        public void InitGui()
        {
            //Initialize game ok? Set flag, otherwise load graphics
            if (!Init())
            {
                InitSuccess = false;
                return;
            }
            InitSuccess = true;

            GameGuiTopCornerLeft = Content.Load<Texture2D>("DATA_2D\\GameGuiTopCornerLeft");
            GameGuiTopCornerRight = Content.Load<Texture2D>("DATA_2D\\GameGuiTopCornerRight");
            GameGuiInfoBox = Content.Load<Texture2D>("DATA_2D\\GameGuiInfo");
        }

        public void DrawGuiSprites(bool InfoBox, bool BoxAtTop)
        {

            //This function draws the GUI for when active holding a game in progress.
            SpriteRender.Begin();

            SpriteRender.Draw(GameGuiTopCornerLeft, new Rectangle(157, 62, GameGuiTopCornerLeft.Width, GameGuiTopCornerLeft.Height), Color.White);
            // The x position mirrors the left corner. With a 1280-wide viewport and a 100-wide
            // texture it is 1280 - (100 + 157) = 1023, which leaves 157 pixels on the right.
            SpriteRender.Draw(GameGuiTopCornerRight, new Rectangle(GfxDevice.Viewport.Width - (GameGuiTopCornerRight.Width + 157), 62, GameGuiTopCornerRight.Width, GameGuiTopCornerRight.Height), Color.White);

            if (InfoBox)
            {
                int BoxPosition = 0;
                // At the top, the box starts 15 pixels below the vertical clip margin. At the
                // bottom, its lower edge sits on that margin, e.g. with height 720, margin 36 and
                // box 80 it starts at 720 - 36 - 80 = 604.
                if (BoxAtTop)
                    BoxPosition = SystemVars.g_VertClipArea + 15;
                else
                    BoxPosition = GfxDevice.Viewport.Height - SystemVars.g_VertClipArea - GameGuiInfoBox.Height;
                // Centring uses integer halves of the viewport and box widths, so an odd width
                // drops half a pixel.
                SpriteRender.Draw(GameGuiInfoBox, new Rectangle((GfxDevice.Viewport.Width / 2) - (GameGuiInfoBox.Width / 2), BoxPosition, GameGuiInfoBox.Width, GameGuiInfoBox.Height), Color.White);
            }
            SpriteRender.End();
        }
    }
}
