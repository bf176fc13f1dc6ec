/*
 * Defines codes for network search state, host or client role, game phase and packet type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;


namespace Duodecad
{
    public enum NETWORK_STATES
    {
        /// <summary>
        /// This enum starts at 1, so NULL is 3 and a default value of 0 matches no member.
        /// </summary>
        FINDING_GAME =  1,
        HOSTING_GAME,
        NULL
    }

    public enum NETWORK_TYPES
    {
        HOST = 1,
        CLIENT = 2
    };
    public enum NETWORK_GAME_STATES
    {
        /// <summary>
        /// Phases start at 0, so a default value reads as LOBBY.
        /// </summary>
        LOBBY = 0,
        IN_GAME = 1,
        END_GAME = 2
    };
    public enum PACKET_TYPE 
    {
        /// <summary>
        /// Packet codes are set explicitly, from 1 to 9.
        /// </summary>
        CURSOR_LOCATION = 1,
        END_TURN = 2,
        VERSION_INFO = 3,
        DECK_INFO = 4,
        STOLEN_CARDS = 5,
        THANKYOU = 6,
        ELEMENTAL_INFO = 7,
        WHOS_TURN = 8,
        REQUEST_REMATCH = 9
        
    }

}
