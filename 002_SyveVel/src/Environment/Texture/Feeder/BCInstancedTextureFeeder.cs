/*
 * Queues per-instance Vector4 coordinates and, on each feed, moves one batch of them into a fixed
 * array that is uploaded to the effect's perInstanceCoordinates parameter. The parameter handle is
 * looked up once per effect and cached in the effect's parameter list at this feeder's global
 * position. The batch size comes from an "instance.batch" counter held by the caller. The array
 * size comes from the int constructor or from an adapt descriptor. Coordinates must therefore be
 * queued before feed, and the array must hold at least one batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveVel.Effects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util;
using SyveVel.Environment.Mesh;

namespace SyveVel.Environment.Texture.Feeder
{
    public class BCInstancedTextureFeederParameters
    {
        public EffectParameter perInstanceCoordinatesParameter;

        public BCInstancedTextureFeederParameters(BCEffect effect) 
        {
            perInstanceCoordinatesParameter = effect.getEffect().Parameters["perInstanceCoordinates"];
        }
    }

    public class BCInstancedTextureFeeder : BCEffectFeeder
    {
        private BCPooledLinkedList<Vector4> perInstanceCoordinates = new BCPooledLinkedList<Vector4>(32);
        /// <summary>
        /// Null until sized by the int constructor or by processAdaptParametersDescriptor.
        /// </summary>
        private Vector4[] buffer = null;

        public BCInstancedTextureFeeder() 
        {}

        public void addCoordinate(Vector4 coordinate)
        {
            perInstanceCoordinates.AddLast(coordinate);
        }

        public void reset()
        {
            perInstanceCoordinates.clear();
        }

        public BCInstancedTextureFeeder(int bufferSize)
        {
            buffer = new Vector4[bufferSize];
        }

        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            BCInstancedTextureFeederParameters pInst = 
                (BCInstancedTextureFeederParameters)effect.getParametersList()[this.getGlobalPosition()];

            if (pInst == null)
            {
                pInst = new BCInstancedTextureFeederParameters(effect);
                effect.getParametersList()[this.getGlobalPosition()] = pInst;
            }

            // Only the count is kept; the pooled counter is disposed before the copy loop.
            BCPooledCounter counter = (BCPooledCounter)caller.getFeedParameter("instance.batch");
            int max = counter.count;
            counter.dispose();
            // Dequeues from the front, so values go out in the order addCoordinate queued them.
            // With a count of 3, the first three queued values fill buffer[0..2], and slots past
            // the count keep whatever they held before.
            for (int i = 0; i < max; i++)
            {
                LinkedListNode<Vector4> first = this.perInstanceCoordinates.First();
                buffer[i] = first.Value;
                this.perInstanceCoordinates.Remove(first);
            }

            pInst.perInstanceCoordinatesParameter.SetValue(buffer);
        }

        public override object getAdaptParameters(string strategyId)
        {
            if (strategyId.Equals("BufferSize"))
            {
                return this.buffer.Length;
            }
            return null;
        }

        public override string generateAdaptParametersDescriptor()
        {
            // The descriptor is just the buffer length as a decimal string, such as "32", which
            // processAdaptParametersDescriptor parses back into a new array of that size.
            return ""+this.buffer.Length;
        }

        public override void processAdaptParametersDescriptor(string descriptor)
        {
            this.buffer = new Vector4[int.Parse(descriptor)];
        }
    }
}
