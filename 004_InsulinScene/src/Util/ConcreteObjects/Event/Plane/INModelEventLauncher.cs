using Insulin.Scene.Conditions.ModelRegistrator;
using Insulin.Scene.Conditions.ModelRegistrator.Empty;
using Insulin.Scene.Object;
using Insulin.Scene.Util.ConcreteObjects.Base;
using SyveVel.Environment.Mesh;
using SyveVel.Environment.Mesh.Collision;
using SyveVel.Script;
using Microsoft.Xna.Framework;

namespace Insulin.Scene.Util.ConcreteObjects.Event.Plane
{
    /// <summary>
    /// An object that locks event plane.
    /// </summary>
    public abstract class INModelEventLauncher<D> : INSceneObject<D>
    {
        /// <summary>
        /// The collision model part.
        /// </summary>
        protected INSceneCollisionPartBase<D>[] collisionParts;

        /// <summary>
        /// Initialization constructor.
        /// </summary>
        public INModelEventLauncher(BCPropertyScript script, BCMeshPart collisionMeshPart, int concreteCollisionType)
            : base(1)
        {
            // A single collision part built from one mesh part. front, up and position come from
            // the script keys collision-model-front, collision-model-up and
            // collision-model-position.
            collisionParts = new INSceneCollisionPartBase<D>[] { (new INSceneCollisionPartBase<D>(this, new BCCollisionModelPart[] { new BCCollisionModelPart(collisionMeshPart) },
                script, script.getVector3("collision-model-front"), script.getVector3("collision-model-up"), script.getVector3("collision-model-position"),
                concreteCollisionType)) };
        }

        /// <summary>
        /// Initialization constructor.
        /// </summary>
        public INModelEventLauncher(BCPropertyScript script, BCCollisionModel collisionModel, int concreteCollisionType)
            : base(1)
        {
            // One collision part per model part, all placed with the same script transform. A
            // model with no parts gives an object with no collision parts.
            collisionParts = new INSceneCollisionPartBase<D>[collisionModel.parts.Length];
            for (int i = 0; i < collisionModel.parts.Length; ++i)
            {
                collisionParts[i] = new INSceneCollisionPartBase<D>(this, new BCCollisionModelPart[] { collisionModel.parts[i] }, script,
                script.getVector3("collision-model-front"), script.getVector3("collision-model-up"), script.getVector3("collision-model-position"),
                concreteCollisionType);
            }
        }

        /// <summary>
        /// The visual count.
        /// </summary>
        public override int getVisualPartCount()
        {
            // The object has no visual parts, so getVisualPart is never meant to be called. It
            // returns null for any index.
            return 0;
        }

        /// <summary>
        /// Retrieves the visual part at the given index.
        /// </summary>
        public override INScenePart<D> getVisualPart(int index)
        {
            return null;
        }

        /// <summary>
        /// Retrieves the collision part count.
        /// </summary>
        public override int getCollisionPartCount()
        {
            return collisionParts.Length;
        }

        /// <summary>
        /// The collision part at the given index.
        /// </summary>
        public override INScenePart<D> getCollisionPart(int index)
        {
            return collisionParts[index];
        }

        /// <summary>
        /// Retrieves the draw register for the given entity id.
        /// </summary>
        protected override void resolveRegistrators(out INModelRegistrator<D>[] drawRegistrator,
            out INModelRegistrator<D>[] shadowRegistrator)
        {
            // Creates a null registrator for this tree.
            drawRegistrator = new INModelRegistrator<D>[getFormCount()];
            // Every form gets empty registrators, so the object never registers anything for
            // drawing or for the shadow map, but each form still has a registrator.
            shadowRegistrator = new INModelRegistrator<D>[getFormCount()];
            for (int i = 0; i < getFormCount(); ++i)
            {
                drawRegistrator[i] = new INEmptyRegistrator<D>();
                shadowRegistrator[i] = new INEmptyRegistrator<D>();
            }
        }

        /// <summary>
        /// Nothing is drawn.
        /// </summary>
        protected override void slowerDrawImpl(GameTime gameTime)
        {
        }

        /// <summary>
        /// Nothing is drawn on the shadow map.
        /// </summary>
        protected override void slowerShadowMapDrawImpl(GameTime gameTime)
        {
        }
    }
}
