/*
 * Names the input sources (keyboard, gamepad, AI or network), numbered 0 through 3.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;


namespace Duodecad
{
    public enum INPUT_TYPE
    {
        INPUT_KEYBOARD,
        INPUT_PAD,
        INPUT_AI,
        INPUT_NETWORK
    };
}
