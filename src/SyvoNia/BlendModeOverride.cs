/*
 * Holds blend and depth-write settings as public fields; until set, both bool flags are false.
 */
namespace SyvoNia
{
    public class BlendModeOverride
    {
        public bool AlphaBlendEnable;

        public Microsoft.Xna.Framework.Graphics.Blend DestinationBlend;

        public Microsoft.Xna.Framework.Graphics.Blend SourceBlend;

        public bool DepthBufferWriteEnable;

        public Microsoft.Xna.Framework.Graphics.BlendFunction BlendFunc;
    }
}
