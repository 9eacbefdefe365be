using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SyveVel.Util;
using SyveVel.Common.Vertex;
using SyveVel.Common.Bounding;
using SyveVel.Common.Index;
using SyveVel.Environment.Animation;
using SyveVel.Effects;
using SyveVel.Util.GlobalInfo;
using SyveVel.Environment.Texture;

namespace SyveVel.Environment.Mesh
{
    /// <summary>
    /// Represents a part of a mesh that have vertices of the same type and containes matrices
    /// for a single material.
    /// </summary>
    public class BCMeshPart : BCMeshPartBase, BCParameterHolder
    {
        /// <summary>
        /// List of properties.
        /// </summary>
        private Dictionary<String, String> properties = new Dictionary<String, String>();

        /// <summary>
        /// An array for the temporal final animation transforms..
        /// </summary>
        private Matrix[] finalTransforms = new Matrix[BCAnimationController.SUPPORTED_MATRIXES];
        /// <summary>
        /// An array for the bone poses in the texture.
        /// </summary>
        private Vector2[] posesArray = new Vector2[BCAnimationController.SUPPORTED_POSES];
        /// <summary>
        /// Represents the end pose. -1,-1 flags the end of the pose array.
        /// </summary>
        private Vector2 endPose = new Vector2(-1, -1);

        /// <summary>
        /// Defines the vertex buffer that handles the vertices.
        /// </summary>
        protected VertexBuffer vertexBuffer;
        /// <summary>
        /// Defines the vertex declaration data.
        /// </summary>
        protected VertexDeclaration declaration;
        /// <summary>
        /// Defines the vertex size in bytes.
        /// </summary>
        protected int vertexSizeInBytes;
        /// <summary>
        /// Defines the number of vertices contained in this part.
        /// </summary>
        protected int vertexCount;
        /// <summary>
        /// Defines the number of faces in this part.
        /// </summary>
        protected int faceCount;
        /// <summary>
        /// Defines the index stream of this part.
        /// </summary>
        protected IndexBuffer indexBuffer;
        /// <summary>
        /// Defines the device that owns this part.
        /// </summary>
        protected GraphicsDevice device;
        /// <summary>
        /// Defines a effect to use instead of the parent's.
        /// </summary>
        public BCEffect effect;

        /// <summary>
        /// The textures used in this part.
        /// </summary>
        public Dictionary<String, BCTextureStrategy> strategies = new Dictionary<string, BCTextureStrategy>();

        /// <summary>
        /// Defines the physical description of the textures in this mesh.
        /// </summary>
        public String texturesDescription;

        #region BCMesh Implementation

        /// <summary>
        /// Defines if the bounding has been prepared.
        /// </summary>
        private bool boundPrepared = false;

        public BCMeshPart(BCMesh parent, BCVertexContainer container, BCIndexContainer indices) : base(parent, container, indices)
        {
            if (container != null)
            {
                // The device is not set in this constructor, so no GPU buffers are created here;
                // only the counts are recorded.
                this.vertexCount = container.getSize();
            }

            if (indices != null)
            {
                //three indices per face
                this.faceCount = indices.Length / 3;
            }
        }

        /// <summary>
        /// Gets the properties of this part.
        /// </summary>
        /// <returns>The properties</returns>
        public string[][] getProperties()
        {
            //I cant use properties.ToArray() because I need to change the order
            string[][] array = new string[properties.Count][];
            // Entries follow the dictionary's enumeration order, and each one is a two-element
            // array of key and value.
            int count = 0;
            foreach (String key in properties.Keys)
            {
                array[count] = new string[]{key,getProperty(key)};
                count++;
            }
            return array;
        }

        /// <summary>
        /// Sets a property
        /// </summary>
        /// <param name="name">The name of the property to fill</param>
        /// <param name="value">The value of the property.</param>
        public void setProperty(String name, String value)
        {
            // Removing and then adding makes setProperty an overwrite, where Add alone would throw
            // on a duplicate key.
            if (properties.ContainsKey(name))
            {
                properties.Remove(name);
            }
            properties.Add(name, value);
        }

        /// <summary>
        /// gets the specified property.
        /// </summary>
        /// <param name="name">The name of the property.</param>
        /// <returns>The property</returns>
        public String getProperty(String name)
        {
            if (properties.ContainsKey(name))
            {
                // Returns null for unknown names instead of throwing.
                return BCGeneralUtil.getValues(properties, name);
            }
            return null;
        }

        /// <summary>
        /// Sets the device. Use it only if you know what you are doing.
        /// </summary>
        /// <param name="device">New device</param>
		public void setDevice(GraphicsDevice device) 
		{
			// This does not rebuild the buffers; use resetDevice for that.
			this.device = device;
		}

        /// <summary>
        /// Resets this part's device. This method should be called only when the device has changed 
        /// or has been disposed.
        /// </summary>
        /// <param name="device">Active device</param>
		public void resetDevice(GraphicsDevice device)
		{
            // The device must be assigned first, because replaceVertices and replaceIndices create
            // the buffers only when a device is present.
            this.device = device;
            if (vertices != null)
                replaceVertices(vertices);
            if (indices != null)
                replaceIndices(indices);
        }

        /// <summary>
        /// Creates a new mesh part with the specified vertices, vertex declaration and faces.
        /// </summary>
        /// <param name="device">The graphic device that owns this part.</param>
        /// <param name="container">The vertex container</param>
        /// <param name="indices">The indices defining the faces.</param>
        public BCMeshPart(GraphicsDevice device, BCMesh parent, BCVertexContainer container, BCIndexContainer indices)
            : base (parent, container, indices)
		{
			this.device = device;
            // This constructor sets the device but never builds buffers, so Draw needs a later
            // replace or resetDevice call.
            this.parent = parent;
		}

        /// <summary>
        /// Adds a texture to this part.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="strategy">The strategy to handle the texture.</param>
        public void addTexture(String name, BCTextureStrategy strategy)
        {
            replaceTexture(name, strategy);
        }

        /// <summary>
        /// Replaces a previously defined texture.
        /// </summary>
        /// <param name="name">The texture to replace.</param>
        /// <param name="strategy">The strategy.</param>
        public void replaceTexture(String name, BCTextureStrategy strategy)
        {
            // Keys are stored with a "tex." prefix, which is the form getFeedParameter looks up.
            name = "tex." + name;
            if (strategies.ContainsKey(name))
            {
                strategies.Remove(name);
            }
            strategies.Add(name, strategy);
        }

        /// <summary>
        /// See BCParameterHolder.getFeedParameter()
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public virtual Object getFeedParameter(String name)
        {
            if (name.Equals("lght.mtrl"))
            {
                return material;
            }
            else if (name.StartsWith("tex."))
            {
                BCTextureStrategy strategy;
                // An unknown texture name returns null instead of throwing.
                strategies.TryGetValue(name, out strategy);
                return strategy;
            }
            else if (name.Equals("skinned.finalTransforms"))
            {
                BCMesh parent = (BCMesh)base.parent;
                if (parent.controller != null && parent.skeleton != null)
                {
                    // Poses and matrices are borrowed from the controller and must be pushed back,
                    // in reverse order, before returning.
                    BCPooledLinkedList<BCBonePose> poses = parent.controller.popBonePoses();
                    Matrix[] transforms = parent.controller.popFinalMatrices(poses);

                    //Now we copy the final transforms to our static array. This is to avoid memory garbage collecting.
                    for (int i = 0; i < finalTransforms.Length; i++)
                    {
                        if (i < finalTransforms.Length && i < transforms.Length)
                        {
                            // The shared array is reused on every call, so the caller must use it
                            // before the next call overwrites it.
                            finalTransforms[i] = transforms[i];
                        }
                    }
                    
                    parent.controller.pushFinalMatrices(transforms);
                    parent.controller.pushBonePoses(poses);

                    // When there are fewer transforms than slots, the remaining entries keep
                    // values from earlier calls.
                    return finalTransforms;
                }
            }
            else if (name.Equals("skinned.posesOnTexture"))
            {
                BCMesh parent = (BCMesh)base.parent;
                if (parent.controller != null && parent.skeleton != null)
                {
                    BCPooledLinkedList<BCBonePose> poses = parent.controller.popBonePoses();
                    int counter = 0;
                    LinkedListNode<BCBonePose> head = poses.First();
                    while (head != null)
                    {
                        // No bound check: more than SUPPORTED_POSES - 1 poses overruns the array,
                        // since one slot is kept for the end marker.
                        posesArray[counter] = head.Value.animationTexturePosition;
                        counter++;
                        head = head.Next;
                    }

                    // The (-1,-1) marker tells the shader where the pose list ends.
                    posesArray[counter] = endPose;
                    parent.controller.pushBonePoses(poses);
                    return posesArray;
                }
            }
            // Skinned requests return null when the parent has no controller or skeleton, and
            // unknown names return null as well.
            return null;
        }
        #endregion

        #region BCMeshPart members
        /// <summary>
        /// Creates a new mesh part with the specified vertices, vertex declaration and faces.
        /// </summary>
        /// <param name="device">The graphic device that owns this part.</param>
        /// <param name="vertexBuffer">The vertex container that serialize the mesh.</param>
        /// <param name="declaration">Describes the structure of the vertices in the container.</param>
        /// <param name="vertexSize">The size in bytes of the XNA vertex.</param>
        /// <param name="vertexCount">The number of vertices in the vertex buffer.</param>
        /// <param name="indexBuffer">The faces that compose this mesh part.</param>
        /// <param name="faceCount">The number of faces in the part.</param>
		public BCMeshPart(GraphicsDevice device, BCMesh parent, VertexBuffer vertexBuffer, VertexDeclaration declaration, 
            int vertexSizeInBytes, int vertexCount, IndexBuffer indexBuffer, int faceCount) : base (parent, null, null)
		{
			this.device = device;
            this.parent = parent;
            // The buffers are adopted as given; the base container and indices stay null.
            replaceVertices(vertexBuffer, declaration, vertexSizeInBytes, vertexCount);
            replaceIndices(indexBuffer, faceCount);
		}

		/// <summary>
        /// Replace the vertices contained in this mesh part. This method also disposes the ones used previously.
		/// </summary>
		/// <param name="container">The new vertices</param>
        public override void replaceVertices(BCVertexContainer container) {
            base.replaceVertices(container);
            
            //clear the previous vertices
            if (vertexBuffer != null)
            {
                vertexBuffer.Dispose();
                vertexBuffer = null;
            }

            if (device != null)
            {
                // Without a device only the counts are updated and vertexBuffer stays null, so
                // drawing needs resetDevice first.
                vertexBuffer = container.createVertexBuffer(device);
                declaration = container.getVertexDeclaration(device);
            }

            //update information about the new buffer
            vertexCount = container.getSize();
            // These counts are updated even without a device, so they can describe data that has
            // no buffer behind it yet.
            vertexSizeInBytes = container.getVertexSizeInBytes();
        }

        /// <summary>
        /// Replace the vertex buffer and the information about its contents.
        /// This method only change the relavant information in the object. It does not change the bounding box.
        /// </summary>
        /// <param name="vertexBuffer">The new vertex buffer.</param>
        /// <param name="declaration">The declaration of the vertices.</param>
        /// <param name="vertexSizeInBytes">The vertex size in bytes.</param>
        public virtual void replaceVertices(VertexBuffer vertexBuffer, VertexDeclaration declaration, int vertexSizeInBytes, int vertexCount)
        {
            if (this.vertexBuffer != null)
            {
                // The old buffer is disposed even if it is the same object that is being passed
                // in.
                this.vertexBuffer.Dispose();
            }
            // Ownership moves to this part; the buffer is disposed on the next replace or on
            // release.
            this.vertexBuffer = vertexBuffer;
            this.declaration = declaration;
            this.vertexSizeInBytes = vertexSizeInBytes;
            this.vertexCount = vertexCount;
        }

        /// <summary>
        /// Replace the index stream contained in this mesh part. This method also disposes the indices used previously.
        /// </summary>
        /// <param name="indices">The new indices.</param>
        public override void replaceIndices(BCIndexContainer indices)
        {
            base.replaceIndices(indices);
            if (this.indexBuffer != null)
            {
                this.indexBuffer.Dispose();
            }
            if (device != null)
            {
                // Without a device the old disposed buffer reference stays in the field.
                this.indexBuffer = indices.createIndexBuffer(device);
            }
            // Three indices per triangle; 300 indices give 100 faces, and any leftover indices are
            // ignored.
            this.faceCount = indices.Length / 3;            
        }

        /// <summary>
        /// Replace the index buffer and the information about its contents.
        /// This method only change the relavant information in the object.
        /// </summary>
        /// <param name="indexBuffer">The new vertex buffer.</param>
        /// <param name="faceCount">The number of faces in the part.</param>
        public virtual void replaceIndices(IndexBuffer indexBuffer, int faceCount)
        {
            if (this.indexBuffer != null)
            {
                // The old buffer is disposed even if it is the same object that is being passed
                // in.
                this.indexBuffer.Dispose();
            }
            this.indexBuffer = indexBuffer;
            this.faceCount = faceCount;
        }

        /// <summary>
        /// Gets the vertex count.
        /// </summary>
        /// <returns>The number of vertices in this part.</returns>
        public int getVertexCount()
        {
            return vertexCount;
        }

        /// <summary>
        /// Gets the number of faces in this mesh.
        /// </summary>
        /// <returns></returns>
        public int getFaceCount()
        {
            return faceCount;

        }

		/// <summary>
		/// Disposes the resources attached to this mesh part.
		/// </summary>
		public void release()
		{
			// Throws if any of the three resources is null, for example after creating the part
			// with no device.
			declaration.Dispose ();
			vertexBuffer.Dispose ();
			indexBuffer.Dispose ();
		}

        /// <summary>
        /// Draw the mesh part into the graphics targets using the affine transform and the specified material 
        /// to shade it.
        /// </summary>
        /// <param name="gameTime">Frame time info</param>
        public virtual void Draw(GameTime gameTime)
        {
            // Uses this part's own effect field, which must not be null.
            Draw(gameTime, this.effect);
        }

        /// <summary>
        /// Draw the mesh part into the graphics targets using the affine transform and the specified material to shade it
        /// using a concrete effect.
        /// </summary>
        /// <param name="gameTime">Frame time info</param>
        /// <param name="effect">The effect to use to draw the object.</param>
        public virtual void Draw(GameTime gameTime, BCEffect effect)
        {
            //update the object matrix
            BCGlobalInfo.instance.setMatrix(0, this.getTransform());

            //We notify the surface of the mesh that we're about to feed it.
            effect.updateFeed(this);

            //Some data must be commited to use CurrentTechnique
            effect.getEffect().CommitChanges();

            //Now we are ready to configure the device
            effect.getEffect().Begin();
			// The passes are read after Begin, so they come from the technique that Begin applied.
			EffectPassCollection passes = effect.getEffect().CurrentTechnique.Passes;

            //For every pass we must configure the device from scratch
			for (var pass = 0; pass < passes.Count; pass++) 
			{
				passes [pass].Begin();
                // Stream, indices and declaration are set again on every pass, because a pass may
                // change device state.
                device.Vertices[0].SetSource(vertexBuffer, 0, vertexSizeInBytes);
                device.Indices = indexBuffer;
                device.VertexDeclaration = declaration;
                // The vertex range covers the whole buffer, and faceCount is the number of
                // triangles drawn.
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertexCount, 0, faceCount);
				passes [pass].End();
			}
			effect.getEffect().End();
        }

        /// <summary>
        /// Draws a part without using any effect.
        /// </summary>
        public virtual void noEffectDraw(GameTime gameTime)
        {
            // This relies on whatever shader state the device already has.
            device.Vertices[0].SetSource(vertexBuffer, 0, vertexSizeInBytes);
            device.Indices = indexBuffer;
            device.VertexDeclaration = declaration;
            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertexCount, 0, faceCount);
        }

        /// <summary>
        /// Draws the bounding for this mesh part.
        /// </summary>
        /// <param name="gameTime">The time since the last frame.</param>
        public void DrawBounding(GameTime gameTime)
        {
            if (bounding is BCDrawableBounding)
            {
                // Preparing the bounding for drawing happens once; a later device change does not
                // prepare it again.
                if (!boundPrepared)
                {
                    ((BCDrawableBounding)bounding).prepareForDrawing(device, Color.Red);
                    boundPrepared = true;
                }
                ((BCDrawableBounding)bounding).Draw(gameTime);
            }
        }
        #endregion
	}
}
