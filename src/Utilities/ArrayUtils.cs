namespace Utilities
{
	public static class ArrayUtils
	{
		/// <summary>
		/// Returns the number of rows (first dimension) of a 2D array, or 0 if the array is null.
		/// </summary>
		public static int Rows<T>(this T[,] array)
		{
			return array == null ? 0 : array.GetLength(0);
		}

		/// <summary>
		/// Returns the number of columns (second dimension) of a 2D array, or 0 if the array is null.
		/// </summary>
		public static int Cols<T>(this T[,] array)
		{
			return array == null ? 0 : array.GetLength(1);
		}

		/// <summary>
		/// Shuffles the array in place (Fisher-Yates). The same random generator state always gives the same order.
		/// </summary>
		public static void Shuffle<T>(this T[] array, ConsistentRandom random)
		{
			if (array == null || random == null)
			{
				return;
			}

			// j may equal i so an element can stay in place, which every order needs to be equally
			// likely; arrays of length 0 or 1 are left unchanged.
			for (int i = array.Length - 1; i > 0; --i)
			{
				int j = random.Next(i + 1);
				T temp = array[i];
				array[i] = array[j];
				array[j] = temp;
			}
		}
	}
}
