/*
 * Static services hub holding a time before which social-button clicks are ignored, plus empty
 * startup and shutdown hooks.
 */
using Puzzles;
using Storage;

namespace Services
{
	public static class ServicesManager
	{
		/// <summary>
		/// Starting at float.MinValue makes any real time later than it, so clicks are not ignored.
		/// </summary>
		private static float ignoreSocialButtonClicksUntil = float.MinValue;

		public static float IgnoreSocialButtonClicksUntil
		{
			get
			{
				return ignoreSocialButtonClicksUntil;
			}
		}

		public static void StartupServices()
		{
		}

		public static void ShutdownServices()
		{
		}
	}
}
