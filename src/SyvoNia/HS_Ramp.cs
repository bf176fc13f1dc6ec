/*
 * BuildShape places the four front corners (Z = -1) two ShapeSize.Y units higher than a cube would
 * and then raises them further by HeightOffset, while the back corners stay where a cube puts
 * them, so the top and bottom faces tilt from front to back. The constructor stores the size,
 * position and offset, builds the vertices and uploads them. Setting ReverseTex later rebuilds
 * from the same stored values and uploads into the existing buffer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyvoNia
{
    /// <summary>
    /// A box whose front face is raised to make a slope. It uses the same 36-vertex, 12-triangle
    /// layout as HS_Cube and, like it, owns its own vertex buffer.
    /// </summary>
    public class HS_Ramp
    {
        public Vector3 ShapeSize;
        public Vector3 ShapePosition;
        public VertexPositionNormalTexture[] ShapeVertices = null;
        public int ShapeTriangles;
        public VertexBuffer ShapeBuffer;
        /// <summary>
        /// Added to the Y of the front corners only, after scaling, so it is in world units rather
        /// than multiples of ShapeSize.Y.
        /// </summary>
        float HeightOffset;
        bool ReverseTexture = false;
        /// <summary>
        /// Mirrors the texture; setting it rebuilds the vertices and uploads them again.
        /// </summary>
        public bool ReverseTex
        {
            get { return ReverseTexture; }
            set { ReverseTexture = value; BuildShape(); ShapeBuffer.SetData(ShapeVertices); }
        }
        
        public HS_Ramp(Vector3 position, Vector3 size, float RampHeightOffset, GraphicsDevice GfxDev)
        {
            ShapeSize = size;
            ShapePosition = position;
            HeightOffset = RampHeightOffset;
            BuildShape();
            
            // Like each cube, each ramp creates its own buffer, so ramps never overwrite each
            // other's vertices.
            ShapeBuffer = new VertexBuffer(GfxDev, typeof(VertexPositionNormalTexture), ShapeVertices.Length, BufferUsage.None);
            ShapeBuffer.SetData(ShapeVertices);
        }

        private void BuildShape()
        {
            // The array is reallocated on each build, and the constructor sizes the vertex buffer
            // from its length, so the count here must stay at 36 for later ReverseTex uploads to
            // fit.
            ShapeTriangles = 12;
            ShapeVertices = new VertexPositionNormalTexture[36];

            #region Vertice Positions
            // Example: position (0,0,0), size (1,1,1) and offset 0.5 give front corners at Y 3.5
            // (NWF, NEF) and 1.5 (SWF, SEF) and back corners at Y 1 (NWB, NEB) and -1 (SWB, SEB),
            // so the top face rises from 1 at the back to 3.5 at the front.
            Vector3 NWF = ShapePosition + new Vector3(-1, 3, -1) * ShapeSize;
            Vector3 SWF = ShapePosition + new Vector3(-1, 1, -1) * ShapeSize;
            Vector3 NEF = ShapePosition + new Vector3(1, 3, -1) * ShapeSize;
            Vector3 SEF = ShapePosition + new Vector3(1, 1, -1) * ShapeSize;

            Vector3 NWB = ShapePosition + new Vector3(-1, 1, 1) * ShapeSize;
            Vector3 NEB = ShapePosition + new Vector3(1, 1, 1) * ShapeSize;
            Vector3 SWB = ShapePosition + new Vector3(-1, -1, 1) * ShapeSize;
            Vector3 SEB = ShapePosition + new Vector3(1, -1, 1) * ShapeSize;

            // Only the front corners move, so the front face keeps a height of 2 times ShapeSize.Y
            // while the left and right faces become four-sided slanted shapes joining front and
            // back edges at different heights.
            NWF.Y = NWF.Y + HeightOffset;
            SWF.Y = SWF.Y + HeightOffset;
            NEF.Y = NEF.Y + HeightOffset;
            SEF.Y = SEF.Y + HeightOffset;
            #endregion

            // Normals match HS_Cube's: axis directions scaled component-wise by ShapeSize, one per
            // face regardless of the slope.
            Vector3 FNormal = new Vector3(0, 0, 1) * ShapeSize;
            Vector3 BNormal = new Vector3(0, 0, -1) * ShapeSize;
            Vector3 UNormal = new Vector3(0, 1, 0) * ShapeSize;
            Vector3 DNormal = new Vector3(0, -1, 0) * ShapeSize;
            Vector3 LNormal = new Vector3(-1, 0, 0) * ShapeSize;
            Vector3 RNormal = new Vector3(1, 0, 0) * ShapeSize;

            Vector2 NWtc, SWtc, NEtc, SEtc;

            // This is the same U-flipping choice as in HS_Cube; the triangle list below matches
            // HS_Cube's vertex by vertex, so only the corner positions differ between the two
            // shapes.
            if (ReverseTex)
            {
                NWtc = new Vector2(1, 0);
                SWtc = new Vector2(0, 0);
                NEtc = new Vector2(1, 1);
                SEtc = new Vector2(0, 1);
            }
            else
            {
                NWtc = new Vector2(0, 0);
                SWtc = new Vector2(1, 0);
                NEtc = new Vector2(0, 1);
                SEtc = new Vector2(1, 1);
            }

            #region Vertice Triangle creation
            // The faces run front, back, top, bottom, left, right, with six vertices each; any
            // change here must keep all 36 entries filled, since the buffer length was taken from
            // this array.
            ShapeVertices[0] = new VertexPositionNormalTexture(NWF, FNormal, NWtc);
            ShapeVertices[1] = new VertexPositionNormalTexture(SWF, FNormal, NEtc);
            ShapeVertices[2] = new VertexPositionNormalTexture(NEF, FNormal, SWtc);

            ShapeVertices[3] = new VertexPositionNormalTexture(SWF, FNormal, NEtc);
            ShapeVertices[4] = new VertexPositionNormalTexture(SEF, FNormal, SEtc);
            ShapeVertices[5] = new VertexPositionNormalTexture(NEF, FNormal, SWtc);

            ShapeVertices[6] = new VertexPositionNormalTexture(NWB, BNormal, SWtc);
            ShapeVertices[7] = new VertexPositionNormalTexture(NEB, BNormal, NWtc);
            ShapeVertices[8] = new VertexPositionNormalTexture(SWB, BNormal, SEtc);

            ShapeVertices[9] = new VertexPositionNormalTexture(SWB, BNormal, SEtc);
            ShapeVertices[10] = new VertexPositionNormalTexture(NEB, BNormal, NWtc);
            ShapeVertices[11] = new VertexPositionNormalTexture(SEB, BNormal, NEtc);

            ShapeVertices[12] = new VertexPositionNormalTexture(NWF, UNormal, NEtc);
            ShapeVertices[13] = new VertexPositionNormalTexture(NEB, UNormal, SWtc);
            ShapeVertices[14] = new VertexPositionNormalTexture(NWB, UNormal, NWtc);

            ShapeVertices[15] = new VertexPositionNormalTexture(NWF, UNormal, NEtc);
            ShapeVertices[16] = new VertexPositionNormalTexture(NEF, UNormal, SEtc);
            ShapeVertices[17] = new VertexPositionNormalTexture(NEB, UNormal, SWtc);

            ShapeVertices[18] = new VertexPositionNormalTexture(SWF, DNormal, NWtc);
            ShapeVertices[19] = new VertexPositionNormalTexture(SWB, DNormal, NEtc);
            ShapeVertices[20] = new VertexPositionNormalTexture(SEB, DNormal, SEtc);

            ShapeVertices[21] = new VertexPositionNormalTexture(SWF, DNormal, NWtc);
            ShapeVertices[22] = new VertexPositionNormalTexture(SEB, DNormal, SEtc);
            ShapeVertices[23] = new VertexPositionNormalTexture(SEF, DNormal, SWtc);

            ShapeVertices[24] = new VertexPositionNormalTexture(NWF, LNormal, SWtc);
            ShapeVertices[25] = new VertexPositionNormalTexture(SWB, LNormal, NEtc);
            ShapeVertices[26] = new VertexPositionNormalTexture(SWF, LNormal, SEtc);

            ShapeVertices[27] = new VertexPositionNormalTexture(NWB, LNormal, NWtc);
            ShapeVertices[28] = new VertexPositionNormalTexture(SWB, LNormal, NEtc);
            ShapeVertices[29] = new VertexPositionNormalTexture(NWF, LNormal, SWtc);

            ShapeVertices[30] = new VertexPositionNormalTexture(NEF, RNormal, NWtc);
            ShapeVertices[31] = new VertexPositionNormalTexture(SEF, RNormal, NEtc);
            ShapeVertices[32] = new VertexPositionNormalTexture(SEB, RNormal, SEtc);

            ShapeVertices[33] = new VertexPositionNormalTexture(NEB, RNormal, SWtc);
            ShapeVertices[34] = new VertexPositionNormalTexture(NEF, RNormal, NWtc);
            ShapeVertices[35] = new VertexPositionNormalTexture(SEB, RNormal, SEtc);
            #endregion
        }
    }
}
