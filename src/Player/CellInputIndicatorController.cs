/*
 * Draws an outline around the cell under the current press or mouse pointer, recomputed in every
 * LateUpdate. A pressed cell always wins over a hovered one. Each is shown in its valid width and
 * colour if its potential root in solutionManager is a root cell, and in the invalid ones
 * otherwise. Nothing is indicated while there is no puzzle or colour configuration, while the
 * established solution is at 100%, during a puzzle switch, or when the game screen is not on top.
 * The renderers form a ring. Moving to a new cell advances to the next renderer so that the old
 * outline fades out while the new one fades in.
 */
using UnityEngine;
using Puzzles;
using Utilities;
using General;

namespace Player
{
    public class CellInputIndicatorController : MonoBehaviour
    {
        /// <summary>
        /// Ring of indicator renderers. IndicateCell advances through it modulo its length, so at
        /// least one entry is needed once any cell gets indicated.
        /// </summary>
        [SerializeField] private CellInputIndicatorRenderer[] renderers = new CellInputIndicatorRenderer[0];
        [SerializeField] [Range(0.0f, 10.0f)] [Space] private float widthFadeInTime = 0.04f;
        [SerializeField] [Range(0.0f, 10.0f)] private float widthFadeOutTime = 0.04f;
        [SerializeField] [Range(0.0f, 10.0f)] private float colorFadeInTime = 0.02f;
        [SerializeField] [Range(0.0f, 10.0f)] private float colorFadeOutTime = 0.06f;
        [SerializeField] [Range(0.0f, 10.0f)] private float pressIndicatorWidthMultiplier = 2.25f;
        [SerializeField] [Range(0.0f, 10.0f)] private float invalidPressIndicatorWidthMultiplier = 2.25f;
        [SerializeField] [Range(0.0f, 10.0f)] private float highlightIndicatorWidthMultiplier = 1.75f;
        [SerializeField] [Range(0.0f, 10.0f)] private float invalidHighlightIndicatorWidthMultiplier = 1.75f;
        [SerializeField] [Range(0.0f, 10.0f)] private float fadedOutIndicatorWidthMultiplier = 1.0f;
        [SerializeField] private PuzzleRawInputHandler inputHandler = default;
        [SerializeField] private PuzzleLoader puzzleLoader = default;
        [SerializeField] private SolutionManager solutionManager = default;
        [SerializeField] private PuzzleSwitcher puzzleSwitcher = default;

        private Puzzle puzzle = null;
        /// <summary>
        /// Starts at -1 so the first advance lands on renderer 0.
        /// </summary>
        private int activeRenderer = -1;
        /// <summary>
        /// The cell indicated in the current frame, or null. The previous frame's value decides
        /// whether to switch renderers.
        /// </summary>
        private Coords? indicatedCell = null;

        /// <summary>
        /// Widths are multiples of the edge width. For example, 2.25 × 0.06 = 0.135 world units.
        /// </summary>
        private float PressIndicatorWidth { get { return pressIndicatorWidthMultiplier * VisualConstants.edgeWidth; } }
        private float InvalidPressIndicatorWidth { get { return invalidPressIndicatorWidthMultiplier * VisualConstants.edgeWidth; } }
        private float HighlightIndicatorWidth { get { return highlightIndicatorWidthMultiplier * VisualConstants.edgeWidth; } }
        private float InvalidHighlightIndicatorWidth { get { return invalidHighlightIndicatorWidthMultiplier * VisualConstants.edgeWidth; } }
        private float FadedOutIndicatorWidth { get { return fadedOutIndicatorWidthMultiplier * VisualConstants.edgeWidth; } }

        private void Awake()
        {
            foreach (CellInputIndicatorRenderer renderer in renderers)
            {
                renderer.Init(FadedOutIndicatorWidth);
            }
        }

        private void OnDestroy()
        {
            if (renderers != null)
            {
                foreach (CellInputIndicatorRenderer renderer in renderers)
                {
                    if (renderer != null)
                    {
                        renderer.Cleanup();
                    }
                }
            }

            // Dropping the array means nothing is cleaned up a second time.
            renderers = null;
        }

        public void OnPuzzleLoaded(Puzzle newPuzzle)
        {
            puzzle = newPuzzle;
            // Forgetting the cell makes the next indicated cell count as new, so it gets a freshly
            // reset renderer.
            indicatedCell = null;

            foreach (CellInputIndicatorRenderer renderer in renderers)
            {
                renderer.ResetTargetWidthAndColor(FadedOutIndicatorWidth);
            }
        }

        private void LateUpdate()
        {
            HandleCellIndicatorRenderers();
        }

        private void HandleCellIndicatorRenderers()
        {
            // indicatedCell is cleared so that the null checks below can tell whether this frame
            // has indicated anything yet.
            Coords? previouslyIndicatedCell = indicatedCell;
            indicatedCell = null;
            ColorConfiguration colorConfig = puzzleLoader.ColorConfig;

            if (puzzle != null && colorConfig != null && solutionManager.GetCompletionPercentage(false) < 100
                && !puzzleSwitcher.IsFadingOutToNewPuzzle && ScreenStack.TopScreen == ScreenStack.ScreenType.GAME)
            {
                Coords? selectedCell = solutionManager.SelectedCell;
                IndicateCellIfConnectedToRoot(previouslyIndicatedCell, selectedCell, PressIndicatorWidth, colorConfig.PressedCellColor);

                // The pressed cell is not connected to a root, so it is still marked, but in the
                // invalid press style.
                if (indicatedCell == null && selectedCell != null)
                {
                    IndicateCell(previouslyIndicatedCell, selectedCell ?? default, InvalidPressIndicatorWidth, colorConfig.InvalidPressedCellColor);
                }

                // Hover is checked only when no press was indicated and a mouse exists.
                if (indicatedCell == null && Input.mousePresent)
                {
                    Coords? mouseCell = inputHandler.PointerToCellCoords(PuzzleRawInputHandler.leftMousePointerID, Input.mousePosition);
                    IndicateCellIfConnectedToRoot(previouslyIndicatedCell, mouseCell, HighlightIndicatorWidth, colorConfig.HighlitCellColor);

                    if (indicatedCell == null && mouseCell != null)
                    {
                        IndicateCell(previouslyIndicatedCell, mouseCell ?? default, InvalidHighlightIndicatorWidth, colorConfig.InvalidHighlitCellColor);
                    }
                }
            }

            // Every renderer except the active one fades out. If nothing was indicated this frame,
            // the active one fades out too.
            for (int i = 0; i < renderers.Length; ++i)
            {
                if (i != activeRenderer || indicatedCell == null)
                {
                    renderers[i].FadeOut(FadedOutIndicatorWidth, widthFadeOutTime, colorFadeOutTime);
                }
            }
        }

        private void IndicateCellIfConnectedToRoot(Coords? previousCell, Coords? potentialNewIndicatedCell, float targetWidth, Color32 indicatorColor)
        {
            if (potentialNewIndicatedCell != null)
            {
                // A cell that is in no pipe is its own potential root. So only root cells and
                // cells on a pipe from a root pass the check below.
                Coords root = solutionManager.GetCellStatus(potentialNewIndicatedCell ?? default).PotentialRootCoords;

                if (puzzle.Cell(root.row, root.col) == Puzzle.root)
                {
                    IndicateCell(previousCell, potentialNewIndicatedCell ?? default, targetWidth, indicatorColor);
                }
            }
        }

        private void IndicateCell(Coords? previousCell, Coords cellToIndicate, float targetWidth, Color32 indicatorColor)
        {
            indicatedCell = cellToIndicate;

            // A changed cell moves to the next renderer in the ring. With two renderers, 0 becomes
            // 1, and renderer 0 then fades out in the final loop. The same cell keeps its renderer
            // and only refreshes its fade-in.
            if (indicatedCell != previousCell)
            {
                activeRenderer = (activeRenderer + 1) % renderers.Length;
                renderers[activeRenderer].ResetTargetWidthAndColor(FadedOutIndicatorWidth);
            }

            renderers[activeRenderer].FadeIn(inputHandler.CellToWorldCoordinates(cellToIndicate), targetWidth, widthFadeInTime, indicatorColor, colorFadeInTime);
        }
    }
}
