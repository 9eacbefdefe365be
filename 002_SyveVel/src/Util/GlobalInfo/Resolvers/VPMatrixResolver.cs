using Microsoft.Xna.Framework;

namespace SyveVel.Util.GlobalInfo.Resolvers
{
    /// <summary>
    /// Resolver class that allows the user to query for the view projection matrix.
    /// </summary>
    class VPMatrixResolver : BCMatrixResolver
    {
        private Matrix cache;
        private long vVer;
        private long pVer;

        /// <summary>
        /// Creates a new instance of this resolver. The data provided given allows this class to
        /// know if the view or projection matrix has changed. 
        /// </summary>
        /// <param name="vVer">Initial version of the view matrix.</param>
        /// <param name="pVer">Initial version of the projection matrix.</param>
        public VPMatrixResolver(long vVer, long pVer)
        {
            this.vVer = vVer;
            this.pVer = pVer;
        }

        //Template methods.
        public Matrix getMatrix()
        {
            //Check if the version has changed, so we can also invalidate this resolver.
            if (BCGlobalInfo.instance.versions[1] == vVer && BCGlobalInfo.instance.versions[2] == pVer)
            {
                return cache;
            }

            vVer = BCGlobalInfo.instance.versions[1];
            pVer = BCGlobalInfo.instance.versions[2];

            // Row-vector convention, so the first matrix is applied first.
            cache = BCGlobalInfo.instance.getMatrix(1) * BCGlobalInfo.instance.getMatrix(2);
            return cache;
        }

        public void setMatrix(Matrix m)
        {
            //Not allowed.
        }
    }
}
