using System.Collections.Generic;
using UnityEngine;


namespace Utilities
{
	public static class GeneralUtilities
	{
		/// <summary>
		/// Converts a linear amplitude (volume) to decibels (20 * log10(amplitude)). Amplitudes of 0.0001 or less give the mixer's minimum of -80 dB.
		/// </summary>
		public static float AmplitudeToDecibels(float amplitude)
		{
			if (!(amplitude > 0.0001f)) // also catches NaN
			{
				return -80f;
			}

			// Example: 0.5 gives about -6.02 dB and 1 gives 0; amplitudes above 1 give positive
			// values.
			return Mathf.Max(-80f, 20f * (float)System.Math.Log10(amplitude));
		}

		/// <summary>
		/// Activates or deactivates the game object, but only calls SetActive() if its state actually changes. Does nothing if the object is null.
		/// </summary>
		public static void SetActiveIfNecessary(this GameObject gameObject, bool active)
		{
			// Compares activeSelf rather than activeInHierarchy, so an object under an inactive
			// parent isn't set again on every call.
			if (gameObject != null && gameObject.activeSelf != active)
			{
				gameObject.SetActive(active);
			}
		}

		/// <summary>
		/// Destroys the object if it is not null (or already destroyed) through Object.Destroy().
		/// allowDestroyingAssets only matters for an immediate destruction in the editor, which Object.Destroy() never does; assets on disk are left alone.
		/// </summary>
		public static void SmartDestroy(this UnityEngine.Object obj, bool allowDestroyingAssets = false)
		{
			// Unity's overloaded != treats an already destroyed object as null. Destroy() takes
			// effect at the end of the frame.
			if (obj != null)
			{
				UnityEngine.Object.Destroy(obj);
			}
		}

		/// <summary>
		/// Returns a new array of the given length where every element is the given value.
		/// </summary>
		public static T[] MakeArrayOfValue<T>(int count, T value)
		{
			// A negative count gives an empty array instead of an exception.
			T[] array = new T[Mathf.Max(0, count)];
			Fill(array, value);
			return array;
		}

		/// <summary>
		/// Returns a new array of the given length where every element is the default value of its type (null for classes).
		/// </summary>
		public static T[] MakeArrayOfDefaults<T>(int count)
		{
			return new T[Mathf.Max(0, count)];
		}

		/// <summary>
		/// Returns a CombineInstance for Mesh.CombineMeshes() made of the given mesh and transformation.
		/// </summary>
		public static CombineInstance MakeCombineInstance(this Mesh mesh, Matrix4x4 transform)
		{
			return new CombineInstance
			{
				mesh = mesh,
				transform = transform
			};
		}

		/// <summary>
		/// Returns the triangle indices of a mesh made of quads with 4 consecutive vertices each.
		/// The vertices of each quad are expected in the order bottom-left, top-right, bottom-right, top-left.
		/// </summary>
		public static int[] MakeTrianglesForQuadMesh(int quadCount)
		{
			int[] triangles = new int[6 * Mathf.Max(0, quadCount)];

			// The loop is bounded by index while vertex moves 4 per 6 indices. Example: 2 quads
			// give 0, 1, 2, 1, 0, 3, 4, 5, 6, 5, 4, 7, so the mesh needs 4 * quadCount vertices.
			for (int vertex = 0, index = 0; index < triangles.Length; vertex += 4)
			{
				triangles[index++] = vertex + 0;
				triangles[index++] = vertex + 1;
				triangles[index++] = vertex + 2;
				triangles[index++] = vertex + 1;
				triangles[index++] = vertex + 0;
				triangles[index++] = vertex + 3;
			}

			return triangles;
		}

		/// <summary>
		/// Sets every element of the array to the given value. Does nothing if the array is null.
		/// </summary>
		public static void Fill<T>(T[] array, T value)
		{
			if (array != null)
			{
				for (int i = 0; i < array.Length; ++i)
				{
					array[i] = value;
				}
			}
		}

		/// <summary>
		/// Swaps the values of both variables.
		/// </summary>
		public static void Swap<T>(ref T a, ref T b)
		{
			T temp = a;
			a = b;
			b = temp;
		}

		/// <summary>
		/// Returns whether both lists have equal elements in the same order. Two null lists match, a null list and a non-null list do not.
		/// </summary>
		public static bool ListElementsMatch<T>(IList<T> a, IList<T> b)
		{
			if (a == null || b == null)
			{
				return a == null && b == null;
			}

			if (a.Count != b.Count)
			{
				return false;
			}

			// The default comparer uses IEquatable<T> when the type has it, so struct elements
			// such as Coords are compared without boxing.
			EqualityComparer<T> comparer = EqualityComparer<T>.Default;

			for (int i = 0; i < a.Count; ++i)
			{
				if (!comparer.Equals(a[i], b[i]))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns a dictionary that maps each element of the list to its index. A value that appears more than once maps to its first index; null elements are left out.
		/// </summary>
		public static Dictionary<T, int> IListToDictionaryWithIndexedValues<T>(IList<T> list)
		{
			Dictionary<T, int> dictionary = new Dictionary<T, int>();

			if (list != null)
			{
				for (int i = 0; i < list.Count; ++i)
				{
					T value = list[i];

					// Dictionary keys can't be null, and ContainsKey() keeps the first index where
					// Add() would throw on a duplicate. Example: a, b, a gives a at 0 and b at 1.
					if (value != null && !dictionary.ContainsKey(value))
					{
						dictionary.Add(value, i);
					}
				}
			}

			return dictionary;
		}

		/// <summary>
		/// Returns how different two colours look, ignoring alpha, with the "redmean" weighted RGB distance.
		/// The result is 0 for equal colours and about 765 for black and white.
		/// </summary>
		public static float ColourDistance(Color32 a, Color32 b)
		{
			// Color32 channels are bytes that promote to int, so the differences can be negative
			// without wrapping.
			float redMean = 0.5f * (a.r + b.r);
			float red = a.r - b.r;
			float green = a.g - b.g;
			float blue = a.b - b.b;

			// The red and blue weights shift with the mean red: reddish pairs weigh red
			// differences more and blue differences less.
			return (float)System.Math.Sqrt((2f + redMean / 256f) * red * red + 4f * green * green + (2f + (255f - redMean) / 256f) * blue * blue);
		}

		/// <summary>
		/// Returns whichever of the dark and the light colour differs most in luminance from the background, that is, the one that is easiest to read on it.
		/// </summary>
		public static Color32 ContrastColor(Color32 background, Color32 dark, Color32 light)
		{
			float backgroundLuminance = Luminance(background);
			float darkContrast = System.Math.Abs(backgroundLuminance - Luminance(dark));
			float lightContrast = System.Math.Abs(backgroundLuminance - Luminance(light));

			// A tie goes to the light colour.
			return darkContrast > lightContrast ? dark : light;
		}

		/// <summary>
		/// Returns the perceived luminance of a colour (Rec. 601 weights) from 0 to 255.
		/// </summary>
		private static float Luminance(Color32 color)
		{
			// The weights sum to 1, so white gives 255 and black 0.
			return 0.299f * color.r + 0.587f * color.g + 0.114f * color.b;
		}
	}
}
