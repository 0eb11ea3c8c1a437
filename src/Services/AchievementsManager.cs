/*
 * A Unity component that declares a private three-stage load-state enum: not started, loading,
 * loaded.
 */
using UnityEngine;
using Puzzles;
using Storage;

namespace Services
{
	public class AchievementsManager : MonoBehaviour
	{
		private enum AchievementLoadState
		{
			NOT_STARTED,
			LOADING,
			LOADED
		}
	}
}
