/*
 * Collects model parts for one shader effect during a frame and draws them in flush. A part is
 * registered either on its own into toDraw or into a named batch. The first registration in a
 * frame appends this effect to the containedList it was given, and flush clears containedNode so
 * that the next frame's first registration appends it again. Batch lists come from a static pool
 * that prepareBatchLists fills. Feeder locators added here build a feeder group for each entity.
 * In flush, every technique pass draws all batches and then all single parts, and parts are
 * unlinked only in the last pass.
 */
namespace Insulin.Scene.Conditions
{
    using System.Collections.Generic;
    using Insulin.Scene.Conditions.Model;
    using SyveVel.Effects;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SyveVel.Util;
    using SyveVel.Environment.Light;
    using SyveVel.Util.GlobalInfo;
    using SyveVel.Script;
    using Insulin.Scene.Conditions.EffectBuilding;
    using SyveVel.Environment.Texture;
    using SyveVel.Environment.Texture.Feeder;

    /// <summary>
    /// Represents a concrete effect in the condition.
    /// </summary>
    public class INEffect<D>
    {
        /// <summary>
        /// The container of this effect's node.
        /// </summary>
        private BCPooledLinkedList<INEffect<D>> containedList;

        /// <summary>
        /// The node.
        /// </summary>
        private LinkedListNode<INEffect<D>> containedNode;

        /// <summary>
        /// The effect to activate.
        /// </summary>
        public BCEffect effect;

        /// <summary>
        /// The parental condition.
        /// </summary>
        private INDisplayCondition<D> condition;

        /// <summary>
        /// The models to be draw.
        /// </summary>
        private BCPooledLinkedList<INLODModelPart<D>> toDraw = new BCPooledLinkedList<INLODModelPart<D>>(16);
        private BCPooledLinkedList<string> batchNames = new BCPooledLinkedList<string>();
        /// <summary>
        /// Maps each batch name to its list of parts. Keys are never removed, so a batch's list
        /// stays after flush and is reused in later frames. getBatchList is called only the first
        /// time a name appears.
        /// </summary>
        private Dictionary<string, BCPooledLinkedList< INLODModelPart<D>>> batches = new Dictionary<string,BCPooledLinkedList<INLODModelPart<D>>>();

        /// <summary>
        /// Caching of lists used for batches.
        /// </summary>
        private static object batchListsCacheFlag = new object();
        /// <summary>
        /// This field is static, so each closed type D has one pool, and every effect of that type
        /// uses it. It is null until prepareBatchLists runs and again after releaseBatchLists.
        /// </summary>
        private static BCPooledLinkedList<BCPooledLinkedList<INLODModelPart<D>>> batchListsCache;
        
        /// <summary>
        /// Special locators that tells a model how to recover a feeder.
        /// </summary>
        private Dictionary<string, INFeederLocator<D>> feederLocatorDictionary = new Dictionary<string, INFeederLocator<D>>();
        /// <summary>
        /// Holds the locators in the order they were added, for createFeederGroup. addFeederLocator
        /// adds to the dictionary first, so a duplicate feeder name throws before this list
        /// changes.
        /// </summary>
        private List<INFeederLocator<D>> feederLocatorList = new List<INFeederLocator<D>>();
        
        /// <summary>
        /// Initialization constructor.
        /// </summary>
        public INEffect(INDisplayCondition<D> condition, BCPooledLinkedList<INEffect<D>> containedList)
        {
            this.containedList = containedList;
            this.condition = condition;
        }

        /// <summary>
        /// Retrieves the condition owner.
        /// </summary>
        public INDisplayCondition<D> getCondition()
        {
            return condition; 
        }

        /// <summary>
        /// Declares a feeder locator.
        /// </summary>
        public void addFeederLocator(INFeederLocator<D> locator)
        {
            feederLocatorDictionary.Add(locator.getFeederName(), locator);
            feederLocatorList.Add(locator);
        }
        
        /// <summary>
        /// Creates a feeder group.
        /// </summary>
        public INFeederGroup<D> createFeederGroup(string entityId, BCPropertyScript lodScript)
        {
            INFeederGroup<D> group = new INFeederGroup<D>();
            bool changesInBatch;
            BCEffectFeeder feeder;
            string feederType;
            List<INFeederUpdater<D>> updaters;

            // Locators are asked for data in the order they were added. A locator that returns a
            // null feeder adds no feeder under its name, but its updaters are still added to the
            // group.
            for (int i = 0; i < feederLocatorList.Count; ++i )
            {
                string name = feederLocatorList[i].getFeederName();
                feederLocatorList[i].locateFeederData(entityId, lodScript, out changesInBatch, out feeder, out feederType, out updaters);
                if(feeder != null)
                {
                    group.setFeeder(name, feeder, changesInBatch, feederType);
                }

                // updaters is used without a null check, so a locator must return a list, even an
                // empty one.
                for(int j = 0; j < updaters.Count; ++j)
                {
                    group.addFeederUpdater(updaters[j]);
                }
            }
            return group;
        }
        
        /// <summary>
        /// Registers a model to be drawn.
        /// </summary>
        public void registerModel(INLODModelPart<D> model)
        {
            // containedNode records that this effect is already queued in containedList for the
            // current frame. Repeated registrations therefore add the effect only once, until
            // flush resets it.
            if (containedNode == null)
            {
                containedNode = containedList.AddLast(this);
            }
            toDraw.AddLast(model);
        }

        /// <summary>
        /// Replaces the pool with a new one holding 16 empty part lists, each made with the
        /// argument 128. Lists that were in the old pool are dropped, not reused.
        /// </summary>
        public static void prepareBatchLists()
        {
            lock (batchListsCacheFlag)
            {
                batchListsCache = new BCPooledLinkedList<BCPooledLinkedList<INLODModelPart<D>>>();
                for(int i = 0; i < 16; ++i)
                {
                    batchListsCache.AddLast(new BCPooledLinkedList<INLODModelPart<D>>(128));
                }
            }
        }

        public static void releaseBatchLists()
        {
            lock (batchListsCacheFlag)
            {
                batchListsCache = null;
            }
        }

        public BCPooledLinkedList<INLODModelPart<D>> getBatchList()
        {
            lock (batchListsCacheFlag)
            {
                // The pool is checked and its first list removed under the same lock, so two
                // callers never receive the same pooled list. When the pool is empty, the code
                // falls through and makes a new list with the argument 256 outside the lock.
                if (batchListsCache.Count() > 0)
                {
                    BCPooledLinkedList<INLODModelPart<D>> result = batchListsCache.First().Value;
                    batchListsCache.Remove(batchListsCache.First());
                    return result;
                }
            }

            return new BCPooledLinkedList<INLODModelPart<D>>(256);
        }

        /// <summary>
        /// Registers a model to be drawn in batch.
        /// </summary>
        public void registerModelInBatch(INLODModelPart<D> model, string batch)
        {
            if (containedNode == null)
            {
                containedNode = containedList.AddLast(this);
            }

            // A batch name seen for the first time takes a list from the pool. Later registrations
            // under that name append to the same list.
            if (batches.ContainsKey(batch) == false)
            {
                batches.Add(batch, getBatchList());
            }
            BCPooledLinkedList<INLODModelPart<D>> values = BCGeneralUtil.getValues(batches, batch);
            values.AddLast(model);
        }

        /// <summary>
        /// Flush models to be drawn.
        /// </summary>
        public void flush(GameTime gameTime)
        {
            string batch;
            BCPooledLinkedList<INLODModelPart<D>> values;
            LinkedListNode<INLODModelPart<D>> ll;
            INLODModelPart<D> mp;
            bool force;
            LinkedListNode<INLODModelPart<D>> next;

            //------------------------------------------------------------
            // Draws the batched models.
            //------------------------------------------------------------
            Effect fx = effect.getEffect();
            // In this effect API, Begin and End must bracket the passes, and each pass needs its
            // own Begin and End around the draws.
            fx.Begin();
            EffectPassCollection passes = fx.CurrentTechnique.Passes;
            for (int i = 0; i < passes.Count; ++i)
            {
                passes[i].Begin();

                //------------------------------------------------------------
                // Flush batches.
                //------------------------------------------------------------
                foreach (string loopBatch in batches.Keys)
                {
                    batch = loopBatch;

                    values = BCGeneralUtil.getValues(batches, batch);
                    // Batches emptied by an earlier flush keep their key, so their empty lists are
                    // skipped here.
                    if (values.Count() == 0)
                    {
                        continue;
                    }
                 
                    ll = values.First();
                    mp = ll.Value;
                    // The first part of the batch feeds the "updateable" parameters and pushes its
                    // render strategies for the whole batch. The same part pops them at 953, after
                    // the batch is drawn.
                    mp.feedEffect(effect, "updateable");
                    mp.pushRenderStrategies();

                    // If the first part's draw transform is the identity, the world matrix and the
                    // feed are set once here and force becomes true. Otherwise force is false, and
                    // every part sets its own matrix in the loop below.
                    if (ll.Value.getDrawTransform() == Matrix.Identity)
                    {
                        BCGlobalInfo.instance.setMatrix(0, ll.Value.getDrawTransform());
                        effect.updateFeed(null);
                        force = true;
                    }
                    else
                    {
                        force = false;
                    }
                    // Parameters changed after passes[i].Begin take effect only once CommitChanges
                    // is called.
                    fx.CommitChanges();

                    ll = values.First();
                    while (ll != null)
                    {
                        // next is read before a possible Remove, so the walk can continue past a
                        // node that is removed.
                        next = ll.Next;
                        // Draw visitors hand out per-frame state (the instance count) and clear it,
                        // so they run in the first pass only.
                        if (i == 0)
                        {
                            ll.Value.applyDrawVisitors();
                        }
                        // This parses as feedEffectInBatch(...) | (force == false). The
                        // non-short-circuit | always calls feedEffectInBatch. The matrix and feed
                        // are then sent again when that call returns true or when force is false.
                        // Example: if the first part is at the identity (force true) and a later
                        // part's feedEffectInBatch returns false, that part is drawn with whatever
                        // matrix was last committed.
                        if (ll.Value.feedEffectInBatch(effect, "updateable") | force == false)
                        {
                            BCGlobalInfo.instance.setMatrix(0, ll.Value.getDrawTransform());
                            effect.updateFeed(null);
                            fx.CommitChanges();
                        }
                        ll.Value.draw(gameTime);
                        // Entries are removed only in the last pass, so every pass draws the batch.
                        if (i == passes.Count - 1)
                        {
                            values.Remove(ll);
                        }
                        ll = next;
                    }

                    mp.popRenderStrategies();
                }

                //------------------------------------------------------------
                // Draws the models.
                //------------------------------------------------------------
                ll = toDraw.Count() > 0 ? toDraw.First() : null;
                // Single parts are handled the same way in every pass. The walk starts from the
                // head each time, because nodes are unlinked only in the last pass.
                while (ll != null)
                {
                    next = ll.Next;
                    if (i == 0)
                    {
                        ll.Value.applyDrawVisitors();
                    }

                    // Unlike batched parts, each single part pushes its own strategies, feeds the
                    // effect and always commits its own world matrix before drawing.
                    ll.Value.pushRenderStrategies();
                    ll.Value.feedEffect(effect, "updateable");
                    BCGlobalInfo.instance.setMatrix(0, ll.Value.getDrawTransform());
                    effect.updateFeed(null);
                    fx.CommitChanges();

                    ll.Value.draw(gameTime);
                    ll.Value.popRenderStrategies();

                    if (i == passes.Count - 1)
                    {
                        // After the last pass, toDraw is empty and ready for the next frame's
                        // registrations.
                        toDraw.Remove(ll);
                    }
                    ll = next;
                }
                passes[i].End();
            }
            fx.End();

            // Clearing containedNode lets the next registerModel or registerModelInBatch queue
            // this effect in containedList again. The node is not removed from containedList here.
            containedNode = null;
        }
    }
}
