using UnityEngine;


namespace Utilities
{
	public static class UIUtilities
	{
		/// <summary>
		/// Returns the safe area of the screen (the part not covered by notches, rounded corners, etc.) normalized to the range [0, 1] of the screen, as used for anchors.
		/// The safe area is clipped to the screen, and the whole screen is used if the reported safe area is empty.
		/// </summary>
		public static Rect GetSafeAreaSmartScreenSpace()
		{
			return PixelsToScreenSpace(GetSafeAreaSmart());
		}

		/// <summary>
		/// Same as <see cref="GetSafeAreaWithMargins(float)"/>, but normalized to the range [0, 1] of the screen, as used for anchors.
		/// </summary>
		public static Rect GetSafeAreaWithMarginsScreenSpace(float margin)
		{
			return PixelsToScreenSpace(GetSafeAreaWithMargins(margin));
		}

		/// <summary>
		/// Returns the safe area of the screen in pixels, shrunk on every side by margin times the shorter side of the screen.
		/// If the margins are larger than the safe area, the result has zero size at the centre of the safe area.
		/// </summary>
		public static Rect GetSafeAreaWithMargins(float margin)
		{
			Rect safeArea = GetSafeAreaSmart();
			// Margins scale with the shorter screen side. Example: 0.03 on a 1080 by 1920 screen
			// is 32.4 pixels per side.
			float marginInPixels = Mathf.Max(0f, margin) * Mathf.Min(Screen.width, Screen.height);

			float xMin = safeArea.xMin + marginInPixels, xMax = safeArea.xMax - marginInPixels;
			float yMin = safeArea.yMin + marginInPixels, yMax = safeArea.yMax - marginInPixels;

			// Each axis collapses on its own, so a thin safe area can keep its width with zero
			// height.
			if (xMin > xMax)
			{
				xMin = xMax = 0.5f * (safeArea.xMin + safeArea.xMax);
			}

			if (yMin > yMax)
			{
				yMin = yMax = 0.5f * (safeArea.yMin + safeArea.yMax);
			}

			return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
		}

		/// <summary>
		/// Returns the safe area in pixels, clipped to the screen, or the whole screen if the reported safe area is empty.
		/// </summary>
		private static Rect GetSafeAreaSmart()
		{
			float width = Mathf.Max(0, Screen.width), height = Mathf.Max(0, Screen.height);
			Rect safeArea = Screen.safeArea;

			// Screen.safeArea is clipped to the screen first, so margins start from the visible
			// part.
			float xMin = Mathf.Clamp(safeArea.xMin, 0f, width), xMax = Mathf.Clamp(safeArea.xMax, 0f, width);
			float yMin = Mathf.Clamp(safeArea.yMin, 0f, height), yMax = Mathf.Clamp(safeArea.yMax, 0f, height);

			// An empty or inverted area after clipping falls back to the whole screen.
			if (xMax <= xMin || yMax <= yMin)
			{
				return new Rect(0f, 0f, width, height);
			}

			return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
		}

		/// <summary>
		/// Divides a rectangle in pixels by the screen size. Without a valid screen size the whole range [0, 1] is returned.
		/// </summary>
		private static Rect PixelsToScreenSpace(Rect pixels)
		{
			float width = Screen.width, height = Screen.height;

			if (width <= 0f || height <= 0f)
			{
				return new Rect(0f, 0f, 1f, 1f);
			}

			// Example: x 32.4 on a 1080 pixel width becomes 0.03.
			return new Rect(pixels.x / width, pixels.y / height, pixels.width / width, pixels.height / height);
		}
	}
}
