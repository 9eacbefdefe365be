/*
 * Turns a script's "texture-map-file" and "texture-scale" into one texture visitor named "tex",
 * loading the texture through the engine's content manager.
 */
using SyveVel.Environment.Mesh.Visitors;
using SyveVel.Environment.Texture;
using SyveVel.Script;
using System.Collections.Generic;

namespace Insulin.Scene.Conditions.Model.Mesh.VisitorBuilders
{
    public class INTextureVisitorBuilder : INVisitorBuilder
    {

        private BCPropertyScript script;

        public INTextureVisitorBuilder(BCPropertyScript script)
        {
            this.script = script;
        }

        public List<BCMeshPartVisitor> getVisitors()
        {
            List<BCMeshPartVisitor> result = new List<BCMeshPartVisitor>();

            // A new strategy is built on every getVisitors call, so each returned list holds its
            // own visitor.
            BCMemoryTextureStrategy textureLoader = new BCMemoryTextureStrategy(INEngine.instance.content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(script.getString("texture-map-file")));
            textureLoader.setScale(script.getVector2("texture-scale"));
            result.Add(new BCTextureVisitor("tex", textureLoader));

            return result;
        }
    }
}
