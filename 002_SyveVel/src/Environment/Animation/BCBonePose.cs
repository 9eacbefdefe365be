using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SyveVel.Util;

namespace SyveVel.Environment.Animation
{
    /// <summary>
    /// One sampled pose of a skeleton at a given time, holding its matrices and per-vertex
    /// deviations.
    /// </summary>
    public class BCBonePose
    {
        private double time;                         /**< The time this pose is at */
        private BCFetchedArray<Matrix> cache;        /**< Matrices that represent this pose */
        private BCFetchedArray<float> deviations;    /**< How much the vertices will be moved if deviated from this pose */
        /// <summary>
        /// Set from outside; the constructor leaves it at zero.
        /// </summary>
        public Vector2 animationTexturePosition;     /**< Where this matrix pose is in the texture in the graphics card */

        public BCBonePose(double time, BCFetchedArray<Matrix> cache, BCFetchedArray<float> deviations)
	    {
		    this.time = time;
		    // Keeps the arrays passed in, so later changes made by the caller show up in this
		    // pose.
		    this.cache = cache;
            this.deviations = deviations;
	    }
	
	    public double getTime()
	    {
		    return time;
	    }

	    public BCFetchedArray<Matrix> getPoseMatices()
	    {
		    return cache;
	    }

        public BCFetchedArray<float> getDeviations()
	    {
		    return deviations;
	    }

        public void setDeviations(BCFetchedArray<float> deviations) {
            this.deviations = deviations;
        }
    }
}
