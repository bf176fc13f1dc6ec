/*
 * Builds shapes on the harness's graphics device and reads each vertex buffer back, checking that
 * what was uploaded equals the shape's own ShapeVertices.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyvoNia;
using Xunit;

namespace Duodecad.Tests
{
    public class EngineTests
    {
        static VertexPositionNormalTexture[] Uploaded(VertexBuffer buffer)
        {
            // The array is sized from VertexCount, so GetData reads the whole buffer.
            VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[buffer.VertexCount];
            buffer.GetData(vertices);
            return vertices;
        }

        [Fact]
        public void EachShapeDrawsTheVerticesItWasBuiltWith()
        {
            using (GameHarness game = new GameHarness())
            {
                GraphicsDevice device = game.Game.GraphicsDevice;
                HS_Cube small = new HS_Cube(Vector3.Zero, Vector3.One, device);
                HS_Cube large = new HS_Cube(new Vector3(5, 0, 0), new Vector3(2, 2, 2), device);
                Assert.Equal(small.ShapeVertices, Uploaded(small.ShapeBuffer));
                Assert.Equal(large.ShapeVertices, Uploaded(large.ShapeBuffer));

                // ReverseTex is set after the constructor has run, so both asserts below need the
                // setter to rebuild the vertex array and upload it again.
                HS_Ramp ramp = new HS_Ramp(Vector3.Zero, Vector3.One, 0, device) { ReverseTex = true };
                Assert.Equal(new Vector2(1, 0), ramp.ShapeVertices[0].TextureCoordinate);
                Assert.Equal(ramp.ShapeVertices, Uploaded(ramp.ShapeBuffer));
            }
        }
    }
}
