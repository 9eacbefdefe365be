/*
 * Provides a drawable scene part that takes its geometry and registrators from the owning object's
 * model. When the part is set into a scene, onSetScene handles each allowed display condition that
 * the scene defines. For each one it builds a draw and a shadow registrator per form and caches
 * them by scene id and condition name. It also copies center, transform and bounding from a loaded
 * mesh part. resolveRegistrators later picks the cached pair for the owner's current condition.
 * The logic-octree node set is built lazily from that bounding, and a static helper draws
 * tangent-space lines for debugging.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util;
using Insulin.Scene.Conditions.Model;
using SyveVel.Common.Bounding;
using SyveVel.Common.Vertex;
using SyveVel.Util.Sort.Octree;
using SyveVel.Debug;
using Insulin.Scene.Conditions.ModelRegistrator;
using SyveVel.Environment.Mesh;
using SyveVel.Script;
using Insulin.Scene.Object.Dynamic;
using Insulin.Scene.Conditions.ConcreteConditions;

namespace Insulin.Scene.Util.ConcreteObjects.Base
{
    /// <summary>
    /// This is the standard implementation of a visual part and is used for most cases of visual objects in Insulin.
    /// You can make your visual part extend directly INScenePart, which would require you to implement
    /// many methods. But by extending this class, most methods are already implemented.
    /// </summary>
    public class INSceneVisualPartBase<D> : INDynamicSceneObjectPart<D>
    {
        /// <summary>
        /// Hides the base owner with the more specific INSceneObjectBase type; it holds the same
        /// object passed to the base constructor.
        /// </summary>
        private new INSceneObjectBase<D> owner;
        private int partNumber;

        private Vector3 center;
        private Matrix transform;
        private BCBoundingVolume bounding;
        /// <summary>
        /// Logic octree nodes touched by the bounding; null means getLogicIntersectingSet must
        /// rebuild it on its next call.
        /// </summary>
        private BCPooledLinkedList<INSceneNode<D>> logicIntersectingSet;
        /// <summary>
        /// Scene id to condition name to a pair of per-form arrays, where a holds draw registrators
        /// and b shadow registrators. It is an instance field, so returning to a scene reuses this
        /// part's earlier registrators.
        /// </summary>
        private Dictionary<String, Dictionary<String, 
            BCPair<INModelRegistrator<D>[], INModelRegistrator<D>[]>>> loadedRegistrators =
            new Dictionary<String, Dictionary<String, 
            BCPair<INModelRegistrator<D>[], INModelRegistrator<D>[]>>>();


        public INSceneVisualPartBase(INSceneObjectBase<D> owner, int partNumber, int concretePartId)
            :base(owner, 0, concretePartId)
        {
            this.owner = owner;
            this.partNumber = partNumber;

        }

        public override void onSetScene(INScene<D> scene)
        {
            base.onSetScene(scene);

            Dictionary<String, BCPair<INModelRegistrator<D>[], INModelRegistrator<D>[]>> sceneRegistrator =
                BCGeneralUtil.getValues(loadedRegistrators, owner.owner.getSceneId());

            if (sceneRegistrator == null)
            {
                sceneRegistrator = new Dictionary<string, BCPair<INModelRegistrator<D>[], INModelRegistrator<D>[]>>();
                loadedRegistrators.Add(owner.owner.getSceneId(), sceneRegistrator);
            }

            String[] allowedConditions = owner.getAllowedConditions();

            BCPair<INModelRegistrator<D>[], INModelRegistrator<D>[]> curReg = null;
            int formCount = owner.getFormCount();
            // Conditions the scene does not define are skipped, and ones already cached for this
            // scene are reused without calling getModelPart again.
            for (int i = 0; i < allowedConditions.Length; i++)
            {
                if (owner.owner.getDisplayCondition(allowedConditions[i]) != null)
                {
                    curReg = BCGeneralUtil.getValues(sceneRegistrator, allowedConditions[i]);


                    if (curReg == null)
                    {
                        curReg = new BCPair<INModelRegistrator<D>[], INModelRegistrator<D>[]>();

                        curReg.a = new INModelRegistrator<D>[formCount];
                        curReg.b = new INModelRegistrator<D>[formCount];

                        for (int j = 0; j < formCount; j++)
                        {
                            INModelPart<D> drawPart;
                            INModelPart<D> shadowPart;
                            // Each form j gets its own draw and shadow model part for this part
                            // number and condition.
                            owner.getModelPart(scene, allowedConditions[i], partNumber, j, out drawPart,
                                out shadowPart);

                            curReg.a[j] = INRegistratorFactory<D>.createRegistrator("part-draw", owner.getEntityScript(), drawPart);
                            curReg.b[j] = INRegistratorFactory<D>.createRegistrator("part-shadow",
                                owner.getEntityScript(), shadowPart);

                            // Ties each new registrator back to this part.
                            curReg.a[j].setOwnerPart(this);
                            curReg.b[j].setOwnerPart(this);

                        }

                        sceneRegistrator.Add(allowedConditions[i], curReg);
                    }
                }
            }



            // curReg holds the pair of the last allowed condition the scene defines. Center,
            // transform and bounding therefore come from that condition's form 0, LOD 0 mesh part.
            BCMeshPart cMeshPart = curReg.a[0].getModelPart().getLOD(0).getMeshPart();

            this.center = cMeshPart.partCenter;
            this.transform = cMeshPart.getTransform();
            this.bounding = cMeshPart.bounding.clone(this);

            // Clearing the set before the call forces the nodes to be looked up again with the new
            // bounding.
            logicIntersectingSet = null;
            getLogicIntersectingSet();
        }

        /// <summary>
        /// Looks up the arrays cached by onSetScene for the owner's current display condition,
        /// which must have been loaded for the current scene; no condition gives no registrators.
        /// </summary>
        protected override void resolveRegistrators(out INModelRegistrator<D>[] drawRegistrator, out INModelRegistrator<D>[] shadowRegistrator)
        {
            drawRegistrator = shadowRegistrator = null;
            if (owner.displayCondition == null) return;
            String condition = owner.displayCondition.getName();
            Dictionary<String, BCPair<INModelRegistrator<D>[], INModelRegistrator<D>[]>> dic = BCGeneralUtil.getValues(loadedRegistrators, owner.owner.getSceneId());

            BCPair<INModelRegistrator<D>[], INModelRegistrator<D>[]> val = BCGeneralUtil.getValues(dic, condition);
            drawRegistrator = val.a;
            shadowRegistrator = val.b;

        }


        public override Vector3 getCenter()
        {
            return center;
        }

        public override Matrix getTransform()
        {
            return transform;
        }

        public override BCBoundingVolume getBounding()
        {
            return bounding;
        }

        public override BCPooledLinkedList<INSceneNode<D>> getLogicIntersectingSet()
        {
            // Built lazily and rebuilt only when onSetScene resets it, so other later changes to
            // the bounding do not update this set.
            if (logicIntersectingSet == null)
            {
                logicIntersectingSet = new BCPooledLinkedList<INSceneNode<D>>();
                List<BCOctree<INSceneNode<D>>> result = new List<BCOctree<INSceneNode<D>>>();
                // Asks the owner's owner for logic octree leaves meeting the bounding; each leaf's
                // data is the scene node that gets stored.
                owner.owner.getLogicIntersectingNodes(result, bounding);

                for (int i = 0; i < result.Count; i++)
                {
                    logicIntersectingSet.AddLast(result[i].getData());
                }
            }

            return logicIntersectingSet;
        }

        protected override void slowerDrawImpl(GameTime gameTime)
        {
        }

        // used as debug
        public static void drawTangentSpace(GraphicsDevice device, float length, BCMeshPart part) 
        {
            // Each vertex yields a two-point segment in each array, from its position to position
            // plus direction times length, so each array holds twice the vertex count. For a
            // vertex at (1,0,0) with normal (0,1,0) and length 0.5, the normal segment runs from
            // (1,0,0) to (1,0.5,0).
            int size = part.vertices.getSize();

            Vector3[] tangent = new Vector3[size * 2];
            Vector3[] binormal = new Vector3[size * 2];
            Vector3[] normal = new Vector3[size * 2];
            int count = 0;
            for (int i = 0; i < part.vertices.getSize(); i++)
            {
                // The part's vertices must carry position, tangent, binormal and normal
                // components; only the first three floats of each are read.
                float[] posiComp = part.vertices.getVertexComponent(i, BCVertexUsage.POSITION);
                float[] tangentComp = part.vertices.getVertexComponent(i, BCVertexUsage.TANGENT);
                float[] binormalComp = part.vertices.getVertexComponent(i, BCVertexUsage.BINORMAL);
                float[] normalComp = part.vertices.getVertexComponent(i, BCVertexUsage.NORMAL);

                // Even slots of all three arrays hold the start point, the vertex position.
                tangent[count] = new Vector3(posiComp[0], posiComp[1], posiComp[2]);
                binormal[count] = new Vector3(posiComp[0], posiComp[1], posiComp[2]);
                normal[count] = new Vector3(posiComp[0], posiComp[1], posiComp[2]);
                count++;

                // Odd slots hold the end point: the direction is scaled by length and offset by
                // the start point in the slot before.
                tangent[count] = new Vector3(tangentComp[0], tangentComp[1], tangentComp[2]);
                tangent[count] *= length;
                tangent[count] += tangent[count - 1];

                binormal[count] = new Vector3(binormalComp[0], binormalComp[1], binormalComp[2]);
                binormal[count] *= length;
                binormal[count] += binormal[count - 1];

                normal[count] = new Vector3(normalComp[0], normalComp[1], normalComp[2]);
                normal[count] *= length;
                normal[count] += normal[count - 1];


                count++;
            }

            // Tangents are drawn red, binormals green and normals blue.
            BCDrawUtil.drawLineBatch(tangent, Color.Red, device);
            BCDrawUtil.drawLineBatch(binormal, Color.Green, device);
            BCDrawUtil.drawLineBatch(normal, Color.Blue, device);
        }

        protected override void slowerShadowMapDrawImpl(GameTime gameTime)
        {
        }

        

        /// <summary>
        /// This method is called when this object is updated by the amount of gameTime time.
        /// Here the specific updatings of each class should be made
        /// </summary>
        protected override void update(GameTime gameTime)
        {            
        }

        protected override void onSceneUpdateEnd(GameTime gameTime)
        {
        }
    }
}
