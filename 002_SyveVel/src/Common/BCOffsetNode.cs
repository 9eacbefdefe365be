/*
 * Wraps another node and puts a fixed offset matrix in front of that node's current transform.
 */
using Microsoft.Xna.Framework;

namespace SyveVel.Common
{
    public class BCOffsetNode: BCNode
    {
        private BCNode worker;
        private Matrix offset; 

        public BCOffsetNode( BCNode worker, Matrix offset )
        {
            this.worker = worker;
            this.offset = offset;
        }

        public Matrix getTransform()
        {
            // With XNA's row-vector matrices, the offset applies first and the worker's transform
            // after it.
            return offset * worker.getTransform();
        }
    }
}
