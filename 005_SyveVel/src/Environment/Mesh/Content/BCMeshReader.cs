/*
 * Loads meshes in two stages. Read deserialises a mesh: an instance count and overall box, then
 * each part with optional vertex and index containers, its material, properties and GPU buffers,
 * and finally an optional skeleton. readMesh loads through the content manager, which runs Read,
 * then sets the device, resolves part boundings, loads each part's listed textures and builds a
 * dynamic effect fed by the material's parameters.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util;
using SyveVel.Common;
using SyveVel.Common.Bounding;
using SyveVel.Common.Vertex;
using SyveVel.Common.Vertex.Content;
using SyveVel.Common.Index;
using SyveVel.Common.Bounding.Cube;
using SyveVel.Environment.Animation;
using SyveVel.Environment.Texture;
using SyveVel.Effects.Composer;
using SyveVel.Effects;
using SyveVel.Environment.Mesh.Visitors;

namespace SyveVel.Environment.Mesh.Content
{
    public class BCMeshReader : ContentTypeReader<BCMesh>
    {
        protected override BCMesh Read(ContentReader input, BCMesh dummy)
        {
            BCMesh mesh = new BCMesh();
            mesh.transform = Matrix.Identity;

            int instances = input.ReadInt32();
            Vector3 min = input.ReadVector3();
            Vector3 max = input.ReadVector3();
            // The call passes max before min, the reverse of the order in which they were read.
            mesh.bounding = new BCCubeBounding(max, min, mesh);

            int partCount = input.ReadInt32();
            for (int i = 0; i < partCount; i++)
            {
                min = input.ReadVector3();
                max = input.ReadVector3();

                // When false, both containers stay null and no bytes are consumed for them; the
                // GPU buffers below are read in either case.
                bool hasVertexData = input.ReadBoolean();

                BCVertexContainer vertices = null;
                if (hasVertexData)
                    vertices = BCVertexContainerReader.Read(input);

                BCIndexContainer indices = null;
                if(hasVertexData)
                    indices =  input.ReadObject<BCIndexContainer>();


                BCMaterialBase material = input.ReadObject<BCMaterialBase>();

                BCMeshPart part = null;
                // An instance count above 1 selects the instanced part type; 0 or 1 gives a plain
                // part.
                if(instances > 1)
                    part = new BCInstancedMeshPart(mesh, vertices, indices, instances);
                else
                    part = new BCMeshPart(mesh, vertices, indices);

                part.material = material;
                part.bounding = new BCCubeBounding(max, min, part);
                part.texturesDescription = input.ReadString();
                part.localTransform = input.ReadMatrix();
                part.partCenter = input.ReadVector3();

                int parameterCount = input.ReadInt32();

                for (int pi = 0; pi < parameterCount; pi++)
                {
                    // Each property is a key=value string; for a=b=c only a and b are used, and a
                    // string without '=' makes index 1 out of range.
                    string[] keyValuePair = input.ReadString().Split('=');
                    part.setProperty(keyValuePair[0], keyValuePair[1]);
                }

                VertexDeclaration vdec = input.ReadObject<VertexDeclaration>();
                int vertexNumber = input.ReadInt32();
                int vertexSize = input.ReadInt32();
                VertexBuffer vertexBuffer = input.ReadObject<VertexBuffer>();
                part.replaceVertices(vertexBuffer, vdec, vertexNumber, vertexSize);

                int indexNumber = input.ReadInt32();
                IndexBuffer indexBuffer = input.ReadObject<IndexBuffer>();
                part.replaceIndices(indexBuffer, indexNumber);

                mesh.addPart(part);
            }

            bool hasSkeleton = input.ReadBoolean();

            if (hasSkeleton)
            {
                mesh.skeleton = input.ReadObject<BCSkeletonBase>();
            }

            return mesh;
        }

        /// <summary>
        /// Goes through the content manager, so the Read override above runs first; the rest of
        /// this method needs a live device and content manager.
        /// </summary>
        public static BCMesh readMesh(string fileName, BCBoundingResolver boundingResolver, GraphicsDevice device, ContentManager content)
        {
            BCMesh mesh = content.Load<BCMesh>(fileName);
            BCDeviceSetterVisitor deviceSetterVisitor = new BCDeviceSetterVisitor(device);

            mesh.visit(deviceSetterVisitor);

            // For "Models/tree" the folder is "Models"; a name with no '/' gives -1 from
            // LastIndexOf and Substring throws.
            string folder = fileName.Substring(0, fileName.LastIndexOf('/'));
            for (int i = 0; i < mesh.getPartCount(); i++)
            {
                BCMeshPart part = mesh.getPart(i);
                if (boundingResolver != null)
                    boundingResolver.resolve(mesh.getPart(i), BCMathUtil.EPSILON);

                string texturesDescription = part.texturesDescription;
                // Entries are comma-separated; for an entry such as (slot:bark.png) the first and
                // last characters are stripped, "slot" becomes the texture key on the part, and
                // "bark", cut at the last dot, is loaded from the mesh folder.
                string[] texturesArray = texturesDescription.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string str1 in texturesArray)
                {
                    string aux = str1.Substring(1, str1.Length - 2);
                    string[] textureAux = aux.Split(':');
                    string textureName = textureAux[1].Substring(0, textureAux[1].LastIndexOf('.'));
                    int index = mesh.textures.addTexture(folder, textureName, content);
                    BCPooledTextureStrategy strategy = new BCPooledTextureStrategy(index, mesh.textures);
                    part.addTexture(textureAux[0], strategy);
                }

                {
                    BCFunction[] functions = BCFunction.getFunctionsFromDescriptor(part.material.effectDescriptor);
                    part.effect = new BCDynamicEffect(device, functions);

                    for (int j = 0; j < functions.Length; j++)
                    {
                        // Function j takes the material's parameter string j, so the material must
                        // carry at least as many parameter strings as the descriptor yields
                        // functions.
                        functions[j].asociatedFeeder.procaessFeedParameters(part.material.feedersParameters[j]);                        
                        part.effect.addFeeder(functions[j].asociatedFeeder);
                    }
                }
            }
            return mesh;
        }
    }
}
