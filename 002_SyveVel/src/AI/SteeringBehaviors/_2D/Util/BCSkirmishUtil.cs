/*
 * Finds the first obstacle, across the skirmish spaces in list order, whose radius circle contains
 * a 2D point, or returns null if none does.
 */
using SyveVel.Util;
using SyveVel.AI.SkirmishSpace;
using SyveVel.Util.Obstacle;
using Microsoft.Xna.Framework;

namespace SyveVel.AI.SteeringBehaviors._2D.Util
{
	public class BCSkirmishUtil
	{

		public static BCObstacle getContainer (BCPooledLinkedList<BCSkirmishSpace> world, Vector2 targetPos)
		{
			var container = world.First ();
			BCObstacle cont = null;
			BCObstacle obstacle;
			Vector2 vec = Vector2.Zero;
			while (container != null && cont == null) {
				for (int j=0; j<container.Value.getObstacleCount(); j++) {
					obstacle = container.Value.getObstacle (j);
					// The matrix translation's X and Z become the 2D position; strict less-than
					// leaves points exactly on the rim outside.
					vec.X = obstacle.transform.M41;
					vec.Y = obstacle.transform.M43;
					if (Vector2.DistanceSquared (vec, targetPos) < obstacle.radius * obstacle.radius) {
						cont = obstacle;
						break;
					}   
				}
				
				container = container.Next;
			}
			return cont;
		}

	}
}
