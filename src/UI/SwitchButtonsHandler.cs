/*
 * Turns holding the previous or next puzzle button into repeated puzzle switches whose rate
 * follows a curve. Each frame, Update keeps timing state only for a button held alone, asks
 * IncreaseTimeAndCounter how many whole steps have built up, and hands that count to the puzzle
 * switcher, playing the counter sound along the way. The switches actually made are summed per
 * direction to detect a full lap through all puzzles.
 */
using System;
using UnityEngine;
using Audio;
using Puzzles;
using General;
using Player;
using Utilities;
using Storage;

namespace UI
{
	public class SwitchButtonsHandler : MonoBehaviour
	{
        [SerializeField]
		private PlayManager playManager;

        [SerializeField]
        private PuzzleSwitcher puzzleSwitcher;

        [SerializeField]
        private GlobalAudioSource globalAudioSource;

		[SerializeField]
		private NextPuzzleButtonAnimator nextPuzzleButtonAnimator;

		[SerializeField]
		private QueryPressButton previousLevelButton;

		[SerializeField]
		private QueryPressButton nextLevelButton;

		/// <summary>
		/// Per-direction state: how long the button has been held, the fractional step not yet
		/// applied, and how many switches were really made during this hold.
		/// </summary>
		private double previousLevelSwitchPressTime = 0.0;
		private double previousLevelSwitchPartialCounter = 0.0;
		private double previousSwitchAccumulatedLevels = 0.0;

		private double nextLevelSwitchPressTime = 0.0;
		private double nextLevelSwitchPartialCounter = 0.0;
		private double nextSwitchAccumulatedLevels = 0.0;

		public static bool CompletedSwitchPuzzleLap
		{
			get;
			private set;
		}

        private void Update()
        {
			bool previousButtonPressed = previousLevelButton.IsPressedAndInteractable();
			bool nextButtonPressed = nextLevelButton.IsPressedAndInteractable();

			// Both held or both released cancels any hold, so neither direction keeps running.
			if (previousButtonPressed == nextButtonPressed)
            {
				previousLevelSwitchPressTime = previousLevelSwitchPartialCounter = previousSwitchAccumulatedLevels = 0.0;
				nextLevelSwitchPressTime = nextLevelSwitchPartialCounter = nextSwitchAccumulatedLevels = 0.0;
			}
			else if (previousButtonPressed)
            {
				nextLevelSwitchPressTime = nextLevelSwitchPartialCounter = nextSwitchAccumulatedLevels = 0.0;

				int levelIncreaseCount = IncreaseTimeAndCounter(puzzleSwitcher.SwitchSpeedCurve, ref previousLevelSwitchPressTime, ref previousLevelSwitchPartialCounter);
				// The count the switcher reports back, not the requested one, drives the sound and
				// the lap total.
				int actualLevelIncreaseCount = puzzleSwitcher.DecreaseCurrentIndex(levelIncreaseCount);

				HandleLevelCounterSound(actualLevelIncreaseCount > 0, previousLevelSwitchPressTime);

				previousSwitchAccumulatedLevels += actualLevelIncreaseCount;
			}
            else
            {
				previousLevelSwitchPressTime = previousLevelSwitchPartialCounter = previousSwitchAccumulatedLevels = 0.0;

				int levelIncreaseCount = IncreaseTimeAndCounter(puzzleSwitcher.SwitchSpeedCurve, ref nextLevelSwitchPressTime, ref nextLevelSwitchPartialCounter);
				int actualLevelIncreaseCount = puzzleSwitcher.IncreaseCurrentIndex(levelIncreaseCount);

				HandleLevelCounterSound(actualLevelIncreaseCount > 0, nextLevelSwitchPressTime);

				nextSwitchAccumulatedLevels += actualLevelIncreaseCount;
			}

			if (nextPuzzleButtonAnimator != null && (previousButtonPressed || nextButtonPressed))
            {
				// While we're switching, cancel the next puzzle button's animation if it has one.
				nextPuzzleButtonAnimator.StopCurrentAnimation();
			}

			// Set once all puzzles are done, there is more than one puzzle, and a single hold in
			// one direction has made at least as many switches as there are puzzles; nothing here
			// sets it back to false.
			if (!CompletedSwitchPuzzleLap && SaveData.HighestPuzzleCompleted >= playManager.Puzzles.Count - 1 && playManager.Puzzles.Count > 1 && Math.Max(previousSwitchAccumulatedLevels, nextSwitchAccumulatedLevels) >= playManager.Puzzles.Count)
            {
				// Completed a lap of switching after completing all puzzles.
				CompletedSwitchPuzzleLap = true;
			}
		}

		private void HandleLevelCounterSound(bool counterChanged, double switchPressTime)
        {
			// Sound also plays while the button is held past the loop threshold, even on frames
			// with no switch.
			if (counterChanged || switchPressTime >= globalAudioSource.PressDurationToLoopCounterSound)
            {
				globalAudioSource.PlayLevelCounterSound(respectMinTimeBetweenConsecutiveSounds: true);
			}
		}

		private static int IncreaseTimeAndCounter(AnimationCurve speedCurve, ref double time, ref double partialCounter)
        {
			// The first frame of a hold yields one step at once; setting time to Mathf.Epsilon
			// marks the hold as started.
			if (time <= 0.0)
            {
				time = Mathf.Epsilon;
				return 1;
			}

			// Example: a curve value of 10 with deltaTime 0.05 adds 0.5; with 0.7 already pending,
			// the total of 1.2 yields one step and keeps 0.2.
			partialCounter += Math.Abs(speedCurve.Evaluate((float)time) * Time.deltaTime);
			time += Time.deltaTime;

			int counterIncrease = (int)(Utilities.DoubleUtils.Clamp(Math.Truncate(partialCounter), 0, int.MaxValue));

			partialCounter -= counterIncrease;
			return counterIncrease;
		}
	}

}
