/*
 * Pushes one scene part's texture coordinates into the instanced texture feeder of its model's
 * first LOD. Each update copies elements 0 to 3 of the part's "texture.components" array into a
 * reused Vector4, adds it to the feeder and returns false. reset clears the feeder, and the type
 * tag is "instanced".
 */
using System;
using Microsoft.Xna.Framework;
using Insulin.Scene.Object;
using Insulin.Scene.Conditions.Model;
using SyveVel.Environment.Texture;
using SyveVel.Environment.Animation;
using SyveVel.Script;
using SyveVel;
using SyveVel.Environment.Mesh;
using SyveVel.Environment.Texture.Feeder;

namespace Insulin.Scene.Conditions.FeederUpdaters
{
    public class INInstancedTextureFeature<D> : INFeederUpdater<D>
    {
        private BCInstancedTextureFeeder instancedFeeder;
        private Vector4 buffer;
        private float[] textureComponents;

        /// <summary>
        /// Uses the "InstancedTexture" feeder of LOD 0 only. The components array is kept by
        /// reference, so changes to it show on the next update.
        /// </summary>
        public INInstancedTextureFeature(INScenePart<D> part, INModelPart<D> modelPart)
        {
            instancedFeeder = (BCInstancedTextureFeeder)modelPart.getLOD(0).getFeeder("InstancedTexture");
            textureComponents = (float[])part.getFeature("texture.components");
        }

        public bool update(GameTime time, INScenePart<D> part)
        {
            // The array needs at least four elements; for components {0, 0.5, 0.25, 1} the feeder
            // receives the coordinate (0, 0.5, 0.25, 1).
            buffer.X = textureComponents[0];
            buffer.Y = textureComponents[1];
            buffer.Z = textureComponents[2];
            buffer.W = textureComponents[3];

            instancedFeeder.addCoordinate(buffer);

            return false;
        }

        public String getType()
        {
            return "instanced";
        }

        public void reset()
        {
            instancedFeeder.reset();
        }
    }
}
