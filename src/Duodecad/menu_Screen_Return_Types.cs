/*
 * Defines result codes for the library, help, profile, new-game, options, lobby, card-manager,
 * card-picker and shop screens.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
namespace Duodecad
{
    public enum LIBRARY_SCREEN_RETURN_TYPES
    {
        /// <summary>
        /// In every enum here except LOBBY_RETURN_TYPES, NULL is 0, so it is also the default
        /// value.
        /// </summary>
        NULL,
        GOTO_PROFILE,
        BACK
    };
    public enum HELP_SCREEN_RETURN_TYPES
    {
        NULL,
        BACK
    };
    public enum PROFILE_SCREEN_RETURN_TYPES
    {
        NULL,
        GOTO_CARD_LIBRARY,
        BACK
    };
    public enum NEWGAME_SCREEN_RETURN_TYPES
    {
        NULL,
        START_GAME,
        DECK_MGR,
        BACK
    };
    public enum OPTIONS_SCREEN_RETURN_TYPES
    {
        NULL,
        BACK
    };
    public enum LOBBY_RETURN_TYPES
    {
        /// <summary>
        /// This enum starts at 1, so NULL is 1 and a default value of 0 matches no member.
        /// </summary>
        NULL = 1,
        CANCEL,
        JOIN_GAME
    };
    public enum CARDMGR_SCREEN_RETURN_TYPES
    {
        NULL,
        BACK
    }
    public enum CARD_PICKER_RETURN_TYPES
    {
        NULL,
        CHOOSE,
        CANCEL,
        OK
    }
    public enum SHOP_SCREEN_RETURN_TYPES
    {
        NULL,
        BACK
    }
}
