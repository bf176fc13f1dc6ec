/*
 * Keeps two process-wide static flags, both starting as true; any code can read or change them
 * directly, and nothing signals when they change.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

using SyvoNia;

namespace Duodecad
{
    // Holds the info window options.
    public static class GameOptions
    {
        public static bool InfoWindowAtTop = true;
        public static bool InfoWindowShown = true;
    }
}
