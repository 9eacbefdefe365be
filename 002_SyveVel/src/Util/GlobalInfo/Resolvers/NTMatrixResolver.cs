/*
 * Supplies the normal matrix: the inverse-transpose of global matrix 0 with translation cleared.
 * It is recomputed only when slot 0's version changes, and setMatrix ignores its input.
 */
using Microsoft.Xna.Framework;

namespace SyveVel.Util.GlobalInfo.Resolvers
{
    public class NTMatrixResolver : BCMatrixResolver
    {
        private Matrix cache;
        private long wVer;

        public NTMatrixResolver(long wVer)
        {
            this.wVer = wVer;
        }

        public Matrix getMatrix()
        {
            if (BCGlobalInfo.instance.versions[0] == wVer)
            {
                return cache;
            }

            wVer = BCGlobalInfo.instance.versions[0];

            cache = BCGlobalInfo.instance.getMatrix(0);
            // The inverse-transpose keeps normals perpendicular to surfaces under non-uniform
            // scaling. Resetting the bottom row afterwards removes translation.
            cache = Matrix.Transpose(Matrix.Invert(cache));
            cache.M41 = 0;
            cache.M42 = 0;
            cache.M43 = 0;
            cache.M44 = 1;

            return cache;
            
        }

        public void setMatrix(Matrix m)
        {
            
        }
    }
}
