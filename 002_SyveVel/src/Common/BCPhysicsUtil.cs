/*
 * Kinematic helpers for position under constant velocity, position under constant acceleration (p
 * + v·t + ½·a·t²) and velocity (v + a·t). For example, p=0, v=2, a=4 and t=1 give position 4 and
 * velocity 6.
 */
using Microsoft.Xna.Framework;
namespace SyveVel.Common {
  public class BCPhysicsUtil {
    public static Vector3 getPosition(Vector3 oldPosition, Vector3 velocity, float time) {
      return oldPosition + velocity*time;
    }

    public static Vector3 getPosition(Vector3 oldPosition, Vector3 velocity, Vector3 acceleration, float time) {
      return oldPosition + velocity * time + acceleration * (1/2.0f * time * time);
    }

    public static Vector3 getVelocity(Vector3 oldVelocity, Vector3 acceleration, float time) {
      return oldVelocity + acceleration * time;
    }
  }
}
