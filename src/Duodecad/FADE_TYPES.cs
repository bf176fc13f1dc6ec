/*
 * Names fade kinds; FADE_SCREEN is the only member, with value 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;


namespace Duodecad 
{
    public enum FADE_TYPES
    {
        FADE_SCREEN
    }


}
