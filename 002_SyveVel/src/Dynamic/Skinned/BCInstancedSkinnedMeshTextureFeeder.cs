/*
 * Fills a shader's per-instance bone pose array for instanced skinned meshes. Animation
 * controllers are queued with addController. feed then reads the instance count from the caller's
 * "instance.batch" counter and takes that many controllers from the front of the queue, writing up
 * to four pose texture positions per instance into two Vector4 slots. It also uploads the
 * animation set's texture and its texel steps, so setAnimationSet must be called before feed. The
 * buffer size is exposed and restored through the adapt-parameter descriptor.
 */
namespace SyveVel.Dynamic.Skinned {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SyveVel.Effects;
    using SyveVel.Environment.Animation;
    using SyveVel.Util;
    using SyveVel.Environment.Mesh;

    public class BCInstancedSkinnedMeshTextureFeeder : BCEffectFeeder {

        public GameTime gameTime;

        /// <summary>
        /// Instance i uses slots 2i and 2i+1, so the buffer holds four pose positions per instance.
        /// </summary>
        private Vector4[] poseBuffer; // XY= position 1 , ZW = position 2
        /// <summary>
        /// Acts as a FIFO queue: feed removes from the front the controllers that were added
        /// last-in-order.
        /// </summary>
        private BCPooledLinkedList<BCAnimationController> controllers = new BCPooledLinkedList<BCAnimationController>(32);
        private BCAnimationSetBase animationSet;

        /// <summary>
        /// Leaves poseBuffer null until processAdaptParametersDescriptor allocates it.
        /// </summary>
        public BCInstancedSkinnedMeshTextureFeeder() {

        }

        public void addController(BCAnimationController controller) {
            this.controllers.AddLast(controller);
        }

        /// <summary>
        /// Allocates two Vector4 per instance; with bufferSize 16 the array length is 32.
        /// </summary>
        public BCInstancedSkinnedMeshTextureFeeder(int bufferSize) {
            this.poseBuffer = new Vector4[bufferSize * 2];
        }

        public void setAnimationSet(BCAnimationSetBase animationSet) {
            this.animationSet = animationSet;
        }

        /// <summary>
        /// Parameter handles are cached in the effect's parameter list at this feeder's global
        /// position and created on first use. The batch counter is disposed as soon as its count is
        /// read. Each loop pass consumes one queued controller, so the queue must hold at least as
        /// many controllers as there are instances in the batch.
        /// </summary>
        public override void feed(BCEffect effect, BCParameterHolder caller) {

            BCInstancedSkinnedMeshTextureFeederParameters param = (BCInstancedSkinnedMeshTextureFeederParameters) effect.getParametersList()[this.getGlobalPosition()];
            if (param == null) {
                param = new BCInstancedSkinnedMeshTextureFeederParameters(effect);
                effect.getParametersList()[this.getGlobalPosition()] = param;
            }
            BCPooledCounter batch = (BCPooledCounter) caller.getFeedParameter("instance.batch");
            int size = batch.count;
            batch.dispose();
            for (int i = 0; i < size; i++) {
                LinkedListNode<BCAnimationController> controller = controllers.First();
                this.fillPoses(i * 2, controller.Value);
                controllers.Remove(controller);
            }
            param.posesParameter.SetValue(poseBuffer);
            param.animationTextureParameter.SetValue(this.animationSet.animationTexture);
            // One texel is 1/width in texture coordinates, so boneStep spans four texels. With a
            // width of 1024 the two values are 0.00390625 and 0.0009765625.
            param.boneStepParameter.SetValue(4.0f / this.animationSet.animationTexture.Width);
            param.componentStepParameter.SetValue(1.0f / this.animationSet.animationTexture.Width);
        }

        /// <summary>
        /// Drops queued controllers that no feed call consumed.
        /// </summary>
        public void reset() {
            controllers.clear();
        }

        /// <summary>
        /// Copies the first four poses of the controller's list into the two slots, and any missing
        /// pose is written as (-1,-1). For example, with two poses, slot index gets both in XY and
        /// ZW, and slot index+1 is all -1. The pose list is handed back to the controller once it
        /// has been read.
        /// </summary>
        private void fillPoses(int index, BCAnimationController controller) {
            BCPooledLinkedList<BCBonePose> poes = controller.popBonePoses();
            LinkedListNode<BCBonePose> node = poes.First();


            if (node != null) {
                this.poseBuffer[index].X = node.Value.animationTexturePosition.X;
                this.poseBuffer[index].Y = node.Value.animationTexturePosition.Y;
                node = node.Next;
            } else {
                this.poseBuffer[index].X = -1.0f;
                this.poseBuffer[index].Y = -1.0f;
            }

            if (node != null) {
                this.poseBuffer[index].Z = node.Value.animationTexturePosition.X;
                this.poseBuffer[index].W = node.Value.animationTexturePosition.Y;
                node = node.Next;
            } else {
                this.poseBuffer[index].Z = -1.0f;
                this.poseBuffer[index].W = -1.0f;
            }
            // Moves to the second Vector4 of this instance for poses three and four.
            index++;

            if (node != null) {
                this.poseBuffer[index].X = node.Value.animationTexturePosition.X;
                this.poseBuffer[index].Y = node.Value.animationTexturePosition.Y;
                node = node.Next;
            } else {
                this.poseBuffer[index].X = -1.0f;
                this.poseBuffer[index].Y = -1.0f;
            }

            if (node != null) {
                this.poseBuffer[index].Z = node.Value.animationTexturePosition.X;
                this.poseBuffer[index].W = node.Value.animationTexturePosition.Y;
            } else {
                this.poseBuffer[index].Z = -1.0f;
                this.poseBuffer[index].W = -1.0f;
            }
            controller.pushBonePoses(poes);
        }


        /// <summary>
        /// Reports the array length, which is twice the instance count passed to the constructor.
        /// </summary>
        public override object getAdaptParameters(string strategyId) {
            if (strategyId.Equals("BufferSize")) {
                return this.poseBuffer.Length;
            } else {
                return null;
            }
        }

        public override string generateAdaptParametersDescriptor() {
            return this.poseBuffer.Length.ToString();
        }

        /// <summary>
        /// The descriptor already holds the doubled length from generateAdaptParametersDescriptor,
        /// so it is used as is: "32" restores a 32-slot buffer.
        /// </summary>
        public override void processAdaptParametersDescriptor(string descriptor) {
            this.poseBuffer = new Vector4[int.Parse(descriptor)];
        }



    }

}
