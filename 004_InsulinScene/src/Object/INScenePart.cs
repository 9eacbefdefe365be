using SyveVel.Common;
using SyveVel.Common.Bounding;
using SyveVel.Environment.Light;
using SyveVel.Util;
using Insulin.Scene.Conditions;
using Insulin.Scene.Conditions.ConcreteConditions.PointLight;
using Insulin.Scene.Object.Collision;
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace Insulin.Scene.Object
{
    /// <summary>
    /// Part of a scene description, contains info about shape, ussage, lighting... 
    /// Does not hold any other reference of position in space appart from coordinates from origin, matrix and position of each BCMesh.
    /// </summary>
    public abstract class INScenePart<D> : INSceneDrawRegistrable<D>, BCNode
    {
        /// <summary>
        /// Identifiers of parts.
        /// </summary>
        public const int VISUAL_PART = 0;
        public const int COLLISION_PART = 1;
        public enum Type { DYNAMIC_VIS_TYPE = VISUAL_PART, COLLISION_TYPE = COLLISION_PART }

        /// <summary>
        /// Special uassigned type constant.
        /// </summary>
        public const int CONCRETE_TYPE_UNKNOWN = 0;

        /// <summary>
        /// Shared counter giving each part a unique id, guarded by a lock because parts may be
        /// built on several threads.
        /// </summary>
        private static long ID_COUNT = 0;
        private static object ID_COUNT_LOCK = new object();


        public long id;
        public int partType;
        public int concreteTypeId;
        public INSceneObject<D> owner;
        private bool recalculateLights = true;
        private long updateCount;
        private long finishUpdateCount;

        /// <summary>
        /// Starting capacity for the pooled node list.
        /// </summary>
        public BCPooledLinkedList<INSceneNode<D>> intersecctingNodes = new BCPooledLinkedList<INSceneNode<D>>(4);
        public BCPooledLinkedList<INPointLight<D>> intersectingLights = new BCPooledLinkedList<INPointLight<D>>(8);

        public INMaterialProperties materialProperties;

        private INCollisionVerifier<D> collisionVerifier;

        //Light cache data
        Matrix[] potentialProjections;
        Vector4[] potentialTexCoords;
        BCBasicLight[] potentialLightData;

        /// <summary>
        /// The form count comes from the owner, so owner must not be null here.
        /// </summary>
        public INScenePart(INSceneObject<D> owner, int partType, int concreteTypeId) 
            : base(owner.getFormCount())
        {
            this.owner = owner;
            this.partType = partType;
            this.concreteTypeId = concreteTypeId;

            // Starts without a manager; onSetScene sets the scene's collision manager.
            collisionVerifier = new INCollisionVerifier<D>(null);

            lock (ID_COUNT_LOCK)
            {
                id = ID_COUNT;
                ID_COUNT++;
            }
        }

        public void setLightCacheData(Matrix[] potentialProjections, Vector4[] potentialTexCoords, BCBasicLight[] potentialLightData)
        {
            this.potentialProjections = potentialProjections;
            this.potentialTexCoords = potentialTexCoords;
            this.potentialLightData = potentialLightData;
        }

        public void getLightCacheData(out Matrix[] potentialProjections, out Vector4[] potentialTexCoords, out BCBasicLight[] potentialLightData)
        {
            potentialProjections = this.potentialProjections;
            potentialTexCoords = this.potentialTexCoords;
            potentialLightData = this.potentialLightData;
        }

        /// <summary>
        /// Always true on the first call after joining a scene; after that, true only when the
        /// owner does not use the light cache.
        /// </summary>
        public bool calculateLightsThisFrame()
        {
            if (recalculateLights)
            {
                recalculateLights = false;
                return true;
            }

            return !usesLightCache();
        }

        public bool usesLightCache()
        {
            // A part without an owner never uses the light cache.
            if (owner == null)
                return false;

            return owner.usesLightCache();
        }

        /// <summary>
        /// Called when this part is added to a scene
        /// </summary>
        /// <param name="scene">The scene where this instance was added to.</param>
        public override void onSetScene(INScene<D> scene)
        {
            // Forces a light calculation on the first frame in the new scene.
            recalculateLights = true;
            base.onSetScene(scene);
            // Runs after the base call, which resets the draw counters.
            collisionVerifier.setManager(scene.nodesCollisionManager);
        }

        public void onSetDisplayCondition(INDisplayCondition<D> condition)
        {
            this.onConditionSet(condition);
            // The loop covers the owner's form count, so each registrator array must have at least
            // that many entries.
            if (drawRegistrator != null && shadowRegistrator != null)
            {
                for (int i = 0; i < owner.getFormCount(); i++)
                {
                    drawRegistrator[i].setOwnerPart(this);
                    shadowRegistrator[i].setOwnerPart(this);
                }
            }
        }

        /// <summary>
        /// Gets the intersecting set resulting from logic updates.
        /// </summary>
        /// <returns>The intersecting set</returns>
        public virtual BCPooledLinkedList<INSceneNode<D>> getLogicIntersectingSet()
        {
            return intersecctingNodes;
        }

        public abstract Vector3 getCenter();
        public abstract Matrix getTransform();
        public abstract BCBoundingVolume getBounding();

        /// <summary>
        /// Called when contaning node is added to the scene.
        /// </summary>
        /// <param name="nodeData"></param>
        public virtual void onAddition(D nodeData) { }

        /// <summary>
        /// Called when contaning node is removed from the scene.
        /// </summary>
        /// <param name="nodeData"></param>
        public virtual void onRemoval(D nodeData) { }

        internal virtual void updatePart(GameTime gameTime)
        {
            // An update runs at most once per engine update number, however many nodes reach this
            // part.
            if (updateCount < INEngine.instance.currentUpdate)
            {
                updateCount = INEngine.instance.currentUpdate;
                update(gameTime);
            }
        }

        protected abstract void update(GameTime gameTime);

        public void onSceneUpdateEndPart(GameTime gameTime)
        {
            if (finishUpdateCount < INEngine.instance.currentUpdate)
            {
                // Runs at most once per update; the form index is recomputed only after
                // onSceneUpdateEnd.
                finishUpdateCount = INEngine.instance.currentUpdate;
                onSceneUpdateEnd(gameTime);
                atUpdateEnd();
            }
        }

        protected abstract void onSceneUpdateEnd(GameTime gameTime);

        #region Features

        /// <summary>
        /// Gets a feature from this part.
        /// The vocabulary of legal feature names depends on the condition.
        /// </summary>
        /// <param name="featureName">The name of the feature to get.</param>
        /// <returns>The requested feature.</returns>
        public virtual object getFeature(String featureName)
        {
            // Returns the first form's LOD 0 mesh part; before a condition is set it returns null.
            if (featureName.Equals("default-mesh-part") && drawRegistrator != null)
            {
                return drawRegistrator[0].getModelPart().getLOD(0).getMeshPart();
            }

            return null;
        }

        /// <summary>
        /// Verifies whether this node has already been tested for collision against a node with a given id in a collision cycle.
        /// </summary>
        /// <param name="collisionId">The id of the collision cycle iteration.</param>
        /// <returns>whether this node has already been tested for collision against a node with </returns>
        public bool testedForCollision(int collisionId)
        {
            bool result = false;

            // Locks on the verifier because collision testing may reach one part from several
            // threads.
            lock (collisionVerifier)
            {
                result = collisionVerifier.testedForCollision(collisionId);
            }

            return result;
        }

        #endregion

        public override int calculateFormIndex()
        {
            // The form index is taken from the owner object.
            return owner.calculateFormIndex();
        }
    }
}
