/*
 * Reads a named transform as a pair, with the string name in a and the matrix in b, read in that
 * order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util;
using SyveVel.Common.Vertex;
using SyveVel.Common.Vertex.Content;
using SyveVel.Common.Index;
using SyveVel.Common.Bounding.Cube;
using SyveVel.Environment.Animation;
using SyveVel.Environment.Texture;
using SyveVel.Effects.Composer;
using SyveVel.Effects;
using SyveVel.Environment.Mesh.Visitors;

namespace SyveVel.Util.Transform.Content
{
    public class BCTransformReader:ContentTypeReader<BCPair<string,Matrix>>
    {
        protected override BCPair<string,Matrix> Read(ContentReader input, BCPair<string,Matrix> existingInstance)
        {
            // A new pair is built on every call; the existing instance argument is not reused.
            BCPair<string,Matrix> value = new BCPair<string,Matrix>();
            value.a = input.ReadString();                        
            value.b  = input.ReadMatrix();
            return value;
        }        
    }
}
