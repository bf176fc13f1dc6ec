/*
 * Lists the twelve card border kinds, numbered 0 (IRON) through 11 (MANKIND) in declaration order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;


namespace Duodecad
{
    public enum CARD_BORDERS
    {
        IRON,
        BRONZE,
        SILVER,
        GOLD,
        PLATINUM,
        AMETHYST,
        EMERALD,
        SAPPHIRE,
        RUBY,
        DIAMOND,
        NATURE,
        MANKIND
    };

}
