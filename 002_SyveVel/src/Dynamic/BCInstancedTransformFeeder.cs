/*
 * Queues per-instance world matrices and uploads them in batches to an effect's
 * perInstanceTransforms array. Callers add transforms in instance order with addTransform. Each
 * feed reads the batch size from the caller's instance.batch counter, disposes that counter, moves
 * that many matrices from the front of the queue into the fixed buffer, and sends the whole
 * buffer. The buffer length is the feeder's adapt descriptor.
 */
#region using directives

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Common.Vertex;
using Microsoft.Xna.Framework;
using SyveVel.Util;
using SyveVel.Util.GlobalInfo;
using SyveVel.Common;
using SyveVel.Effects;
using SyveVel.Environment.Mesh;

#endregion

namespace SyveVel.Dynamic
{
	public class BCInstancedTransformFeederParameters
	{
        public EffectParameter perInstanceTransforms;

        public BCInstancedTransformFeederParameters(BCEffect effect)
        {
            // The parameter is looked up once so feed can reuse the handle.
            perInstanceTransforms = effect.getEffect().Parameters["perInstanceTransforms"];
        }
	}

	public class BCInstancedTransformFeeder : BCEffectFeeder
	{
		public const string INSTANCED_TRANSFORM = "Actuator.InstancedTransform";

        private Matrix[] buffer = null;
        private BCPooledLinkedList<Matrix> transforms =
            new BCPooledLinkedList<Matrix>(32);
		

		#region "constructor"
        public BCInstancedTransformFeeder()
        { }

        public void addTransform(Matrix transform)
        {
            transforms.AddLast(transform);
        }

        public void reset()
        {
            transforms.clear();
        }

        public BCInstancedTransformFeeder(int bufferSize)
        {
            // buffer is allocated only here or in processAdaptParametersDescriptor; after the
            // parameterless constructor it stays null until a descriptor is processed.
            buffer = new Matrix[bufferSize];
        }
		#endregion

		#region implementation of BCEffectFeeder
        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            BCInstancedTransformFeederParameters parameters =
                (BCInstancedTransformFeederParameters)effect.getParametersList()[getGlobalPosition()];

            // Parameters are cached per effect in the slot at this feeder's global position and
            // created on first use.
            if (parameters == null)
            {
                parameters = new BCInstancedTransformFeederParameters(effect);
                effect.getParametersList()[getGlobalPosition()] = parameters;
            }

            BCPooledCounter counter = (BCPooledCounter)caller.getFeedParameter("instance.batch");
            int quantity = counter.count;
            counter.dispose();
            // quantity must not exceed the buffer length or the number of queued transforms.
            // Buffer slots past quantity keep matrices from earlier batches.
            for (int i = 0; i < quantity; i++)
            {
                LinkedListNode<Matrix> first = transforms.First();
                buffer[i] = first.Value;
                transforms.Remove(first);
            }

            parameters.perInstanceTransforms.SetValue(buffer);
        }

        public override object getAdaptParameters(string strategyId)
        {
            if (strategyId.Equals("BufferSize"))
            {
                return buffer.Length;
            }

            return null;
        }

        public override string generateAdaptParametersDescriptor()
        {
            // The descriptor is just the buffer length as text, for example "64".
            return buffer.Length.ToString();
        }

        public override void processAdaptParametersDescriptor(string descriptor)
        {
            buffer = new Matrix[int.Parse(descriptor)];
        }
		#endregion
		
	}
}
