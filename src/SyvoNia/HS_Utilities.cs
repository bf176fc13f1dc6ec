using System;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace SyvoNia
{
    /// <summary>
    /// Frame counting, random numbers, angle and distance helpers, sorting, display mode setup and
    /// storage access.
    /// </summary>
    public static class HS_Utilities
    {
        static int Fps = 0;
        static int FpsCounter = 0;
        static TimeSpan ElapsedTime = TimeSpan.Zero;
        private static Random m_Rand = new Random();

        /// <summary>
        /// Call once per update; UpdateFrameCounter is called once per drawn frame. Leftover time
        /// carries into the next window, so the windows do not drift.
        /// </summary>
        public static void UpdateFps(GameTime gameTime)
        {
            ElapsedTime += gameTime.ElapsedGameTime;
            if (ElapsedTime > TimeSpan.FromSeconds(1))
            {
                ElapsedTime -= TimeSpan.FromSeconds(1);
                Fps = FpsCounter;
                FpsCounter = 0;
            }
        }

        public static void UpdateFrameCounter()
        {
            FpsCounter++;
        }

        public static int GetFps()
        {
            return Fps;
        }

        /// <summary>
        /// The result lies in [min, max), because NextDouble returns [0, 1). For example, min 2 and
        /// max 5 gives 3 * r + 2.
        /// </summary>
        public static double RandomNumberDouble(double min, double max)
        {
            return (max - min) * m_Rand.NextDouble() + min;
        }

        public static int RandomNumberInt(int min, int max)
        {
            // max is exclusive, so (1, 6) returns 1 to 5. Throws ArgumentOutOfRangeException when
            // min > max.
            return m_Rand.Next(min, max);
        }

        // Wrap the angle between 360 and 0 degrees
        public static float WrapValue(float angle)
        {
            // Corrects by one turn only: 725 becomes 365, -30 becomes 330, and 0 and 360 stay as
            // they are.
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


        public static int Distance2D_I(int x1, int y1, int x2, int y2)
        {
            // Truncates toward zero, so (0,0) to (1,1) gives 1, not 1.414.
            return (int)Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
        }


        /// <summary>
        /// Sorts a[left..right] ascending in place. Both bounds are inclusive, and left must be a
        /// valid index.
        /// </summary>
        public static void q_sort(int left, int right, ref int[] a)
        {
            int pivot, l_hold, r_hold;

            l_hold = left;
            r_hold = right;
            // The first element is the pivot. Its slot becomes a hole that values fill alternately
            // from each end.
            pivot = a[left];
            while (left < right)
            {
                while ((a[right] >= pivot) && (left < right)) right--;
                if (left != right)
                {
                    a[left] = a[right];
                    left++;
                }

                while ((a[left] <= pivot) && (left < right)) left++;
                if (left != right)
                {
                    a[right] = a[left];
                    right--;
                }
            }

            // The pivot lands at its final position, so each side is sorted on its own.
            a[left] = pivot;
            pivot = left;
            left = l_hold;
            right = r_hold;

            if (left < pivot) q_sort(left, pivot - 1, ref a);
            if (right > pivot) q_sort(pivot + 1, right, ref a);
        }


        public static void RestoreGfxRenderState(GraphicsDevice gfxDev)
        {
            // Restore the graphics device's render states.
            gfxDev.DepthStencilState = DepthStencilState.Default;
        }

        /// <summary>
        /// Every caller goes through this one point to get the per-user isolated store.
        /// </summary>
        public static IsolatedStorageFile GetUserStoreAsAppropriateForCurrentPlatform()
        {
            return IsolatedStorageFile.GetUserStoreForApplication();
        }

        //****************************************************************************
        // This function attempts to initialize an Graphics Device 3D object
        // using a requested display mode. The function will check to make sure
        // that the requested display mode is supported by the adapter and will
        // return false if it is not.
        //****************************************************************************
        public static bool InitGraphicsMode(int iWidth, int iHeight, bool bFullScreen, GraphicsDeviceManager GfxDevMgr)
        {
            // If we are requesting fullscreen mode then we must check the supported
            // fullscreen display modes against the requested display mode.

            if (!bFullScreen)
            {
                // A windowed mode is accepted only if it fits within the current desktop mode.
                if (iWidth <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width && iHeight <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height)
                {
                    GfxDevMgr.PreferredBackBufferWidth = iWidth;
                    GfxDevMgr.PreferredBackBufferHeight = iHeight;
                    GfxDevMgr.IsFullScreen = bFullScreen;
                    GfxDevMgr.ApplyChanges();
                    return true;
                }
            }
            else
            {
                // A fullscreen mode needs an exact width and height match. Format and refresh rate
                // are not compared.
                foreach (DisplayMode mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
                {
                    if (mode.Width == iWidth && mode.Height == iHeight)
                    {
                        // The mode is supported, so set the buffer formats, apply changes and return
                        GfxDevMgr.PreferredBackBufferWidth = iWidth;
                        GfxDevMgr.PreferredBackBufferHeight = iHeight;
                        GfxDevMgr.IsFullScreen = bFullScreen;
                        GfxDevMgr.ApplyChanges();

                        return true;
                    }
                }
            }

            // If we made it here, the mode is not supported, return fail.
            return false;
        }

        /// <summary>
        /// Get the storage container for the requested storage device and save game name.
        /// </summary>
        /// <param name="storageDevice">The storage device to open the container on.</param>
        /// <param name="saveGameName">The save game container to look for.</param>
        /// <returns>The storage container for the device and save game name.</returns>
        public static StorageContainer OpenContainer(StorageDevice storageDevice, string saveGameName)
        {
            // Blocks the calling thread until the container is open.
            IAsyncResult result = storageDevice.BeginOpenContainer(saveGameName, null, null);
            result.AsyncWaitHandle.WaitOne();

            StorageContainer container = storageDevice.EndOpenContainer(result);
            // The wait handle is closed only after EndOpenContainer has returned.
            result.AsyncWaitHandle.Close();

            return container;
        }
    }
}
