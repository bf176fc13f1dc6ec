/*
 * Static helpers that draw random doubles, project a world point to screen pixels through a
 * camera's matrices, restore depth and blend state, wrap angles and check the display size.
 * Several of them read the shared graphics device from SystemVars, so it must be set before they
 * run.
 */
using System;
using SyvoNia;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Duodecad
{
    public static class UtilityFunctions
    {
        private static Random m_Rand = new Random();

        public static double RandomNumberDouble(double min, double max)
        {
            // Scales NextDouble's [0,1) into [min,max); for example, min 2, max 6 and a draw of
            // 0.5 give 4.
            return (max - min) * m_Rand.NextDouble() + min;
        }

        public static void SetGamma(bool _bCalibrate, float _fGamma)
        {
        }

        public static Vector2 Project3dTo2d(float x, float y, float z, HS_Camera ActiveCamera)
        {
            Vector3 oV = new Vector3();

            // The world matrix is identity, so x, y, z are taken as world coordinates; Project
            // returns pixel X and Y plus a depth Z, which is dropped.
            oV = SystemVars.g_MainDevice.GraphicsDevice.Viewport.Project(new Vector3(x, y, z),
                ActiveCamera.CameraProjectionMatrix, ActiveCamera.CameraViewMatrix,
                Matrix.Identity);

            return new Vector2(oV.X, oV.Y);
        }

        public static BinaryReader CreateSafeBinaryReader(FileStream fs)
        {
            return new BinaryReader(fs);
        }

        public static void RestoreRenderState()
        {
            SystemVars.g_MainDevice.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            SystemVars.g_MainDevice.GraphicsDevice.BlendState = BlendState.AlphaBlend;
        }

        // Wrap the angle between 360 and 0 degrees
        public static float WrapValue(float angle)
        {
            // Only one 360 step is applied: 370 becomes 10 and -10 becomes 350, but 730 becomes
            // 370.
            float Angle = angle;

            if (angle > 360)
            {
                Angle = angle - 360;
            }

            if (angle < 0)
            {
                Angle = 360 + angle;
            }

            return Angle;
        }

        public static bool IsRunningHdMode(GraphicsDevice GfxDev)
        {
            bool result = true;

            // False only when both sizes are below 1280x720; 1024x768 counts as HD because its
            // height is at least 720.
            if (GfxDev.DisplayMode.Width < 1280 && GfxDev.DisplayMode.Height < 720)
                result = false;

            return result;
        }
    }
}
