using System;
using System.Collections.Generic;
using System.Linq;

using SyveVel.Util;
using SyveVel.Environment.Animation.Control;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
namespace SyveVel.Environment.Animation
{
    /// <summary>
    /// Keeps one running instance per animation name and, per bone, picks the pose matrix with the
    /// highest deviation among all running animations.
    /// </summary>
    public class BCAnimationController
    {
        #region private class declarations

        /// <summary>
        /// Pool factories: each creates one blank object of the size fixed at construction when a
        /// pool runs dry or is preloaded.
        /// </summary>
        private class BCControledAnimationInstantiator : BCInstantiator<BCControledAnimation>
        {
            public BCControledAnimation createInstance()
            {
                return new BCControledAnimation();
            }
        }
        private class BCPoseListInstantiator : BCInstantiator<BCPooledLinkedList<BCBonePose>>
        {
            private int concurrentPoses;
            public BCPoseListInstantiator(int concurrentPoses)
            {
                this.concurrentPoses = concurrentPoses;
            }
            public BCPooledLinkedList<BCBonePose> createInstance()
            {
                return new BCPooledLinkedList<BCBonePose>(concurrentPoses);
            }
        }
        private class BCMatrixArrayInstantiator : BCInstantiator<Matrix[]>
        {
            private int instanceLength;
            public BCMatrixArrayInstantiator(int instanceLength)
            {
                this.instanceLength = instanceLength;
            }
            public Matrix[] createInstance()
            {
                return new Matrix[instanceLength];
            }
        }
        private class BCFloatArrayInstantiator : BCInstantiator<float[]>
        {
            private int instanceLength;
            public BCFloatArrayInstantiator(int instanceLength)
            {
                this.instanceLength = instanceLength;
            }
            public float[] createInstance()
            {
                return new float[instanceLength];
            }
        }

        #endregion

        /// <summary>
        /// Public mutable defaults; the constructor does not read them, and pool sizes come only
        /// from its arguments.
        /// </summary>
        public static int SUPPORTED_MATRIXES = 35;
        public static int SUPPORTED_POSES = 10;

        
        private int boneCount;

        /// <summary>
        /// Holds the poses computed by the last update; it is cleared and refilled only when the
        /// game time advances.
        /// </summary>
        private BCPooledLinkedList<BCBonePose> posesCache = new BCPooledLinkedList<BCBonePose>();
        private BCObjectPool<BCControledAnimation> controledAnimationPool;
        private BCPooledLinkedList<BCControledAnimation> currentAnimations;
        private double gameTime;
        /// <summary>
        /// Starts below any non-negative game time so the first update always evaluates.
        /// </summary>
        private double gameTimeStamp = -1;

        private BCObjectPool<BCPooledLinkedList<BCBonePose>> listPool;
        private BCObjectPool<Matrix[]> matrixPool;
        private BCObjectPool<float[]> deviationPool;

        /// <summary>
        /// Initialize a BCAnimationController object with the following parameters.
        /// </summary>
        /// <param name="boneCount">Total bone count of the skinned mesh.</param>
        /// <param name="concurrentPoses">
        /// The total amount of concurrent bone poses that will exist at any given moment.
        /// </param>
        /// <param name="matrixesCache">
        /// The total amount of heavy-weight objects to preload/store in the BCAnimationController.
        /// This should always be larger than concurrentPoses.
        /// </param>
        /// <param name="concurrentAnimationsPreload">
        /// The maximum number of animations you intend to be running concurrently.
        /// </param>
        public BCAnimationController(int boneCount, int concurrentPoses,
            int matrixesCache, int concurrentAnimationsPreload)
        {
            // Matrix and deviation arrays are sized to boneCount, so every pose passed to
            // popFinalMatrices must supply at least boneCount entries.
            matrixPool = new BCObjectPool<Matrix[]>(
                new BCMatrixArrayInstantiator(boneCount), matrixesCache);
            deviationPool = new BCObjectPool<float[]>(
                new BCFloatArrayInstantiator(boneCount), matrixesCache);
            
            this.boneCount = boneCount;
            listPool = new BCObjectPool<BCPooledLinkedList<BCBonePose>>(
                new BCPoseListInstantiator(concurrentPoses), matrixesCache);
            
            controledAnimationPool = new BCObjectPool<BCControledAnimation>(
                new BCControledAnimationInstantiator(), concurrentAnimationsPreload);

            currentAnimations = new BCPooledLinkedList<BCControledAnimation>(
                concurrentAnimationsPreload);
        }
        /// <summary>
        /// Animations are matched by name only, so two different objects sharing a name count as
        /// the same animation.
        /// </summary>
        private bool animationInUse(string name)
        {
            LinkedListNode<BCControledAnimation> node = currentAnimations.First();

            while (node != null)
            {
                if (node.Value.mainAnimation.name.Equals(name))
                {
                    return true;
                }
                node = node.Next;
            }
            return false;
        }
        private void removeAnimation(string name)
        {
            LinkedListNode<BCControledAnimation> node = currentAnimations.First();

            while (node != null)
            {
                if (node.Value.mainAnimation.name.Equals(name))
                {
                    currentAnimations.Remove(node);
                    return;
                }
                node = node.Next;
            }
        }

        private BCControledAnimation getAnimation(string name)
        {
            LinkedListNode<BCControledAnimation> node = currentAnimations.First();

            while (node != null)
            {
                if (node.Value.mainAnimation.name.Equals(name))
                {
                    return node.Value;
                }
                node = node.Next;
            }
            return null;
        }

        public int getBoneCount()
        {
            return boneCount;
        }

        /// <summary>
        /// Add a BCAnimation object for the BCAnimationController to process. When
        /// popFinalMatrices() is called, all BCBonePoses will be evaluated, deciding
        /// which ones have the highest 'deviation' from the reference matrices as
        /// defined in each BCAnimation.
        /// </summary>
        /// <param name="animation">BCAnimation to queue for evaluation</param>
        public void addSingle(BCAnimationBase animation, double startTime)
        {
            // A second add with a name already running is ignored, keeping the earlier start time.
            if (!animationInUse(animation.name))
            {
                BCControledAnimation newAnimation = controledAnimationPool.pop();
                newAnimation.reset();
                newAnimation.mainAnimation = animation;
                newAnimation.startOffset = startTime;
                currentAnimations.AddLast(newAnimation);
            }
        }
        /// <summary>
        /// Add a BCAnimation object for the BCAnimationController to process. When
        /// popFinalMatrices() is called, all BCBonePoses will be evaluated, deciding
        /// which ones have the highest 'deviation' from the reference matrices as
        /// defined in each BCAnimation.
        /// 
        /// This version provides a method to handle an AnimationEvent, which happens
        /// when the animation has finished.
        /// </summary>
        /// <param name="animation">BCAnimation to queue for evaluation</param>
        /// <param name="listener">A BCAnimationListener object, if you need to know when the animation is finished.</param>
        public void addSingle(BCAnimationBase animation, BCAnimationListener listener, double startTime)
        {
            // For a name already running, only the listener is replaced; the start time and the
            // running state stay as they were.
            BCControledAnimation found = getAnimation(animation.name);
            if (found == null)
            {
                BCControledAnimation newAnimation = controledAnimationPool.pop();
                newAnimation.reset();
                newAnimation.mainAnimation = animation;
                newAnimation.onRemoval = listener;
                newAnimation.startOffset = startTime;
                currentAnimations.AddLast(newAnimation);
            }
            else
            {
                found.onRemoval = listener;
            }
        }
        /// <summary>
        /// Like the listener overload, but also stores a fixed pose time and a use count; for a
        /// running animation only those and the listener change.
        /// </summary>
        public void addSingle(BCAnimationBase animation, BCAnimationListener listener, double startTime, double fixedPoseTime, int fixedTimeUseCount)
        {
            BCControledAnimation found = getAnimation(animation.name);
            if (found == null)
            {
                BCControledAnimation newAnimation = controledAnimationPool.pop();
                newAnimation.reset();
                newAnimation.mainAnimation = animation;
                newAnimation.onRemoval = listener;
                newAnimation.fixedTime = fixedPoseTime;
                newAnimation.fixedTimeUseCount = fixedTimeUseCount;
                newAnimation.startOffset = startTime;
                currentAnimations.AddLast(newAnimation);
            }
            else
            {
                found.onRemoval = listener;
                found.fixedTime = fixedPoseTime;
                found.fixedTimeUseCount = fixedTimeUseCount;
            }
        }


        /// <summary>
        /// Evaluate all BCBonePoses to evaluate which ones have the highest deviation.
        /// </summary>
        /// <param name="gameTime">The game time in seconds.</param>
        public void update(double gameTime)
        {
            // Locks the controller itself, so update and popBonePoses exclude each other;
            // popFinalMatrices and the push methods take no lock.
            lock (this)
            {
                this.gameTime = gameTime;
                // Repeated or older times leave the cached poses untouched, so calling update
                // several times per frame costs one evaluation.
                if (gameTimeStamp < gameTime)
                {
                    gameTimeStamp = gameTime;
                    posesCache.clear();

                    LinkedListNode<BCControledAnimation> node = currentAnimations.First();

                    while (node != null)
                    {
                        BCControledAnimation animation = node.Value;
                        // A null pose marks the animation as finished; it is removed, its listener
                        // is notified, and it goes back to the pool.
                        BCBonePose result = animation.getCurrentPose(gameTime);

                        if (result == null)
                        {
                            // The previous node is kept because the removed node no longer links
                            // to its neighbours; resuming from it (or from First when the head was
                            // removed) continues with the node after the removed one.
                            LinkedListNode<BCControledAnimation> nextNode = node.Previous;

                            currentAnimations.Remove(node);


                            if (animation.onRemoval != null)
                            {
                                // The listener runs inside the lock and before the instance
                                // returns to the pool, so it can still read the animation but
                                // cannot be entered from another thread's update.
                                animation.onRemoval.onAnimationEvent(this);
                            }
                            if (nextNode == null)
                            {
                                node = currentAnimations.First();
                            }
                            else
                            {
                                node = nextNode.Next;
                            }
                            // Returned to the pool only after its last use here, because the next
                            // addSingle may reset and reuse it.
                            controledAnimationPool.push(animation);
                        }
                        else
                        {
                            posesCache.AddLast(result);
                            node = node.Next;
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Gets new BCBonePose objects in a list. You must return these BCBonePoses to the
        /// BCAnimationController after finishing with each BCBonePose object. 
        /// 
        /// Return the BCBonePoses by calling pushBonePoses(List posePresets).
        /// 
        /// Failure to return these BCBonePoses will eventually cause an exception.
        /// </summary>
        /// <returns></returns>
        public BCPooledLinkedList<BCBonePose> popBonePoses()
        {
            lock (this)
            {
                // Pooled lists are reused, so clearing drops poses left from the previous
                // borrower.
                BCPooledLinkedList<BCBonePose> poseList = listPool.pop();
                poseList.clear();

                // Copies the pose references so the caller's list stays the same while a later
                // update refills posesCache.
                LinkedListNode<BCBonePose> node = posesCache.First();

                while (node != null)
                {
                    poseList.AddLast(node.Value);
                    node = node.Next;
                }
                return poseList;
            }
        }
        /// <summary>
        /// Return BCBonePose objects that were created by calling popBonePoses().
        /// Failure to return these BCBonePoses will eventually cause an exception.
        /// </summary>
        /// <param name="poses"></param>
        public void pushBonePoses(BCPooledLinkedList<BCBonePose> poses)
        {
            listPool.push(poses);
        }

        /// <summary>
        /// Pop the final matrix array from the supplied poses. Call this once every frame in
        /// order to get the final matrices for transmission. Be sure to push() these once you
        /// are finished calling setInt("Bones", finalTransformsArray) OR setMatrix("Bones[#]", Matrix)
        /// 
        /// Finally, you must call pushFinalMatrices to return the array to the BCAnimationController.
        /// Failure to do so will eventually cause an exception.
        /// </summary>
        /// <param name="poses"></param>
        /// <returns></returns>
        public Matrix[] popFinalMatrices(BCPooledLinkedList<BCBonePose> poses)
        {
            // The pooled matrix array is not cleared, so a bone no pose beats keeps whatever the
            // array held before.
            Matrix[] finalTransforms = matrixPool.pop();
            float[] deviationTracker = deviationPool.pop();
            for (int i = 0; i < deviationTracker.Length; i++)
            {
                // Starting at -1 lets any pose with deviation 0 or more win each bone; when
                // several tie, the earliest pose in the list keeps the bone.
                deviationTracker[i] = -1.0f;
            }

            LinkedListNode<BCBonePose> node = poses.First();

            while (node != null)
            {
                BCFetchedArray<Matrix> poseMatrices = node.Value.getPoseMatices();
                BCFetchedArray<float> deviations = node.Value.getDeviations();
                for (int i = 0; i < deviationTracker.Length; i++)
                {
                    if (deviations[i] > deviationTracker[i])
                    {
                        deviationTracker[i] = deviations[i];
                        finalTransforms[i] = poseMatrices[i];
                    }
                }
                node = node.Next;
            }
            // The deviation array is only scratch space and goes back to the pool at once; the
            // matrix array stays with the caller until pushFinalMatrices.
            deviationPool.push(deviationTracker);
            return finalTransforms;
        }

        /// <summary>
        /// Return a Matrix array that was fetched with popFinalMatrices.
        /// </summary>
        /// <param name="finalTransforms"></param>
        public void pushFinalMatrices(Matrix[] finalTransforms)
        {
            matrixPool.push(finalTransforms);
        }

    }//end class BCAnimationController

    
}//end namespace
