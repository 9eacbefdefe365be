/*
 * Mesh part visitor that gives every part it visits the same texture name and strategy through the
 * part's replaceTexture method.
 */
using System;
using SyveVel.Environment.Texture;

namespace SyveVel.Environment.Mesh.Visitors
{
    public class BCTextureVisitor : BCMeshPartVisitor
    {
        public string texName;
        public BCTextureStrategy strategy;

        public BCTextureVisitor(string texName, BCTextureStrategy strategy)
        {
            this.texName = texName;
            this.strategy = strategy;
        }

        public void visit(BCMeshPart visited)
        {
            visited.replaceTexture(texName, strategy);
        }
    }
}
