using Puzzles;
using Utilities;
using General;
using UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Storage;

namespace Player
{
[DisallowMultipleComponent]
public class PuzzleRawInputHandler : MonoBehaviour
{
	[SerializeField] private PuzzleLoader puzzleLoader; // required
	[SerializeField] private SolutionManager solutionManager; // required
	[SerializeField] private PuzzleSwitcher puzzleSwitcher; // required
	[SerializeField] private UIManager uiManager; // required
	[SerializeField] private Camera cam; // required

	public const int leftMousePointerID = -1;

	private Coords? targetCellOfCurrentClickOrDrag = null;
	private int? currentFingerID = null;

	private Puzzle puzzle;

	public Coords? CellUnderActivePointer { get; private set; }
	public Vector2? ActivePointerWorldCoords { get; private set; }
	public bool? ActivePointerIsTouch { get; private set; }

	public void ResetInput(Puzzle newPuzzle)
	{
		this.CellUnderActivePointer = null;
		this.ActivePointerWorldCoords = null;
		this.ActivePointerIsTouch = null;
		this.targetCellOfCurrentClickOrDrag = null;
		this.currentFingerID = null;

		this.puzzle = newPuzzle;
	}

	/// <summary>
	/// Losing focus or pausing drops all pointer ownership, so a release missed while away cannot
	/// leave a drag stuck.
	/// </summary>
	private void OnApplicationFocus(bool focus)
	{
		ResetInput(puzzle);
	}

	private void OnApplicationPause(bool pause)
	{
		ResetInput(puzzle);
	}

	private void Update()
	{
		this.HandlePointerLogic();

		// only control solution itself if player happened to click on grid with any pointer or touch
		if( this.targetCellOfCurrentClickOrDrag != null )
		{
			// Runs after HandlePointerLogic so the solution sees this frame's target.
			this.uiManager.IgnoreRaycastsDuringFrame();
			this.solutionManager.OnClickOrDragCell(this.targetCellOfCurrentClickOrDrag.Value);
		}
		else
		{
			this.solutionManager.OnNoCellClickedOrDragged();
		}
	}

	private void HandlePointerLogic()
	{
		// Cleared every frame; only a pointer that is processed again sets them.
		this.CellUnderActivePointer = null;
		this.ActivePointerWorldCoords = null;
		this.ActivePointerIsTouch = null;

		if( !this.puzzleSwitcher.IsFadingOutToNewPuzzle && ScreenStack.TopScreen == ScreenStack.ScreenType.GAME )
		{
			if( Input.touchSupported )
			{
				// Touches are processed by finger ID and position from earliest to newest;
				// if an early touch doesn't matter, the next touch is checked until one that does is found, and that one takes priority.
				for( int i = 0; i < Input.touchCount; i++ )
				{
					Touch currentTouch = Input.GetTouch(i);
					bool isContinuingExistingFinger = ( currentFingerID == currentTouch.fingerId );
					// A new touch may take over only when no pointer is held, or when the held
					// pointer is the auto-drag mouse, so a finger can replace that mouse.
					bool isNewTouch = ( currentTouch.phase == TouchPhase.Began && ( !currentFingerID.HasValue || ( currentFingerID == leftMousePointerID && LocalData.AutoMouseDrag ) ) );
					// A continuing finger keeps ownership and returns even off a valid cell, so
					// other touches cannot take over its drag. A new touch claims ownership only
					// when it lands on a playable cell.
					if( (isContinuingExistingFinger || isNewTouch) && ( TryUpdateTargetCellCoords(currentTouch.fingerId, currentTouch.position, true, false) || isContinuingExistingFinger ) )
					{
						return;
					}
				}
			}

			if( Input.mousePresent )
			{
				// left mouse pointer is considered one finger, while others enable multi-touch support
				if( !LocalData.AutoMouseDrag )
				{
					if( Input.GetMouseButton(0) )
					{
						bool isContinuingExistingFinger = ( currentFingerID == leftMousePointerID );
						bool isNewClick = Input.GetMouseButtonDown(0) && !currentFingerID.HasValue;
						if( ( isContinuingExistingFinger || isNewClick ) && ( TryUpdateTargetCellCoords(leftMousePointerID, Input.mousePosition, false, false) || isContinuingExistingFinger ) )
						{
							return;
						}
					}
				}
				else
				{
					bool isContinuingExistingFinger = ( currentFingerID == leftMousePointerID );
					bool isFirstPressInMultiSteps = Input.GetMouseButtonDown(0) && ( !currentFingerID.HasValue || currentFingerID == leftMousePointerID );
					// In auto-drag mode the mouse keeps ownership without the button held. If no
					// valid cell is found, the previous target stays.
					if( isContinuingExistingFinger )
					{
						// only update click target if valid cell is found or pointer left screen
						TryUpdateTargetCellCoords(leftMousePointerID, Input.mousePosition, false, false);
						// Pressing again while the auto-drag mouse is held falls through to the
						// reset at the end, which releases it.
						if( !isFirstPressInMultiSteps ) return;
					}
					else if( isFirstPressInMultiSteps && TryUpdateTargetCellCoords(leftMousePointerID, Input.mousePosition, false, true) )
					{
						return;
					}
				}
			}
		}

		// if nothing was selected, reset processed pointer ID
		this.targetCellOfCurrentClickOrDrag = null;
		this.currentFingerID = null;
	}

	private bool TryUpdateTargetCellCoords(int pointerID, Vector2 pointerScreenPos, bool isTouch, bool ignoreIfDisconnectedFromRoot)
	{
		Vector2 pointerWorldPos = this.cam.ScreenToWorldPoint(pointerScreenPos);
		Coords? validCellCoords = this.WorldPointerToCellCoords(pointerID, pointerWorldPos);
		if( validCellCoords != null )
		{
			if( !ignoreIfDisconnectedFromRoot || this.IsCellConnectedToRoot(validCellCoords.Value) )
			{
				this.CellUnderActivePointer = validCellCoords;
				this.ActivePointerWorldCoords = pointerWorldPos;
				this.ActivePointerIsTouch = isTouch;
				this.targetCellOfCurrentClickOrDrag = validCellCoords;
				this.currentFingerID = pointerID;
				return true;
			}
		}

		// only update indicator if valid cell is clicked or pointer left screen
		if( this.ActivePointerWorldCoords == null )
		{
			this.ActivePointerWorldCoords = pointerWorldPos;
			this.ActivePointerIsTouch = isTouch;
		}

		return false;
	}

	private Coords? WorldPointerToCellCoords(int pointerID, Vector2 pointerWorldPos)
	{
		// check cell under pointer and bounds, but do not check if puzzle is complete
		if( this.puzzle != null && ( EventSystem.current == null || !EventSystem.current.IsPointerOverGameObject(pointerID) ) )
		{
			Bounds bounds = this.puzzleLoader.CurrentPuzzleBounds;
			// Rows count down from the top of the bounds and columns count right from the left
			// edge. Example: cellSize 1, bounds.max.y 5, pointer y 3.2 gives row floor(1.8) = 1.
			int row = Mathf.FloorToInt((-pointerWorldPos.y + bounds.max.y)/VisualConstants.cellSize);
			int col = Mathf.FloorToInt((pointerWorldPos.x - bounds.min.x)/VisualConstants.cellSize);
			if( this.puzzle.IsCellWithinBounds(row, col) && this.puzzle.IsPlayableCell(row, col) )
			{
				return new Coords(row, col);
			}
		}

		return null;
	}

	private bool IsCellConnectedToRoot(Coords validCellCoords)
	{
		Coords cellRootCoords = this.solutionManager.GetCellStatus(validCellCoords).PotentialRootCoords;
		return this.puzzle.Cell(cellRootCoords.row, cellRootCoords.col) == Puzzle.root;
	}

	public Coords? PointerToCellCoords(int pointerID, Vector2 pointerScreenPos)
	{
		Vector2 pointerWorldPos = this.cam.ScreenToWorldPoint(pointerScreenPos);
		return this.WorldPointerToCellCoords(pointerID, pointerWorldPos);
	}

	public Vector2 CellToWorldCoordinates(Coords cellCoords)
	{
		if( this.puzzle != null )
		{
			// Calculate the world position of a cell's center
			Bounds puzzleBounds = this.puzzleLoader.CurrentPuzzleBounds;
			// The inverse of WorldPointerToCellCoords, giving the cell's centre.
			return new Vector2((cellCoords.col + 0.5f)*VisualConstants.cellSize + puzzleBounds.min.x, -(cellCoords.row + 0.5f)*VisualConstants.cellSize + puzzleBounds.max.y);
		}
		else
		{
			return new Vector2(-1f, -1f); // invalid position
		}
	}
}
}
