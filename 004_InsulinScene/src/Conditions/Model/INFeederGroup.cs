/*
 * Holds a scene part's effect feeders by name and sorts them by type string into two kinds of
 * list: feeders bound for the whole technique and feeders that change per batch. It also keeps
 * feeder updaters grouped by the type each one reports. feedEffect pushes both lists for a type,
 * while feedEffectInBatch pushes only the batch list. updateFeeders runs the updaters of one type,
 * or of every registered default type, and ORs their results into a reposition flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SyveVel.Effects;
using SyveVel.Environment.Mesh;
using SyveVel.Util;

using Microsoft.Xna.Framework;

using Insulin.Scene.Object;

namespace Insulin.Scene.Conditions.Model
{
    public class INFeederGroup<D>
    {
        //Effect feeders
        private Dictionary<string, BCEffectFeeder> feederDictionary
            = new Dictionary<string, BCEffectFeeder>();

        //Keeps effect feeders to bind into the technique
        private Dictionary<String, List<BCEffectFeeder>> feederLists
            = new Dictionary<String, List<BCEffectFeeder>>();

        //Keeps effect feeders to bind into batch techniques
        private Dictionary<String, List<BCEffectFeeder>> batchFeederLists
            = new Dictionary<String, List<BCEffectFeeder>>();

        //Keeps list of updater types to be auto-updated
        private List<String> defaultUpdaterTypes = new List<String>();

        //Keeps list of updaters
        private Dictionary<String, List<INFeederUpdater<D>>> updaters
            = new Dictionary<String, List<INFeederUpdater<D>>>();

        //---------------------------------------------------------------
        //Gets the requested feeder
        public BCEffectFeeder getFeeder(String name)
        {
            return BCGeneralUtil.getValues(this.feederDictionary, name);
        }

        //Sets a feeder
        public void setFeeder(String name, BCEffectFeeder feeder, bool changesInBatch, String type)
        {
            // The first feeder registered under a name wins. A later call with the same name is
            // ignored entirely, including its batch flag and type. For example,
            // setFeeder("Texture", f1, false, "updateable") followed by setFeeder("Texture", f2,
            // true, "instanced") leaves only f1, in the updateable technique list.
            if (!this.feederDictionary.ContainsKey(name))
            {
                this.feederDictionary.Add(name, feeder);

                // Each feeder lands in exactly one of the two list maps, chosen by changesInBatch.
                if (changesInBatch)
                {
                    if (!this.batchFeederLists.ContainsKey(type))
                    {
                        this.batchFeederLists.Add(type,
                            new List<BCEffectFeeder>());
                    }

                    BCGeneralUtil.getValues(this.batchFeederLists, type).Add(feeder);
                }
                else
                {
                    if (!this.feederLists.ContainsKey(type))
                    {
                        this.feederLists.Add(type,
                            new List<BCEffectFeeder>());
                    }

                    BCGeneralUtil.getValues(this.feederLists, type).Add(feeder);
                }
            }
        }

        //Registers a default updater type
        public void registerDefaultUpdaterType(String type)
        {
            // Keeping types unique means one default-update pass runs each type's updaters only
            // once.
            if (!defaultUpdaterTypes.Contains(type))
            {
                defaultUpdaterTypes.Add(type);
            }
        }

        //Adds a feeder updater
        public void addFeederUpdater(INFeederUpdater<D> updater)
        {
            // Updaters are filed under their own getType value. Adding the same updater twice
            // makes it run twice per update.
            List<INFeederUpdater<D>> list =
                BCGeneralUtil.getValues(updaters, updater.getType());

            if (list == null)
            {
                list = new List<INFeederUpdater<D>>();
                updaters.Add(updater.getType(), list);
            }

            list.Add(updater);
        }

        //Updates list of feeder updaters of a certain type
        public Boolean updateFeeders(GameTime gameTime, INScenePart<D> part, String type)
        {
            Boolean reposition = false;

            List<INFeederUpdater<D>> list =
                BCGeneralUtil.getValues(updaters, type);

            // An unknown type runs nothing and returns false.
            if (list != null)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    // Using |= instead of || keeps every remaining updater running after one of
                    // them returns true.
                    reposition |= list[i].update(gameTime, part);
                }
            }

            return reposition;
        }

        //Resets updaters of a type
        public void resetFeederUpdaters(String type)
        {
            List<INFeederUpdater<D>> list =
                BCGeneralUtil.getValues(updaters, type);

            // An unknown type is a no-op.
            if (list != null)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    list[i].reset();
                }
            }
        }

        //Updates default updaters
        public Boolean updateFeeders(GameTime gameTime, INScenePart<D> part)
        {
            Boolean reposition = false;

            for (int i = 0; i < defaultUpdaterTypes.Count; ++i)
            {
                // Any type whose updaters ask for repositioning makes this overload return true.
                reposition |= updateFeeders(gameTime, part, defaultUpdaterTypes[i]);
            }

            return reposition;
        }

        //Feeds the effect with information in the parameter holder
        public void feedEffect(BCEffect effect, BCMeshPart parameterHolder, String type)
        {
            // Technique feeders feed first and batch feeders second, so a batch feeder can
            // overwrite a parameter set by a technique feeder of the same type.
            List<BCEffectFeeder> list =
                BCGeneralUtil.getValues(this.feederLists, type);

            if (list != null)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    list[i].feed(effect, parameterHolder);
                }
            }

            list = BCGeneralUtil.getValues(this.batchFeederLists, type);

            if (list != null)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    list[i].feed(effect, parameterHolder);
                }
            }
        }

        //Feeds effect giving just what needs to be batched
        public Boolean feedEffectInBatch(BCEffect effect, BCMeshPart parameterHolder, String type)
        {
            List<BCEffectFeeder> list =
                BCGeneralUtil.getValues(this.batchFeederLists, type);

            if (list != null)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    list[i].feed(effect, parameterHolder);
                }

                // List entries are created only in setFeeder together with a feeder, so a list
                // found here always has at least one feeder. The result is therefore true exactly
                // when the type has batch feeders.
                return list.Count > 0;
            }

            return false;
        }
    }
}
