/*
 * AuthenticateIfNecessary ignores its flags and passes a failed result to HandleAuthResult, so
 * only authErrorCallback runs.
 */
using System;
using Puzzles;
using Storage;

namespace Services
{
	public static class AuthenticationManager
	{
		public static void AuthenticateIfNecessary(bool failIfNeverAuthenticated, bool silent, Action callback = null, Action authErrorCallback = null)
		{
			HandleAuthResult(false, callback, authErrorCallback);
		}
		
		private static void HandleAuthResult(bool success, Action callback, Action authErrorCallback)
		{
			if (success)
			{
				// Records that social authentication has succeeded at least once, before the
				// success callback runs.
				LocalData.AuthenticatedToSocialOnce = true;
				if (callback != null)
					callback();
			}
			else if (authErrorCallback != null)
				authErrorCallback();
		}
	}
}
