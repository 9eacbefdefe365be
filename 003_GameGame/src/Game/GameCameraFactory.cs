using Microsoft.Xna.Framework;
using Insulin;
using Insulin.Scene.Util;
using SyveVel.Environment.Camera;
using SyveVel.Script;

namespace Game.Game {
	/// <summary>
	/// Gives every scene a first person camera that player one's pad flies; the camera script holds
	/// its look (a unit vector), position, fov (radians) and clipping distances.
	/// </summary>
	public class GameCameraFactory : INCameraFactory {
		public BCCamera createCamera(BCPropertyScript sceneScript, BCPropertyScript cameraScript) {
			return new BCFirstPersonHumanCameraGamePad(cameraScript.getVector3("look"), cameraScript.getVector3("position"),
				cameraScript.getFloat("fov"), INEngine.instance.ASPECT_RATIO, cameraScript.getFloat("z-near"), cameraScript.getFloat("z-far"));
		}
	}
}
