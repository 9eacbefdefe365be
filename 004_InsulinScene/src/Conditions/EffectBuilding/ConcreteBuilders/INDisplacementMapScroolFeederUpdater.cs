/*
 * Drives a displacement-wave feeder from the game clock. update passes the frame's elapsed game
 * time, in seconds, to the feeder and returns true, and getType reports "updateable". reset is
 * empty, so no wave state is cleared.
 */
using System;
using Insulin.Scene.Conditions.FeederUpdaters;
using SyveVel.Dynamic.Waves;
using Microsoft.Xna.Framework;
using Insulin.Scene.Object;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    public class INDisplacementMapScroolFeederUpdater<D> : INFeederUpdater<D>
    {
        private BCDisplacementWavesFeeder dpFeeder;

        public INDisplacementMapScroolFeederUpdater(BCDisplacementWavesFeeder dpFeeder)
        {
            this.dpFeeder = dpFeeder;
        }

        #region INFeederUpdater<D> Members

        public bool update(GameTime time, INScenePart<D> part)
        {
            // A frame at 60 updates per second has an ElapsedGameTime near 16.7 ms, which reaches
            // the feeder as about 0.0167.
            dpFeeder.update((float)time.ElapsedGameTime.TotalSeconds);
            return true;
        }

        public void reset()
        {
            
        }

        public String getType()
        {
            return "updateable";
        }

        #endregion
    }
}
