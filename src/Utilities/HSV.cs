using UnityEngine;


namespace Utilities
{
	/// <summary>
	/// A colour as hue (H, in degrees from 0 to 360), saturation (S, 0 to 1), value or brightness (V, 0 to 1) and alpha (A, 0 to 1).
	/// Converts implicitly from and to Color, Color32 and the compact <see cref="HSV32"/>.
	/// </summary>
	[System.Serializable]
	public struct HSV
	{
		public float H;
		public float S;
		public float V;
		public float A;

		public static implicit operator HSV(Color rgb)
		{
			// Components are clamped first, so HDR values above 1 lose their extra brightness.
			return FromRGB(Mathf.Clamp01(rgb.r), Mathf.Clamp01(rgb.g), Mathf.Clamp01(rgb.b), Mathf.Clamp01(rgb.a));
		}

		public static implicit operator HSV(Color32 rgb)
		{
			return FromRGB(rgb.r / 255f, rgb.g / 255f, rgb.b / 255f, rgb.a / 255f);
		}

		public static implicit operator Color(HSV hsv)
		{
			hsv.ToRGB(out float r, out float g, out float b);
			return new Color(r, g, b, Mathf.Clamp01(hsv.A));
		}

		public static implicit operator Color32(HSV hsv)
		{
			hsv.ToRGB(out float r, out float g, out float b);
			return new Color32(RoundToByte(r), RoundToByte(g), RoundToByte(b), RoundToByte(hsv.A));
		}

		public static implicit operator HSV(HSV32 hsv)
		{
			return new HSV
			{
				H = hsv.H,
				S = hsv.S / 255f,
				V = hsv.V / 255f,
				A = hsv.A / 255f
			};
		}

		public static implicit operator HSV32(HSV hsv)
		{
			int hue = (int)System.Math.Floor(hsv.H + 0.5f) % 360; // Rounded to the nearest degree, 360 becomes 0
			// Rounding with Floor() keeps negative hues right. Example: -1.2 becomes -1, then 359.
			if (hue < 0)
			{
				hue += 360;
			}

			return new HSV32((short)hue, RoundToByte(hsv.S), RoundToByte(hsv.V), RoundToByte(hsv.A));
		}

		/// <summary>
		/// Converts RGB components in the range [0, 1] to HSV. Greys (including black and white) get a hue of 0.
		/// </summary>
		private static HSV FromRGB(float r, float g, float b, float a)
		{
			float max = Mathf.Max(r, Mathf.Max(g, b));
			float min = Mathf.Min(r, Mathf.Min(g, b));
			float delta = max - min;

			float hue = 0f;
			if (delta > 0f)
			{
				// The order of checks settles ties: yellow (1, 1, 0) takes the red branch and gets
				// 60.
				if (max == r)
				{
					hue = 60f * ((g - b) / delta);
				}
				else if (max == g)
				{
					hue = 60f * ((b - r) / delta + 2f);
				}
				else
				{
					hue = 60f * ((r - g) / delta + 4f);
				}

				// Only the red branch can go negative. Example: (1, 0, 0.5) gives -30, stored as
				// 330.
				if (hue < 0f)
				{
					hue += 360f;
				}
			}

			return new HSV
			{
				H = hue,
				S = max > 0f ? delta / max : 0f,
				V = max,
				A = a
			};
		}

		/// <summary>
		/// Converts this colour to RGB components in the range [0, 1]. Any hue is wrapped around to [0, 360).
		/// </summary>
		private void ToRGB(out float r, out float g, out float b)
		{
			float hue = H % 360f;
			if (hue < 0f)
			{
				hue += 360f;
			}

			float s = Mathf.Clamp01(S);
			float v = Mathf.Clamp01(V);

			float sector = hue / 60f;
			// hue is below 360, so index runs from 0 to 5; the default case covers sector 5.
			int index = (int)sector;
			float fraction = sector - index;

			// Example: hue 90, S 1 and V 1 give sector 1.5 and q 0.5, so RGB (0.5, 1, 0).
			float p = v * (1f - s);
			float q = v * (1f - s * fraction);
			float t = v * (1f - s * (1f - fraction));

			switch (index)
			{
				case 0:
					r = v; g = t; b = p;
					break;
				case 1:
					r = q; g = v; b = p;
					break;
				case 2:
					r = p; g = v; b = t;
					break;
				case 3:
					r = p; g = q; b = v;
					break;
				case 4:
					r = t; g = p; b = v;
					break;
				default:
					r = v; g = p; b = q;
					break;
			}
		}

		/// <summary>
		/// Converts a value in the range [0, 1] to a byte from 0 to 255, rounding to the nearest.
		/// </summary>
		private static byte RoundToByte(float value)
		{
			// Clamping first keeps the cast within byte range. Example: 0.5 gives 128.
			return (byte)System.Math.Floor(Mathf.Clamp01(value) * 255f + 0.5f);
		}
	}
}
