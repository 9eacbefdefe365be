namespace SyveVel.Common.Bounding
{
	/// <summary>
	/// Type codes of the bounding volumes, kept in BCBoundingVolume.type so that ContainsImpl and
	/// IntersectsImpl can recognise the other volume before casting it.
	/// </summary>
	public static class BoundingInt
	{
		public const int CUBE = 0;
		public const int ELLIPSE = 1;
		public const int SPHERE = 2;
		public const int OBB = 3;
	}
}
