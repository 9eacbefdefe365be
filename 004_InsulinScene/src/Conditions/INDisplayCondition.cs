/*
 * Base rendering condition for a scene, built from a property script. The constructor builds an
 * optional ambient builder, an optional shadow manager and the main effect builders. getEffect
 * builds one INEffect per distinct "effects" string and caches it: the named builders, optionally
 * followed by the main ones, are mixed into concrete effects, compiled into a BCDynamicEffect, and
 * given their feeder locators. A draw pass walks the visible octree nodes and the scene's objects,
 * registering and drawing those whose drawAtEnd matches the pass, and then flushes the effects
 * queued meanwhile. Subclasses supply syncInit and drawShadows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveVel.Script;
using SyveVel.Environment.Light.Shadows;
using Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders;
using Insulin.Scene.Util;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Util.GlobalInfo;
using SyveVel.Effects.Composer;
using SyveVel.Util.Sort.Octree;
using SyveVel.Environment.Light;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Common;
using SyveVel.Util.Drawing.Filters;
using SyveVel.Effects;
using SyveVel.Util;

using Insulin.Scene.Conditions.EffectBuilding;
using Insulin.Scene.Object;
using Microsoft.Xna.Framework;

namespace Insulin.Scene.Conditions
{
    /// <summary>
    /// Abstract class that defines a visual condition in scene. Must be set
    /// for rendering to happen.
    /// </summary>
    /// <typeparam name="D"></typeparam>
    public abstract class INDisplayCondition<D>
    {
        // basic data
        public INScene<D> scene;

        /// <summary>
        /// Returned by getName, and used by the scene to look this condition up.
        /// </summary>
        string name;
        /// <summary>
        /// Kept so that getGaussianBlur can reread the shadow keys after construction.
        /// </summary>
        protected BCPropertyScript script;
        /// <summary>
        /// Built once here and reused by every effect whose script sets use-main-effects, so those
        /// effects share these builder instances.
        /// </summary>
        protected INEffectBuilder<D>[] mainEffectBuilders;

        // ambient
        INAmbientBuilder<D> ambientBuilder;

        // shadow
        public BCShadowManager shadow;

        #region effect management
        /// <summary>
        /// Handed to every INEffect that createEffect makes, and drained by flushEffects at the end
        /// of each draw pass.
        /// </summary>
        private BCPooledLinkedList<INEffect<D>> toDrawEffects = new BCPooledLinkedList<INEffect<D>>(8);
        /// <summary>
        /// Keyed only by the raw "effects" string, so two scripts with the same string share one
        /// effect even if their other keys differ.
        /// </summary>
        private Dictionary<string, INEffect<D>> effectsByType = new Dictionary<string, INEffect<D>>();
        #endregion

        // constructor
        public INDisplayCondition(INScene<D> scene, string name, BCPropertyScript script)
        {
            // basic data
            this.scene = scene;
            this.name = name;
            this.script = script;
            // ambient
            if (script.hasKey("amb-base"))
            {
                // Transparent black is the multiplier used when "amb-multiplier" is absent.
                Color factor = new Color(0, 0, 0, 0);
                if (script.hasKey("amb-multiplier"))
                    factor = script.getColor("amb-multiplier");

                this.ambientBuilder = new INAmbientBuilder<D>(script.getColor("amb-base"), factor);
            }
            // shadows
            if (script.hasKey("shadow-map-sampler"))
            {
                // Once "shadow-map-sampler" is present, all the other shadow keys here are read as
                // well, and "simultaneous-main-lights-pixel" sets the shadow manager's light
                // count.
                this.shadow = new BCShadowManager(INEngine.instance.device,
                    new BCSampler(script.getString("shadow-map-sampler")),
                    script.getInt("shadow-map-size"),
                    INSurfaceFormatResolver.resolveFormat(script.getString("shadow-surface-format")),
                    INDepthFormatResolver.resolveFormat(script.getString("shadow-depth-format")),
                    script.getInt("simultaneous-main-lights-pixel"));
                this.shadow.lbrAmmount = script.getFloat("shadow-lbr-ammount");
                this.shadow.epsilon = script.getFloat("shadow-epsilon");
            }

            //this prevents from redraw of effects for every mesh.
            string[] mEffects = script.getString("main-effects").Split(new char[] { '|' });
            // A first entry of "NONE" means no main builders. Otherwise, for example, "a|b" yields
            // two builders in that order.
            if (mEffects[0].Equals("NONE"))
            {
                mainEffectBuilders = new INEffectBuilder<D>[0];
            }
            else
            {
                mainEffectBuilders = new INEffectBuilder<D>[mEffects.Length];
                for (int i = 0; i < mEffects.Length; i++)
                {
                    this.mainEffectBuilders[i] = INEffectBuilderFactory<D>.getBuilder(mEffects[i], script, this);
                }
            }
        }

        // initialization
        public abstract void syncInit();

        /// <summary>
        /// Builds a new helper on every call, with the same shadow-map size and surface and depth
        /// formats that the shadow manager gets.
        /// </summary>
        public BCGaussianBlurHelper getGaussianBlur()
        {
            return new BCGaussianBlurHelper(
                    INEngine.instance.xnaContentManager,
                    INEngine.instance.device,
                    script.getInt("shadow-map-size"),
                    INSurfaceFormatResolver.resolveFormat(script.getString("shadow-surface-format")),
                    INDepthFormatResolver.resolveFormat(script.getString("shadow-depth-format")),
                    script.getInt("shadow-blur-samples"),
                    new BCSampler(script.getString("shadow-blur-sampler")),
                    script.getString("shadow-blur-function")
                );
        }

        // getters
        public String getName()
        {
            return name;
        }

        // effect building
        public virtual INEffectBuilder<D> getConditionedEffectBuilder(String name, BCPropertyScript builderScript)
        {
            // Only "ambient-light" is answered here, and only when the script set "amb-base". Any
            // other name gives null.
            if (name.Equals("ambient-light") && ambientBuilder != null)
            {
                return ambientBuilder;
            }

            return null;
        }

        #region drawing

        // shadows
        public abstract void drawShadows(INDataSet<D> dataSet);

        // by scene (for each one, for each pass)
        public virtual void draw(INDataSet<D> dataSet, bool onFinish)
        {
            // Draws the scene's currently visible nodes for one pass, where onFinish chooses the
            // normal pass or the end pass.
            this.draw(dataSet.gameTime, dataSet.visibleNodes, onFinish);
        }

        /// <summary>
        /// The order is: static and dynamic parts of each visible node, then the scene's static
        /// objects, then its dynamic objects, and finally one flush. Each item gets registerForDraw
        /// before slowerDraw.
        /// </summary>
        private void draw(GameTime time, BCPooledLinkedList<BCOctree<INSceneNode<D>>> nodes, bool onFinish)
        {
            for (LinkedListNode<BCOctree<INSceneNode<D>>> node = nodes.First(); node != null; node = node.Next)
            {
                INSceneNode<D> castedNode = node.Value.getData();
                //First we iterate on the static objects.
                for (int i = 0; i < castedNode.getStaticVisualPartsCount(); i++)
                {
                    // Parts are filtered by their owner object's drawAtEnd, so a part is drawn
                    // only in the pass that matches its object.
                    if (castedNode.getStaticVisualParts()[i].owner.drawAtEnd == onFinish)
                    {
                        castedNode.getStaticVisualParts()[i].registerForDraw(this, time);
                        castedNode.getStaticVisualParts()[i].slowerDraw(this, time);
                    }
                }

                for (LinkedListNode<INScenePart<D>> iter = castedNode.getDynamicVisualParts().First(); iter != null; iter = iter.Next)
                {
                    if (iter.Value.owner.drawAtEnd == onFinish)
                    {
                        iter.Value.registerForDraw(this, time);
                        iter.Value.slowerDraw(this, time);
                    }
                }

            }

            for (int i = 0; i < scene.staticSceneObjects.Count; i++)
            {
                if (scene.staticSceneObjects[i].drawAtEnd == onFinish)
                {
                    scene.staticSceneObjects[i].registerForDraw(this, time);
                    scene.staticSceneObjects[i].slowerDraw(this, time);
                }
            }


            for (LinkedListNode<INSceneObject<D>> iter = scene.dynamicSceneObjects.First(); iter != null; iter = iter.Next)
            {
                if (iter.Value.drawAtEnd == onFinish)
                {
                    iter.Value.registerForDraw(this, time);
                    iter.Value.slowerDraw(this, time);
                }
            }

            // The flush comes after all registrations, so each effect queued during the walk is
            // drawn once, with everything registered to it.
            flushEffects(time);

        }

        public BCShadowManager getShadowManager()
        {
            return this.shadow;
        }

        #endregion

        #region effect management

        /*
         * effect management. Since effects have to be drawn by the conditions
         * one can have many effects in the same game, for specific objects,
         * search, or groups.
         * */

        public INEffect<D> getEffect(BCPropertyScript script)
        {
            // The "effects" string is both the cache key and the list of builders that
            // createEffect parses.
            string effectType = script.getString("effects");
            // effectsByType is shared by all types, so it is locked as a whole.
            lock (effectsByType)
            {
                // createEffect runs inside the lock, so concurrent requests for a new type build
                // it only once.
                if (!effectsByType.ContainsKey(effectType))
                {
                    effectsByType.Add(effectType, createEffect(script));
                }
                return effectsByType.getValues(effectType);
            }
        }

        private INEffect<D> createEffect(BCPropertyScript script)
        {
            // Decides whether the condition's main builders are appended after the script's own
            // builders.
            bool useEffectiveMainEffects = script.getBoolean("use-main-effects");
            INEffect<D> effect = new INEffect<D>(this, toDrawEffects);

            // PART 1: NON-CONDITIONED EFFECT BUILDERS
            // get general builders
            string[] mEffects = script.getString("effects").Split(new char[] { '|' });
            INEffectBuilder<D>[] builders;
            if (useEffectiveMainEffects)
            {
                // For example, "a|b" with 3 main builders gives 5 slots: a, b, then the main ones.
                // The order matters because the mixer stops at the first builder that adds a
                // single-group effect.
                builders = new INEffectBuilder<D>[mEffects.Length + mainEffectBuilders.Length];
            }
            else
            {
                builders = new INEffectBuilder<D>[mEffects.Length];
            }

            int putStart = 0;
            // generate general builders
            for (int i = 0; i < mEffects.Length; i++)
            {
                // The factory is called for each entry on every new effect type, unlike the main
                // builders, which are reused.
                builders[putStart] = INEffectBuilderFactory<D>.getBuilder(mEffects[i], script, this);
                putStart++;
            }
            if (useEffectiveMainEffects)
            {
                for (int i = 0; i < mainEffectBuilders.Length; i++)
                {
                    builders[putStart] = mainEffectBuilders[i];
                    putStart++;
                }
            }

            // PART 2: MIX THEM IN SINGLE DRAWING
            INConcreteEffect<D>[] concreteEffects = INConcreteEffectMixer<D>.mixConcreteEffects(script, builders, this);

            // PART 3: CREATE THE FEEDERS AND FUNCS FOR THE CONCRETE EFFECTS
            // transform concrete effects in ready-to-use values
            BCFunction[] functionsForEffect = new BCFunction[concreteEffects.Length];
            // The functions are gathered in the order the mixer produced them, and the compiled
            // effect is built from this array.
            for (int i = 0; i < concreteEffects.Length; i++)
            {
                functionsForEffect[i] = concreteEffects[i].function;
            }

            // effect creation
            effect.effect = new BCDynamicEffect(INEngine.instance.device, functionsForEffect);
            for (int i = 0; i < concreteEffects.Length; i++)
            {
                // Locators are added in the same order as the functions array, so position i pairs
                // with function i.
                effect.addFeederLocator(concreteEffects[i].feederLocator);
            }

            return effect;
        }

        public void flushEffects(GameTime gametime)
        {
            // Drains the queue from the front. Each effect is removed after its flush, and the
            // loop ends when the queue is empty.
            while (toDrawEffects.Count() > 0)
            {
                LinkedListNode<INEffect<D>> node = toDrawEffects.First();
                node.Value.flush(gametime);
                toDrawEffects.Remove(node);
            }
        }
        #endregion

    }
}
