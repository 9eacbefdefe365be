using SyveVel.Common;
using Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders;
using SyveVel.Common.Threading.Pool;

namespace Insulin.Scene.Process
{
    /// <summary>
    /// scene processing task. Used for pool frustum processing.
    /// assigns the frustum work to workers.
    /// </summary>
    /// <typeparam name="D"></typeparam>
    public class INSceneProcessTask<D> : BCSyncWorkerTask
    {

        INScene<D> scene;

        public INSceneProcessTask(INScene<D> scene)
        {
            this.scene = scene;
        }

        /// <summary>
        /// Runs on a pool worker, so performThreadedProcessing must tolerate running off the main
        /// thread.
        /// </summary>
        public override void perform()
        {
            scene.performThreadedProcessing();
        }
    }
}
