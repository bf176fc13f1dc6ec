/*
 * Holds one static BasicEffect slot, EffectTextured, that any code in the namespace can read or
 * assign.
 */
using SyvoNia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Duodecad
{
    public static class Effects
    {
        public static BasicEffect EffectTextured;

        public static void InitEffects()
        {
        }
    }
}
