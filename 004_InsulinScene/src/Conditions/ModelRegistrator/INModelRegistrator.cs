/*
 * Base for strategies that register a model part for drawing. The owner part is set through
 * setOwnerPart, and subclasses return the model part and do the per-update registration.
 */
using SyveVel.Common;
using Insulin.Scene.Conditions.Model;
using Insulin.Scene.Object;
using Microsoft.Xna.Framework;

namespace Insulin.Scene.Conditions.ModelRegistrator
{
    public abstract class INModelRegistrator<D>
    {
        protected INScenePart<D> ownerPart;

        public abstract INModelPart<D> getModelPart();

        public void setOwnerPart(INScenePart<D> ownerPart)
        {
            this.ownerPart = ownerPart;
        }

        public abstract INLODModelPart<D> registerModel(GameTime gameTime);

        protected INModelRegistrator()
        {
        }
    }
}
