/*
 * Holds a scene's octree of nodes, its static and dynamic objects and its display conditions, and
 * runs each frame over two alternating data sets. processScene fills the active set with time,
 * view and frustum, drains queued dynamic-object commands and starts the process task.
 * performThreadedProcessing then starts the update task and draws from the other set, and
 * endSceneProcess finishes object updates and swaps the sets. Outside the drain window,
 * dynamic-object changes are wrapped in pooled commands and queued until the next processScene.
 * All settings, transitions and display conditions come from a property script read by the
 * constructor.
 */
namespace Insulin.Scene
{
    using SyveVel.Common.Bounding;
    using SyveVel.Common.Threading.Pool;
    using SyveVel.Effects;
    using SyveVel.Environment.Camera;
    using SyveVel.Script;
    using SyveVel.Util;
    using SyveVel.Util.GlobalInfo;
    using SyveVel.Util.RenderStates;
    using SyveVel.Util.Sort.Octree;
    using SyveVel.Util.Sort.Octree.Intersection;
    using Insulin.Scene.Conditions;
    using Insulin.Scene.Conditions.ConcreteConditions.Neutral;
    using Insulin.Scene.Conditions.EffectBuilding;
    using Insulin.Scene.Object;
    using Insulin.Scene.Object.Collision;
    using Insulin.Scene.Object.Dynamic;
    using Insulin.Scene.Process;
    using Insulin.Scene.Util;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Collections.Generic;

    public class INScene<D>
    {
        /// <summary>
        /// Commands queued while the scene is not thread safe; processScene drains them in order.
        /// </summary>
        private BCPooledLinkedList<INDynamicCommand> dynamicObjectCommands = new BCPooledLinkedList<INDynamicCommand>(16);
        /// <summary>
        /// Either 1 or 2. It selects which of dataSet1 and dataSet2 processing and update write to,
        /// while draw reads the other one.
        /// </summary>
        private int activeDataSet;
        public INDataSet<D> dataSet1 = new INDataSet<D>();
        public INDataSet<D> dataSet2 = new INDataSet<D>();
        private INSceneSyncManager syncManager = new INSceneSyncManager();
        private BCWorkerThread mainWorker;
        private BCWorkerThread updateWorker;
        private INSceneUpdateTask<D> updateTask;
        private INSceneProcessTask<D> processTask;
        /// <summary>
        /// Set to true only while processScene drains the command queue. While it is set, add,
        /// update and remove calls run their command at once instead of queueing it.
        /// </summary>
        private bool threadSafe = false;
        private TimeSpan totalGameTime = new TimeSpan(0);
        private TimeSpan totalRealTime = new TimeSpan(0);
        /// <summary>
        /// Guarded by lock(this); see getGlobalCountAndIncrement.
        /// </summary>
        private long globalCount;
        private string sceneId;
        private BCPropertyScript script;

        public BCIrregularOctree<INSceneNode<D>> octree;
        public List<INSceneObject<D>> staticSceneObjects = new List<INSceneObject<D>>();
        public BCPooledLinkedList<INSceneObject<D>> dynamicSceneObjects = new BCPooledLinkedList<INSceneObject<D>>(128);
        public INCollisionIdManager<D> nodesCollisionManager;
        private INSceneObjectsUpdateTask<D> objectsUpdateTask;
        /// <summary>
        /// Number of levels above the leaves at which visibility and draw intersections stop;
        /// queries pass treeDepth minus this value.
        /// </summary>
        public int sceneDrawDepth;

        private Color clearColor;
        private bool clear;

        private BCInvertCullRenderStrategy invertCull = new BCInvertCullRenderStrategy();
        public BCCamera camera;

        private INSceneNodeDataIntiator<D>  sceneNodeInitiator;

        /// <summary>
        /// Both collections hold the same conditions. The list gives the drawing order and the
        /// dictionary gives lookup by name.
        /// </summary>
        private Dictionary<string, INDisplayCondition<D>> conditionsDictionary = new Dictionary<string, INDisplayCondition<D>>();
        private List<INDisplayCondition<D>> conditionsList = new List<INDisplayCondition<D>>();

        /// <summary>
        /// Derived once in the constructor from the octree's transformed bounding box.
        /// </summary>
        public Vector3 sceneCenter;
        public float sceneMaxDistance;
        public float sceneMaxDistanceSQ;

        #region pools

        /// <summary>
        /// Each pool builds new commands through the matching static create method below.
        /// </summary>
        private BCObjectPool<INAddDynamicObjectCommand<D>> addObjectCommandPool = new BCObjectPool<INAddDynamicObjectCommand<D>>(createAddCommand, 4);
        private BCObjectPool<INUpdateDynamicPartNodesCommand<D>> updatePartCommandPool = new BCObjectPool<INUpdateDynamicPartNodesCommand<D>>(createUpdateCommand, 32);
        private BCObjectPool<INRemoveDynamicObjectCommand<D>> removeObjectCommandPool = new BCObjectPool<INRemoveDynamicObjectCommand<D>>(createRemoveCommand, 4);
        private BCObjectPool<INResetDynamicObjectCommand<D>> resetObjectCommandPool = new BCObjectPool<INResetDynamicObjectCommand<D>>(createResetCommand, 4);
        private BCObjectPool<INRemoveDynamicPartCommand<D>> removePartCommandPool = new BCObjectPool<INRemoveDynamicPartCommand<D>>(createRemovePartCommand, 4);

        #endregion

        public bool isThreadSafe()
        {
            // Also reports true once the engine is at its end, so commands issued then run
            // immediately instead of being queued.
            return threadSafe || INEngine.instance.atEnd;
        }

        private TimeSpan modulateTimeSpan(TimeSpan span, float modulator)
        {
            // Scales by ticks and truncates toward zero. For example, 1,000,000 ticks (100 ms)
            // with modulator 0.5 gives 500,000 ticks.
            return new TimeSpan((long)(span.Ticks * modulator));
        }

        private GameTime modulateTime(GameTime time, float modulator)
        {
            TimeSpan realModulated = modulateTimeSpan(time.ElapsedRealTime, modulator);
            TimeSpan gameModulated = modulateTimeSpan(time.ElapsedGameTime, modulator);
            // The totals accumulate only the scaled elapsed times, so they move apart from the
            // engine's own totals whenever the modulator is not 1.
            totalRealTime = totalRealTime.Add(realModulated);
            totalGameTime = totalGameTime.Add(gameModulated);
            return new GameTime(totalRealTime, realModulated, totalGameTime, gameModulated);
        }

        public void processScene(GameTime time)
        {
            // Any add, update or remove call made while the queue drains runs directly instead of
            // being queued again.
            threadSafe = true;

            camera.update(time);
            if (activeDataSet == 1)
            {
                dataSet1.gameTime = time;
            }
            else
            {
                dataSet2.gameTime = time;
            }
            INDataSet<D> dataSet;
            if (activeDataSet == 1)
            {
                dataSet = dataSet1;
            }
            else
            {
                dataSet = dataSet2;
            }

            // View and frustum go into the active set, which update later uses for visibility
            // culling.
            camera.getViewAndFrustum(out dataSet.viewMatrix, out dataSet.frustum, INEngine.instance.currentDraw);

            // Each command is removed only after it has executed.
            while (dynamicObjectCommands.Count() > 0)
            {
                var it = dynamicObjectCommands.First();
                it.Value.execute();
                dynamicObjectCommands.Remove(it);

            }

            // From here on, calls coming from worker tasks are queued until the next processScene.
            threadSafe = false;

            mainWorker = BCThreadPool.instance.getWorker(0);
            processTask.init(null);
            updateWorker = BCThreadPool.instance.getWorker();
            // updateTask is given processTask at init, whereas processTask gets null.
            updateTask.init(processTask);

            mainWorker.setTaskSync(processTask);

        }

        public void performThreadedProcessing()
        {
            // Must follow processScene, which assigns updateWorker and initialises the tasks.
            updateWorker.setTaskSync(updateTask);
            syncManager.globalStartFrame();
            // Drawing runs on the calling thread and reads the inactive data set while update
            // works on the active one.
            draw();
        }

        public void resetCamera(BCCamera oldCamera)
        {
            // Writes into the inactive set, the one draw reads, so the next draw uses the copied
            // camera before any new frame is processed. That set's visible nodes are recomputed at
            // draw depth.
            camera.copy(oldCamera);
            INDataSet<D> dataSet;
            if (activeDataSet == 1)
            {
                dataSet = dataSet2;
            }
            else
            {
                dataSet = dataSet1;
            }
            camera.getViewAndFrustum(out dataSet.viewMatrix, out dataSet.frustum, INEngine.instance.currentDraw);
            dataSet.visibleNodes.clear();
            octree.getVisible(ref dataSet.visibleNodes, ref dataSet.frustum, false, octree.treeDepth - sceneDrawDepth);

        }

        public void update()
        {
            // The update pass is bracketed by the sync manager's start and submit calls.
            syncManager.startUpdateProcessing();
            INDataSet<D> dataSet;
            if (activeDataSet == 1)
            {
                dataSet = dataSet1;
            }
            else
            {
                dataSet = dataSet2;
            }
            update(dataSet);
            syncManager.submitUpdate();
        }

        public void draw()
        {
            syncManager.startRenderProcessing();
            INDataSet<D> dataSet;
            // Uses the same lock as getGlobalCountAndIncrement; only the choice of data set is
            // guarded, not the drawing itself.
            lock (this)
            {
                if (activeDataSet == 1)
                {
                    dataSet = dataSet2;
                }
                else
                {
                    dataSet = dataSet1;
                }
            }


            // The view matrix comes from the data set being drawn, but the projection is read from
            // the live camera.
            BCGlobalInfo.instance.setMatrix(1, dataSet.viewMatrix);
            BCGlobalInfo.instance.setMatrix(2, camera.getProjectionMatrix(INEngine.instance.currentDraw));
            draw(dataSet);
            syncManager.submitRender();
        }

        public virtual void onEndSceneProcess()
        {
        }

        public void endSceneProcess()
        {
            // Waits through the sync manager before finishing object updates and swapping data
            // sets.
            syncManager.globalSynchronize();

            nodesCollisionManager.updateFinished();
            GameTime gameTime;
            if (activeDataSet == 1)
            {
                gameTime = dataSet1.gameTime;
            }
            else
            {
                gameTime = dataSet2.gameTime;
            }

            // Static objects finish before dynamic ones, each with the game time that processScene
            // stored in the active set.
            for (int i = 0; i < staticSceneObjects.Count; i++)
            {
                staticSceneObjects[i].finishUpdate(gameTime);
            }
            for (LinkedListNode<INSceneObject<D>> it = dynamicSceneObjects.First(); it != null; it = it.Next)
            {
                it.Value.finishUpdate(gameTime);
            }

            // After the swap, the set just processed and updated becomes the one draw reads next
            // frame, and the set just drawn is reused for processing.
            if (activeDataSet == 1)
            {
                activeDataSet = 2;
            }
            else
            {
                activeDataSet = 1;
            }

            onEndSceneProcess();

        }

        public long getGlobalCountAndIncrement()
        {
            long count;

            // The increment happens before the read, so the first value returned is 1.
            lock (this)
            {
                globalCount++;
                count = globalCount;
            }

            return count;
        }

        /// <summary>
        /// Static so the octree can use it as a node factory. uncastedScene is the scene passed to
        /// the octree constructor, and the optional initiator prepares each new node.
        /// </summary>
        public static INSceneNode<D> createNode(object uncastedScene, BCOctree<INSceneNode<D>> owner)
        {
            INScene<D> scene = (INScene<D>)uncastedScene;
            INSceneNode<D> result = new INSceneNode<D>(scene, owner);

            if (scene.sceneNodeInitiator != null)
            {
                scene.sceneNodeInitiator.initNode(result);
            }

            return result;
        }

        public INDisplayCondition<D> getDisplayCondition(string condition)
        {
            return BCGeneralUtil.getValues<INDisplayCondition<D>>(conditionsDictionary, condition);
        }

        public List<INDisplayCondition<D>> getConditionsList()
        {
            return conditionsList;
        }

        public INScene(BCPropertyScript script, INCameraFactory cameraFactory, BCIrregularOctreeDescriptor octreeDescriptor) : this(script, cameraFactory, octreeDescriptor, null)
        {
        }

        /// <summary>
        /// Reads scene settings from the script, builds the camera and octree, applies octree
        /// transitions and registers the display conditions; activeDataSet starts at 1.
        /// </summary>
        public INScene(BCPropertyScript script, INCameraFactory cameraFactory, BCIrregularOctreeDescriptor octreeDescriptor, INSceneNodeDataIntiator<D> sceneNodeInitiator)
        {

            this.script = script;
            this.sceneId = script.getString("scene-id");
            this.clear = script.getBoolean("clear-scene");
            this.clearColor = script.getColor("clear-scene-color");
            this.sceneDrawDepth = octreeDescriptor.sceneDrawDepth;
            this.sceneNodeInitiator = sceneNodeInitiator;

            BCPropertyScript cameraScript = new BCPropertyScript(script.getString("camera-script"));
            camera = cameraFactory.createCamera(script, cameraScript);
            activeDataSet = 1;

            nodesCollisionManager = new INCollisionIdManager<D>(this);

            // For each node the octree builds, createNode receives this scene back as its first
            // argument.
            octree = new BCIrregularOctree<INSceneNode<D>>(createNode, this, octreeDescriptor);
            
            BCOctreesIntersection intersections;
            string allIAmSourceTransitions = script.getString("i-am-source-transitions");
            // Entries are separated by '|', and a first entry of "NONE" skips the whole list. Any
            // other entry E is read as the key E + "-file", whose value names the content file to
            // load.
            string[] allIAmSourceTransition = allIAmSourceTransitions.Split(new char[]{'|'});
            if (!allIAmSourceTransition[0].Equals("NONE"))
            {
                for (int i = 0; i < allIAmSourceTransition.Length; i++)
                {
                    string transitionFile = script.getString(allIAmSourceTransition[i] + "-file");
                    intersections = INEngine.instance.content.Load<BCOctreesIntersection>(transitionFile);
                    // As source, the intersections are stored under the destination octree's name
                    // and use the source-side intersection data.
                    octree.calculateOtherOctreeIntersections(intersections.destinationName, intersections.transitionBoundings, intersections.sourceIntersections);
                }
            }

            string allIAmDestTransitions = script.getString("i-am-destination-transitions");
            allIAmSourceTransition = allIAmDestTransitions.Split(new char[]{'|'});
            if (!allIAmSourceTransition[0].Equals("NONE"))
            {
                for (int i = 0; i < allIAmSourceTransition.Length; i++)
                {
                    string transitionFile = script.getString(allIAmSourceTransition[i] + "-file");
                    intersections = INEngine.instance.content.Load<BCOctreesIntersection>(transitionFile);
                    // The mirror case: stored under the source octree's name with the
                    // destination-side data.
                    octree.calculateOtherOctreeIntersections(intersections.sourceName, intersections.transitionBoundings, intersections.destinationIntersections);
                }
            }

            //calculate usefull data for the hole scene bounding
            BoundingBox boundingBox = octree.bounding.getTransformedBounding();
            // For a box from (0,0,0) to (2,2,2), the center is (1,1,1), the maximum distance is
            // the half-diagonal √3 ≈ 1.73, and its square is 3.
            sceneCenter = (boundingBox.Max + boundingBox.Min) / 2.0f;
            sceneMaxDistance = Vector3.Distance(sceneCenter, boundingBox.Max);
            sceneMaxDistanceSQ = sceneMaxDistance * sceneMaxDistance;

            processTask = new INSceneProcessTask<D>(this);
            updateTask = new INSceneUpdateTask<D>(this);
            objectsUpdateTask = new INSceneObjectsUpdateTask<D>(this);


            //create the neutral condition
            INNeutralDisplayCondition<D> neutralCondition = new INNeutralDisplayCondition<D>(this, "neutral", new BCPropertyScript(script.getString("neutral-condition-script")));

            string allDisplayConditions = script.getString("display-conditions");
            string[] displayConditions = allDisplayConditions.Split(new char[]{'|'});
            for (int i = 0; i < displayConditions.Length; i++)
            {
                // Dictionary.Add throws ArgumentException on a repeated condition name.
                INDisplayCondition<D> condition = INDisplayConditionFactory<D>.getCondition(this, displayConditions[i], new BCPropertyScript(script.getString(displayConditions[i] + "-script")));
                conditionsDictionary.Add(displayConditions[i], condition);
                conditionsList.Add(condition);
                
            }
            // The neutral condition is added last, so it draws after all listed conditions. A
            // listed condition named "neutral" makes this Add throw.
            conditionsDictionary.Add("neutral", neutralCondition);
            conditionsList.Add(neutralCondition);
        }

        public string getSceneId()
        {
            return sceneId;
        }

        public void syncInitConditions()
        {
            for (int i = 0; i < conditionsList.Count; i++)
            {
                conditionsList[i].syncInit();
            }
        }

        protected virtual void onUpdate(GameTime gameTime)
        {
            
        }

        public void update(INDataSet<D> dataSet)
        {
            onUpdate(dataSet.gameTime);
            dataSet.visibleNodes.clear();
            // Culling uses the frustum that processScene or resetCamera stored in this set.
            octree.getVisible(ref dataSet.visibleNodes, ref dataSet.frustum, false, octree.treeDepth - sceneDrawDepth);

            objectsUpdateTask.gameTime = dataSet.gameTime;
            BCWorkerThread worker = BCThreadPool.instance.getWorker(); //thistask needs to be executed
            objectsUpdateTask.init(updateTask);
            worker.setTaskSync(objectsUpdateTask);

        }

        public void draw(INDataSet<D> dataSet)
        {

            for (int i = 0; i < conditionsList.Count; i++)
            {
                // Every condition draws its shadows before the clear and before any main drawing.
                conditionsList[i].drawShadows(dataSet);
            }

            if (clear)
            {
                INEngine.instance.device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, clearColor, 1.0f, 0);
            }


            // All conditions finish the false pass before any condition starts the true pass.
            for (int i = 0; i < conditionsList.Count; i++)
            {
                conditionsList[i].draw(dataSet, false);
            }
            for (int i = 0; i < conditionsList.Count; i++)
            {
                conditionsList[i].draw(dataSet, true);
            }

        }

        public void getDrawIntersectingNodes(List<BCOctree<INSceneNode<D>>> coincident, BCBoundingVolume bounding)
        {
            // Draw queries stop sceneDrawDepth levels above the leaves, while logic queries below
            // go to the full tree depth.
            octree.getCoincident(ref coincident, ref bounding, octree.treeDepth - sceneDrawDepth);
        }

        public void getLogicIntersectingNodes(List<BCOctree<INSceneNode<D>>> coincident, BCBoundingVolume bounding)
        {
            octree.getCoincident(ref coincident, ref bounding, octree.treeDepth);
        }

        public void addStaticObject(INSceneObject<D> sceneObject)
        { 

            // Visual parts are registered at draw depth and mark each node as having data.
            // Collision parts below use logic depth and do not mark nodes.
            for (int i = 0; i < sceneObject.getVisualPartCount(); i++)
            {
                List<BCOctree<INSceneNode<D>>> coincident = new List<BCOctree<INSceneNode<D>>>();
                BCBoundingVolume staticBounding = sceneObject.getVisualPart(i).getBounding();

                getDrawIntersectingNodes(coincident, staticBounding);
                for (int j = 0; j < coincident.Count; j++)
                {
                    coincident[j].notifyHasData();
                    coincident[j].getData().getStaticVisualParts().Add(sceneObject.getVisualPart(i));
                    sceneObject.getVisualPart(i).onAddition(coincident[j].getData().data);
                }
            }
            for (int i = 0; i < sceneObject.getCollisionPartCount(); i++)
            {
                List<BCOctree<INSceneNode<D>>> coincident = new List<BCOctree<INSceneNode<D>>>();
                BCBoundingVolume staticBounding = sceneObject.getCollisionPart(i).getBounding();

                getLogicIntersectingNodes(coincident, staticBounding);
                for (int j = 0; j < coincident.Count; j++)
                {
                    coincident[j].getData().getStaticCollisionParts().Add(sceneObject.getCollisionPart(i));
                    sceneObject.getCollisionPart(i).onAddition(coincident[j].getData().data);
                }
            }
            
            // Static objects are added directly, with no command and no thread-safety check.
            staticSceneObjects.Add(sceneObject);
        }


        public static INAddDynamicObjectCommand<D> createAddCommand()
        {
            return new INAddDynamicObjectCommand<D>();

        }

        public void addDynamicObject(INDynamicSceneObject<D> sceneObject)
        {
            INAddDynamicObjectCommand<D> command = addObjectCommandPool.pop();
            // Each command is initialised with the pool it came from.
            command.init(sceneObject, addObjectCommandPool);

            // Queued unless the scene is in its thread-safe window, in which case it runs now.
            if (!isThreadSafe())
            {
                dynamicObjectCommands.AddLast(command);
            }
            else
            {
                command.execute();
            }
        }

        public static INUpdateDynamicPartNodesCommand<D> createUpdateCommand()
        {
            return new INUpdateDynamicPartNodesCommand<D>();
        }


        /// <summary>
        /// toRemoveFrom and toAddTo are handed to the command unchanged; the same queue-or-run rule
        /// as addDynamicObject applies.
        /// </summary>
        public void updateDynamicPart(INDynamicSceneObjectPart<D> sceneObjectPart, BCPooledLinkedList<INSceneNode<D>> toRemoveFrom, BCPooledLinkedList<INSceneNode<D>> toAddTo)
        {
            INUpdateDynamicPartNodesCommand<D> command = updatePartCommandPool.pop();
            command.init(sceneObjectPart, toRemoveFrom, toAddTo, updatePartCommandPool);

            if (!isThreadSafe())
            {
                dynamicObjectCommands.AddLast(command);
            }
            else
            {
                command.execute();
            }
        }

        public static INRemoveDynamicObjectCommand<D> createRemoveCommand()
        {
            return new INRemoveDynamicObjectCommand<D>();

        }

        public void removeDynamicObject(INDynamicSceneObject<D> sceneObject, bool doItUnsafe)
        {
            // Nothing is queued or run when the object has no collision parts or its first
            // collision part is not a dynamic part.
            if (sceneObject.getCollisionPartCount() > 0 && sceneObject.getCollisionPart(0) is INDynamicSceneObjectPart<D>)
            {
                INRemoveDynamicObjectCommand<D> command = removeObjectCommandPool.pop();
                command.init(sceneObject, removeObjectCommandPool);

                // doItUnsafe forces immediate execution even outside the thread-safe window.
                if (isThreadSafe() || doItUnsafe)
                {
                    command.execute();
                }
                else
                {
                    dynamicObjectCommands.AddLast(command);
                }
            }
        }

        public static INResetDynamicObjectCommand<D> createResetCommand()
        {
            return new INResetDynamicObjectCommand<D>();
        }

        public void resetDynamicObject(INDynamicSceneObject<D> sceneObject, string condition, bool allConditions, bool doItUnsafe)
        {
            INResetDynamicObjectCommand<D> command = resetObjectCommandPool.pop();
            command.init(sceneObject, this, condition, allConditions, resetObjectCommandPool);

            if (!isThreadSafe() || doItUnsafe)
            {
                dynamicObjectCommands.AddLast(command);
            }
            else
            {
                command.execute();
            }
        }

        public static INRemoveDynamicPartCommand<D> createRemovePartCommand()
        {
            return new INRemoveDynamicPartCommand<D>();

        }
        /// <summary>
        /// Follows the same queue-or-run rule as addDynamicObject.
        /// </summary>
        public void removeDynamicPart(INDynamicSceneObjectPart<D> scenePart)
        {
            INRemoveDynamicPartCommand<D> command = removePartCommandPool.pop();
            command.init(scenePart, removePartCommandPool);

            if (!isThreadSafe())
            {
                dynamicObjectCommands.AddLast(command);
            }
            else
            {
                command.execute();
            }

        }
    }
}
