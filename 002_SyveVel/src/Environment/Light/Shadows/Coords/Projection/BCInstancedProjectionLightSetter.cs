/*
 * Gathers per-instance lighting data for instanced shadow projection, with one queue per light
 * slot, and hands it to an effect in fixed-size arrays. addInstance appends one entry per slot for
 * each instance. feed reads the batch count, fillBuffers moves that many entries from each slot's
 * queues into its arrays, and each array is uploaded to an effect parameter named with the slot's
 * prefix. When diffuse colours and spot directions are switched off, their queues, arrays and
 * parameters are never created or touched. addInstance and fillBuffers share a lock on this
 * object. Sizes, removal names and prefixes round-trip through a descriptor string.
 */
using SyveVel.Effects;
using SyveVel.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyveVel.Environment.Light.Shadows.Coords.Projection
{
	public class BCInstancedProjectionLightSetter : BCEffectFeeder
    {
        /// <summary>
        /// Length of each per-slot array, i.e. the most instances one feed can upload.
        /// </summary>
        private int bufferSize;
        
        /// <summary>
        /// Number of light slots; each slot has its own queue, array and effect parameter for each
        /// kind of data.
        /// </summary>
        private int potentialLights;

        private BCPooledLinkedList<Matrix>[] projectionsPI;
        private BCPooledLinkedList<Vector4>[] projectionTexCoordsPI;
        private BCPooledLinkedList<Vector4>[] lightVectsPI;
        private BCPooledLinkedList<Vector4>[] lightDiffsPI;
        private BCPooledLinkedList<Vector4>[] lightSpotDirsPI;

        /// <summary>
        /// Indexed [slot][instance]; fillBuffers fills these arrays and feed uploads them whole.
        /// </summary>
        private Matrix[][] projectionsPIBuffer;
        private Vector4[][] projectionTexCoordsPIBuffer;
        private Vector4[][] lightVectsPIBuffer;
        private Vector4[][] lightDiffsPIBuffer;
        private Vector4[][] lightSpotDirsPIBuffer;

        private bool useDiff;
        private bool useSpot;

        /// <summary>
        /// Built from the diff and spot flags by BCRemovableFunctionStrategy and returned under
        /// "ToRemove".
        /// </summary>
        private string[] toRemove;
        /// <summary>
        /// Slot index as text ("0", "1", ...), inserted into effect parameter names, e.g.
        /// "projections1PI".
        /// </summary>
        private string[] prefixes;

        private EffectParameter[] projectionsPI_PL;
        private EffectParameter[] projectionTexCoordsPI_PL;
        private EffectParameter[] lightVectsPI_PL;
        private EffectParameter[] lightDiffsPI_PL;
        private EffectParameter[] lightSpotDirsPI_PL;

        /// <summary>
        /// Effect whose parameters are currently held in the "..._PL" arrays.
        /// </summary>
        private SyveVel.Effects.BCEffect lastFedEffect;

        /// <summary>
        /// Holds bufferSize and then potentialLights; returned under "BufferSizes" and written
        /// first in the descriptor.
        /// </summary>
        private int[] adaptParams = new int[2];

        /// <summary>
        /// Leaves queues, buffers and counts unset, and processAdaptParametersDescriptor fills only
        /// adaptParams, toRemove and prefixes, so such an object serves descriptor and
        /// adapt-parameter calls but not reset, addInstance or feed.
        /// </summary>
        public BCInstancedProjectionLightSetter()
        {
            //nothing here
        }

        public BCInstancedProjectionLightSetter(int bufferSize, int potentialLights, bool useDiff, bool useSpot)
        {
            this.bufferSize = bufferSize;
            this.potentialLights = potentialLights;
            this.adaptParams[0] = bufferSize;
            this.adaptParams[1] = potentialLights;

            projectionsPI = new BCPooledLinkedList<Matrix>[potentialLights];
            projectionsPIBuffer = new Matrix[potentialLights][];

            projectionTexCoordsPI = new BCPooledLinkedList<Vector4>[potentialLights];
            projectionTexCoordsPIBuffer = new Vector4[potentialLights][];

            lightVectsPI = new BCPooledLinkedList<Vector4>[potentialLights];
            lightVectsPIBuffer = new Vector4[potentialLights][];

            if (useDiff)
            {
                lightDiffsPI = new BCPooledLinkedList<Vector4>[potentialLights];
                lightDiffsPIBuffer = new Vector4[potentialLights][];
            }

            if (useSpot)
            {
                lightSpotDirsPI = new BCPooledLinkedList<Vector4>[potentialLights];
                lightSpotDirsPIBuffer = new Vector4[potentialLights][];
            }

            for (int i = 0; i < potentialLights; i++)
            {
                projectionsPI[i] = new BCPooledLinkedList<Matrix>(2);
                projectionsPIBuffer[i] = new Matrix[bufferSize];

                projectionTexCoordsPI[i] = new BCPooledLinkedList<Vector4>(2);
                projectionTexCoordsPIBuffer[i] = new Vector4[bufferSize];

                lightVectsPI[i] = new BCPooledLinkedList<Vector4>(2);
                lightVectsPIBuffer[i] = new Vector4[bufferSize];

                if (useDiff)
                {
                    lightDiffsPI[i] = new BCPooledLinkedList<Vector4>(2);
                    lightDiffsPIBuffer[i] = new Vector4[bufferSize];
                }

                if (useSpot)
                {
                    lightSpotDirsPI[i] = new BCPooledLinkedList<Vector4>(2);
                    lightSpotDirsPIBuffer[i] = new Vector4[bufferSize];
                }
            }

            this.useDiff = useDiff;
            this.useSpot = useSpot;
            toRemove = SyveVel.Effects.Composer.Engine.FunctionStrategies.Removable.BCRemovableFunctionStrategy.constructToRemove(new BCPair<string,bool>("diff",useDiff),new BCPair<string,bool>("spot",useSpot));

            prefixes = new string[potentialLights];
            for (int i = 0; i < prefixes.Length; i++)
            {
                prefixes[i] = i.ToString();
            }
        }

        public void reset()
        {
            // Clears every slot's queues; the arrays keep their last values.
            for (int i = 0; i < potentialLights; i++)
            {
                projectionsPI[i].clear();
                projectionTexCoordsPI[i].clear();
                lightVectsPI[i].clear();
                if (useDiff)
                {
                    lightDiffsPI[i].clear();
                }
                if (useSpot)
                {
                    lightSpotDirsPI[i].clear();
                }
            }
        }

        /// <summary>
        /// Inside this method potentialLights is the parameter array, not the slot-count field;
        /// each argument array needs at least that many entries, and the light array must not be
        /// longer than the slot count.
        /// </summary>
        public void addInstance(Matrix[] potentialProjections, Vector4[] potentialProjectionTexCoords, BCBasicLight[] potentialLights)
        {
            // Shares its lock with fillBuffers, so a drain cannot run while an instance's entries
            // are being appended across slots.
            lock (this)
            {
                for (int i = 0; i < potentialLights.Length; i++)
                {
                    projectionsPI[i].AddLast(potentialProjections[i]);
                    
                    projectionTexCoordsPI[i].AddLast(potentialProjectionTexCoords[i]);

                    Vector3 lightVector = potentialLights[i].getLightVector();
                    // The light vector goes in xyz and the light's range in w.
                    lightVectsPI[i].AddLast(new Vector4(lightVector, potentialLights[i].range));

                    if (useDiff)
                    {
                        lightDiffsPI[i].AddLast(potentialLights[i].diff.ToVector4());
                    }

                    if (useSpot)
                    {
                        // Spot direction, with w fixed at 1.
                        lightSpotDirsPI[i].AddLast(new Vector4(potentialLights[i].spotDirection,1));
                    }
                }
            }
        }

        public void fillBuffers(int count)
        {
            lock (this)
            {
                for (int i = 0; i < potentialLights; i++)
                {
                    // Stops when the slot's projection queue is empty, and takes the other queues
                    // to be the same length because addInstance appends to all of them together;
                    // e.g. count 3 with 5 queued moves 3 and leaves 2, while count 3 with 1 queued
                    // leaves positions 1 and 2 at earlier values. A count above bufferSize throws.
                    for (int j = 0; projectionsPI[i].Count() > 0 && j < count; j++)
                    {
                        projectionsPIBuffer[i][j] = projectionsPI[i].First().Value;
                        projectionsPI[i].Remove(projectionsPI[i].First());

                        projectionTexCoordsPIBuffer[i][j] = projectionTexCoordsPI[i].First().Value;
                        projectionTexCoordsPI[i].Remove(projectionTexCoordsPI[i].First());

                        lightVectsPIBuffer[i][j] = lightVectsPI[i].First().Value;
                        lightVectsPI[i].Remove(lightVectsPI[i].First());
                        if (useDiff)
                        {
                            lightDiffsPIBuffer[i][j] = lightDiffsPI[i].First().Value;
                            lightDiffsPI[i].Remove(lightDiffsPI[i].First());
                        }

                        if (useSpot)
                        {
                            lightSpotDirsPIBuffer[i][j] = lightSpotDirsPI[i].First().Value;
                            lightSpotDirsPI[i].Remove(lightSpotDirsPI[i].First());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Effect parameters are looked up on the first feed and again whenever a different effect
        /// is given; otherwise they are reused.
        /// </summary>
        public override void feed(SyveVel.Effects.BCEffect effect, BCParameterHolder caller)
        {
            // All parameter arrays are rebuilt together, so a null projectionsPI_PL means none
            // have been looked up yet.
            if (this.projectionsPI_PL == null || !object.ReferenceEquals(this.lastFedEffect, effect))
            {
                this.lastFedEffect = effect;
                this.projectionsPI_PL = new EffectParameter[potentialLights];
                this.projectionTexCoordsPI_PL = new EffectParameter[potentialLights];
                this.lightVectsPI_PL = new EffectParameter[potentialLights];
                if (useDiff)
                {
                    this.lightDiffsPI_PL = new EffectParameter[potentialLights];
                }
                if (useSpot)
                {
                    this.lightSpotDirsPI_PL = new EffectParameter[potentialLights];
                }
                for (int i = 0; i < potentialLights; i++)
                {
                    projectionsPI_PL[i] = effect.getEffect().Parameters["projections" + prefixes[i] + "PI"];
                    projectionTexCoordsPI_PL[i] = effect.getEffect().Parameters["projectionTexCoords" + prefixes[i] + "PI"];
                    lightVectsPI_PL[i] = effect.getEffect().Parameters["lightVects" + prefixes[i] + "PI"];
                    if (useDiff)
                    {
                        lightDiffsPI_PL[i] = effect.getEffect().Parameters["lightDiffs" + prefixes[i] + "PI"];
                    }
                    if (useSpot)
                    {
                        lightSpotDirsPI_PL[i] = effect.getEffect().Parameters["lightSpotDirs" + prefixes[i] + "PI"];
                    }
                }
            }

            // The batch size comes from the caller's "instance.batch" counter, which is disposed
            // right after reading and before that many entries are drained.
            Mesh.BCPooledCounter counter = (Mesh.BCPooledCounter)caller.getFeedParameter("instance.batch");
            int count = counter.count;
            counter.dispose();
            fillBuffers(count);
            for (int i = 0; i < potentialLights; i++)
            {
                // Each array is uploaded in full, bufferSize entries, whatever the count.
                this.projectionsPI_PL[i].SetValue(this.projectionsPIBuffer[i]);
                this.projectionTexCoordsPI_PL[i].SetValue(this.projectionTexCoordsPIBuffer[i]);
                this.lightVectsPI_PL[i].SetValue(this.lightVectsPIBuffer[i]);
                if (useDiff)
                {
                    this.lightDiffsPI_PL[i].SetValue(this.lightDiffsPIBuffer[i]);
                }
                if (useSpot)
                {
                    this.lightSpotDirsPI_PL[i].SetValue(this.lightSpotDirsPIBuffer[i]);
                }
            }
        }

        public override object getAdaptParameters(String strategyId)
        {
            if (strategyId.Equals("BufferSizes"))
            {
                return this.adaptParams;
            }
            else if (strategyId.Equals("ToRemove"))
            {
                return toRemove;
            }
            else if (strategyId.Equals("Prefixes"))
            {
                return prefixes;
            }
            return null;
        }

        public override String generateAdaptParametersDescriptor()
        {
            // The format is "bufferSize:potentialLights!removals joined by _!prefixes joined by
            // _"; e.g. 40, 2 slots, no removals and prefixes 0 and 1 give "40:2!!0_1".
            String toRemove = String.Join("_", this.toRemove);

            String prefixes = "";
            for (int i = 0; i < this.prefixes.Length - 1; i++)
            {
                prefixes += this.prefixes[i] + "_";
            }
            // Needs at least one prefix; with none, the last index is -1 and this line throws.
            prefixes += this.prefixes[this.prefixes.Length - 1];

            return adaptParams[0] + ":" + adaptParams[1] + "!" + toRemove + "!" + prefixes;
        }

        public override void processAdaptParametersDescriptor(String descriptor)
        {
            String[] all = descriptor.Split('!');
            String[] sizes = all[0].Split(':');
            this.adaptParams = new int[]{int.Parse(sizes[0]),int.Parse(sizes[1])};
            // RemoveEmptyEntries turns an empty removal section back into an empty array, matching
            // String.Join on an empty array; the round trip holds only while no entry contains '_'
            // or '!'.
            this.toRemove = all[1].Split(new char[]{'_'}, StringSplitOptions.RemoveEmptyEntries);
            // Leaves potentialLights, bufferSize and the per-slot queues and arrays untouched.
            this.prefixes = all[2].Split('_');
        }
    }
}
