/*
 * Pool task whose perform runs one scene update; onFinish does nothing afterwards.
 */
using SyveVel.Common.Threading.Pool;

namespace Insulin.Scene.Process {
    public class INSceneUpdateTask<D> : BCSyncWorkerTask {

        private INScene<D> scene;

        public INSceneUpdateTask(INScene<D> scene)  {
            this.scene = scene;
        }

        public override void perform() {
            scene.update();
        }

        public override void onFinish() {
        }
    }
}
