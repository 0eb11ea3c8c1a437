/*
 * Tracks the puzzle index being switched to and fades a global shader color that covers the puzzle
 * during a switch. Increase and Decrease pick an index and, through
 * StartFadeOutToNewPuzzleIfIndexChanges, set CurrentIndex and raise IsFadingOutToNewPuzzle.
 * ProcessFadeCycle must then run each frame: it eases the cover alpha to 1, asks PlayManager to
 * start the puzzle or reload graphics, and otherwise eases alpha back to 0. OnPuzzleLoaded syncs
 * the index and resets to full cover so the new puzzle fades in.
 */
using General;
using Storage;
using UI;
using Utilities;
using UI.Options;
using Audio;
using Puzzles;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Player
{
public class PuzzleSwitcher : MonoBehaviour
{
	[SerializeField] private UIFader uiFader; // required
	[SerializeField] private OptionsMenuManager optionsMenuManager; // required
	[SerializeField] private CreditsScreen creditsScreen; // required
	[SerializeField] private PlayManager playManager; // required
	[SerializeField] private SolutionManager solutionManager; // required
	[SerializeField] private Camera cam; // required
	[SerializeField] private LevelCounter levelCounter; // required
	[SerializeField] private GlobalAudioSource globalAudioSource; // required
	[SerializeField] private PuzzleLoader puzzleLoader; // required

	[SerializeField] private AnimationCurve switchSpeedCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f); // required

	public AnimationCurve SwitchSpeedCurve => this.switchSpeedCurve;

	// Puzzle 501 (0-based index 500) contains the ending message, and shouldn't be particularly accessible
	private const int puzzleIndexOfEndingCredits = 499;

	/// <summary>
	/// The setter refreshes the level counter only on a real change. Outside the demo the shown
	/// number wraps, so with 10 puzzles index 9 shows 0.
	/// </summary>
	public int CurrentIndex
	{
		get
		{
			return this._currentIndex;
		}

		private set
		{
			if( this._currentIndex != value )
			{
				this._currentIndex = value;
				this.levelCounter.SetNumber( playManager.IsDemoVersion ? this._currentIndex+1 : (this._currentIndex + 1)%playManager.Puzzles.Count );
			}
		}
	}

	public bool IsFadingOutToNewPuzzle { get; private set; }

	private float puzzleForegroundAlpha;
	private float fadeDampVel = 0f;
	/// <summary>
	/// Increase and Decrease raise attemptedToChangeIndexLastFrame and each ProcessFadeCycle clears
	/// it at the end, which holds off the load while index requests keep arriving.
	/// </summary>
	private bool attemptedToChangeIndexLastFrame = false, fadeToReloadGraphics = false;

	/// <summary>
	/// Starting at int.MinValue makes the first assignment differ, so the counter is set on the
	/// first load. It also fails the CurrentIndex &gt;= 0 checks until then.
	/// </summary>
	private int _currentIndex = int.MinValue, globalPuzzleForegroundColorPropertyID;

	private void Awake()
	{
		this.globalPuzzleForegroundColorPropertyID = Shader.PropertyToID("globalPuzzleForegroundColor");
		this.puzzleForegroundAlpha = 1f;
		this.UpdateCurrentForegroundColor();
	}

	private void UpdateCurrentForegroundColor()
	{
		Color puzzleForegroundToBackgroundTransitionColor = this.cam.backgroundColor;
		puzzleForegroundToBackgroundTransitionColor.a = this.puzzleForegroundAlpha;
		// Alpha moves toward 1 as the product of both opacity multipliers drops. Cover alpha 0
		// with multipliers 0.5 and 1 gives t = 0.5 and alpha 0.5, and multipliers of 1 leave the
		// alpha unchanged.
		puzzleForegroundToBackgroundTransitionColor.a = Mathf.Lerp(puzzleForegroundToBackgroundTransitionColor.a, 1f, 1f - this.optionsMenuManager.PuzzleOpacityMultiplier*this.creditsScreen.SubscreenOpacityMultiplier); // Adjust based on Puzzle Opacity
		Shader.SetGlobalColor(this.globalPuzzleForegroundColorPropertyID, puzzleForegroundToBackgroundTransitionColor);
	}

	public void ProcessFadeCycle(float fadeOutTime, float fadeInTime)
	{
		if( this.IsFadingOutToNewPuzzle )
		{
			this.puzzleForegroundAlpha = FloatUtils.SafeSmoothDamp(this.puzzleForegroundAlpha, 1f, ref this.fadeDampVel, fadeOutTime, float.PositiveInfinity, Time.deltaTime);
			// Clamping keeps the shader alpha within 0..1 and caps the value the completion check
			// compares.
			this.puzzleForegroundAlpha = Mathf.Clamp01(this.puzzleForegroundAlpha);
			this.UpdateCurrentForegroundColor();
			// The load waits for full cover and for a cycle with no new index request.
			if( this.puzzleForegroundAlpha >= 1f && !this.attemptedToChangeIndexLastFrame )
			{
				// This is read before the flag is cleared below.
				bool reload = this.fadeToReloadGraphics;

				this.IsFadingOutToNewPuzzle = false;
				this.fadeDampVel = 0f;
				this.fadeToReloadGraphics = false;

				// Reload applies only when the loaded puzzle already is CurrentIndex; otherwise
				// CurrentIndex is started fresh.
				if( reload && this.playManager.CurrentPuzzleIndex == this.CurrentIndex )
				{
					this.playManager.ReloadGraphics();
				}
				else
				{
					this.playManager.StartNumberedPuzzle(this.CurrentIndex);
				}
			}
		}
		else
		{
			this.puzzleForegroundAlpha = FloatUtils.SafeSmoothDamp(this.puzzleForegroundAlpha, 0f, ref this.fadeDampVel, fadeInTime, float.PositiveInfinity, Time.deltaTime);
			this.puzzleForegroundAlpha = Mathf.Clamp01(this.puzzleForegroundAlpha);
			this.UpdateCurrentForegroundColor();
		}

		this.attemptedToChangeIndexLastFrame = false;
	}

	public int DecreaseCurrentIndex(int levelsToDecrease)
	{
		this.attemptedToChangeIndexLastFrame = true;

		if( this.CurrentIndex >= 0 && levelsToDecrease >= 1 )
		{
			// This wraps with IntUtils.Mod and reports the full requested count even when it
			// crosses the start.
			if( SaveData.HighestPuzzleCompleted >= this.playManager.Puzzles.Count - 1 ) // if every puzzle is unlocked, then surround
			{
				int loopedIndex = IntUtils.Mod(this.CurrentIndex-levelsToDecrease, this.playManager.Puzzles.Count);
				if( this.StartFadeOutToNewPuzzleIfIndexChanges(loopedIndex) )
					return levelsToDecrease;
			}
			else
			{
				// Clamped at 0: from index 2, decreasing by 5 goes to 0 and reports 2.
				int nonSurroundingIndex = Mathf.Max(0, this.CurrentIndex - levelsToDecrease);
				int levelsChanged = Mathf.Abs(this.CurrentIndex - nonSurroundingIndex);
				if( this.StartFadeOutToNewPuzzleIfIndexChanges(nonSurroundingIndex) )
					return levelsChanged;
			}
		}

		return 0;
	}

	public int IncreaseCurrentIndex(int levelsToIncrease)
	{
		this.attemptedToChangeIndexLastFrame = true;

		// Moving forward needs the current puzzle or a later one completed.
		if( this.CurrentIndex >= 0 && levelsToIncrease >= 1 && SaveData.HighestPuzzleCompleted >= this.CurrentIndex )
		{
			if( SaveData.HighestPuzzleCompleted >= this.playManager.Puzzles.Count - 1 ) // if every puzzle is unlocked, then surround
			{
				// With 10 puzzles, index 9 plus 1 wraps to 0.
				if( this.StartFadeOutToNewPuzzleIfIndexChanges((this.CurrentIndex + levelsToIncrease)%this.playManager.Puzzles.Count) )
					return levelsToIncrease;
			}
			else
			{
				// The target is capped one past the highest completed: with highest 4, index 4
				// plus 3 gives min(7, 5) = 5 and reports 1.
				int clampToHighest = Mathf.Min(SaveData.HighestPuzzleCompleted + 1, this.playManager.Puzzles.Count - 1);
				int nonSurroundingIndex = Mathf.Min(this.CurrentIndex + levelsToIncrease, clampToHighest);
				int levelsChanged = Mathf.Abs(nonSurroundingIndex - this.CurrentIndex);
				if( this.StartFadeOutToNewPuzzleIfIndexChanges(nonSurroundingIndex) )
					return levelsChanged;
			}
		}

		return 0;
	}

	public void ReloadPuzzleGraphics()
	{
		if( !this.IsFadingOutToNewPuzzle )
		{
			// Ignored while a fade is already running, so a reload never interrupts a pending
			// switch.
			this.IsFadingOutToNewPuzzle = true;
			this.fadeToReloadGraphics = true;
		}
	}

	public void RestartCurrentPuzzleIfPossible()
	{
		if( !this.IsFadingOutToNewPuzzle )
		{
			// only play sound if this switcher was used to restart
			bool hadSomeProgress = ( this.solutionManager.GetCompletionPercentage(true) > 0 );
			this.playManager.RestartCurrentPuzzleSmooth();
			if( hadSomeProgress )
			{
				this.globalAudioSource.PlayRestartPuzzleButtonSound();
			}
		}
	}

	// intended to be called by the level loader script after a puzzle has successfully loaded
	public void OnPuzzleLoaded(int index)
	{
		this.CurrentIndex = index;
		this.IsFadingOutToNewPuzzle = false;
		this.fadeDampVel = 0f;
		// Full cover, so the next ProcessFadeCycle calls fade the new puzzle in.
		this.puzzleForegroundAlpha = 1f;
		this.fadeToReloadGraphics = false;
		this.UpdateCurrentForegroundColor();
	}

	// returns true if a puzzle transition has begun
	private bool StartFadeOutToNewPuzzleIfIndexChanges(int newIndex)
	{
		if( this.CurrentIndex != newIndex )
		{
			// In the demo, wrapping from the completed last puzzle to index 0 shows the demo
			// screen instead, and no fade starts.
			if( this.playManager.IsDemoVersion && newIndex == 0 && this.playManager.Puzzles.Count > 1 && this.CurrentIndex == this.playManager.Puzzles.Count - 1 && this.playManager.CurrentPuzzleIndex == this.playManager.Puzzles.Count - 1 && this.solutionManager.GetCompletionPercentage(false) >= 100 )
			{
				this.IsFadingOutToNewPuzzle = false;
				this.fadeToReloadGraphics = false;

				DemoScreen.ShowDemoScreen(0);

				return false;
			}
			// The first time the full version reaches index 500, credits replace the switch if
			// nothing past 499 is completed or the player is on a finished 499. Otherwise, for
			// example when beyond 499 is completed and 499 is not finished, the switch proceeds
			// normally.
			if( !this.playManager.IsDemoVersion && !SaveData.HasViewedEndingCredits && newIndex == (puzzleIndexOfEndingCredits+1) && this.playManager.Puzzles.Count > 1 )
			{
				if( SaveData.HighestPuzzleCompleted <= puzzleIndexOfEndingCredits || (this.CurrentIndex == puzzleIndexOfEndingCredits && this.playManager.CurrentPuzzleIndex == puzzleIndexOfEndingCredits && this.solutionManager.GetCompletionPercentage(false) >= 100) )
				{
					this.IsFadingOutToNewPuzzle = false;
					this.fadeToReloadGraphics = false;

					SaveData.HasViewedEndingCredits = true;
					this.creditsScreen.ShowEndingCredits(puzzleIndexOfEndingCredits+1); // puzzle 501 (0-based index 500) hosts the ending credits.

					return false;
				}
			}

			// Clearing the reload flag makes an index change always end with StartNumberedPuzzle.
			this.CurrentIndex = newIndex;
			this.IsFadingOutToNewPuzzle = true;
			this.fadeToReloadGraphics = false;

			return true;
		}

		return false;
	}
}
}
