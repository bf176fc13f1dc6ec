/*
 * Lists the card elements, with NONE as 0 and HOLY as 6.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;


namespace Duodecad
{
    public enum CARD_ELEMENTS
    {
        NONE,
        FIRE,
        WATER,
        EARTH,
        WIND,
        SHADOW,
        HOLY,

        /// <summary>
        /// count is 7, one past HOLY, which equals the number of members above it.
        /// </summary>
        count
    };
}
