using UnityEngine;


namespace Utilities
{
	public static class VectorUtils
	{
		/// <summary>
		/// Returns the x and y components of the vector, dropping z.
		/// </summary>
		public static Vector2 Vec2(this Vector3 vec)
		{
			return new Vector2(vec.x, vec.y);
		}

		/// <summary>
		/// Returns the vector whose components are the absolute values of the given vector.
		/// </summary>
		public static Vector3 Abs(this Vector3 vec)
		{
			return Vec3Utils.Abs(vec);
		}
	}
}
