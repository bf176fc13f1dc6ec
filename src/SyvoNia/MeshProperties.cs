/*
 * Describes one mesh's ID, name, texture and optional custom effect, with a field-by-field copy.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SyvoNia
{
    public class MeshProperties
    {
        /// <summary>
        /// Starts at -1 until a caller assigns an ID.
        /// </summary>
        public int MeshID = -1;

        public string MeshName = "";

        public string CustomEffect = "";

        public Texture2D MeshTex;

        public bool UseCustomEffect;

        /// <summary>
        /// The copy shares the same Texture2D object rather than duplicating it.
        /// </summary>
        internal MeshProperties Clone()
        {
            return new MeshProperties
            {
                CustomEffect = CustomEffect,
                MeshID = MeshID,
                MeshName = MeshName,
                MeshTex = MeshTex,
                UseCustomEffect = UseCustomEffect
            };
        }
    }
}
