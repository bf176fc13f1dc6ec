/*
 * Computes the four corners of a flat rectangle from a centre point, a facing normal, an up
 * direction, a width and a height. It then fills a four-vertex array and a six-entry index array
 * that describe the rectangle as two triangles. Nothing is sent to a graphics device here; callers
 * read Vertices and Indexes. The side direction is Cross(normal, up), so the width and height come
 * out as given only when normal and up are perpendicular unit vectors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyvoNia
{
    public class HS_Quad
    {
        public Vector3 Origin;
        public Vector3 UpperLeft;
        public Vector3 LowerLeft;
        public Vector3 UpperRight;
        public Vector3 LowerRight;

        public Vector3 Normal;
        public Vector3 Up;
        public Vector3 Left;

        public VertexPositionNormalTexture[] Vertices = null;
        public int[] Indexes = null;
        public bool ReverseTex = false;

        public HS_Quad(Vector3 origin, Vector3 normal, Vector3 up, float width, float height, bool ReverseTexture)
        {
            Vertices = new VertexPositionNormalTexture[4];
            Indexes = new int[6];

            Origin = origin;
            Normal = normal;
            Up = up;
            // Example: normal (0,0,1) and up (0,1,0) give Left = (-1,0,0); with the origin at
            // zero, width 2 and height 4, the corners are UpperLeft (-1,2,0), UpperRight (1,2,0),
            // LowerLeft (-1,-2,0) and LowerRight (1,-2,0).
            Left = Vector3.Cross(normal, Up);

            Vector3 HalfHeight = Up * height / 2 + origin;
            UpperLeft = HalfHeight + Left * width / 2;
            UpperRight = HalfHeight - Left * width / 2;
            LowerLeft = UpperLeft - Up * height;
            LowerRight = UpperRight - Up * height;

            ReverseTex = ReverseTexture;
            FillVertices();

        }

        private void FillVertices()
        {
            // Fill in texture coordinates to display full texture
            // on quad
            
            Vector2 textureUpperLeft = new Vector2(1.0f, 1.0f);
            Vector2 textureUpperRight = new Vector2(0.0f, 1.0f);
            Vector2 textureLowerLeft = new Vector2(1.0f, 0.0f);
            Vector2 textureLowerRight = new Vector2(0.0f, 0.0f);

            // The reversed set flips U (u becomes 1 - u) and keeps V, the same mirroring HS_Cube
            // uses.
            if (ReverseTex)
            {
                textureUpperLeft = new Vector2(1.0f, 0.0f);
                textureUpperRight = new Vector2(0.0f, 0.0f);
                textureLowerLeft = new Vector2(1.0f, 1.0f);
                textureLowerRight = new Vector2(0.0f, 1.0f);
            }
            else
            {
                textureUpperLeft = new Vector2(0.0f, 0.0f);
                textureUpperRight = new Vector2(1.0f, 0.0f);
                textureLowerLeft = new Vector2(0.0f, 1.0f);
                textureLowerRight = new Vector2(1.0f, 1.0f);
            }

            // Provide a normal for each vertex
            for (int i = 0; i < Vertices.Length; i++)
                Vertices[i].Normal = Normal;

            // Set the position and texture coordinate for each
            // vertex
            Vertices[0].Position = LowerLeft;
            Vertices[0].TextureCoordinate = textureLowerLeft;
            Vertices[1].Position = UpperLeft;
            Vertices[1].TextureCoordinate = textureUpperLeft;
            Vertices[2].Position = LowerRight;
            Vertices[2].TextureCoordinate = textureLowerRight;
            Vertices[3].Position = UpperRight;
            Vertices[3].TextureCoordinate = textureUpperRight;

            
            // Set the index buffer for each vertex, using
            // clockwise winding
            Indexes[0] = 0;
            Indexes[1] = 1;
            Indexes[2] = 2;
            Indexes[3] = 2;
            Indexes[4] = 1;
            Indexes[5] = 3;
        }
    }
}
