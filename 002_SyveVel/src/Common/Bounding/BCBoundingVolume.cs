using Microsoft.Xna.Framework;

namespace SyveVel.Common.Bounding
{
	/// <summary>
	/// Base of every bounding volume. The volume follows its parent node's transform. Tests between
	/// two volumes are resolved by type: this volume answers first through ContainsImpl or
	/// IntersectsImpl, and when it does not know the other type the other volume is asked.
	/// </summary>
	public abstract class BCBoundingVolume
	{
		/// <summary>
		/// Results of Intersects(Plane). The back side of a plane is inside, the front side outside,
		/// as with the frustum planes, whose normals point out of the view volume.
		/// </summary>
		public const int INSIDE = 0;
		public const int OUTSIDE = 1;
		public const int INTERSECT = 2;

		public const int CUBE = BoundingInt.CUBE;
		public const int ELLIPSE = BoundingInt.ELLIPSE;

		/// <summary>
		/// One of the BoundingInt codes.
		/// </summary>
		public int type;
		protected BCNode parentNode;

		protected BCBoundingVolume(int type, BCNode parentNode)
		{
			this.type = type;
			this.parentNode = parentNode;
		}

		public BCNode getParentNode()
		{
			return parentNode;
		}

		/// <summary>
		/// Whether this volume contains the other one. When this volume does not know the other
		/// type, the other volume says whether it contains this one: if they are disjoint the
		/// answer is Disjoint, otherwise only Intersects can be told. Unknown to both is Disjoint.
		/// </summary>
		public ContainmentType Contains(BCBoundingVolume volume)
		{
			ContainmentType result;
			bool known;
			ContainsImpl(volume, out result, out known);
			if (known)
				return result;

			volume.ContainsImpl(this, out result, out known);
			if (known && result != ContainmentType.Disjoint)
				return ContainmentType.Intersects;
			return ContainmentType.Disjoint;
		}

		/// <summary>
		/// Intersection is symmetric, so the other volume is asked when this one does not know its
		/// type. Unknown to both gives false.
		/// </summary>
		public bool Intersects(BCBoundingVolume volume)
		{
			bool result;
			bool known;
			IntersectsImpl(volume, out result, out known);
			if (!known)
				volume.IntersectsImpl(this, out result, out known);
			return known && result;
		}

		/// <summary>
		/// True when the volume lies wholly on the front (outside) side of any of the planes, as in
		/// frustum culling.
		/// </summary>
		public bool outside(Plane[] planes)
		{
			for (int i = 0; i < planes.Length; i++)
			{
				if (Intersects(planes[i]) == OUTSIDE)
					return true;
			}
			return false;
		}

		public abstract float getDistance(Vector3 point);
		public abstract ContainmentType Contains(Vector3 point);
		/// <summary>
		/// Returns INSIDE, OUTSIDE or INTERSECT.
		/// </summary>
		public abstract int Intersects(Plane plane);
		public abstract float? Intersects(Ray ray);
		public abstract BCBoundingVolume clone(BCNode parent);

		/// <summary>
		/// Sets known to false when the other volume's type is not handled here.
		/// </summary>
		protected abstract void ContainsImpl(BCBoundingVolume volume, out ContainmentType result, out bool known);
		protected abstract void IntersectsImpl(BCBoundingVolume volume, out bool result, out bool known);
	}
}
