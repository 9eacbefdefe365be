using Microsoft.Xna.Framework;
using System.Collections.Generic;
namespace Insulin.Scene.Object.Dynamic
{
    /// <summary>
    /// Represents a SceneObject that needs to be instantiated
    /// and removed for achieving some in-game effect.
    /// Mainly particles, but can be used to instantiate big and
    /// complex objects too.
    /// Sadly, it's not suitable for deformable objects, like terrain.
    /// </summary>
    /// <typeparam name="D"></typeparam>
    public abstract class INDynamicSceneObject<D> : INSceneObject<D>
    {
        /// <summary>
        /// Node in owner.dynamicSceneObjects; non-null exactly while this object is linked into
        /// that list, and it makes removal O(1).
        /// </summary>
        public LinkedListNode<INSceneObject<D>> mySceneHandle;

        public INDynamicSceneObject(int formCount) : base(formCount) { }

        public override void onSetScene(INScene<D> owner)
        {
            // A handle still present means the object has not been removed from its old scene, and
            // moving it would leave a stale node in that scene's list.
            if (mySceneHandle != null) throw new System.Exception("a dynamic object must not be present in any scene before set scene is intended");
            base.onSetScene(owner);
        }


        #region can override methods
        /// <summary>
        /// DEFORMABLE OBJECT ONLY: Objects that update their contents over time
        /// must recalculate the intersecting caches of the scene on some milestone, be it the permanence of this
        /// object on the scene, or a particular amount of updates since the last update.
        /// </summary>
        public void calculateIntersectingCache(INScene<D> newScene)
        {
            for (int i = 0; i < this.getCollisionPartCount(); i++)
            {
                // Every collision part of a dynamic object must be an INDynamicSceneObjectPart;
                // any other type throws InvalidCastException here.
                INDynamicSceneObjectPart<D> dPart = (INDynamicSceneObjectPart<D>)this.getCollisionPart(i);
                dPart.calculateIntersectingCache(newScene);
            }
        }

        /// <summary>
        /// Used when an object wishes to be added to the scene that owns it.
        /// </summary>
        public void addToScene()
        {
            // Requires setScene to have been called, since the parts are added to owner, which
            // would otherwise be null.
            for (int i = 0; i < getVisualPartCount(); i++)
            {
                INDynamicSceneObjectPart<D> part = (INDynamicSceneObjectPart<D>)getVisualPart(i);
                part.addToScene(owner);
            }
            for (int i = 0; i < getCollisionPartCount(); i++)
            {
                INDynamicSceneObjectPart<D> part = (INDynamicSceneObjectPart<D>)getCollisionPart(i);
                part.addToScene(owner);
            }
            // Only after all parts are registered is the object linked in, and the returned node
            // is kept for removal.
            mySceneHandle = owner.dynamicSceneObjects.AddFirst(this);
            onSceneAddition(owner);
        }

        /// <summary>
        /// Used to perform operations on the addition of this object to some scene.
        /// It is called at the end of addToScene, once the parts and this object
        /// have been added to the scene.
        /// </summary>
        /// <param name="owner"></param>
        public virtual void onSceneAddition(INScene<D> owner) { }
        #endregion
        #region cant override methods

        /// <summary>
        /// Used when this object wishes to remove itself from the scene
        /// that owns it.
        /// </summary>
        /// <param name="doItUnsafe"></param>
        public void removeFromScene(bool doItUnsafe)
        {
            // An object with no scene is silently ignored.
            if (owner != null)
            {
                owner.removeDynamicObject(this, doItUnsafe);
            }
        }

        /// <summary>
        /// Used when this object needs to move itself from to another scene,
        /// or, when it needs to be enabled after being diabled, by changing
        /// it's display condition. The arguments work like this:
        /// scene: Just the scene to change to
        /// condition: the condition to change this object to
        /// allConditions: whether this object should be set to every condition 
        ///                except the current one.
        /// This will add the object to the scene if it's scene is null.
        /// </summary>
        /// <param name="scene"></param>
        /// <param name="condition"></param>
        /// <param name="allConditions"></param>
        public void resetScene(INScene<D> scene, string condition, bool allConditions)
        {
            // The first placement uses only scene and condition, then adds the object;
            // allConditions is ignored in this branch.
            if (owner == null)
            {
                setScene(scene);
                setDisplayCondition(condition);
                scene.addDynamicObject(this);
            }else scene.resetDynamicObject(this, condition, allConditions, true);
        }

        /// <summary>
        /// Used internally.
        /// </summary>
        /// <param name="inSafeContext"></param>
        public void removeFromSceneImpl(bool inSafeContext)
        {
            // Parts are removed before the object's own list node; the handle is cleared so that a
            // later setScene on another scene does not throw.
            for (int i = 0; i < getVisualPartCount(); i++)
            {
                ((INDynamicSceneObjectPart<D>)getVisualPart(i)).removeFromSceneImpl(inSafeContext);
            }
            for (int i = 0; i < getCollisionPartCount(); i++)
            {
                ((INDynamicSceneObjectPart<D>)getCollisionPart(i)).removeFromSceneImpl(inSafeContext);
            }
            if (mySceneHandle != null)
            {
                owner.dynamicSceneObjects.Remove(mySceneHandle);
                mySceneHandle = null;
            }
        }

        /// <summary>
        /// This method can only be called in a thread safe environment. In addition, it should be
        /// called when all discretime objects are finished updating.
        /// </summary>
        /// <param name="doItUnsafe"></param>
        public virtual void onActualSceneRemoval(bool doItUnsafe)
        {
            if (owner == null) return;
            // doItUnsafe skips the thread-safety check; the caller then guarantees that no other
            // thread is iterating dynamicSceneObjects.
            if (owner.isThreadSafe() || doItUnsafe)
            {
                removeFromSceneImpl(true);
            }
            else throw new System.Exception("This method can only be called in a thread safe environment");
        }
        #endregion

    }
}
