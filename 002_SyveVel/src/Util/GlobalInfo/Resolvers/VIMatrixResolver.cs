/*
 * Caches the inverse of global matrix 1. It recomputes the inverse only when the version counter
 * for that slot differs from the last version seen. setMatrix has no effect.
 */
using Microsoft.Xna.Framework;

namespace SyveVel.Util.GlobalInfo.Resolvers
{
    public class VIMatrixResolver : BCMatrixResolver
    {
        Matrix cache;
        long vVer;

        public VIMatrixResolver(int vVer)
        {
            this.vVer = vVer;
        }
        public Matrix getMatrix()
        {
            // A matching version means the cached inverse still holds.
            if (BCGlobalInfo.instance.versions[1] == vVer)
                return cache;
            vVer = BCGlobalInfo.instance.versions[1];
            cache = Matrix.Invert(BCGlobalInfo.instance.getMatrix(1));
            return cache;
        }

        public void setMatrix(Matrix m) { }
    }
}
