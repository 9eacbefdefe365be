using Insulin.Scene.Conditions.Model;
using Microsoft.Xna.Framework;
using Insulin.Scene.Object;

namespace Insulin.Scene.Conditions.ModelRegistrator.Batched
{
    /// <summary>
    /// A registrator for batches.
    /// </summary>
    public class INBatchedModelRegistrator<D> : INModelRegistrator<D>
    {
        /// <summary>
        /// The batch to which models will be associated with.
        /// </summary>
        private string batch;

        /// <summary>
        /// The model part held.
        /// </summary>
        private INModelPart<D> modelPart;

        /// <summary>
        /// Initialization constructor.
        /// </summary>
        public INBatchedModelRegistrator(string batch, INModelPart<D> modelPart)
        {
            this.batch = batch;
            this.modelPart = modelPart;
            // The model part is given "updateable" as its default updater type. This matches the
            // feeder type that INEffect.flush feeds with.
            modelPart.registerDefaultUpdaterType("updateable");
        }

        /// <summary>
        /// The register function.
        /// </summary>
        public override INLODModelPart<D> registerModel(GameTime gameTime)
        {
            // With no owner part, the LOD is chosen from the origin and the model is drawn with
            // the identity transform.
            Vector3 position = Vector3.Zero;
            if (ownerPart != null)
            {
                position = ownerPart.getCenter();
            }

            INLODModelPart<D> lodModelPart = modelPart.getLOD(position);
            if (ownerPart != null)
            {
                lodModelPart.setDrawTransform(ownerPart.getTransform());
            }
            else
            {
                lodModelPart.setDrawTransform(Matrix.Identity);
            }
            // Passes the batch name so that INEffect groups this model with the others in the same
            // batch.
            lodModelPart.registerForDraw(gameTime, ownerPart, batch);
            return lodModelPart;
        }

        /// <summary>
        /// Retrieves the model part.
        /// </summary>
        public override INModelPart<D> getModelPart()
        {
            return modelPart;
        }
    }
}
