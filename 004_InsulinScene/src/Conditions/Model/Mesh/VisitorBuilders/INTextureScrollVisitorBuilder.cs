/*
 * Builds the mesh-part visitors that bind two textures. "tex" gets the asset named by
 * "texture-file" and "tex1" the one named by "texture-1-file", each loaded through the engine's
 * content manager into a memory texture strategy. Every call builds a new list and loads both
 * again.
 */
using System.Collections.Generic;

using SyveVel.Environment.Mesh.Visitors;
using SyveVel.Environment.Texture;
using SyveVel.Script;

using Insulin;

namespace Insulin.Scene.Conditions.Model.Mesh.VisitorBuilders
{
    public class INTextureScrollVisitorBuilder : INVisitorBuilder
    {
        private BCPropertyScript script;

        public INTextureScrollVisitorBuilder(BCPropertyScript script)
        {
            this.script = script;
        }

        public List<BCMeshPartVisitor> getVisitors()
        {
            List<BCMeshPartVisitor> visitors = new List<BCMeshPartVisitor>();
            visitors.Add(new BCTextureVisitor("tex", new BCMemoryTextureStrategy(INEngine.instance.content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(script.getString("texture-file")))));
            visitors.Add(new BCTextureVisitor("tex1", new BCMemoryTextureStrategy(INEngine.instance.content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(script.getString("texture-1-file")))));
            return visitors;
        }
    }
}
