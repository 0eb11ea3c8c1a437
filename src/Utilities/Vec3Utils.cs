using UnityEngine;


namespace Utilities
{
	public static class Vec3Utils
	{
		/// <summary>
		/// Returns the vector whose components are the absolute values of the given vector.
		/// </summary>
		public static Vector3 Abs(Vector3 vec)
		{
			return new Vector3(Mathf.Abs(vec.x), Mathf.Abs(vec.y), Mathf.Abs(vec.z));
		}

		/// <summary>
		/// Returns whether two vectors are approximately equal. The vectors should be at most maxDistance apart.
		/// </summary>
		public static bool Approximately(Vector3 a, Vector3 b, float maxDistance = 0.01f)
		{
			// Squared comparison avoids a square root. With the default 0.01, points up to 0.01
			// apart are equal.
			return (a - b).sqrMagnitude <= maxDistance * maxDistance;
		}

		/// <summary>
		/// Returns a vector whose elements lie in the range between min and max.
		/// </summary>
		public static Vector3 ClampElements(Vector3 vec, float min, float max)
		{
			// x, y and z all share one range.
			return new Vector3(Mathf.Clamp(vec.x, min, max), Mathf.Clamp(vec.y, min, max), Mathf.Clamp(vec.z, min, max));
		}

		/// <summary>
		/// SmoothDamp() can create bugs when the target is near from the current position and the difference is small, resulting in high speed movement for no good reason.
		/// Calling this version of SmoothDamp() mitigates the problem by adding the smooth movement MoveTowards().
		/// </summary>
		public static Vector3 SafeSmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
		{
			// No speed limit and this frame's deltaTime by default.
			return SafeSmoothDamp(current, target, ref currentVelocity, smoothTime, Mathf.Infinity, Time.deltaTime);
		}

		/// <inheritdoc cref="SafeSmoothDamp(Vector3, Vector3, ref Vector3, float)"/>
		public static Vector3 SafeSmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed)
		{
			return SafeSmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);
		}

		/// <inheritdoc cref="SafeSmoothDamp(Vector3, Vector3, ref Vector3, float)"/>
		public static Vector3 SafeSmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed, float deltaTime, float minSpeed = 0.1f, float minDifference = 0.01f)
		{
			Vector3 delta = target - current;

			// Too slow a velocity is reset to exactly minSpeed toward the target. E.g. delta (0,
			// 3, 4) gives (0, 0.06, 0.08).
			if (currentVelocity.sqrMagnitude < minSpeed * minSpeed)
			{
				// A zero delta normalizes to zero, leaving the velocity at zero.
				currentVelocity = delta.normalized * Mathf.Abs(minSpeed); // The sign of delta must be preserved
			}

			// Close to the target the motion becomes linear at the current speed, and MoveTowards
			// stops exactly on the target.
			if (delta.sqrMagnitude <= minDifference * minDifference)
			{
				return Vector3.MoveTowards(current, target, currentVelocity.magnitude * deltaTime);
			}
			else
			{
				return Vector3.SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, deltaTime);
			}
		}
	}
}
