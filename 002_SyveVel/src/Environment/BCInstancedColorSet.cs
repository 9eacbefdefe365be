/*
 * Feeds per-instance colours to an instanced effect. addColor queues colours. Each feed takes as
 * many as the current batch reports, copies them in order into a fixed array and uploads it to the
 * effect's "perInstanceColor" parameter. The array length travels through the adapt-parameter
 * descriptor.
 */
using SyveVel.Effects;
using SyveVel.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyveVel.Environment
{
	public class BCInstancedColorSetParameters
    {
        public EffectParameter perInstanceColorParameter;

        public BCInstancedColorSetParameters(BCEffect effect)
        {
            this.perInstanceColorParameter = effect.getEffect().Parameters["perInstanceColor"];
        }
    }

    public class BCInstancedColorSet : BCEffectFeeder
    {
        private BCPooledLinkedList<Vector4> perInstanceColor = new BCPooledLinkedList<Vector4>(32);
        private Vector4[] buffer;
        
        /// <summary>
        /// Leaves buffer null, so processAdaptParametersDescriptor must run before feed or
        /// getAdaptParameters.
        /// </summary>
        public BCInstancedColorSet()
        {
            //nothing
        }

        public void addColor(Vector4 color)
        {
            this.perInstanceColor.AddLast(color);
        }

        public void reset()
        {
            this.perInstanceColor.clear();
        }
        
        public BCInstancedColorSet(int bufferSize)
        {
            this.buffer = new Vector4[bufferSize];
        }

        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            // Parameter lookups are cached in the effect's list at this feeder's global slot, so
            // the string lookup runs once per effect.
            BCInstancedColorSetParameters parameters = (BCInstancedColorSetParameters)effect.getParametersList()[this.getGlobalPosition()];
            if (parameters == null)
            {
                parameters = new BCInstancedColorSetParameters(effect);
                effect.getParametersList()[this.getGlobalPosition()] = parameters;
            }

            Mesh.BCPooledCounter counter = (Mesh.BCPooledCounter)caller.getFeedParameter("instance.batch");
            // The counter is read and then disposed; count must not exceed the buffer length, and
            // at least count colours must be queued.
            int count = counter.count;
            counter.dispose();

            for (int i = 0; i < count; i++)
            {
                LinkedListNode<Vector4> colorNode = perInstanceColor.First();
                buffer[i] = colorNode.Value;
                perInstanceColor.Remove(colorNode);
            }
            // The whole array is uploaded, so entries past count keep values from earlier batches.
            parameters.perInstanceColorParameter.SetValue(buffer);
        }

        public override object getAdaptParameters(string strategyId)
        {
            if (strategyId.Equals("BufferSize"))
            {
                return this.buffer.Length;
            }
            return null;
        }

        public override String generateAdaptParametersDescriptor()
        {
            // The descriptor is the buffer length in decimal, e.g. "32", which
            // processAdaptParametersDescriptor parses back into a new array.
            return this.buffer.Length + "";
        }

        public override void processAdaptParametersDescriptor(String descriptor)
        {
            this.buffer = new Vector4[int.Parse(descriptor)];
        }
    }
}
