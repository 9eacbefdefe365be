/*
 * Registers one instanced draw per LOD part and adds per-owner instance data on every call. The
 * owner's centre chooses the LOD, and the LOD's instance manager visitor counts registrations.
 */
using SyveVel.Common;
using Insulin.Scene.Conditions.Model;
using Microsoft.Xna.Framework;
using SyveVel.Environment.Mesh;
using SyveVel.Environment.Texture.Feeder;
using Insulin.Scene.Object;
using SyveVel.Effects;
using SyveVel.Effects.Composer;
using SyveVel.Environment.Mesh.Visitors;

namespace Insulin.Scene.Conditions.ModelRegistrator.Instanced
{
    public class INInstancedModelRegistrator<D> : INModelRegistrator<D>
    {
        public const string INSTANCE_MANAGER_VISITOR = "InstanceManager";

        private INModelPart<D> modelPart;
        
        public INInstancedModelRegistrator(INModelPart<D> modelPart) {
            this.modelPart = modelPart;
            // Feeders with no type of their own default to "updateable".
            modelPart.registerDefaultUpdaterType("updateable");
        }

        public override INModelPart<D> getModelPart() {
            return this.modelPart;
        }

        public override INLODModelPart<D> registerModel(GameTime gameTime) {
            int lodIndex = this.modelPart.getLODIndex(ownerPart.getCenter());
            INLODModelPart<D> part = this.modelPart.getLOD(lodIndex);

            BCInstanceManagerVisitor visitor =
                (BCInstanceManagerVisitor)part.getDrawVisitor(INSTANCE_MANAGER_VISITOR);
            
            visitor.instanceCount++;
            // Only the first registration of the batch clears the instanced updaters and registers
            // the draw, with an identity transform because per-instance transforms come from the
            // feeders.
            if (visitor.instanceCount == 1) {
                part.resetFeederUpdaters("instanced");
                part.setDrawTransform(Matrix.Identity);
                part.registerForDraw(gameTime, this.ownerPart, null);
            }
            // Runs for every owner, including the first, and adds this owner's data to the
            // instanced feeders.
            part.updatePartFeeders(gameTime, ownerPart, "instanced");
            
            return part;
        }
    }
}
