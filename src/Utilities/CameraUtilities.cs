using UnityEngine;


namespace Utilities
{
	public static class CameraUtilities
	{
		/// <summary>
		/// Converts half the visible width of an orthographic camera to its orthographic size (half the visible height) for the given aspect ratio (width / height).
		/// A degenerate aspect ratio of 0 or less is treated as 1.
		/// </summary>
		public static float HorizontalToVerticalOrthographicSize(float horizontalSize, float aspect)
		{
			// Example: half width 8 at aspect 16/9 gives 4.5.
			return aspect > 0f ? horizontalSize / aspect : horizontalSize;
		}

		/// <summary>
		/// Returns half the visible width of an orthographic camera, the horizontal counterpart of its orthographic size.
		/// </summary>
		public static float GetHorizontalOrthographicSize(Camera camera)
		{
			// Example: orthographic size 5 at aspect 0.5625 gives 2.8125.
			return camera.orthographicSize * camera.aspect;
		}
	}
}
