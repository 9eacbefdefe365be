/*
 * Reads a material's four colors, each stored as a Vector4, then a specular range, an effect
 * descriptor string and an array of feeder parameter strings, all in that fixed order.
 */
using Microsoft.Xna.Framework.Content;

namespace SyveVel.Environment.Mesh.Content
{
    public class BCMaterialBaseReader : ContentTypeReader<BCMaterialBase>
    {
        protected override BCMaterialBase Read(ContentReader input, BCMaterialBase existingInstance)
        {
            BCMaterialBase returned = new BCMaterialBase();

            returned.amb = new Microsoft.Xna.Framework.Graphics.Color(input.ReadVector4());
            returned.diff = new Microsoft.Xna.Framework.Graphics.Color(input.ReadVector4());
            returned.spec = new Microsoft.Xna.Framework.Graphics.Color(input.ReadVector4());
            returned.emit = new Microsoft.Xna.Framework.Graphics.Color(input.ReadVector4());
            // Stored as a double in the stream and narrowed to float here.
            returned.specRange = (float)input.ReadDouble();
            returned.effectDescriptor = input.ReadString();
            // readMesh pairs entry j of this array with function j built from effectDescriptor.
            returned.feedersParameters = input.ReadObject<string[]>();            
            
            return returned;
        }
    }
}
