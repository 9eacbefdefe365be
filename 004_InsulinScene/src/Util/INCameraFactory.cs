/*
 * Creates a camera from a scene script and a camera script.
 */
using SyveVel.Environment.Camera;
using SyveVel.Script;

namespace Insulin.Scene.Util {
	public interface INCameraFactory {
		BCCamera createCamera(BCPropertyScript sceneScript, BCPropertyScript cameraScript);
	}
}
