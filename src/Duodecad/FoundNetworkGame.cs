using System;

namespace Duodecad
{
    //Used by the client only while in 'matchmaking' mode to see
    //the pass available games.
   public class FoundNetworkGame
    {
        /// <summary>
        /// Filled in per found session for display in the matchmaking list.
        /// </summary>
        public String Host = "";
        public GameRules GameRules = new GameRules();
        public int MaxCardLevel;
        public bool Full;

        public FoundNetworkGame()
        {
        }
    }
}
