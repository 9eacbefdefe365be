/*
 * Caches a matrix and, on each setMatrix, increments the BCGlobalInfo version counter at its
 * index; getMatrix returns the cached value and leaves the counter unchanged.
 */
using Microsoft.Xna.Framework;
using SyveVel.Util.GlobalInfo;

namespace SyveVel.Util.GlobalInfo.Resolvers {
	class IdemMatrixResolver : BCMatrixResolver {

		private Matrix cache;

		private int index;

		public IdemMatrixResolver(int index, Matrix initial) {
			cache = initial;
			this.index = index;
		}

		public Matrix getMatrix() {
			return cache;
		}

		public void setMatrix(Matrix m) {
			cache = m;
			BCGlobalInfo.instance.versions[index]++;
		}
	}
}
