namespace SyveVel.Util.RenderStates {

    using Microsoft.Xna.Framework.Graphics;
    using System;

    /// <summary>
    /// Estrategia de render state que inviert el cull. Si no hay cull lo deja desactivado.
    /// </summary>
    public class BCInvertCullRenderStrategy : BCRenderStateSetStrategy {

        public const String NAME = "RSInvertCull";
        private CullMode currentCullMode;


        public override string getName() {
            return NAME;
        }

        protected override void pushImpl(GraphicsDevice device) {
            /// ya que el state es inmutable no puede estar dentro de un 
            /// push render state dado que este ultimo devuelve un valor y necesitamos inversiones del mismo
            this.currentCullMode = device.RenderState.CullMode;
            if (this.currentCullMode == CullMode.CullCounterClockwiseFace) {
                device.RenderState.CullMode = CullMode.CullClockwiseFace;
                return;
            }
            if (this.currentCullMode == CullMode.CullClockwiseFace) {
                device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                return;
            }
            // Any mode other than the two culling modes ends up as None.
            device.RenderState.CullMode = CullMode.None;
        }

        protected override void popImpl(GraphicsDevice device) {
            device.RenderState.CullMode = this.currentCullMode;
        }
    }
}
