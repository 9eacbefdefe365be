/*
 * Caches the product of global matrices 0, 1 and 2, multiplied in that order. It recomputes the
 * product only when one of the three matching version counters in BCGlobalInfo has changed since
 * the last computation.
 */
using Microsoft.Xna.Framework;

namespace SyveVel.Util.GlobalInfo.Resolvers
{
    public class WVPMatrixResolver : BCMatrixResolver
    {
        private Matrix cache;
        private long wVer;
        private long vVer;
        private long pVer;

        /// <summary>
        /// The versions given here are taken as current, so the first getMatrix call recomputes
        /// only if the global versions differ from them.
        /// </summary>
        public WVPMatrixResolver(long wVer, long vVer, long pVer)
        {
            this.wVer = wVer;
            this.vVer = vVer;
            this.pVer = pVer;
        }


        public Matrix getMatrix()
        {
            if (((BCGlobalInfo.instance.versions[0] == this.wVer) && (BCGlobalInfo.instance.versions[1] == this.vVer)) && (BCGlobalInfo.instance.versions[2] == this.pVer))
            {
                return this.cache;
            }
            this.wVer = BCGlobalInfo.instance.versions[0];
            this.vVer = BCGlobalInfo.instance.versions[1];
            this.pVer = BCGlobalInfo.instance.versions[2];
            this.cache = (BCGlobalInfo.instance.getMatrix(0) * BCGlobalInfo.instance.getMatrix(1)) * BCGlobalInfo.instance.getMatrix(2);
            return this.cache;
        }

        public void setMatrix(Matrix m)
        {
        }
    }
}
