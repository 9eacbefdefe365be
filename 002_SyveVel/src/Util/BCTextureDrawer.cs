/*
 * Draws textured quads directly in clip space through a dynamic effect built from a color tint and
 * a texture sampler. Each draw points one shared TextureGiver at the texture, puts a
 * scale-and-translate matrix in global matrix slot 0 and identity in slots 1 and 2, then feeds the
 * effect. drawTexture stands alone, running every pass and restoring the three matrices. For many
 * quads, call begin, then drawTextureNested for each quad, then end.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SyveVel.Effects;
using SyveVel.Util.RenderStates;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Effects.Composer;
using SyveVel.Environment;
using SyveVel.Environment.Texture;
using SyveVel.Util.GlobalInfo;

namespace SyveVel.Util
{
    public class BCTextureDrawer
    {
        /// <summary>
        /// Returns the same texture strategy for any parameter name; only its texture field changes
        /// between draws.
        /// </summary>
        private class TextureGiver : BCParameterHolder
        {
            public BCMemoryTextureStrategy texture;
            public TextureGiver(Texture2D texture)
            {
                this.texture = new BCMemoryTextureStrategy(texture);
            }
            public object getFeedParameter(string name)
            {
                return texture;
            }
        }

        private TextureGiver textureGiver;
        private BCNoCullRenderStrategy noCull = new BCNoCullRenderStrategy();

        private BCDynamicEffect drawTextureEffect;
        private GraphicsDevice device;
        private Matrix orthographicProjection;

        /// <summary>
        /// Tint fed to the effect; starts white and changes through setColorBase.
        /// </summary>
        private BCColorSet colorSet;

        private Matrix worldBackup, viewBackup, projectionBackup;

        /// <summary>
        /// Vertex layout: a Vector4 position at byte 0, then a texture coordinate at byte 16, right
        /// after the 16-byte position.
        /// </summary>
        private struct PosTexture
        {
            private static VertexDeclaration declaration;
            public Vector4 position;
            public Vector2 textCoord;

            public PosTexture(Vector4 position, Vector2 textCoord)
            {
                this.position = position;
                this.textCoord = textCoord;
            }
            public static VertexDeclaration getDeclaration(GraphicsDevice device)
            {
                // Created on first use with the device given then, and reused by every later call.
                if (declaration == null)
                {
                    declaration = new VertexDeclaration(device,
                        new VertexElement[] {
                            new VertexElement( 0, 0, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.Position, 0 ),
                            new VertexElement( 0, 16, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0 )
                        });
                }
                return declaration;
            }
        }

        private PosTexture[] positions = new PosTexture[4];
        /// <summary>
        /// Two triangles, 0-1-2 and 0-2-3, cover the quad.
        /// </summary>
        private int[] indices = new int[] { 0, 1, 2, 0, 2, 3 };
        
        public BCTextureDrawer(GraphicsDevice device, BCSampler sampler)
        {
            this.device = device;

            colorSet = new BCColorSet(Color.White);

            BCTextureFeeder feed = new BCTextureFeeder();
            feed.addSampler("tex", sampler);

            drawTextureEffect = new BCDynamicEffect(device, colorSet.getFunction("Shader.ColorSet"), feed.getFunction("Shader.Texture.Texture"));
            drawTextureEffect.addFeeder(colorSet);
            drawTextureEffect.addFeeder(feed);

            orthographicProjection = Matrix.CreateOrthographic(2, 2, 0, 1);

            textureGiver = new TextureGiver(null);

            // Corners go top-left, top-right, bottom-right, bottom-left in the -1..1 square, with
            // texture coordinate (0,0) at the top-left.
            positions[0].position = new Vector4(-1, 1, 0, 1);
            positions[0].textCoord = new Vector2(0, 0);
            positions[1].position = new Vector4(1, 1, 0, 1);
            positions[1].textCoord = new Vector2(1, 0);
            positions[2].position = new Vector4(1, -1, 0, 1);
            positions[2].textCoord = new Vector2(1, 1);
            positions[3].position = new Vector4(-1, -1, 0, 1);
            positions[3].textCoord = new Vector2(0, 1);
        }

        public void setColorBase(Color color)
        {
            colorSet.baseColor = color.ToVector4();
        }

        public void drawTexture(Texture2D texture, Vector2 start, Vector2 size)
        {
            textureGiver.texture.texture = texture;

            Matrix world = BCGlobalInfo.instance.getMatrix(0);
            Matrix view = BCGlobalInfo.instance.getMatrix(1);
            Matrix projection = BCGlobalInfo.instance.getMatrix(2);

            // The quad spans -1..1, so size is its half-extent and start its center. With size
            // (0.5,0.5) and start (0.5,0.5), x and y map to 0..1, the upper-right quarter of the
            // screen.
            BCGlobalInfo.instance.setMatrix(0, Matrix.CreateScale(size.X, size.Y, 1) * Matrix.CreateTranslation(start.X, start.Y, 0));
            BCGlobalInfo.instance.setMatrix(1, Matrix.Identity);
            BCGlobalInfo.instance.setMatrix(2, Matrix.Identity);

            drawTextureEffect.updateFeed(textureGiver);

            drawTextureEffect.getEffect().Begin();

            // Each pass of the current technique draws the quad, with the no-cull strategy pushed
            // around the draw.
            for (int pass = 0; pass < drawTextureEffect.getEffect().CurrentTechnique.Passes.Count; pass++)
            {
                drawTextureEffect.getEffect().CurrentTechnique.Passes[pass].Begin();
                noCull.push(device);

                device.VertexDeclaration = PosTexture.getDeclaration(device);
                device.DrawUserIndexedPrimitives<PosTexture>(PrimitiveType.TriangleList, positions, 0, 4, indices, 0, 2);

                noCull.pop(device);
                drawTextureEffect.getEffect().CurrentTechnique.Passes[pass].End();
            }
            
            drawTextureEffect.getEffect().End();

            // Puts back the matrices read at the start, so later rendering sees the caller's
            // values.
            BCGlobalInfo.instance.setMatrix(0, world);
            BCGlobalInfo.instance.setMatrix(1, view);
            BCGlobalInfo.instance.setMatrix(2, projection);
        }

        /// <summary>
        /// Must be paired with end. Only pass 0 is begun, and each nested draw sets the world
        /// matrix itself.
        /// </summary>
        public void begin()
        {
            worldBackup = BCGlobalInfo.instance.getMatrix(0);
            viewBackup = BCGlobalInfo.instance.getMatrix(1);
            projectionBackup = BCGlobalInfo.instance.getMatrix(2);

            BCGlobalInfo.instance.setMatrix(1, Matrix.Identity);
            BCGlobalInfo.instance.setMatrix(2, Matrix.Identity);

            drawTextureEffect.getEffect().Begin();
            drawTextureEffect.getEffect().CurrentTechnique.Passes[0].Begin();

            noCull.push(device);

            device.VertexDeclaration = PosTexture.getDeclaration(device);
        }

        public void drawTextureNested(Texture2D texture, Vector2 start, Vector2 size)
        {
            textureGiver.texture.texture = texture;

            BCGlobalInfo.instance.setMatrix(0, Matrix.CreateScale(size.X, size.Y, 1) * Matrix.CreateTranslation(start.X, start.Y, 0));

            drawTextureEffect.updateFeed(textureGiver);
            // The pass is already active from begin, so CommitChanges applies the new world matrix
            // and texture before the draw.
            drawTextureEffect.getEffect().CommitChanges();

            device.DrawUserIndexedPrimitives<PosTexture>(PrimitiveType.TriangleList, positions, 0, 4, indices, 0, 2);
        }

        /// <summary>
        /// Undoes begin in reverse order and restores the matrices saved there, including the world
        /// matrix that nested draws overwrote.
        /// </summary>
        public void end()
        {
            noCull.pop(device);
            drawTextureEffect.getEffect().CurrentTechnique.Passes[0].End();
            drawTextureEffect.getEffect().End();

            BCGlobalInfo.instance.setMatrix(0, worldBackup);
            BCGlobalInfo.instance.setMatrix(1, viewBackup);
            BCGlobalInfo.instance.setMatrix(2, projectionBackup);
        }
    }
}
