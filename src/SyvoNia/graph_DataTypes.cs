using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace SyvoNia
{
    /// <summary>
    /// Values start at 1, so a default HS_PRIMITIVE_TYPE of 0 matches no named shape.
    /// </summary>
    public enum HS_PRIMITIVE_TYPE {
        PT_QUAD=1,
        PT_CUBE=2,
        PT_RAMP=3
    };

    //Structs that store position information
    public struct HS_RectFloat {
        //Position of left side of rect
        public float x;
        //Position of top of rect
        public float y;
        //Width of rect
        public float width;
        //Height of rect
        public float height;
    };
   

}
