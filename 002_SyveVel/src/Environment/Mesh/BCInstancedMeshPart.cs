using System;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Common.Vertex;
using Microsoft.Xna.Framework;
using SyveVel.Effects;
using SyveVel.Common.Index;
using SyveVel.Util;

namespace SyveVel.Environment.Mesh
{
    public class BCInstancedMeshPart : BCMeshPart, BCInstantiator<BCPooledCounter>
    {
        /// <summary>
        /// Number of instances to be drawn.
        /// </summary>
        public int instanceCount = 0;
        /// <summary>
        /// Maximum instances drawn per call.
        /// </summary>
        private int bufferSize = 0;

        public BCInstancedBufferUpdateListener bufferUpdateListener = null;

        /// <summary>
        /// Original faces that will be multiplied by the used instances.
        /// </summary>
        public int originalFaceCount;

        /// <summary>
        /// Current buffer size, determined by the actual count of instances to be drawn.
        /// </summary>
        private int currentBufferSize = 0;

        /// <summary>
        /// Generator of objects.
        /// </summary>
        private BCObjectPool<BCPooledCounter> counterPool;

        /// <summary>
        /// Creates a new instance specifying the positions.
        /// </summary>
        /// <param name="container">Array of vertices.</param>
        public BCInstancedMeshPart(BCMesh parent, BCVertexContainer container, BCIndexContainer indices, int bufferSize) : base(parent, container, indices)
        {
            counterPool = new BCObjectPool<BCPooledCounter>(this);
            this.bufferSize = bufferSize;
            this.instanceCount = 1;
            if (indices != null)
            {
                // The index buffer holds bufferSize copies of the mesh. For example, 600 indices
                // with bufferSize 10 gives 20 faces per instance.
                originalFaceCount = indices.Length / 3 / bufferSize;
            }
        }

        /// <summary>
        /// Replaces indices. Additionally to the implementation of the BCMeshPart, it sets the original face
        /// count with the parameter given  / buffer size (used to render instanced parts).
        /// </summary>
        /// <param name="indexBuffer"></param>
        /// <param name="faceCount"></param>
        public override void replaceIndices(IndexBuffer indexBuffer, int faceCount)
        {
            base.replaceIndices(indexBuffer, faceCount);
            // faceCount covers the whole replicated buffer, so it is divided down to one copy.
            originalFaceCount = faceCount / bufferSize;
        }

        public override object getFeedParameter(string name)
        {
            if (name.Equals("instance.batch"))
            {
                // Every query pops a new counter from the pool. The consumer has to dispose it to
                // return it.
                BCPooledCounter count = counterPool.pop();
                count.count = currentBufferSize;
                return count;
            }
            return base.getFeedParameter(name);
        }

        /// <summary>
        /// Renders the part. Instancing involved.
        /// </summary>
        /// <param name="gameTime">Total time elapsed.</param>
        /// <param name="effect">Effect to be used.</param>
        public override void Draw(GameTime gameTime, BCEffect effect)
        {
            int drawnInstances = 0;
            // Instances are drawn in batches of at most bufferSize. For example, 25 instances with
            // a size of 10 draw batches of 10, 10 and 5.
            while (drawnInstances < instanceCount)
            {
                int t = instanceCount - drawnInstances;
                if (t > bufferSize)
                {
                    t = bufferSize;
                }
                currentBufferSize = t;
                effect.getEffect().Parameters["VertexCount"].SetValue(vertexCount);
                // Only the faces of the t live copies are drawn in this batch.
                this.faceCount = originalFaceCount * t;

                base.Draw(gameTime, effect);

                //Next round.
                drawnInstances += bufferSize;
            }
        }

        public override void noEffectDraw(GameTime gameTime)
        {
            int drawnInstances = 0;
            while (drawnInstances < instanceCount)
            {
                int t = instanceCount - drawnInstances;
                if (t > bufferSize)
                {
                    t = bufferSize;
                }
                currentBufferSize = t;
                if (bufferUpdateListener != null)
                {
                    bufferUpdateListener.updateBuffer(this, t);
                }
                this.faceCount = originalFaceCount * t;

                base.noEffectDraw(gameTime);

                //Next round.
                drawnInstances += bufferSize;
            }
        }

        public BCPooledCounter createInstance()
        {
            return new BCPooledCounter(counterPool);
        }
    }
}
