using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;


namespace Duodecad {
    /** Contains information for "Game States" or "Screens".*/
    public enum GAME_STATE {
        /// <summary>
        /// Starts at 1, so a zeroed GAME_STATE is neither menu nor game.
        /// </summary>
        STATE_MENU = 1,
        STATE_GAME,
    };

}
