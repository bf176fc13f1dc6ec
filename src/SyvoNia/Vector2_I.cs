/*
 * An integer 2D vector value type with component-wise addition and subtraction and a
 * floating-point Euclidean length.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SyvoNia
{
    public struct Vector2_I
    {
        public int X;
        public int Y;

        public Vector2_I(int x, int y)
        {
            this.X = x;
            this.Y = y;
        }

        public float Length()
        {
            float lengthSquared;
            // The squares are summed as int before conversion to float; for example, (3,4) gives
            // 25 and a length of 5.
            lengthSquared = (X * X) + (Y * Y);
            return (float)Math.Sqrt(lengthSquared);
        }

        public static Vector2_I operator -(Vector2_I a, Vector2_I b)
        {
            return new Vector2_I(a.X - b.X, a.Y - b.Y);
        }

        public static Vector2_I operator +(Vector2_I a, Vector2_I b)
        {
            return new Vector2_I(a.X + b.X, a.Y + b.Y);
        }
    }
}
