using General;
using UI;
using Audio;
using Puzzles;
using Storage;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

namespace Player
{
public class SwitchPuzzlePressDetector : MonoBehaviour
{
	[SerializeField] private SolutionManager solutionManager; // required
	[SerializeField] private PuzzleSwitcher puzzleSwitcher; // required
	[SerializeField] private GlobalAudioSource globalAudioSource; // required
	[SerializeField] private NextPuzzleButtonAnimator nextPuzzleButtonAnimator; // required

	[Range(0f, 10f)] [SerializeField] private float ignorePressDurationAfterCompletion = 0.5f;

	private bool hasPressedSinceLastReset = false;
	private float? lastPuzzleCompleteTime = null;

	public void ResetInput()
	{
		this.hasPressedSinceLastReset = false;
		this.lastPuzzleCompleteTime = null;
	}

	private void Awake()
	{
		// Subscribed here and removed in OnDestroy.
		this.solutionManager.OnPuzzleCompleted += this.OnPuzzleCompletedHandler;
	}

	private void OnDestroy()
	{
		// Unity's overloaded == returns true for an already destroyed SolutionManager, so this
		// skips unsubscribing when it has gone first.
		if( this.solutionManager != null )
		{
			this.solutionManager.OnPuzzleCompleted -= this.OnPuzzleCompletedHandler;
		}
	}

	private void OnPuzzleCompletedHandler(object sender, EventArgs e)
	{
		this.lastPuzzleCompleteTime = Time.time;
	}

	private void Update()
	{
		// Ignore if:
		// this is not the button-press-per-puzzle that is getting checked,
		// an animation to or from a puzzle is playing,
		// we're currently viewing a UI screen,
		// the puzzle is not complete,
		// or too little time has passed since the puzzle completed
		if( !this.hasPressedSinceLastReset && !this.puzzleSwitcher.IsFadingOutToNewPuzzle && ScreenStack.TopScreen == ScreenStack.ScreenType.GAME && this.lastPuzzleCompleteTime != null && Time.time - this.lastPuzzleCompleteTime.Value > this.ignorePressDurationAfterCompletion )
		{
			if( Input.touchSupported )
			{
				for( int i = 0; i < Input.touchCount; i++ )
				{
					Touch currentTouch = Input.GetTouch(i);
					if( currentTouch.phase == TouchPhase.Began && !IsPointerOverGameObject(currentTouch.fingerId) )
					{
						this.HandlePress();
						return;
					}
				}
			}

			// The mouse is checked after touches; at most one press is handled per frame.
			if( Input.GetMouseButtonDown(0) && !IsPointerOverGameObject(PuzzleRawInputHandler.leftMousePointerID) )
			{
				this.HandlePress();
				return;
			}
		}
	}

	private bool IsPointerOverGameObject(int pointerID)
	{
		return ( EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(pointerID) );
	}

	private void HandlePress()
	{
		int levelsChanged = this.puzzleSwitcher.IncreaseCurrentIndex(1);
		if( levelsChanged > 0 )
		{
			// ignore future presses until ready
			this.hasPressedSinceLastReset = true;

			// click sound and stop button animation
			this.globalAudioSource.PlayLevelCounterSound(true, true);
			if( this.nextPuzzleButtonAnimator != null )
			{
				this.nextPuzzleButtonAnimator.StopCurrentAnimation();
			}
		}
	}
}
}
