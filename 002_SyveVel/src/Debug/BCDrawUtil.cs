/*
 * Draws debug geometry in immediate mode: rays, line batches, triangles, collision models, mesh
 * normals, bounding volumes and small 2D marks. All but the bounding drawer share one lazily
 * created effect driven by a color set. Each call writes its color into that feeder, puts its
 * world transform in slot 0 of the global matrix info, pushes the feed, commits, and draws once
 * per pass of the current technique. The effect and color are static and shared by every caller.
 * The helpers that build their own vertex arrays (normals and marks) pass them to drawLineBatch.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SyveVel.Environment;
using SyveVel.Environment.Mesh;
using SyveVel.Effects;
using SyveVel.Common.Vertex;
using SyveVel.Environment.Mesh.Collision;
using SyveVel.Util.GlobalInfo;
using SyveVel.Effects.Basic;
using SyveVel.Effects.Composer;
using SyveVel.Common.Bounding;
namespace SyveVel.Debug
{
    public class BCDrawUtil
    {
        /// <summary>
        /// Feeder whose baseColor each draw call overwrites. init creates it black and registers it
        /// with the effect, so updateFeed passes the color to the shader.
        /// </summary>
        private static BCColorSet colorSet;
        private static BCEffect basicEffect;
        private static BCBasicFeeder basicFeeder;

        /// <summary>
        /// Builds the shared effect from the color set's "Shader.ColorSet" function. Every draw
        /// method except drawBoundings calls this while basicEffect is null, so explicit setup is
        /// optional; calling it again replaces both the effect and the color set.
        /// </summary>
        public static void init(GraphicsDevice device)
        {
            colorSet = new BCColorSet(Color.Black);
            basicEffect = new BCDynamicEffect(device, new BCFunction[] { colorSet.getFunction("Shader.ColorSet") });
            basicEffect.addFeeder(colorSet);
        }

        public static void drawRay(Ray ray, Color color, GraphicsDevice device, float lenght)
        {
            // Uses the identity world matrix, so the ray is drawn in the coordinates it is given.
            drawRay(ray, color, device, lenght, Matrix.Identity);
        }

        public static void drawRay(Ray ray, Color color, GraphicsDevice device, float lenght, Matrix transform)
        {
            if (basicEffect == null)
            {
                init(device);
            }
            device.VertexDeclaration = VertexPos.getDeclaration(device);
            colorSet.baseColor = color.ToVector4();
            // Slot 0 of the global info is set and the feed updated before CommitChanges and
            // Begin, so the shader sees this call's transform and color.
            BCGlobalInfo.instance.setMatrix(0, transform);
            basicEffect.updateFeed(null);
            basicEffect.getEffect().CommitChanges();
            basicEffect.getEffect().Begin();
            foreach (var pass in basicEffect.getEffect().CurrentTechnique.Passes)
            {
                pass.Begin();
                // Draws one line from the ray origin to origin + Direction * lenght. A non-unit
                // direction scales the drawn length: direction length 2 with lenght 5 draws 10
                // units.
                device.DrawUserPrimitives(PrimitiveType.LineList, new Vector3[] { ray.Position, ray.Position + ray.Direction * lenght }, 0, 1);
                pass.End();
            }
            basicEffect.getEffect().End();
        }

        public static void drawLineBatch(Vector3[] lineBatch, Color color, GraphicsDevice device)
        {
            if (basicEffect == null)
            {
                init(device);
            }
            colorSet.baseColor = color.ToVector4();
            device.VertexDeclaration = VertexPos.getDeclaration(device);
            BCGlobalInfo.instance.setMatrix(0, Matrix.Identity);
            basicEffect.updateFeed(null);
            basicEffect.getEffect().CommitChanges();
            basicEffect.getEffect().Begin();
            foreach (var pass in basicEffect.getEffect().CurrentTechnique.Passes)
            {
                pass.Begin();
                // Consecutive point pairs form segments, so the count is Length / 2 and an odd
                // trailing point is ignored; 5 points draw 2 lines.
                device.DrawUserPrimitives(PrimitiveType.LineList, lineBatch, 0, lineBatch.Length / 2);
                pass.End();
            }
            basicEffect.getEffect().End();
        }

        public static void drawTriangle(GraphicsDevice device, Vector3 a, Vector3 b, Vector3 c, Color color)
        {
            if (basicEffect == null)
            {
                init(device);
            }
            colorSet.baseColor = color.ToVector4();
            device.VertexDeclaration = VertexPos.getDeclaration(device);
            BCGlobalInfo.instance.setMatrix(0, Matrix.Identity);
            basicEffect.updateFeed(null);
            basicEffect.getEffect().CommitChanges();
            basicEffect.getEffect().Begin();
            foreach (var pass in basicEffect.getEffect().CurrentTechnique.Passes)
            {
                pass.Begin();
                device.DrawUserPrimitives(PrimitiveType.TriangleList, new Vector3[] { a, b, c }, 0, 1);
                pass.End();
            }
            basicEffect.getEffect().End();
        }

        public static void drawBoundings(BCMesh mesh, GraphicsDevice device, GameTime gameTime)
        {
            // Cull and fill modes are saved here and restored after the loop, so the wireframe,
            // double-sided setting for the bounding volumes does not carry into later drawing.
            // Parts whose bounding is not drawable are skipped.
            CullMode cull = device.RenderState.CullMode;
            FillMode fill = device.RenderState.FillMode;
            device.RenderState.CullMode = CullMode.None;
            device.RenderState.FillMode = FillMode.WireFrame;
            for (int i = 0; i < mesh.getPartCount(); i++)
            {
                BCDrawableBounding drawable = mesh.getPart(i).bounding as BCDrawableBounding;
                if (drawable != null)
                {
                    drawable.Draw(gameTime);
                }
            }
            device.RenderState.CullMode = cull;
            device.RenderState.FillMode = fill;
        }

        public static void drawCollisionModel(GraphicsDevice device, Matrix transform, Color color, BCCollisionModel model)
        {
            foreach (BCCollisionModelPart part in model.parts)
            {
                drawCollisionModelPart(device, transform, part.getPositions(), part.indices, color);
            }
        }

        public static void drawCollisionModelPart(GraphicsDevice device, Matrix transform, Vector3[] vertices, int[] indices, Color color)
        {
            if (basicEffect == null)
            {
                init(device);
            }
            colorSet.baseColor = color.ToVector4();
            device.VertexDeclaration = VertexPos.getDeclaration(device);
            BCGlobalInfo.instance.setMatrix(0, transform);
            basicEffect.updateFeed(null);
            basicEffect.getEffect().CommitChanges();
            basicEffect.getEffect().Begin();
            foreach (var pass in basicEffect.getEffect().CurrentTechnique.Passes)
            {
                pass.Begin();
                // Indices are read as a triangle list, so the primitive count is indices.Length /
                // 3, and the vertex range covers the whole array.
                device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Length, indices, 0, indices.Length / 3);
                pass.End();
            }
            basicEffect.getEffect().End();
        }

        public static void drawNormals(GraphicsDevice device, Color color, float length, BCMesh mesh, Matrix transform)
        {
            // Counts vertices across all parts first, so the line array holds exactly two points
            // per vertex.
            int vertexCount = 0;
            for (int i = 0; i < mesh.getPartCount(); i++)
            {
                BCMeshPart part = mesh.getPart(i);
                vertexCount += part.vertices.getSize();
            }
            Vector3[] lineBatch = new Vector3[vertexCount * 2];
            int count = 0;
            for (int i = 0; i < mesh.getPartCount(); i++)
            {
                BCMeshPart part = mesh.getPart(i);
                for (int j = 0; j < part.vertices.getSize(); j++)
                {
                    float[] pos = part.vertices.getVertexComponent(j, BCVertexUsage.POSITION);
                    float[] normal = part.vertices.getVertexComponent(j, BCVertexUsage.NORMAL);
                    // The start point is the position moved by transform. The end point adds the
                    // stored normal, normalized and scaled to length but not transformed.
                    lineBatch[count] = Vector3.Transform(new Vector3(pos[0], pos[1], pos[2]), transform);
                    count++;
                    lineBatch[count] = new Vector3(normal[0], normal[1], normal[2]);
                    lineBatch[count].Normalize();
                    lineBatch[count] *= length;
                    lineBatch[count] += lineBatch[count - 1];
                    count++;
                }
            }
            drawLineBatch(lineBatch, color, device);
        }

        public static void drawNormals(GraphicsDevice device, Color color, float length, BCMeshPart part, Matrix transform)
        {
            int vertexCount = part.vertices.getSize();
            Vector3[] lineBatch = new Vector3[vertexCount * 2];
            int count = 0;
            for (int j = 0; j < part.vertices.getSize(); j++)
            {
                float[] pos = part.vertices.getVertexComponent(j, BCVertexUsage.POSITION);
                float[] normal = part.vertices.getVertexComponent(j, BCVertexUsage.NORMAL);
                lineBatch[count] = Vector3.Transform(new Vector3(pos[0], pos[1], pos[2]), transform);
                count++;
                lineBatch[count] = new Vector3(normal[0], normal[1], normal[2]);
                // Unlike the whole-mesh overload, this one does not normalize, so the drawn line
                // is the stored normal's length times length.
                lineBatch[count] *= length;
                lineBatch[count] += lineBatch[count - 1];
                count++;
            }
            drawLineBatch(lineBatch, color, device);
        }
        /// <summary>
        /// Four corners forming the two diagonals of a 2 by 2 square in the XZ plane, drawn as an X
        /// centered on the origin.
        /// </summary>
        private static Vector3[] batchReference = new Vector3[] 
        { new Vector3(1, 0, 1)
        , new Vector3(-1, 0, -1)
        , new Vector3(-1, 0, 1)
        , new Vector3(1, 0, -1)
        };
        /// <summary>
        /// Scratch buffer reused by draw2DMark; every call overwrites it.
        /// </summary>
        private static Vector3[] batch = new Vector3[4];
        public static void draw2DMark(GraphicsDevice device, Vector2 offset, Color color)
        {
            Vector3 newOffset = Vector3.Zero;
            // The 2D offset maps X to X and Y to Z, so a mark at (3, 4) spans X 2..4 and Z 3..5 at
            // height 0.
            newOffset.X = offset.X; 
            newOffset.Z = offset.Y;
            for (int i = 0; i < batch.Length; i++)
            {
                batch[i] = batchReference[i] + newOffset;
            }
            drawLineBatch(batch, color, device);
        }
    }
}
