/*
 * Caches Texture2D objects under caller-chosen names, loading each through the ContentManager
 * given to Init. Init must run before any other call, because the dictionary and the manager are
 * null until then. Names match case-insensitively, so "Card" and "card" share one entry.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;

namespace SyvoNia
{
    public static class HS_Textures
    {
        static ContentManager ContentMgr = null;
        static Dictionary<string, Texture2D> TexturesList;
        
        public static void Init(ContentManager ContentMangr)
        {
            TexturesList = new Dictionary<string, Texture2D>(StringComparer.CurrentCultureIgnoreCase);
            TexturesList.Clear();
            ContentMgr = ContentMangr;
        }

        /// <summary>
        /// A name already present is skipped, so a later call with the same name and a different
        /// path keeps the first texture.
        /// </summary>
        public static void LoadTexture(string path, string name)
        {
                if (!TexturesList.ContainsKey(name))
                {
                    //As oppose to SetMaterialTexture to load it in...
                    Texture2D LoadedTexture = ContentMgr.Load<Texture2D>(path);
                    TexturesList.Add(name, LoadedTexture);
                }
        }

        public static bool TextureExists(string name)
        {
            if (TexturesList.ContainsKey(name))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unknown names throw, so call TextureExists first when a texture may be missing.
        /// </summary>
        public static Texture2D GetTexture(string name)
        {
            if (TexturesList.ContainsKey(name))
            {
                return TexturesList[name];
            }
            else
                throw new Exception("Texture [" + name + "] does not exist.");
        }
    }
}
