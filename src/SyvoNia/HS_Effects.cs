/*
 * Caches loaded shader Effects under names that other code looks them up by. Init must run before
 * any other call, since it creates the dictionary. Names compare case-insensitively under the
 * current culture, so names differing only in case share one entry.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SyvoNia
{
    //shader effects manager
    public static class HS_Effects
    {
        #region variables and properties
        private static Dictionary<string, Effect> EffectsList = null;
        #endregion

        #region "init"
        public static void Init()
        {
            EffectsList = new Dictionary<string, Effect>(StringComparer.CurrentCultureIgnoreCase);
            EffectsList.Clear();
        }
        #endregion

        #region "effect loading and management"
        //loads an effect into ram
        public static void LoadEffect(string path, string name, ContentManager ContentMgr)
        {   
            //if the key exists, do not load it
            if (!EffectsList.ContainsKey(name))
            {
                //add the key
                EffectsList.Add(name, null);
                // If Load throws, the name stays mapped to null, so EffectExists reports it and
                // later loads of that name are skipped.
                EffectsList[name] = ContentMgr.Load<Effect>(path);
            }
        }

        public static void LoadEffects()
        {

        }

        //is a specific effect present?
        public static bool EffectExists(string name)
        {
            if (EffectsList.ContainsKey(name))
                return true;
            return false;
        }

        //return an effect by name
        public static Effect GetEffect(string name)
        {
            if (EffectsList.ContainsKey(name))
                return EffectsList[name];
            // An unknown name throws instead of returning null, so callers can check EffectExists
            // first.
            throw new Exception("Effect [" + name + "] does not exist.");
        }
        #endregion
    }
}
