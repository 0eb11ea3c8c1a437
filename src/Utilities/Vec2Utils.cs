using UnityEngine;


namespace Utilities
{
	public static class Vec2Utils
	{
		/// <summary>
		/// Returns the vector whose components are the absolute values of the given vector.
		/// </summary>
		public static Vector2 Abs(Vector2 vec)
		{
			return new Vector2(Mathf.Abs(vec.x), Mathf.Abs(vec.y));
		}

		/// <summary>
		/// Returns the vector whose values are swapped (x becomes y and vice versa).
		/// </summary>
		public static Vector2 Swap(Vector2 vec)
		{
			return new Vector2(vec.y, vec.x);
		}

		/// <summary>
		/// Returns whether two vectors are approximately equal. The vectors should be at most maxDistance apart.
		/// </summary>
		public static bool Approximately(Vector2 a, Vector2 b, float maxDistance = 0.01f)
		{
			// Compares squared lengths to skip a square root. With the default 0.01, vectors up to
			// 0.01 apart count as equal.
			return (a - b).sqrMagnitude <= maxDistance * maxDistance;
		}

		/// <summary>
		/// Returns a vector whose elements lie in the range between min and max.
		/// </summary>
		public static Vector2 ClampElements(Vector2 vec, float min, float max)
		{
			// The same range applies to x and y.
			return new Vector2(Mathf.Clamp(vec.x, min, max), Mathf.Clamp(vec.y, min, max));
		}

		/// <summary>
		/// SmoothDamp() can create bugs when the target is near from the current position and the difference is small, resulting in high speed movement for no good reason.
		/// Calling this version of SmoothDamp() mitigates the problem by adding the smooth movement MoveTowards().
		/// </summary>
		public static Vector2 SafeSmoothDamp(Vector2 current, Vector2 target, ref Vector2 currentVelocity, float smoothTime)
		{
			// Defaults to no speed limit and this frame's deltaTime.
			return SafeSmoothDamp(current, target, ref currentVelocity, smoothTime, Mathf.Infinity, Time.deltaTime);
		}

		/// <inheritdoc cref="SafeSmoothDamp(Vector2, Vector2, ref Vector2, float)"/>
		public static Vector2 SafeSmoothDamp(Vector2 current, Vector2 target, ref Vector2 currentVelocity, float smoothTime, float maxSpeed)
		{
			return SafeSmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);
		}

		/// <inheritdoc cref="SafeSmoothDamp(Vector2, Vector2, ref Vector2, float)"/>
		public static Vector2 SafeSmoothDamp(Vector2 current, Vector2 target, ref Vector2 currentVelocity, float smoothTime, float maxSpeed, float deltaTime, float minSpeed = 0.1f, float minDifference = 0.01f)
		{
			Vector2 delta = target - current;

			// A velocity slower than minSpeed is replaced by one of exactly minSpeed aimed at the
			// target. E.g. delta (3, 4) gives (0.06, 0.08).
			if (currentVelocity.sqrMagnitude < minSpeed * minSpeed)
			{
				// When current equals target, the normalized delta is zero, so the velocity
				// becomes zero.
				currentVelocity = delta.normalized * Mathf.Abs(minSpeed); // The sign of delta must be preserved
			}

			// Within minDifference the step is linear at the current speed, and MoveTowards can't
			// overshoot. Speed 0.1 with deltaTime 0.02 moves 0.002 per frame.
			if (delta.sqrMagnitude <= minDifference * minDifference)
			{
				return Vector2.MoveTowards(current, target, currentVelocity.magnitude * deltaTime);
			}
			else
			{
				return Vector2.SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, deltaTime);
			}
		}
	}
}
