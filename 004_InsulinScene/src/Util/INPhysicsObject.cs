/*
 * Transformation manager that hands motion to a physics node. Each frame it passes the user's
 * forces and current velocity to the node and returns the node's computed transform. After a
 * transform ends, it syncs the node back to the result.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SyveVel.Common;

using Insulin.Scene.Object;
using SyveVel.Util;

namespace Insulin.Scene.Util
{
    public class INPhysicsObject<D> : INTransformationManager<D>
    {
        public BCPhysicNode worker;
        public float maxVelocity;

        private float drag;

        public INPhysicsObject(INSceneObject<D> sceneObject, Vector3 position, float mass, float maxVelocity, float drag,
            float restNecessaryTime, float restMinVelocity) : base(sceneObject, Matrix.CreateTranslation(position))
        {
            // The node gets a zero where the class instead keeps its own drag; that drag is
            // applied later through setExternalDrag.
            worker = new BCPhysicNode(position, mass, maxVelocity, 0, restNecessaryTime, restMinVelocity);
            this.maxVelocity = maxVelocity;
            this.drag = drag;
        }

        public override void onTransformEndImpl(Matrix transform)
        {
            // A forced transform overrides the passed one, so the node is synced to the manager's
            // own current transform.
            if (transormForced)
            {
                worker.setTransform(getTransform());
                return;
            }

            worker.setTransform(transform);
        }

        public override Matrix calculateFutureTransform(GameTime gameTime)
        {
            // Forces and velocity are pushed before every computation, so the node always works
            // from this frame's input.
            worker.setUserDesiredForce(userDesiredForce);
            worker.setUserDesiredForceUV(userDesiredForceUV);

            worker.setVelocity(realVelocity);

            /*
             * Physics handler
             */
            return worker.calculateFutureTransform(gameTime);
        }

        /// <summary>
        /// A zero external drag sets drag to exactly zero and drops the base drag too. Otherwise
        /// the two add up: with base 0.5 and external 0.2, the node gets 0.7.
        /// </summary>
        public void setExternalDrag(float externalDrag)
        {
            if (externalDrag == 0)
            {
                worker.setDrag(0);
                return;
            }

            worker.setDrag(externalDrag + drag);
        }

        public void setMaxVelocityDecimator(float decimator)
        {
            // The scaling always starts from the stored maxVelocity, so repeated calls do not
            // compound. With 10 and a decimator of 0.5, the node's limit is 5.
            worker.setMaxVelocity(maxVelocity * decimator);
        }
    }
}
