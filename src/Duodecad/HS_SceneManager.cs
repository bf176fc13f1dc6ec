/*
 * Collects 3D objects in a static list and later draws them in the order they were queued.
 * InitScene must run first, because DrawObject and UpdateScene both use the list it creates.
 * DrawObject only queues an object, and UpdateScene calls DrawObject on each queued one.
 */
using System;
using System.Collections.Generic;
using SyvoNia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Duodecad
{
    public static class HS_SceneManager
    {
        static List<HS_Object3D> SceneObjects;

        public static void InitScene()
        {
            SceneObjects = new List<HS_Object3D>();
            // Setting the capacity to 1000 only avoids early regrowth; the list can still grow
            // past it.
            SceneObjects.Capacity = 1000;
        }

        public static void DrawObject(HS_Object3D Model)
        {
            // Contains scans the whole list, so queuing costs time in proportion to the number of
            // objects already queued.
            if (SceneObjects.Contains(Model))
            {
                return; // can't draw an object twice
            }

            SceneObjects.Add(Model);
        }

        public static void CacheEffectParametersFromModel(HS_Object3D Model)
        {
        }


        private static void SetEffectParameters()
        {
        }

        public static void UpdateScene()
        {
            SetEffectParameters();

            // Draw every queued scene object.
            for (int i = 0; i < SceneObjects.Count; i++)
            {
                SceneObjects[i].DrawObject();
            }
        }
    }
}
