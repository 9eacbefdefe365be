using Microsoft.Xna.Framework;

namespace SyveVel.Util.GlobalInfo
{
    /// <summary>
    /// Any interface describing a special matrix
    /// </summary>
    public interface BCMatrixResolver
    {
        /// <summary>
        /// Get and set a named special matrix.
        /// </summary>
        Matrix getMatrix();
        void setMatrix(Matrix m);
    }
}
