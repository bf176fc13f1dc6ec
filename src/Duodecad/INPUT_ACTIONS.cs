/*
 * Names the input actions: four directions, four numbered buttons, then start, select and
 * shoulder.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;


namespace Duodecad
{
    public enum INPUT_ACTIONS
    {
        ACTION_LEFT,
        ACTION_RIGHT,
        ACTION_UP,
        ACTION_DOWN,
        ACTION_BUTTON_ONE,
        ACTION_BUTTON_TWO,
        ACTION_BUTTON_THREE,
        ACTION_BUTTON_FOUR,
        ACTION_BUTTON_START,
        ACTION_BUTTON_SELECT,
        ACTION_BUTTON_SHOULDER,
        /// <summary>
        /// ACTION_NULL is declared last and has value 11, so any action added before it changes its
        /// value.
        /// </summary>
        ACTION_NULL
    };
}
