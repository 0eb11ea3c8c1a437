using UnityEngine;


namespace Utilities
{
	public static class FloatUtils
	{
		/// <summary>
		/// SmoothDamp() can create bugs when the target is near from the current position and the difference is small, resulting in high speed movement for no good reason.
		/// Calling this version of SmoothDamp() mitigates the problem by adding the smooth movement MoveTowards().
		/// </summary>
		public static float SafeSmoothDamp(this float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime, float minSpeed = 0.1f, float minDifference = 0.01f)
		{
			float delta = target - current;

			// Raises a too slow velocity to minSpeed towards the target, so MoveTowards() below
			// advances at least minSpeed * deltaTime. Example: 0.1 and 0.02 give 0.002 per call.
			if (Mathf.Abs(currentVelocity) < Mathf.Abs(minSpeed))
			{
				currentVelocity = delta > 0f ? Mathf.Abs(minSpeed) : (delta < 0f ? -Mathf.Abs(minSpeed) : 0f); // The sign of delta must be preserved
			}

			if (Mathf.Abs(delta) <= minDifference)
			{
				// MoveTowards() stops exactly at the target and never overshoots.
				return Mathf.MoveTowards(current, target, Mathf.Abs(currentVelocity) * deltaTime);
			}
			else
			{
				return Mathf.SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, deltaTime);
			}
		}
	}
}
