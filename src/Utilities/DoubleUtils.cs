namespace Utilities
{
	public static class DoubleUtils
	{
		/// <summary>
		/// Returns the value limited to the range between min and max.
		/// </summary>
		public static double Clamp(double value, double min, double max)
		{
			// A NaN value fails both comparisons and comes back unchanged.
			if (value < min)
			{
				return min;
			}
			else if (value > max)
			{
				return max;
			}
			else
			{
				return value;
			}
		}
	}
}
