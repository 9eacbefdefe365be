/*
 * Binds one texture per instance of an instanced draw. feed consumes the textures queued with
 * addTexture oldest first, one for each instance counted in the caller's batch. It writes them to
 * the effect parameters instance0Texture, instance1Texture and so on. The parameter handles are
 * looked up once per effect and kept in the effect's parameters list at this feeder's global
 * position. The samplers array sets how many texture slots exist, and it is saved and restored as
 * a comma-separated descriptor.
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
    public class BCInstancedMultiTextureFeederParameters
    {
        public EffectParameter textureScaleParameter;
        public List<EffectParameter> textureParameters = new List<EffectParameter>();

        /// <summary>
        /// For bufferSize 3 this fetches instance0Texture, instance1Texture and instance2Texture.
        /// </summary>
        public BCInstancedMultiTextureFeederParameters(BCEffect effect,int bufferSize)
        {
            for (int i = 0; i < bufferSize; i++)
            {
                textureParameters.Add(effect.getEffect().Parameters["instance" + i + "Texture"]);
            }

            textureScaleParameter = effect.getEffect().Parameters["texScale"];
        }
    }

    public class BCInstancedMultiTextureFeeder : BCEffectFeeder
    {
        private BCSampler[] samplers;
        private BCPooledLinkedList<Texture2D> perInstanceTextures = new BCPooledLinkedList<Texture2D>(32);
        public Vector2 texScale = Vector2.One;

        public BCInstancedMultiTextureFeeder()
        {
        }

        public BCInstancedMultiTextureFeeder(params BCSampler[] samplers)
        {
            this.samplers = samplers;
        }

        public void addTexture(Texture2D texture)
        {
            perInstanceTextures.AddLast(texture);
        }

        public void reset()
        {
            perInstanceTextures.clear();
        }

        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            BCInstancedMultiTextureFeederParameters parameters = (BCInstancedMultiTextureFeederParameters)effect.getParametersList()[getGlobalPosition()];
            if (parameters == null)
            {
                parameters = new BCInstancedMultiTextureFeederParameters(effect,samplers.Length);
                effect.getParametersList()[getGlobalPosition()] = parameters;
            }

            // The batch counter is read and then disposed here, so this feed consumes it.
            BCPooledCounter counter = (BCPooledCounter)caller.getFeedParameter("instance.batch");
            int totalInstances = counter.count;
            counter.dispose();

            // This needs at least totalInstances queued textures and no more instances than
            // samplers. With a count of 2 and a queue of A, B, C, instance0 gets A, instance1 gets
            // B, and C waits for the next batch.
            for (int i = 0; i < totalInstances; i++)
            {
                LinkedListNode<Texture2D> current =  perInstanceTextures.First();
                parameters.textureParameters[i].SetValue(current.Value);
                perInstanceTextures.Remove(current);
            }
            parameters.textureScaleParameter.SetValue(texScale);
        }

        public override object getAdaptParameters(string strategyId)
        {
            if (strategyId.Equals("samplers"))
            {
                return this.samplers;
            }

            return null;
        }

        /// <summary>
        /// Three samplers give "d0,d1,d2" with no trailing comma. At least one sampler is required,
        /// because the last one is read unconditionally.
        /// </summary>
        public override string generateAdaptParametersDescriptor()
        {
            string toReturn = "";
            for (int i = 0; i < samplers.Length - 1; i++)
            {
                toReturn += samplers[i].generateDescriptor() + ',';
            }
            return toReturn + samplers[samplers.Length - 1].generateDescriptor();
        }

        public override void processAdaptParametersDescriptor(string descriptor)
        {
            string[] splitString = descriptor.Split(',');

            samplers = new BCSampler[splitString.Length];
            for (int i = 0; i < samplers.Length; i++)
            {
                samplers[i] = new BCSampler(splitString[i]);
            }
        }
    }
}
