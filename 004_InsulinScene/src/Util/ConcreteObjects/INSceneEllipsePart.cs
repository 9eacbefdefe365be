/*
 * Moves an ellipsoid-bounded dynamic part through an octree-partitioned scene once per update,
 * resolving collisions by repeated slide passes. Each moving update first clamps the step. It then
 * inflates the ellipse to decide whether the set of overlapped octree nodes can change. If it can,
 * it walks neighbour nodes ahead of the motion; if not, it tests only the nodes already
 * overlapped. The scene then receives node add/remove lists for this part, and derived draw-depth
 * lists for the visual parts. Collision, touch and ground-change events come out of the same pass,
 * and pooled scratch lists and data objects are reused between updates.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Insulin.Scene.Object;
using SyveVel.Common;
using SyveVel.Util;
using Insulin.Scene.Object.Collision;
using SyveVel.Util.Sort.Octree;
using Insulin.Scene.Object.Dynamic;
using Insulin.Scene.Conditions.ModelRegistrator;
using SyveVel.Common.Bounding.Cube;

namespace Insulin.Scene.Util.ConcreteObjects
{
	/// <summary>
	/// Its collision shape is an ellipsoid placed by ellipseOwner's transform, so every position
	/// change made while resolving collisions is written back through ellipseOwner.setTransform.
	/// </summary>
	public class INSceneEllipsePart<D> : INDynamicSceneObjectPart<D>
	{
		// Amount of time travel of moving points... i.e. updates
		private const float MAX_MOVEMENT = 1.5f;
		/// <summary>
		/// Must stay equal to MAX_MOVEMENT squared (1.5 × 1.5), since update compares the squared
		/// step with this and rescales with the other.
		/// </summary>
		private const float MAX_MOVEMENT_SQ = 2.25f;

		/** Ground informations **/

		/// <summary>
		/// The current ground of this dynamic part. 
		/// </summary>
		INScenePart<D> currentGround = null;

		/// <summary>
		/// How large is the ground surface? The bigger the greater will be the area considering ground
		/// </summary>
		float groundSurfaceSize = 0.25f;

		/// <summary>
		/// Contains all registered listeners of on ground events.
		/// </summary>
		BCPooledLinkedList<INGroundChangeListener<D>> groundChangeListeners = new BCPooledLinkedList<INGroundChangeListener<D>>();
		/** END Ground informations **/

		public SyveVel.Common.Bounding.Ellipse.BCEllipseBounding ellipseBounding;
		/// <summary>
		/// Source of the current and future transforms; only its translation row (M41–M43) is
		/// rewritten by the move loops.
		/// </summary>
		public INTransformationManager<D> ellipseOwner;
		/// <summary>
		/// Performs every pairwise test and writes the result, including t, collision point, slide
		/// movement and plane normal, into the scratch collision data that the loops compare.
		/// </summary>
		public INSceneCollisionStrategy<D> collisionStrategy;
		/// <summary>
		/// Defines the recursion depth while resolving collisions.
		/// Must be more than 0. Recommended value 4. Default: 4
		/// </summary>
		public int recursionCount;

		/// <summary>
		/// Event sent to touched objects
		/// </summary>
		private INTouchEvent<D> iTouchEvent;

		// precreation flag
		private static System.Object precreationFlag = new System.Object();
		/// <summary>
		/// Static, so one instance per closed type D is shared by all parts of that type and
		/// guarded by precreationFlag; it is non-null only between onEncounterLoad and
		/// onEncounterUnload.
		/// </summary>
		private static BCPooledLinkedList<BCPooledLinkedList<INSceneNode<D>>> precreatedLists = null;

		/// <summary>
		/// update reads visualParts[0] unconditionally, so at least one entry must be added before
		/// the first update that moves past the minimum distance.
		/// </summary>
		public List<INDynamicSceneObjectPart<D>> visualParts = new List<INDynamicSceneObjectPart<D>>();

		/// <summary>
		/// Touched objects
		/// </summary>
		private BCPooledLinkedList<INSceneObject<D>> touchedObjects = new BCPooledLinkedList<INSceneObject<D>>
				(16);
		/// <summary>
		/// Touched objects collision positions
		/// </summary>
		private BCPooledLinkedList<Vector3> touchedObjectsPositions = new BCPooledLinkedList<Vector3>
				(16);

		/// <summary>
		/// Pools
		/// </summary>
		private BCObjectPool<BCPooledLinkedList<INSceneNode<D>>> sceneNodeListPool =
			new BCObjectPool<BCPooledLinkedList<INSceneNode<D>>>(createSceneNodeList, 16);
		/// <summary>
		/// Each move variant pops two entries and pushes both back before returning.
		/// </summary>
		private BCObjectPool<INSceneCollisionData<D>> collisionDataPool =
			new BCObjectPool<INSceneCollisionData<D>>(createCollisionData);
		/// <summary>
		/// Scratch lists emptied at the start of every moving update, then handed to the scene's
		/// updateDynamicPart.
		/// </summary>
		private BCPooledLinkedList<INSceneNode<D>> toAddList = new BCPooledLinkedList<INSceneNode<D>>(8);
		private BCPooledLinkedList<INSceneNode<D>> toRemoveList = new BCPooledLinkedList<INSceneNode<D>>(8);

		/// <summary>
		/// Filled by prepareVisualLists and applied to every entry of visualParts.
		/// </summary>
		private BCPooledLinkedList<INSceneNode<D>> toAddListVisual = new BCPooledLinkedList<INSceneNode<D>>(8);
		private BCPooledLinkedList<INSceneNode<D>> toRemoveListVisual = new BCPooledLinkedList<INSceneNode<D>>(8);

		/// <summary>
		/// Static, so the event objects are shared by all parts with the same D; fireCollisionEvent
		/// returns each one after use.
		/// </summary>
		private static BCObjectPool<INBasicCollisionEvent<D>> eventPool =
			new BCObjectPool<INBasicCollisionEvent<D>>(eventCreator);

		/// <summary>
		/// Holds the temporary "still intersecting" lists built inside prepareVisualLists.
		/// </summary>
		private static BCObjectPool<BCPooledLinkedList<INSceneNode<D>>> auxIntersectingPool =
			new BCObjectPool<BCPooledLinkedList<INSceneNode<D>>>(createAuxIntersecting);

		private BCObjectPool<INWillChangeVars> willChangeVarPool =
			new BCObjectPool<INWillChangeVars>(createWillChangeVar);

		/// <summary>
		/// Scratch bundle for willChangeNodesImpl and isNotInitialAndValid, pooled so that the
		/// node-change test allocates nothing per update.
		/// </summary>
		private class INWillChangeVars
		{
			// BEGIN: Local data created and destroyed all the time
			public Vector3 min, max;
			public BoundingBox boxAux;
			public BCCubeBounding cubeAux =
					new BCCubeBounding(Vector3.Zero, Vector3.One, null);
			/// <summary>
			/// Eight slots: the multi-node path of willChangeNodesImpl records one box per initial
			/// node here.
			/// </summary>
			public BoundingBox[] initialBoxes = new BoundingBox[8];
			// END: Local data created and destroyed all the time



			// BEGIN: Encapsulated shared variables and silly parameter passing
			public int inilialsCount;
			public bool contained;
			public Vector3 boxExtent;
			public Vector3 boxPoint;
			public Vector3 innerMax;
			public Vector3 innerMin;
			/// <summary>
			/// Half the side of the probe cube that isNotInitialAndValid builds around boxPoint.
			/// </summary>
			public float halfLength;
			// END: Encapsulated shared variables and silly parameter passing
		}

		/// <summary>
		/// Instantiates a new scene node.
		/// </summary>
		/// <param name="owner">An owner (tree node) of the part of object.</param>
		/// <param name="ellipseRadius">An ellipse radius</param>
		/// <param name="ellipseOwner">A owner transformation used to move in order to calculate collision</param>
		/// <param name="minDistance">
		/// A min distance that can be reach in order to "consider no movement" within
		/// this part of the object
		/// </param>
		public INSceneEllipsePart(INDynamicSceneObject<D> owner, Vector3 ellipseRadius,
				INTransformationManager<D> ellipseOwner, float minDistance,
				int recursionCount, INSceneCollisionStrategy<D> collisionStrategy,
				int concretePartType) :
				base(owner, 1, concretePartType)
		{
			// minDistance goes into the bounding; its minDistanceSquared is the "no movement"
			// threshold used by update and the move loops.
			this.ellipseOwner = ellipseOwner;
			this.ellipseBounding = new SyveVel.Common.Bounding.Ellipse.BCEllipseBounding(ellipseRadius,
					ellipseOwner, minDistance);
			this.recursionCount = recursionCount;
			this.collisionStrategy = collisionStrategy;
			// One touch event is created per part and reused for every touched object.
			this.iTouchEvent = new INTouchEvent<D>(this);
		}

		/// <summary>
		/// Forces this part to be considered as not standing on any ground.
		/// </summary>
		public void forceOnAir()
		{
			// Listeners are notified with null even when the part was already airborne.
			this.currentGround = null;
			sendGroundChangeEvent(this.currentGround);
		}

		/// <summary>
		/// Sets the current desired force of this ellipse part
		/// </summary>
		public void setUserDesiredForce(Vector3 desiredForce)
		{
			// Zero is handled apart because normalizing a zero Vector3 yields NaN components.
			if (desiredForce == Vector3.Zero)
			{
				this.ellipseOwner.userDesiredForce = Vector3.Zero;
				this.ellipseOwner.userDesiredForceUV = Vector3.Zero;
				return;
			}

			this.ellipseOwner.userDesiredForce = desiredForce;
			// desiredForce is a struct copy, so only the local value is normalized: (3,0,4) stores
			// force (3,0,4) and unit vector (0.6,0,0.8).
			desiredForce.Normalize();
			this.ellipseOwner.userDesiredForceUV = desiredForce;
		}

		/// <summary>
		/// Impacts memory usage. HAS to be called before scene update.
		/// </summary>
		public static void onEncounterLoad()
		{
			// Replaces any earlier set with 60 fresh lists of capacity 8; a second load discards
			// the lists not yet taken.
			lock (precreationFlag)
			{
				precreatedLists = new BCPooledLinkedList<BCPooledLinkedList<INSceneNode<D>>>();
				for (int count = 0; count < 60; count++)
				{
					precreatedLists.AddLast(new BCPooledLinkedList<INSceneNode<D>>(8));
				}
			}
		}

		/// <summary>
		/// Release allocated resources.
		/// </summary>
		public static void onEncounterUnload()
		{
			lock (precreationFlag)
			{
				precreatedLists = null;
			}
		}

		/// <summary>
		/// Method used to create new scene node lists.
		/// </summary>
		public static BCPooledLinkedList<INSceneNode<D>> createSceneNodeList()
		{
			lock (precreationFlag)
			{
				// Factory for sceneNodeListPool: it hands out precreated lists from the front
				// while any remain, then allocates new ones of capacity 4.
				if (precreatedLists != null && precreatedLists.Count() > 0)
				{
					LinkedListNode<BCPooledLinkedList<INSceneNode<D>>> firstList =
							precreatedLists.First();
					BCPooledLinkedList<INSceneNode<D>> t = firstList.Value;
					precreatedLists.Remove(firstList);
					return t;
				}
				else
				{
					return new BCPooledLinkedList<INSceneNode<D>>(4);
				}
			}
		}

		/// <summary>
		/// Method used to create new collision event.
		/// </summary>
		public static INBasicCollisionEvent<D> eventCreator()
		{
			return new INBasicCollisionEvent<D>();
		}

		/// <summary>
		/// Takes the instance lock, as isObjectTouched and touchObject do; the position list is
		/// emptied by fireTouchEvents.
		/// </summary>
		private void resetTouchedObjects()
		{
			lock (this)
			{
				touchedObjects.clear();
			}
		}

		/// <summary>
		/// Linear scan comparing the part's owner by reference against each touched object.
		/// </summary>
		public bool isObjectTouched(INScenePart<D> part)
		{
			lock (this)
			{
				for (LinkedListNode<INSceneObject<D>> node = touchedObjects.First();
						node != null; node = node.Next)
				{
					if (node.Value == part.owner)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Assumes that receiver is not colliding with the part!!!!
		/// </summary>
		/// <param name="part"></param>
		public void touchObject(INScenePart<D> part, Vector3 collisionPoint)
		{
			// Both lists are appended in step so fireTouchEvents can walk them in parallel; the
			// same owner may be added more than once.
			lock (this)
			{
				touchedObjects.AddLast(part.owner);
				touchedObjectsPositions.AddLast(collisionPoint);
			}
		}

		/// <summary>
		/// Flags each touched object as the closest collision when its touch point is nearer the
		/// current centre than the resolved collision point. With center (0,0,0) and collision at
		/// (1,0,0), distance² is 1: a touch at (0.5,0,0) gives 0.25, which is closest, while
		/// (2,0,0) gives 4, which is not. Without a collision, every touch counts as closest.
		/// </summary>
		public void fireTouchEvents(bool collided, Vector3 collisionPoint)
		{
			Vector3 center = getCenter();
			float closestDistance;

			if (collided)
			{
				closestDistance = Vector3.DistanceSquared(center, collisionPoint);
			}
			else
			{
				closestDistance = float.PositiveInfinity;
			}

			lock (this)
			{
				LinkedListNode<Vector3> collisionPosition = this.touchedObjectsPositions.First();
				for (LinkedListNode<INSceneObject<D>> objectNode = this.touchedObjects.First();
						objectNode != null; objectNode = objectNode.Next)
				{
					iTouchEvent.setClosestCollision(
							Vector3.DistanceSquared(center, collisionPosition.Value) < closestDistance);
					objectNode.Value.handleEvent(iTouchEvent);

					collisionPosition = collisionPosition.Next;
				}
			}
			// Both lists are cleared after delivery, so touches never carry over to the next
			// update.
			this.touchedObjects.clear();
			this.touchedObjectsPositions.clear();
		}

		public static INSceneCollisionData<D> createCollisionData()
		{
			return new INSceneCollisionData<D>();
		}

		/// <summary>
		/// The closer to 0 the smaller is the area.
		/// </summary>
		/// <param name="groundSurfaceSize"></param>
		public void setGroundSurfaceSize(float groundSurfaceSize)
		{
			// Read by fireCollisionEvent as the bound on Dot(normal, Down) + 1, which ranges 0..2
			// for a unit normal.
			this.groundSurfaceSize = groundSurfaceSize;
		}

		/// <summary>
		/// Assumes listener != null.
		/// </summary>
		/// <param name="listener"></param>
		public void addGroundChangeListener(INGroundChangeListener<D> listener)
		{
			// Ground state is computed in fireCollisionEvent only while at least one listener is
			// registered.
			this.groundChangeListeners.AddLast(listener);
		}

		protected override void update(GameTime gameTime)
		{
			// Paired with notifyUpdateEnd in onSceneUpdateEnd.
			this.ellipseOwner.notifyUpdateStart();
			// Only the translation difference between the future and current transforms is used;
			// rotation plays no part in the collision step.
			Vector3 movement = (BCMathUtil.extractPosition(ellipseOwner.getFutureTransform(gameTime)) -
					BCMathUtil.extractPosition(this.ellipseOwner.getTransform()));
			float moveSq = movement.LengthSquared();

			// If this transformation is such a small movement that it is irrelevant.
			// Simple test improves performance as some items stay without moving
			if (moveSq < ellipseBounding.minDistanceSquared)
			{
				// Early exit: touch lists, node lists and events are left untouched for this
				// update.
				ellipseOwner.realVelocity = Vector3.Zero;
				return;
			}

			// Avoid large movements that may skip some object
			if (moveSq > MAX_MOVEMENT_SQ)
			{
				// Clamps the step length to MAX_MOVEMENT: (3,0,4) has squared length 25 > 2.25, so
				// it becomes (0.6,0,0.8) × 1.5 = (0.9,0,1.2).
				movement.Normalize();
				movement *= MAX_MOVEMENT;
			}

			// Captured before any slide pass, so the velocity below reflects where the part
			// actually ended up.
			Vector3 orignalTransformedPosition = BCMathUtil.extractPosition(getTransform());

			resetTouchedObjects();

			// Cleared before use, since the scene consumed last update's contents.
			this.toAddList.clear();
			this.toRemoveList.clear();

			bool collided;
			Vector3 collisionPoint;
			// When nodes may change, move fills toAddList with every node overlapped at the end.
			// All starting nodes then go to toRemoveList, and prepareUpdateLists cancels the ids
			// present in both. Otherwise staticMove only lists nodes left behind, and toAddList
			// stays empty.
			if (willChangeNodes(movement, this.intersecctingNodes))
			{
				move(movement, this.intersecctingNodes,
					this.recursionCount, toAddList, out collided, out collisionPoint);

				// Copying the starting nodes into toRemoveList is what lets prepareUpdateLists
				// reduce the two lists to a true difference.
				for (LinkedListNode<INSceneNode<D>> initial = this.intersecctingNodes.First();
						initial != null; initial = initial.Next)
				{
					toRemoveList.AddFirst(initial.Value);
				}

				prepareUpdateLists(toRemoveList, toAddList);
			}
			else
			{
				// Collisions are tested only against the nodes already overlapped, since the
				// inflated ellipse stayed inside them.
				staticMove(movement, this.intersecctingNodes,
					this.recursionCount, this.toRemoveList, out collided, out collisionPoint);
			}

			// Runs after the move, so the touch distances are measured from the new centre.
			fireTouchEvents(collided, collisionPoint);

			this.owner.owner.updateDynamicPart(this, toRemoveList, toAddList);

			// The node changes are lifted to their ancestors at sceneDrawDepth and compared with
			// visualParts[0]'s nodes; the same two lists are then applied to every visual part.
			prepareVisualLists(owner.owner.sceneDrawDepth, toRemoveList, toAddList,
					this.intersecctingNodes, this.visualParts[0].intersecctingNodes,
					toRemoveListVisual, toAddListVisual);

			for (var i = 0; i < this.visualParts.Count; i++)
			{
				this.owner.owner.updateDynamicPart((this.visualParts[i] as INDynamicSceneObjectPart<D>), toRemoveListVisual, toAddListVisual);
			}

			// If the real displacement exceeds the requested step, it is cut to 0.7 of the step
			// length: step length 1 and displacement (2,0,0) give (0.7,0,0).
			Vector3 moveWithVisuals = BCMathUtil.extractPosition(getTransform()) - orignalTransformedPosition;

			if (moveWithVisuals.LengthSquared() > movement.LengthSquared())
			{
				moveWithVisuals.Normalize();
				moveWithVisuals = moveWithVisuals * movement.Length() * 0.7f;
			}

			// Converted to units per second: a displacement of 0.05 over 1/60 s gives 3.
			ellipseOwner.realVelocity = moveWithVisuals / (float)gameTime.ElapsedGameTime.TotalSeconds;
		}

		private static INWillChangeVars createWillChangeVar()
		{
			return new INWillChangeVars();
		}

		/// <summary>
		/// Grows every radius by the largest absolute component of the step, so the test covers the
		/// whole sweep in any direction. For (0.2,-0.5,0.1), each radius gains 0.5. The radii are
		/// restored before returning because the same bounding is used by the collision tests.
		/// </summary>
		private bool willChangeNodes(Vector3 movement, BCPooledLinkedList<INSceneNode<D>> initials)
		{
			INWillChangeVars vars = this.willChangeVarPool.pop();
			float e = Math.Abs(movement.X);

			if (Math.Abs(movement.Y) > e)
			{
				e = Math.Abs(movement.Y);
			}

			if (Math.Abs(movement.Z) > e)
			{
				e = Math.Abs(movement.Z);
			}
			this.ellipseBounding.radius.X += e;
			this.ellipseBounding.radius.Y += e;
			this.ellipseBounding.radius.Z += e;

			bool result = willChangeNodesImpl(initials, vars);

			this.ellipseBounding.radius.X -= e;
			this.ellipseBounding.radius.Y -= e;
			this.ellipseBounding.radius.Z -= e;

			this.willChangeVarPool.push(vars);

			return result;
		}

		/// <summary>
		/// True when boxPoint lies outside every recorded initial box and the probe cube around it
		/// touches the inflated ellipse, meaning the ellipse can reach space that no current node
		/// covers.
		/// </summary>
		private bool isNotInitialAndValid(INWillChangeVars vars)
		{
			vars.contained = false;
			for (int i = 0; i < vars.inilialsCount; i++)
			{
				if (vars.initialBoxes[i].Contains(vars.boxPoint) == ContainmentType.Contains)
				{
					vars.contained = true;
					break;
				}
			}
			if (!vars.contained)
			{
				vars.boxAux.Min.X = vars.boxPoint.X - vars.halfLength;
				vars.boxAux.Min.Y = vars.boxPoint.Y - vars.halfLength;
				vars.boxAux.Min.Z = vars.boxPoint.Z - vars.halfLength;
				vars.boxAux.Max.X = vars.boxPoint.X + vars.halfLength;
				vars.boxAux.Max.Y = vars.boxPoint.Y + vars.halfLength;
				vars.boxAux.Max.Z = vars.boxPoint.Z + vars.halfLength;

				if (ellipseBounding.Intersects(vars.boxAux))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A false result means the inflated ellipse provably stays inside the current nodes. Any
		/// case not proven falls through to true, which makes update take the more expensive
		/// neighbour walk.
		/// </summary>
		private bool willChangeNodesImpl(BCPooledLinkedList<INSceneNode<D>> initials, INWillChangeVars vars)
		{
			// Boxes are clustered already. It is expensive to split it further. Go on.
			if (initials.Count() == 1)
			{
				// With one node, false is returned only if that node's bounding fully contains the
				// inflated ellipse.
				LinkedListNode<INSceneNode<D>> node = initials.First();
				if (node.Value.owner.bounding.FullyContains(ellipseBounding))
				{
					return false;
				}
			}
			else
			{
				int i = 0;
				// The bounds start at ±infinity so that the first box sets both.
				vars.min.X = float.PositiveInfinity;
				vars.min.Y = float.PositiveInfinity;
				vars.min.Z = float.PositiveInfinity;
				vars.max.X = float.NegativeInfinity;
				vars.max.Y = float.NegativeInfinity;
				vars.max.Z = float.NegativeInfinity;

				LinkedListNode<INSceneNode<D>> node = initials.First();
				while (node != null)
				{
					vars.boxAux = node.Value.owner.bounding.getTransformedBounding();

					if (vars.boxAux.Min.X < vars.min.X)
					{
						vars.min.X = vars.boxAux.Min.X;
					}
					if (vars.boxAux.Min.Y < vars.min.Y)
					{
						vars.min.Y = vars.boxAux.Min.Y;
					}
					if (vars.boxAux.Min.Z < vars.min.Z)
					{
						vars.min.Z = vars.boxAux.Min.Z;
					}

					if (vars.boxAux.Max.X > vars.max.X)
					{
						vars.max.X = vars.boxAux.Max.X;
					}
					if (vars.boxAux.Max.Y > vars.max.Y)
					{
						vars.max.Y = vars.boxAux.Max.Y;
					}
					if (vars.boxAux.Max.Z > vars.max.Z)
					{
						vars.max.Z = vars.boxAux.Max.Z;
					}

					// Records each box so the probes can skip points already covered by a current
					// node.
					vars.initialBoxes[i] = vars.boxAux;

					node = node.Next;
					i++;
				}

				// For two nodes the union box is used as the container, by reusing cubeAux's
				// worker box.
				if (initials.Count() == 2)
				{
					vars.cubeAux.worker.Min = vars.min;
					vars.cubeAux.worker.Max = vars.max;
					if (vars.cubeAux.FullyContains(ellipseBounding))
					{
						return false;
					}
				}
				else
				{
					vars.boxExtent.X = vars.max.X - vars.min.X;
					vars.boxExtent.Y = vars.max.Y - vars.min.Y;
					vars.boxExtent.Z = vars.max.Z - vars.min.Z;

					// The union counts as non-cubic when Y or Z differs from X by more than a
					// quarter of X: extent (4,4,2) gives a threshold of 1 and |4−2| = 2, so it is
					// non-cubic.
					float minDifferenceForNotCube = vars.boxExtent.X / 4;

					if (Math.Abs(vars.boxExtent.X - vars.boxExtent.Y) > minDifferenceForNotCube ||
							Math.Abs(vars.boxExtent.X - vars.boxExtent.Z) > minDifferenceForNotCube)
					{
						// Three nodes in a non-cubic union are treated as a slab of cells, and
						// cell centres are probed. halfLength starts at the X extent, is replaced
						// by Y when Y is smaller (else by Z when Z is smaller), and is then
						// halved.
						if (initials.Count() == 3)
						{
							vars.inilialsCount = 3;
							bool allSame = true;
							bool xdiffenrtThanYZ = false;

							vars.halfLength = vars.boxExtent.X;
							if (vars.boxExtent.Y < vars.halfLength)
							{
								allSame = false;
								xdiffenrtThanYZ = true;
								vars.halfLength = vars.boxExtent.Y;
							}
							else if (vars.boxExtent.Z < vars.halfLength)
							{
								allSame = false;
								vars.halfLength = vars.boxExtent.Z;
							}

							vars.halfLength /= 2;


							vars.innerMin.X = vars.min.X + vars.halfLength;
							vars.innerMin.Y = vars.min.Y + vars.halfLength;
							vars.innerMin.Z = vars.min.Z + vars.halfLength;
							vars.boxPoint = vars.innerMin;
							// Example: min (0,0,0) and max (2,1,2) give halfLength 0.5. The probes
							// are (0.5,0.5,0.5), (1.5,0.5,1.5), (0.5,0.5,1.5) and (1.5,0.5,0.5),
							// the four cell centres of a 2×1×2 slab. Three are covered by nodes,
							// and the fourth is the gap checked for reach.
							if (isNotInitialAndValid(vars))
							{
								return true;
							}

							vars.innerMax.X = vars.max.X - vars.halfLength;
							vars.innerMax.Y = vars.max.Y - vars.halfLength;
							vars.innerMax.Z = vars.max.Z - vars.halfLength;
							vars.boxPoint = vars.innerMax;
							if (isNotInitialAndValid(vars))
							{
								return true;
							}

							if (allSame)
							{
								vars.boxPoint.X = vars.innerMin.X;
								vars.boxPoint.Y = vars.innerMin.Y;
								vars.boxPoint.Z = vars.innerMax.Z;
								if (isNotInitialAndValid(vars))
								{
									return true;
								}

								vars.boxPoint.X = vars.innerMin.X;
								vars.boxPoint.Y = vars.innerMax.Y;
								vars.boxPoint.Z = vars.innerMin.Z;
								if (isNotInitialAndValid(vars))
								{
									return true;
								}
							}
							else if (xdiffenrtThanYZ)
							{
								vars.boxPoint.X = vars.innerMin.X;
								vars.boxPoint.Y = vars.innerMin.Y;
								vars.boxPoint.Z = vars.innerMax.Z;
								if (isNotInitialAndValid(vars))
								{
									return true;
								}

								vars.boxPoint.X = vars.innerMax.X;
								vars.boxPoint.Y = vars.innerMin.Y;
								vars.boxPoint.Z = vars.innerMin.Z;
								if (isNotInitialAndValid(vars))
								{
									return true;
								}
							}
							else
							{
								vars.boxPoint.X = vars.innerMin.X;
								vars.boxPoint.Y = vars.innerMax.Y;
								vars.boxPoint.Z = vars.innerMin.Z;
								if (isNotInitialAndValid(vars))
								{
									return true;
								}

								vars.boxPoint.X = vars.innerMax.X;
								vars.boxPoint.Y = vars.innerMin.Y;
								vars.boxPoint.Z = vars.innerMin.Z;
								if (isNotInitialAndValid(vars))
								{
									return true;
								}
							}
							// None of the probed cells was both uncovered and reached, so the
							// overlapped node set cannot change.
							return false;
						}
						else
						{
							// More than three nodes in a non-cubic union fall back to the
							// union-box containment test.
							vars.cubeAux.worker.Min = vars.min;
							vars.cubeAux.worker.Max = vars.max;
							if (vars.cubeAux.FullyContains(ellipseBounding))
							{
								return false;
							}
						}
					}
					else
					{
						vars.inilialsCount = initials.Count();
						// Taken for granted case where is already cube and the boundary didn't move.
						if (vars.inilialsCount == 8)
						{
							vars.cubeAux.worker.Min = vars.min;
							vars.cubeAux.worker.Max = vars.max;
							if (vars.cubeAux.FullyContains(ellipseBounding))
							{
								return false;
							}
						}
						else
						{
							// Treats the union as 2×2×2 cells: min (0,0,0) and max (4,4,4) give
							// halfLength 1, and the eight probes are the cell centres (1|3, 1|3,
							// 1|3), each probe cube matching one cell.
							vars.halfLength = vars.boxExtent.X / 4f;

							// The shell is algways a square box formed of of line wire of cubes.
							vars.innerMin.X = vars.min.X + vars.halfLength;
							vars.innerMin.Y = vars.min.Y + vars.halfLength;
							vars.innerMin.Z = vars.min.Z + vars.halfLength;


							vars.innerMax.X = vars.max.X - vars.halfLength;
							vars.innerMax.Y = vars.max.Y - vars.halfLength;
							vars.innerMax.Z = vars.max.Z - vars.halfLength;

							vars.boxPoint = vars.innerMax;
							if (isNotInitialAndValid(vars))
							{
								return true;
							}

							vars.boxPoint.X = vars.innerMax.X;
							vars.boxPoint.Y = vars.innerMax.Y;
							vars.boxPoint.Z = vars.innerMin.Z;
							if (isNotInitialAndValid(vars))
							{
								return true;
							}

							vars.boxPoint.X = vars.innerMax.X;
							vars.boxPoint.Y = vars.innerMin.Y;
							vars.boxPoint.Z = vars.innerMax.Z;
							if (isNotInitialAndValid(vars))
							{
								return true;
							}

							vars.boxPoint.X = vars.innerMax.X;
							vars.boxPoint.Y = vars.innerMin.Y;
							vars.boxPoint.Z = vars.innerMin.Z;
							if (isNotInitialAndValid(vars))
							{
								return true;
							}

							vars.boxPoint.X = vars.innerMin.X;
							vars.boxPoint.Y = vars.innerMax.Y;
							vars.boxPoint.Z = vars.innerMax.Z;
							if (isNotInitialAndValid(vars))
							{
								return true;
							}

							vars.boxPoint.X = vars.innerMin.X;
							vars.boxPoint.Y = vars.innerMax.Y;
							vars.boxPoint.Z = vars.innerMin.Z;
							if (isNotInitialAndValid(vars))
							{
								return true;
							}

							vars.boxPoint.X = vars.innerMin.X;
							vars.boxPoint.Y = vars.innerMin.Y;
							vars.boxPoint.Z = vars.innerMax.Z;
							if (isNotInitialAndValid(vars))
							{
								return true;
							}

							vars.boxPoint = vars.innerMin;
							if (isNotInitialAndValid(vars))
							{
								return true;
							}

							// Every cell is either covered by a node or not reached by the
							// ellipse.
							return false;
						}
					}
				}
			}
			// Defalts to true to calculate in real model bouding box
			// Done in order to save time in complex evaluations
			return true;
		}

		/// <summary>
		/// Slide passes restricted to the starting nodes. Each pass finds the earliest hit, moves t
		/// of the remaining step and continues with the strategy's slide vector, constrained by the
		/// previous plane normal. Afterwards it fires the collision event and lists the nodes no
		/// longer touched.
		/// </summary>
		private void staticMove(Vector3 movement, BCPooledLinkedList<INSceneNode<D>> initials,
				int recursionCount, BCPooledLinkedList<INSceneNode<D>> toRemove,
				out bool collided, out Vector3 collisionPoint)
		{
			INSceneCollisionData<D> existentCollisionData = this.collisionDataPool.pop();
			INSceneCollisionData<D> resultCollisionData = this.collisionDataPool.pop();

			resultCollisionData.collided = false;
			// The t of +infinity is a sentinel, so the first real hit always wins the t
			// comparison.
			resultCollisionData.t = float.PositiveInfinity;
			resultCollisionData.collisionPart = null;

			Vector3 utilizedMovement = movement;
			bool usePlane = false;
			Vector3 normalOfPreviousPlane = Vector3.Zero;

			int collisionID = this.owner.owner.nodesCollisionManager.getCollisionId();
			LinkedListNode<INSceneNode<D>> node = initials.First();
			while (node != null)
			{
				// Every starting node is passed the current collisionID before any test.
				node.Value.testedForCollision(collisionID);
				node = node.Next;
			}

			collided = false;
			collisionPoint = Vector3.Zero;
			while (recursionCount > 0)
			{
				testCollisionImpl(collisionID, initials, utilizedMovement,
					usePlane, normalOfPreviousPlane,
					existentCollisionData, resultCollisionData);

				if (resultCollisionData.collided)
				{
					collided = true;
					collisionPoint = resultCollisionData.collisionPoint;
				}

				if (!resultCollisionData.collided)
				{
					// With no hit, the rest of the step is applied in full (t = 1) and the loop
					// ends after this pass.
					recursionCount = 0;
					resultCollisionData.t = 1;
				}

				// Only the translation row is rewritten, so rotation and scale of the owner
				// transform are kept.
				Vector3 newPosition = BCMathUtil.extractPosition(ellipseOwner.getTransform()) +
						(utilizedMovement * resultCollisionData.t);
				Matrix newTransform = ellipseOwner.getTransform();
				newTransform.M41 = newPosition.X;
				newTransform.M42 = newPosition.Y;
				newTransform.M43 = newPosition.Z;
				ellipseOwner.setTransform(newTransform);
				collisionID = this.owner.owner.nodesCollisionManager.getCollisionId();

				// The next pass uses the strategy's slide vector, with the hit plane as the
				// constraint.
				utilizedMovement = resultCollisionData.newMovement;
				recursionCount--;
				usePlane = true;
				normalOfPreviousPlane = resultCollisionData.normalOfNewPlane;
				resultCollisionData.collided = false;
				resultCollisionData.t = float.PositiveInfinity;

				if (recursionCount > 0 && movement.LengthSquared() < ellipseBounding.minDistanceSquared)
				{
					recursionCount = 0;
				}
			}

			// Fire event
			fireCollisionEvent(resultCollisionData, utilizedMovement);

			// Calculate intersecting nodes
			for (LinkedListNode<INSceneNode<D>> intersecting = initials.First();
					intersecting != null; intersecting = intersecting.Next)
			{
				// The static path never adds nodes; it only drops those the moved ellipse no
				// longer intersects.
				if (!ellipseBounding.Intersects(intersecting.Value.owner.bounding.getTransformedBounding()))
				{
					toRemove.AddLast(intersecting.Value);
				}
			}

			// Recycling
			this.collisionDataPool.push(resultCollisionData);
			this.collisionDataPool.push(existentCollisionData);
		}

		/// <summary>
		/// Walks up parents until treeDepth equals drawDepth; the node or one of its ancestors must
		/// sit at that depth, because the loop has no other stop.
		/// </summary>
		private static SyveVel.Util.Sort.Octree.BCOctree<INSceneNode<D>> getVisualParent(int drawDepth,
				SyveVel.Util.Sort.Octree.BCOctree<INSceneNode<D>> octree)
		{
			for (;
					octree.treeDepth != drawDepth;
					octree = octree.parent);

			return octree;
		}

		public static BCPooledLinkedList<INSceneNode<D>> createAuxIntersecting()
		{
			BCPooledLinkedList<INSceneNode<D>> aux = new BCPooledLinkedList<INSceneNode<D>>(8);
			aux.dontRecycleValues();
			return aux;
		}

		/// <summary>
		/// Lifts node-level changes to draw-depth ancestors. A parent is added when an added node's
		/// parent is not yet in the visual list. It is removed only when no remaining or added node
		/// shares it. Example: siblings A and B share parent P; if A leaves while B stays, P is
		/// kept.
		/// </summary>
		public static void prepareVisualLists(int sceneDrawDepth,
				BCPooledLinkedList<INSceneNode<D>> toRemoveList,
				BCPooledLinkedList<INSceneNode<D>> toAddList,
				BCPooledLinkedList<INSceneNode<D>> intersectingNodes,
				BCPooledLinkedList<INSceneNode<D>> intersectingNodesVisual,
				BCPooledLinkedList<INSceneNode<D>> toRemoveListVisual,
				BCPooledLinkedList<INSceneNode<D>> toAddListVisual)
		{
			toRemoveListVisual.clear();
			toAddListVisual.clear();

			// Add = being added - already added;
			LinkedListNode<INSceneNode<D>> nodeToAdd = toAddList.First();
			while (nodeToAdd != null)
			{
				BCOctree<INSceneNode<D>> finalParent = getVisualParent(sceneDrawDepth, nodeToAdd.Value.owner);
				LinkedListNode<INSceneNode<D>> nodeIntersecting = intersectingNodesVisual.First();
				bool exist = false;
				while (nodeIntersecting != null)
				{
					if (nodeIntersecting.Value.owner == finalParent)
					{
						exist = true;
						break;
					}
					nodeIntersecting = nodeIntersecting.Next;
				}
				if (!exist)
				{
					toAddListVisual.AddFirst(finalParent.getData());
				}

				nodeToAdd = nodeToAdd.Next;
			}

			// Calculate all intersecting nodes
			BCPooledLinkedList<INSceneNode<D>> nodeAuxIntersecting = INSceneEllipsePart<D>.auxIntersectingPool.pop();
			nodeAuxIntersecting.clear();
			LinkedListNode<INSceneNode<D>> nodeIntersecting2 = intersectingNodes.First();
			bool exist2;
			while (nodeIntersecting2 != null)
			{
				exist2 = false;
				var toRemoveNode = toRemoveList.First();
				while (toRemoveNode != null)
				{
					// Matching is by id, not by reference.
					if (toRemoveNode.Value.id == nodeIntersecting2.Value.id)
					{
						exist2 = true;
					}
					toRemoveNode = toRemoveNode.Next;
				}

				if (!exist2)
				{
					nodeAuxIntersecting.AddLast(nodeIntersecting2.Value);
				}
				nodeIntersecting2 = nodeIntersecting2.Next;
			}
			nodeToAdd = toAddList.First();
			while (nodeToAdd != null)
			{
				nodeAuxIntersecting.AddLast(nodeToAdd.Value);
				nodeToAdd = nodeToAdd.Next;
			}

			// Remove = being removed - still being intersected
			LinkedListNode<INSceneNode<D>> nodeToRemove = toRemoveList.First();
			while (nodeToRemove != null)
			{
				BCOctree<INSceneNode<D>> finalParentOfNodeToBe =
					getVisualParent(sceneDrawDepth, nodeToRemove.Value.owner);
				exist2 = false;
				LinkedListNode<INSceneNode<D>> nodeAuxIntersectingCurrent = nodeAuxIntersecting.First();

				while (nodeAuxIntersectingCurrent != null)
				{
					BCOctree<INSceneNode<D>> finalParentOfCurrent =
						getVisualParent(sceneDrawDepth, nodeAuxIntersectingCurrent.Value.owner);
					// Any survivor under the same draw-depth parent keeps that parent visible.
					if (finalParentOfCurrent == finalParentOfNodeToBe)
					{
						exist2 = true;
					}
					nodeAuxIntersectingCurrent = nodeAuxIntersectingCurrent.Next;
				}

				if (!exist2)
				{
					toRemoveListVisual.AddFirst(finalParentOfNodeToBe.getData());
				}

				nodeToRemove = nodeToRemove.Next;
			}

			nodeAuxIntersecting.clear();
			// The aux list is emptied before going back to the shared pool.
			INSceneEllipsePart<D>.auxIntersectingPool.push(nodeAuxIntersecting);
		}

		/// <summary>
		/// Removes each id found in both lists from both, leaving only real removals and additions.
		/// Initials {1,2,3} with finals {2,4} become {1,3} and {4}.
		/// </summary>
		public static void prepareUpdateLists(BCPooledLinkedList<INSceneNode<D>> initials,
				BCPooledLinkedList<INSceneNode<D>> finals)
		{
			LinkedListNode<INSceneNode<D>> toRemove = null;
			LinkedListNode<INSceneNode<D>> node = initials.First();

			// Assumes there are not two equal IDs per list
			while (node != null)
			{
				for (LinkedListNode<INSceneNode<D>> nodeToAdd = finals.First();
						nodeToAdd != null; nodeToAdd = nodeToAdd.Next)
				{
					if (node.Value.id == nodeToAdd.Value.id)
					{
						toRemove = node;
						finals.Remove(nodeToAdd);
						break;
					}
				}

				node = node.Next;

				// Removal from initials waits until the iterator has advanced, so the walk never
				// follows a node already unlinked.
				if (toRemove != null)
				{
					initials.Remove(toRemove);
					toRemove = null;
				}
			}
		}

		/// <summary>
		/// Borrows four scratch lists and seeds current with the starting nodes in reverse order
		/// (AddFirst); every borrowed list is pushed back afterwards.
		/// </summary>
		private void move(Vector3 movement, BCPooledLinkedList<INSceneNode<D>> initials,
				int recursionCount, BCPooledLinkedList<INSceneNode<D>> final,
				out bool collided, out Vector3 collisionPoint)
		{
			BCPooledLinkedList<INSceneNode<D>> previous = this.sceneNodeListPool.pop();
			previous.clear();
			BCPooledLinkedList<INSceneNode<D>> current = this.sceneNodeListPool.pop();
			current.clear();
			BCPooledLinkedList<INSceneNode<D>> currentAux = this.sceneNodeListPool.pop();
			currentAux.clear();
			BCPooledLinkedList<INSceneNode<D>> next = this.sceneNodeListPool.pop();
			next.clear();

			for (LinkedListNode<INSceneNode<D>> initial = initials.First();
					initial != null; initial = initial.Next)
			{
				current.AddFirst(initial.Value);
			}

			move(movement, recursionCount, previous, current, currentAux, next,
					final, out collided, out collisionPoint);

			this.sceneNodeListPool.push(previous);
			this.sceneNodeListPool.push(current);
			this.sceneNodeListPool.push(currentAux);
			this.sceneNodeListPool.push(next);
		}

		/// <summary>
		/// Moves with a rolling three-list window over the octree. previous holds the nodes just
		/// left, current the nodes being tested, and next the neighbours ahead. After each slide
		/// pass, the nodes the ellipse now intersects are gathered from all three lists and become
		/// current. On the last pass they go into final instead.
		/// </summary>
		private void move(Vector3 movement, int recursionCount, BCPooledLinkedList<INSceneNode<D>> previous,
				BCPooledLinkedList<INSceneNode<D>> current, BCPooledLinkedList<INSceneNode<D>> currentAux,
				BCPooledLinkedList<INSceneNode<D>> next, BCPooledLinkedList<INSceneNode<D>> final,
				out bool collided, out Vector3 collisionPoint)
		{
			INSceneCollisionData<D> existentCollisionData = this.collisionDataPool.pop();
			INSceneCollisionData<D> resultCollisionData = this.collisionDataPool.pop();

			resultCollisionData.collided = false;
			resultCollisionData.t = float.PositiveInfinity;
			resultCollisionData.collisionPart = null;

			Vector3 utilizedMovement = movement;
			bool usePlane = false;
			Vector3 normalOfPreviousPlane = Vector3.Zero;
			bool pathNextList = false;
			BCPooledLinkedList<INSceneNode<D>> tempList;

			int collisionID = this.owner.owner.nodesCollisionManager.getCollisionId();
			LinkedListNode<INSceneNode<D>> node = current.First();
			while (node != null)
			{
				node.Value.testedForCollision(collisionID);
				node = node.Next;
			}

			collided = false;
			collisionPoint = Vector3.Zero;
			while (recursionCount > 0)
			{
				while (!pathNextList)
				{
					// testCollision refills next with the neighbours ahead and returns true once a
					// hit lies inside current's nodes.
					pathNextList = testCollision(collisionID, current, movement,
						usePlane, normalOfPreviousPlane,
						existentCollisionData, resultCollisionData, next);

					if (resultCollisionData.collided)
					{
						collided = true;
						collisionPoint = resultCollisionData.collisionPoint;
					}

					if (!pathNextList)
					{
						// With no neighbours ahead, the walk stops and current keeps the last
						// nodes reached.
						if (next.Count() == 0)
						{
							break;
						}

						// Rotates the lists without allocating: the old previous becomes the new,
						// cleared, next.
						tempList = previous;
						previous = current;
						current = next;
						next = tempList;
						next.clear();
					}
				}

				if (!resultCollisionData.collided)
				{
					recursionCount = 0;
					resultCollisionData.t = 1;
				}

				Vector3 newPosition = BCMathUtil.extractPosition(ellipseOwner.getTransform()) +
						(movement * resultCollisionData.t);
				Matrix newTransform = ellipseOwner.getTransform();
				newTransform.M41 = newPosition.X;
				newTransform.M42 = newPosition.Y;
				newTransform.M43 = newPosition.Z;
				ellipseOwner.setTransform(newTransform);
				movement = resultCollisionData.newMovement;

				// Stops further passes once the slide vector is shorter than the minimum distance.
				if (recursionCount > 0 && movement.LengthSquared() < ellipseBounding.minDistanceSquared)
				{
					recursionCount = 0;
				}

				// A fresh id for gathering, so nodes tagged during the walk are not mistaken for
				// already collected ones.
				collisionID = this.owner.owner.nodesCollisionManager.getCollisionId();
				// While more than one pass remains, the result becomes the new current. When the
				// loop is about to end, whether through the pass count reaching 1 or being set to
				// 0, the result goes to final. This way final is filled on every exit path.
				if (recursionCount > 1)
				{
					getCoincident(collisionID, previous, current, next, currentAux);
					tempList = current;
					current = currentAux;
					currentAux = tempList;
					previous.clear();
				}
				else
				{
					getCoincident(collisionID, previous, current, next, final);
				}

				// A further fresh id is used for the next pass's neighbour search.
				collisionID = this.owner.owner.nodesCollisionManager.getCollisionId();

				recursionCount--;
				usePlane = true;
				normalOfPreviousPlane = resultCollisionData.normalOfNewPlane;
				resultCollisionData.collided = false;
				pathNextList = false;
				resultCollisionData.t = float.PositiveInfinity;
			}

			// Fire event
			fireCollisionEvent(resultCollisionData, utilizedMovement);

			this.collisionDataPool.push(resultCollisionData);
			this.collisionDataPool.push(existentCollisionData);
		}

		/// <summary>
		/// Delivers one pooled event to both owners, swapping the caller and other roles between
		/// deliveries. Part references are cleared before the event returns to the pool.
		/// </summary>
		private void fireCollisionEvent(INSceneCollisionData<D> resultCollisionData, Vector3 movement)
		{
			if (resultCollisionData.collisionPart != null)
			{
				INBasicCollisionEvent<D> basicCollisionEvent = eventPool.pop();
				basicCollisionEvent.partOfCalled = this;
				basicCollisionEvent.partOfOther = resultCollisionData.collisionPart;
				basicCollisionEvent.collisionPoint = resultCollisionData.collisionPoint;
				basicCollisionEvent.collidingMovement = movement;

				this.owner.handleEvent(basicCollisionEvent);

				basicCollisionEvent.partOfCalled = resultCollisionData.collisionPart;
				basicCollisionEvent.partOfOther = this;
				// The same event object is reused for the second owner, with the roles reversed.
				resultCollisionData.collisionPart.owner.handleEvent(basicCollisionEvent);

				// Prepare for reusal
				basicCollisionEvent.partOfCalled = null;
				basicCollisionEvent.partOfOther = null;
				eventPool.push(basicCollisionEvent);

				/**Ground testing**/
				if (this.groundChangeListeners.Count() > 0)
				{
					// Aka collided with plane opposite from the firmly (-1) defined ground.
					if ((Vector3.Dot(resultCollisionData.normalOfNewPlane, Vector3.Down) + 1) < groundSurfaceSize)
					{
						// Changed ground. New ground is the current ground of this part.
						this.currentGround = resultCollisionData.collisionPart;
						// For a unit normal, Dot(n, Down) + 1 equals 1 − n.Y, so with size 0.25
						// ground means n.Y > 0.75. An upward normal (0,1,0) gives 0, which is
						// ground; a wall normal (1,0,0) gives 1, which is air. Listeners are
						// notified on every hit, even when the ground is unchanged.
						sendGroundChangeEvent(this.currentGround);
					}
					else
					{
						// Extreme case where the ground is an stack of clusters of colliding objects...
						// Ground = the one that touches the most.
						// Could store collided and other noncollided (but near enough)...
						// Not implemented as is an extreme case
						this.currentGround = null;
						sendGroundChangeEvent(this.currentGround);
					}
				}
			}
			else if (this.groundChangeListeners.Count() > 0)
			{
				// A pass with no colliding part reports the part as airborne to listeners.
				this.currentGround = null;
				sendGroundChangeEvent(this.currentGround);
			}
		}

		private void sendGroundChangeEvent(INScenePart<D> newGround)
		{
			for (LinkedListNode<INGroundChangeListener<D>> node = this.groundChangeListeners.First();
					node != null; node = node.Next)
			{
				// Listeners are called in registration order.
				node.Value.onGroundChange(newGround);
			}
		}

		private bool inside(Vector3 toTest, BCPooledLinkedList<INSceneNode<D>> nodeList)
		{
			for (LinkedListNode<INSceneNode<D>> initial = nodeList.First();
					initial != null; initial = initial.Next)
			{
				// Any result other than Disjoint counts, so a point on a box face is treated as
				// inside.
				if (initial.Value.owner.bounding.getTransformedBounding().Contains(toTest) !=
						ContainmentType.Disjoint)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Not resilient... but the probability of someone assign the same id to two conceptually
		/// diferent lists is zero. This list cannot be recycled. Could use another but will actually not
		/// gain much because it is only counting the number of neighbors which there will always be very
		/// little.
		/// </summary>
		/// <param name="previous"></param>
		/// <param name="current"></param>
		/// <param name="next"></param>
		/// <param name="result"></param>
		private void getCoincident(int collisionID,
				BCPooledLinkedList<INSceneNode<D>> previous, BCPooledLinkedList<INSceneNode<D>> current,
				BCPooledLinkedList<INSceneNode<D>> next, BCPooledLinkedList<INSceneNode<D>> result)
		{
			// Clears result, then gathers from previous, current and next in that order.
			result.clear();

			getCoincident(collisionID, previous, result);
			getCoincident(collisionID, current, result);
			getCoincident(collisionID, next, result);
		}

		private void getCoincident(int collisionID, BCPooledLinkedList<INSceneNode<D>> toTest, BCPooledLinkedList<INSceneNode<D>> result)
		{
			for (LinkedListNode<INSceneNode<D>> initial = toTest.First();
					initial != null; initial = initial.Next)
			{
				// The && puts the id check first, so a node for which testedForCollision reports
				// true skips the bounding test and is not added.
				if (!initial.Value.testedForCollision(collisionID) &&
						ellipseBounding.Intersects(initial.Value.owner.bounding.getTransformedBounding()))
				{
					result.AddFirst(initial.Value);
				}
			}
		}

		/// <summary>
		/// Neighbours are gathered before testing so that next is ready either way. A hit counts
		/// only if its point lies inside current's nodes; next is then tested too, because a nearer
		/// hit may be found there.
		/// </summary>
		private bool testCollision(int collisionID,
				BCPooledLinkedList<INSceneNode<D>> current, Vector3 movement,
				bool usePlane, Vector3 normalOfPreviousPlane,
				INSceneCollisionData<D> existentCollisionData, INSceneCollisionData<D> resultCollisionData,
				BCPooledLinkedList<INSceneNode<D>> next)
		{
			findNeighbors(collisionID, current, movement, next);

			testCollisionImpl(collisionID, current, movement,
				usePlane, normalOfPreviousPlane,
				existentCollisionData, resultCollisionData);

			if (resultCollisionData.collided && inside(resultCollisionData.collisionPoint, current))
			{
				testCollisionImpl(collisionID, next, movement,
					usePlane, normalOfPreviousPlane,
					existentCollisionData, resultCollisionData);
				return true;
			}
			return false;
		}

		private void testCollisionImpl(int collisionID, BCPooledLinkedList<INSceneNode<D>> initials,
				Vector3 movement, bool previousCollision, Vector3 normalOfPreviousPlane,
				INSceneCollisionData<D> testCollisionData, INSceneCollisionData<D> resultCollisionData)
		{
			// Keeps in resultCollisionData the hit with the smallest t across all nodes.
			for (LinkedListNode<INSceneNode<D>> initial = initials.First();
					initial != null; initial = initial.Next)
			{
				testCollision(collisionID, initial.Value, movement,
					previousCollision, normalOfPreviousPlane,
					testCollisionData, resultCollisionData);

				if (testCollisionData.collided && testCollisionData.t < resultCollisionData.t)
				{
					resultCollisionData.copy(testCollisionData);
				}
			}
		}

		private void testCollision(int collisionID, INSceneNode<D> initial, Vector3 movement,
				bool previousCollision, Vector3 normalOfPreviousPlane,
				INSceneCollisionData<D> testCollisionData, INSceneCollisionData<D> resultCollisionData)
		{
			// Static parts are indexed and dynamic parts are linked-list nodes; both go through
			// doTest with the same scratch data, keeping only a smaller t.
			for (int i = 0; i < initial.getStaticCollisionPartsCount(); i++)
			{
				this.collisionStrategy.doTest(collisionID, this, initial.getStaticCollisionParts()[i],
						movement, previousCollision, normalOfPreviousPlane, testCollisionData);
				if (testCollisionData.collided && testCollisionData.t < resultCollisionData.t)
				{
					resultCollisionData.copy(testCollisionData);
				}
			}

			for (LinkedListNode<INScenePart<D>> obj = initial.getDynamicCollisionParts().First();
					obj != null; obj = obj.Next)
			{
				this.collisionStrategy.doTest(collisionID, this, obj.Value, movement,
						previousCollision, normalOfPreviousPlane, testCollisionData);
				if (testCollisionData.collided && testCollisionData.t < resultCollisionData.t)
				{
					resultCollisionData.copy(testCollisionData);
				}
			}
		}

		private void findNeighbors(int collisionID, BCPooledLinkedList<INSceneNode<D>> initials,
				Vector3 movement, BCPooledLinkedList<INSceneNode<D>> result)
		{
			result.clear();

			for (LinkedListNode<INSceneNode<D>> initial = initials.First();
					initial != null; initial = initial.Next)
			{
				Vector3[] directions = initial.Value.owner.neighborDirections;
				BCOctree<INSceneNode<D>>[] adjs = initial.Value.owner.neighbors;

				for (int i = 0; i < directions.Length; i++)
				{
					// A neighbour qualifies if it exists, is not reported as tested for this id,
					// lies ahead of the motion and passes the cheap sweep test. With motion
					// (1,0,0), direction (0,1,0) has a dot product of 0 and is skipped.
					if (adjs[i] != null && !adjs[i].getData().testedForCollision(collisionID) &&
							Vector3.Dot(movement, directions[i]) > 0 &&
							ellipseBounding.CheapIntersects(
								adjs[i].bounding.getTransformedBounding(), movement))
					{
						result.AddFirst(adjs[i].getData());
					}
				}
			}
		}

		protected override void onSceneUpdateEnd(GameTime gameTime)
		{
			// Closes the update opened by notifyUpdateStart.
			this.ellipseOwner.notifyUpdateEnd();
		}

		public override SyveVel.Common.Bounding.BCBoundingVolume getBounding()
		{
			// During willChangeNodes this bounding's radii are temporarily inflated by the step
			// size.
			return ellipseBounding;
		}

		public override Matrix getTransform()
		{
			return ellipseOwner.getTransform();
		}
		public override Vector3 getCenter()
		{
			// The centre is the translation row of ellipseOwner's transform.
			return BCMathUtil.extractPosition(this.getTransform());
		}

		protected override void resolveRegistrators(out INModelRegistrator<D>[] drawRegistrator,
				out INModelRegistrator<D>[] shadowRegistrator)
		{
			// No registrators are set and the draw methods are empty, so this part is never drawn
			// itself.
			drawRegistrator = null;
			shadowRegistrator = null;
		}

		protected override void slowerDrawImpl(GameTime gameTime)
		{
		}

		protected override void slowerShadowMapDrawImpl(GameTime gameTime)
		{
		}
	}
}
