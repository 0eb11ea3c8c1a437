/*
 * Shows a press indicator sprite under the active pointer and eases its size and tint every frame.
 * It runs in LateUpdate, after every Update has set this frame's pointer state, and reads the
 * pointer position and the selected cell. While a puzzle and a color configuration are loaded and
 * the puzzle is unfinished, a touch, or a mouse if enabled, eases the sprite toward a valid or
 * invalid size and color. Otherwise the size and opacity ease to zero, and OnPuzzleLoaded clears
 * the easing state.
 */
using System;
using UnityEngine.Events;
using Puzzles;
using Utilities;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Player
{
public class PressInputIndicator : MonoBehaviour
{
	[SerializeField] private PuzzleRawInputHandler inputHandler; // required
	[SerializeField] private PuzzleLoader puzzleLoader; // required
	[SerializeField] private SolutionManager solutionManager; // required
	[SerializeField] private Camera cam; // required
	[SerializeField] private Transform indicatorParent; // required
	[SerializeField] private SpriteRenderer indicatorRenderer; // required

	[Range(0.001f, 10f)] [SerializeField] private float sizeChangeTime = 0.1f;

	[Range(0f, 100f)] [SerializeField] private float validPressMinWorldSize = 2f; // up to min(cell world size)^2 * this.validPressScreenSize, for the square shape
	[Range(0f, 100f)] [SerializeField] private float invalidPressMinWorldSize = 1.6f; // up to min(cell world size)^2 * this.invalidPressScreenSize, for the square shape

	[Range(0f, 1f)] [SerializeField] private float validPressScreenSize = 0.25f;
	[Range(0f, 1f)] [SerializeField] private float invalidPressScreenSize = 0.2f;

	[Range(0f, 10f)] [SerializeField] private float colorFadeInTime = 0.2f, colorFadeOutTime = 0.1f;

	[SerializeField] private bool enableIfNonTouch;

	private Puzzle puzzle;

	private float lastSize, sizeVel = 0f;
	private float fadeInPercentage, fadeVel = 0f;
	/// <summary>
	/// This is kept after release, so a fade-out blends from the last shown color instead of
	/// jumping.
	/// </summary>
	private Color lastTargetColor = Color.clear;

	public void OnPuzzleLoaded(Puzzle newPuzzle)
	{
		this.puzzle = newPuzzle;
		// Size is zeroed immediately rather than eased, so the indicator grows from nothing on a
		// new puzzle.
		this.lastSize = this.sizeVel = 0f;
		this.fadeInPercentage = this.fadeVel = 0f;
		this.lastTargetColor = Color.clear;
	}

	private void Awake()
	{
		this.ClearIndicator();
	}

        private void LateUpdate()
        {
            this.HandlePressIndicator();
        }

        private void HandlePressIndicator()
	{
		bool didDrawIndicator = false;

		ColorConfiguration colorConfig = this.puzzleLoader.ColorConfig;
		if( this.puzzle != null && colorConfig != null && this.solutionManager.GetCompletionPercentage(false) < 100 )
		{
			Vector2? targetPosition = this.inputHandler.ActivePointerWorldCoords;
			Coords? targetCell = this.solutionManager.SelectedCell;
			// ActivePointerIsTouch is nullable, and comparing it with true treats null as not
			// touch.
			if( targetPosition.HasValue && targetCell.HasValue && (this.inputHandler.ActivePointerIsTouch == true || this.enableIfNonTouch) )
			{
				didDrawIndicator = true;
				Coords? targetCellRoot = this.solutionManager.GetCellStatus(targetCell.Value).PotentialRootCoords;

				// A press is valid only when the selected cell traces to a root cell and is still
				// under the pointer; dragging off the selected cell shows the invalid style.
				if( this.puzzle.Cell(targetCellRoot.Value.row, targetCellRoot.Value.col) == Puzzle.root && targetCell == this.inputHandler.CellUnderActivePointer )
				{
					this.SetIndicatorPositionAndScreenSize(targetPosition.Value, this.validPressScreenSize, this.validPressMinWorldSize);
					this.lastTargetColor = (Color)this.puzzleLoader.GetCellBackgroundDefaultColor(targetCellRoot.Value)*colorConfig.ValidPressIndicatorColorMultiplier;
					this.SetIndicatorColor(true);
				}
				else
				{
					this.SetIndicatorPositionAndScreenSize(targetPosition.Value, this.invalidPressScreenSize, this.invalidPressMinWorldSize);
					this.lastTargetColor = colorConfig.InvalidPressIndicatorColor;
					this.SetIndicatorColor(true);
				}
			}
		}

		if( !didDrawIndicator )
		{
			this.ClearIndicator();
		}
	}

	private void ClearIndicator()
	{
		// give the indicator a target size and target color of 0, meaning it should smoothly decay
		this.SetIndicatorWorldSize(0f);
		this.SetIndicatorColor(false);
	}

	private void SetIndicatorPositionAndScreenSize(Vector2 position, float targetScreenSize, float minWorldSizeMultiplier)
	{
		this.indicatorParent.position = position;

		// Sizing against the shorter visible axis keeps the indicator the same screen fraction in
		// portrait or landscape. With orthographic size 5, horizontal size 8 and screen size 0.25,
		// the target is 0.25*10 = 2.5 world units, unless the multiplier times cellSize is larger.
		float minVisibleHalfWorldSize = Mathf.Min(this.cam.orthographicSize, CameraUtilities.GetHorizontalOrthographicSize(this.cam));
		float minVisibleWorldSize = 2f*minVisibleHalfWorldSize;

		float targetWorldSize = Mathf.Max(targetScreenSize*minVisibleWorldSize, minWorldSizeMultiplier*VisualConstants.cellSize);

		this.SetIndicatorWorldSize(targetWorldSize);
	}

	private void SetIndicatorWorldSize(float targetWorldSize)
	{
		// The inspector range keeps sizeChangeTime at 0.001 or more, and sizeVel carries the
		// easing velocity between frames.
		this.lastSize = FloatUtils.SafeSmoothDamp(this.lastSize, targetWorldSize, ref this.sizeVel, this.sizeChangeTime, float.PositiveInfinity, Time.deltaTime);
		this.indicatorParent.localScale = new Vector3(this.lastSize, this.lastSize, 1f);
	}

	private void SetIndicatorColor(bool fadeIn)
	{
		float fadeChangeTime = fadeIn ? this.colorFadeInTime : this.colorFadeOutTime;

		this.fadeInPercentage = FloatUtils.SafeSmoothDamp(this.fadeInPercentage, fadeIn ? 1 : 0, ref this.fadeVel, fadeChangeTime, float.PositiveInfinity, Time.deltaTime);

		// With no color configuration, the sprite fades toward transparent black.
		Color32 fadeOutColor = ( this.puzzleLoader.ColorConfig != null ? this.puzzleLoader.ColorConfig.PressIndicatorFadeOutColor : new Color32(0, 0, 0, 0) );
		this.indicatorRenderer.color = Color.Lerp(fadeOutColor, this.lastTargetColor, this.fadeInPercentage);
	}
}
}
