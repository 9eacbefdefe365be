/*
 * Ties one mesh part to an effect through a feeder group created for an entity and LOD script. It
 * also holds the draw visitors and render-state strategies named in that script. registerForDraw
 * runs the feeder updates and then registers the part with the effect, either alone or in a named
 * batch. Drawing itself goes through the mesh part without an effect, leaving effect setup to the
 * feed calls and render strategies around it.
 */
using System;
using System.Collections.Generic;
using SyveVel.Environment.Mesh;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects;
using Microsoft.Xna.Framework;
using SyveVel.Environment.Mesh.Visitors;
using SyveVel.Script;
using SyveVel.Util;
using Insulin.Scene.Util;
using SyveVel.Util.RenderStates;
using Insulin.Scene.Conditions.ModelRegistrator.Instanced;
using Insulin.Scene.Object;

namespace Insulin.Scene.Conditions.Model
{
    public class INLODModelPart<D>
    {
        private INEffect<D> effect;
        private INFeederGroup<D> effectFeeders;
        protected BCMeshPart meshPart;

        private Dictionary<string, BCMeshPartVisitor> drawVisitors = new Dictionary<string,BCMeshPartVisitor>();
        private Matrix drawTransform = Matrix.Identity;

        private BCComposedRenderStrategy renderStrategies = new BCComposedRenderStrategy();

        public INLODModelPart(string entityId, BCPropertyScript lodScript, INEffect<D> effect, BCMeshPart meshPart)
        {
            this.effect = effect;
            // The feeder group is made by the effect for this entity and LOD script, and every
            // feed and update call below goes through it.
            this.effectFeeders = effect.createFeederGroup(entityId, lodScript);
            this.meshPart = meshPart;

            // The instanced feeders are fed first, then the updateable ones. Any exception is
            // swallowed, and if the first feed throws, the second is skipped.
            try
            {
                effectFeeders.feedEffect(effect.effect, meshPart, "instanced");
                effectFeeders.feedEffect(effect.effect, meshPart, "updateable");
            }
            catch (Exception) { }

            if (lodScript.hasKey("draw-visitors"))
            {
                // Visitor names are separated by "|". A repeated name makes Dictionary.Add throw.
                string[] visitors = lodScript.getString("draw-visitors").Split('|');
                for (int i = 0; i < visitors.Length; i++)
                {
                    drawVisitors.Add(visitors[i], INDrawVisitorsFactory<D>.getDrawVisitor(visitors[i], lodScript));
                }
            }

            // Render strategies are resolved from the LOD script with an empty prefix and added in
            // the resolver's order.
            BCRenderStateSetStrategy[] renderStrategies = INRenderStrategyResolver.resolveRenderStrategies(lodScript, "");
            for (int i = 0; i < renderStrategies.Length; i++)
            {
                this.renderStrategies.addRenderStrategy(renderStrategies[i]);
            }
        }

        public INEffect<D> getEffect() { return effect; }

        /// <summary>
        /// Pushes this part's render states onto the device, and popRenderStrategies restores them,
        /// so calls should come in push-then-pop pairs around drawing.
        /// </summary>
        public void pushRenderStrategies()
        {
            renderStrategies.push(INEngine.instance.device);
        }

        public void popRenderStrategies()
        {
            renderStrategies.pop(INEngine.instance.device);
        }

        public void addRenderStrategy(BCRenderStateSetStrategy toAdd)
        {
            renderStrategies.addRenderStrategy(toAdd);
        }

        public void removeRenderStrategy(string toRemove)
        {
            renderStrategies.removeRenderStrategy(toRemove);
        }

        public void setDrawTransform(Matrix drawTransform)
        {
            this.drawTransform = drawTransform;
        }

        public Matrix getDrawTransform() { return drawTransform; }

        public BCMeshPartVisitor getDrawVisitor(string name)
        {
            return BCGeneralUtil.getValues<BCMeshPartVisitor>(drawVisitors, name);
        }

        public BCMeshPart getMeshPart() { return meshPart; }

        public void registerForDraw(GameTime gameTime)
        {
            registerForDraw(gameTime, null, null);
        }

        public void registerForDraw(GameTime gameTime, INScenePart<D> part)
        {
            registerForDraw(gameTime, part, null);
        }

        public void registerDefaultUpdaterType(string type)
        {
            effectFeeders.registerDefaultUpdaterType(type);
        }

        public void updatePartFeeders(GameTime gameTime, INScenePart<D> part, string type)
        {
            effectFeeders.updateFeeders(gameTime, part, type);
        }

        public void registerForDraw(GameTime gameTime, INScenePart<D> part, string batch)
        {
            // When the feeder update returns true, the batch name is dropped and the part is
            // registered alone. A null batch has the same effect.
            if (effectFeeders.updateFeeders(gameTime, part))
            {
                batch = null;
            }

            if (batch == null)
            {
                effect.registerModel(this);
            }
            else
            {
                effect.registerModelInBatch(this, batch);
            }
        }

        public void resetFeederUpdaters(string type)
        {
            effectFeeders.resetFeederUpdaters(type);
        }

        public void feedEffect(BCEffect effect, string type)
        {
            effectFeeders.feedEffect(effect, meshPart, type);
        }

        /// <summary>
        /// Returns the feeder group's result for feeding inside a batch.
        /// </summary>
        public bool feedEffectInBatch(BCEffect effect, string type)
        {
            return effectFeeders.feedEffectInBatch(effect, meshPart, type);
        }

        public void applyDrawVisitors()
        {
            BCMeshPartVisitor visitor;
            // Visitors are applied in the dictionary's enumeration order, each to this part's
            // mesh.
            Dictionary<string, BCMeshPartVisitor>.Enumerator iterator = drawVisitors.GetEnumerator();
            while (iterator.MoveNext())
            {
                visitor = iterator.Current.Value;
                visitor.visit(meshPart);
            }
        }

        /// <summary>
        /// The mesh is drawn without applying an effect. Subclasses may prepare the mesh first, as
        /// the instanced part does.
        /// </summary>
        public virtual void draw(GameTime gameTime)
        {
            meshPart.noEffectDraw(gameTime);
        }

        public BCEffectFeeder getFeeder(string feederName)
        {
            return effectFeeders.getFeeder(feederName);
        }
    }
}
