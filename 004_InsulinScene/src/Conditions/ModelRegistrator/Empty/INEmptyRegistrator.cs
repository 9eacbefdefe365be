/*
 * Registrator without a model: both methods return null, so callers get neither a model part nor
 * an LOD part.
 */
using Microsoft.Xna.Framework;
using Insulin.Scene.Conditions.Model;
using Insulin.Scene.Object;

namespace Insulin.Scene.Conditions.ModelRegistrator.Empty
{
    public class INEmptyRegistrator<D> : INModelRegistrator<D>
    {
        public override INModelPart<D> getModelPart() {
            return null;
        }

        public override INLODModelPart<D> registerModel(GameTime gameTime)
        {
            return null;
        }
    }
}
