/*
 * Tracks the pipes the player draws from root cells through the grid. Each cell holds two copies
 * of its links: a potential one edited while a press or drag is under way, and an established one
 * that is committed when the press ends. Each copy is a successor direction, a predecessor
 * direction and the coords of the chain's root, so pipes are doubly linked lists over the grid.
 * OnClickOrDragCell extends, rewinds or draws pipes in the potential state and collects touched
 * cells in changedCells. These are reported through OnSolutionChanged and then cleared.
 * OnNoCellClickedOrDragged commits potential to established. Counters of reached regular cells
 * drive GetCompletionPercentage and OnPuzzleCompleted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using Storage;
using Utilities;
using static Utilities.DirectionUtilities;

namespace Puzzles
{
    [DisallowMultipleComponent]
    public class SolutionManager : MonoBehaviour
    {
        public EventHandler OnConnectedCellPressStarted;
        public EventHandler<SolutionChangedEventArgs> OnSolutionChanged;
        public EventHandler OnPuzzleCompleted;

        /// <summary>
        /// Count of cells with a value of 0 or more. It is -1 while no puzzle is loaded.
        /// </summary>
        public int RegularCellsInCurrentPuzzle { get; private set; }
        /// <summary>
        /// Number of pipe links in the established state. Each link reaches one cell.
        /// </summary>
        public int EstablishedRegularCellsReached { get; private set; }
        public int PotentialRegularCellsReached { get; private set; }
        public Coords? SelectedCell { get { return lastSelectedCell; } }
        public int Moves { get; private set; }

        private Puzzle puzzle = null;
        /// <summary>
        /// Indexed [row, col], matching the puzzle's dimensions.
        /// </summary>
        private CellSolutionData[,] cellStatus = new CellSolutionData[0, 0];
        private Dictionary<Coords, ICellSolutionData> changedCells = new Dictionary<Coords, ICellSolutionData>();
        private List<Coords> roots = new List<Coords>();
        private Coords? lastSelectedCell = null;
        /// <summary>
        /// Set to false on each load and to true by any input, reset or applied save.
        /// TryLoadSavedProgress only acts while it is false.
        /// </summary>
        private bool? hasChangedSinceLastLoad = null;

        public ReadOnlyCollection<Coords> Roots { get { return roots.AsReadOnly(); } }

        private void Awake()
        {
            InitPuzzleData(null);
        }

        public void OnPuzzleLoaded(Puzzle newPuzzle)
        {
            InitPuzzleData(newPuzzle);
        }

        private void InitPuzzleData(Puzzle newPuzzle)
        {
            puzzle = newPuzzle;
            PotentialRegularCellsReached = EstablishedRegularCellsReached = Moves = 0;
            lastSelectedCell = null;
            changedCells.Clear();
            roots.Clear();
            hasChangedSinceLastLoad = false;

            if (puzzle == null)
            {
                cellStatus = new CellSolutionData[0, 0];
                RegularCellsInCurrentPuzzle = -1;
            }
            else
            {
                cellStatus = new CellSolutionData[puzzle.Rows, puzzle.Cols];
                RegularCellsInCurrentPuzzle = 0;

                for (int row = 0; row < puzzle.Rows; ++row)
                {
                    for (int col = 0; col < puzzle.Cols; ++col)
                    {
                        // Every cell starts unlinked and as its own root in both states. An
                        // unconnected cell is recognised by having itself as its root.
                        cellStatus[row, col] = new CellSolutionData
                        {
                            PotentialRootCoords = new Coords(row, col),
                            EstablishedRootCoords = new Coords(row, col)
                        };

                        // Cells at 0 or above count towards completion, and root cells are listed
                        // as pipe starts. Other negative values are neither.
                        if (puzzle.Cell(row, col) >= 0)
                        {
                            ++RegularCellsInCurrentPuzzle;
                        }
                        else if (puzzle.Cell(row, col) == Puzzle.root)
                        {
                            roots.Add(new Coords(row, col));
                        }
                    }
                }
            }
        }

        public void OnClickOrDragCell(Coords coords)
        {
            hasChangedSinceLastLoad = true;
            int row = coords.row, col = coords.col;

            // Input outside the grid, on an unplayable cell, or after the established solution is
            // complete is handled as a release, which commits the potential state.
            if (puzzle == null || !puzzle.IsCellWithinBounds(row, col) || !puzzle.IsPlayableCell(row, col)
                || GetCompletionPercentage(false) >= 100)
            {
                OnNoCellClickedOrDragged();
            }
            else
            {
                // Stands in for the last cell when none is selected. It is only read where
                // lastSelectedCell is non-null.
                Coords lastCell = lastSelectedCell ?? default;

                // Once potential pipes reach every regular cell, moving to another cell is ignored
                // unless that cell is the last cell's predecessor, which is a step back.
                if (GetCompletionPercentage(true) >= 100 && lastSelectedCell != null && lastCell != coords
                    && cellStatus[lastCell.row, lastCell.col].PotentialPredecessor != Direction.NONE
                    && lastCell.Displace(cellStatus[lastCell.row, lastCell.col].PotentialPredecessor) != coords)
                {
                    // do nothing when we have 100% completion
                    // and we do not want to add more cells to any pipe
                }
                else if (lastSelectedCell == null || lastCell == coords || cellStatus[lastCell.row, lastCell.col].PotentialRootCoords == cellStatus[row, col].PotentialRootCoords)
                {
                    // the new cell extends the current chain or rewinds it to test a new branch
                    ErasePipeAfterCell(coords, true, changedCells);
                    // Captured before it is overwritten, so that moves are counted only at the
                    // start of a press.
                    bool previousSelectedCellExisted = (lastSelectedCell != null);
                    lastSelectedCell = coords;
                    NotifyAboutPotentialConnectedCellPressStartedAndUpdateMoves(previousSelectedCellExisted, cellStatus[row, col].PotentialRootCoords);
                    NotifyAboutChangedCellsAndClear(changedCells);
                    NotifyAboutPotentialPuzzleCompleted();
                }
                else if (CanFormPipe(lastCell, coords, out Coords actualStartCell))
                {
                    // the new cell connects with a new branch
                    FormPipe(actualStartCell, coords, changedCells);
                    lastSelectedCell = coords;
                    NotifyAboutChangedCellsAndClear(changedCells);
                    NotifyAboutPotentialPuzzleCompleted();
                }
                // else: the new cell cannot be used to make or rewind a pipe
            }
        }

        /// <summary>
        /// Ends a press. If a cell was selected, the potential pipes become established and
        /// completion is checked.
        /// </summary>
        public void OnNoCellClickedOrDragged()
        {
            hasChangedSinceLastLoad = true;

            if (lastSelectedCell != null)
            {
                SetPotentialCellStatusAsEstablished();
                NotifyAboutPotentialPuzzleCompleted();
            }

            lastSelectedCell = null;
        }

        /// <summary>
        /// Erases every pipe from each root without restoring anything, then commits, so the
        /// established state is also emptied.
        /// </summary>
        public void ResetSolution()
        {
            hasChangedSinceLastLoad = true;
            Moves = 0;
            lastSelectedCell = null;

            foreach (Coords root in roots)
            {
                ErasePipeAfterCell(root, false, changedCells);
            }

            SetPotentialCellStatusAsEstablished();
            NotifyAboutChangedCellsAndClear(changedCells);
            NotifyAboutPotentialPuzzleCompleted();
        }

        private void SetPotentialCellStatusAsEstablished()
        {
            // The committed counter follows the potential one, and every cell copies all three
            // links.
            EstablishedRegularCellsReached = PotentialRegularCellsReached;

            foreach (CellSolutionData status in cellStatus)
            {
                status.EstablishedSuccessor = status.PotentialSuccessor;
                status.EstablishedPredecessor = status.PotentialPredecessor;
                status.EstablishedRootCoords = status.PotentialRootCoords;
            }
        }

        /// <summary>
        /// Cuts the pipe after coords. It recurses to the tail first, so links are removed from the
        /// end backwards. The depth of the recursion equals the remaining pipe length. Each removed
        /// link lowers PotentialRegularCellsReached by one. With revertToEstablished set, a cell
        /// whose established root differs from this chain's root was taken from another pipe during
        /// the press. That pipe is then rebuilt from its established links.
        /// </summary>
        private void ErasePipeAfterCell(Coords coords, bool revertToEstablished, Dictionary<Coords, ICellSolutionData> changedCellsTracker)
        {
            CellSolutionData status = cellStatus[coords.row, coords.col];
            Coords newRoot = status.PotentialRootCoords;

            if (status.PotentialSuccessor != Direction.NONE)
            {
                Coords nextCoords = coords.Displace(status.PotentialSuccessor);
                CellSolutionData nextStatus = cellStatus[nextCoords.row, nextCoords.col];

                ErasePipeAfterCell(nextCoords, revertToEstablished, changedCellsTracker);
                status.PotentialSuccessor = nextStatus.PotentialPredecessor = Direction.NONE;

                nextStatus.PotentialRootCoords = nextCoords;
                --PotentialRegularCellsReached;

                changedCellsTracker[coords] = status;
                changedCellsTracker[nextCoords] = nextStatus;

                if (revertToEstablished && nextStatus.EstablishedRootCoords != newRoot)
                {
                    RevertToEstablishedPipeFromCell(nextCoords, newRoot, changedCellsTracker);
                }
            }
        }

        private void RevertToEstablishedPipeFromCell(Coords coords, Coords potentialRootToKeepIntact, Dictionary<Coords, ICellSolutionData> changedCellsTracker)
        {
            // Steps back to the cell before coords in the established state. Only that cell's
            // chain is restored, and only if it still belongs to its established root and not to
            // the root being kept.
            coords = coords.Displace(cellStatus[coords.row, coords.col].EstablishedPredecessor);
            CellSolutionData status = cellStatus[coords.row, coords.col];

            if (status.PotentialRootCoords != potentialRootToKeepIntact && status.PotentialRootCoords == status.EstablishedRootCoords)
            {
                while (status.EstablishedSuccessor != Direction.NONE)
                {
                    Coords nextCoords = coords.Displace(status.EstablishedSuccessor);
                    CellSolutionData nextStatus = cellStatus[nextCoords.row, nextCoords.col];

                    // Established links are copied back until the next cell is claimed by the kept
                    // root, which stops the other pipe where the current chain crosses it.
                    if (nextStatus.PotentialRootCoords != potentialRootToKeepIntact)
                    {
                        status.PotentialSuccessor = status.EstablishedSuccessor;
                        nextStatus.PotentialPredecessor = nextStatus.EstablishedPredecessor;
                        nextStatus.PotentialRootCoords = nextStatus.EstablishedRootCoords;
                        ++PotentialRegularCellsReached;

                        changedCellsTracker[coords] = status;
                        changedCellsTracker[nextCoords] = nextStatus;
                    }
                    else
                    {
                        break;
                    }

                    coords = nextCoords;
                    status = nextStatus;
                }
            }
        }

        /// <summary>
        /// Accepts only straight moves along one row or column to a different cell. It rejects a
        /// start that is an unconnected non-root cell. Walking back from end towards start, it
        /// picks the cell nearest to end that is already on start's chain as actualStartCell.
        /// Example: start (2,1), end (2,4), with (2,3) on the chain, gives a step of (0,1) and an
        /// actual start of (2,3). Only the link (2,3)→(2,4) is then checked with
        /// IsViableDirectSuccessor. If no cell in between is on the chain, the start stays (2,1).
        /// </summary>
        private bool CanFormPipe(Coords start, Coords end, out Coords actualStartCell)
        {
            actualStartCell = start;
            Coords root = cellStatus[start.row, start.col].PotentialRootCoords;

            if (start == root && puzzle.Cell(start.row, start.col) != Puzzle.root)
            {
                return false;
            }

            int rowDiff = end.row - start.row;
            int colDiff = end.col - start.col;

            if ((rowDiff != 0 && colDiff == 0) || (rowDiff == 0 && colDiff != 0))
            {
                Coords normalizedDifference = new Coords(Mathf.Clamp(rowDiff, -1, 1), Mathf.Clamp(colDiff, -1, 1));

                for (Coords coords = end; coords != start; coords -= normalizedDifference)
                {
                    if (cellStatus[coords.row, coords.col].PotentialRootCoords == root)
                    {
                        actualStartCell = coords;
                        break;
                    }
                }

                for (Coords coords = actualStartCell; coords != end; coords += normalizedDifference)
                {
                    if (!puzzle.IsViableDirectSuccessor(coords, coords + normalizedDifference))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Expects the straight line already checked by CanFormPipe.
        /// </summary>
        private void FormPipe(Coords start, Coords end, Dictionary<Coords, ICellSolutionData> changedCellsTracker)
        {
            Direction forwardDirection = RelativeDirection(start, end);
            Direction backwardsDirection = Mirror(forwardDirection);
            Coords normalizedDifference = new Coords(Mathf.Clamp(end.row - start.row, -1, 1), Mathf.Clamp(end.col - start.col, -1, 1));
            Coords root = cellStatus[start.row, start.col].PotentialRootCoords;

            // Cuts the chain after the start first, restoring any pipes that it had taken, before
            // the new straight segment is laid.
            ErasePipeAfterCell(start, true, changedCellsTracker);

            for (Coords coords = start; coords != end; coords += normalizedDifference)
            {
                Coords nextCoords = coords + normalizedDifference;
                CellSolutionData status = cellStatus[coords.row, coords.col];
                CellSolutionData nextStatus = cellStatus[nextCoords.row, nextCoords.col];
                // The cell before nextCoords in whatever pipe currently runs through it. Erasing
                // after that cell detaches nextCoords and its tail from that pipe, which is then
                // taken over.
                Coords oldSucc = nextCoords.Displace(nextStatus.PotentialPredecessor);

                // Erase existing pipe through the next cell without reverting to the established pipe:
                ErasePipeAfterCell(oldSucc, false, changedCellsTracker);

                status.PotentialSuccessor = forwardDirection;
                nextStatus.PotentialPredecessor = backwardsDirection;
                nextStatus.PotentialRootCoords = root;
                // One more regular cell reached for each new link.
                ++PotentialRegularCellsReached;

                changedCellsTracker[coords] = status;
                changedCellsTracker[nextCoords] = nextStatus;
            }
        }

        private void NotifyAboutPotentialConnectedCellPressStartedAndUpdateMoves(bool previousSelectedCellExisted, Coords potentialRootOfNewSelectedCell)
        {
            if (!previousSelectedCellExisted && puzzle.Cell(potentialRootOfNewSelectedCell.row, potentialRootOfNewSelectedCell.col) == Puzzle.root)
            {
                // Capped so the counter cannot wrap past Int32.MaxValue.
                if (Moves < Int32.MaxValue)
                {
                    ++Moves;
                }

                OnConnectedCellPressStarted?.Invoke(this, EventArgs.Empty);
            }
        }

        private void NotifyAboutChangedCellsAndClear(Dictionary<Coords, ICellSolutionData> changedCellsTracker, bool isPartOfLoadProcess = false)
        {
            // Fires only if something changed. The dictionary is cleared after the handlers
            // return, so it can be reused for the next batch.
            if (changedCellsTracker.Count > 0)
            {
                OnSolutionChanged?.Invoke(this, new SolutionChangedEventArgs(changedCellsTracker, isPartOfLoadProcess));
                changedCellsTracker.Clear();
            }
        }

        private void NotifyAboutPotentialPuzzleCompleted()
        {
            // Uses the established count, so a complete but uncommitted drag does not fire the
            // event.
            if (GetCompletionPercentage(false) >= 100)
            {
                OnPuzzleCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        public ICellSolutionData GetCellStatus(Coords coords)
        {
            return cellStatus[coords.row, coords.col];
        }

        /// <summary>
        /// No puzzle gives 0, and a puzzle without regular cells gives 100.
        /// </summary>
        public int GetCompletionPercentage(bool includePotentialPipes)
        {
            if (RegularCellsInCurrentPuzzle < 0)
            {
                return 0;
            }
            else if (RegularCellsInCurrentPuzzle == 0)
            {
                return 100;
            }
            else
            {
                int reached = includePotentialPipes ? PotentialRegularCellsReached : EstablishedRegularCellsReached;
                float percentage = 100.0f * reached / RegularCellsInCurrentPuzzle;

                // The ends are pinned so that 0 and 100 mean exactly none and all. For example, 1
                // of 200 cells (0.5%) gives 1, and 199 of 200 (99.5%) gives 99 rather than
                // rounding up to 100.
                if (percentage <= 0.0f)
                {
                    return 0;
                }
                else if (percentage <= 1.0f)
                {
                    return 1;
                }
                else if (percentage >= 100.0f)
                {
                    return 100;
                }
                else if (percentage >= 99.0f)
                {
                    return 99;
                }
                else
                {
                    return Mathf.RoundToInt(percentage);
                }
            }
        }

        /// <summary>
        /// Row-major array of established successors, one per cell at index row × cols + col.
        /// Before any puzzle is loaded, the array is empty.
        /// </summary>
        public Direction[] GetProgressForSaving()
        {
            Direction[] successors = null;

            if (cellStatus != null)
            {
                int rows = cellStatus.Rows(), cols = cellStatus.Cols();
                successors = new Direction[rows * cols];
                int pos = -1;

                for (int row = 0; row < rows; ++row)
                {
                    for (int col = 0; col < cols; ++col)
                    {
                        successors[++pos] = cellStatus[row, col].EstablishedSuccessor;
                    }
                }
            }

            return successors;
        }

        public void TryLoadSavedProgress(ReadOnlyCollection<Direction> successors)
        {
            // Applies only right after a load and before any input, and only if the saved array
            // matches the grid size.
            if (!(hasChangedSinceLastLoad ?? true) && puzzle != null && successors != null
                && puzzle.Rows * puzzle.Cols == successors.Count)
            {
                hasChangedSinceLastLoad = true;

                foreach (Coords root in roots)
                {
                    Coords coords = root;
                    CellSolutionData status = cellStatus[root.row, root.col];

                    // Follows the saved successors from each root. It stops at NONE, at a step out
                    // of the grid, or at a step the puzzle rejects, so bad data cuts the pipe
                    // there. Both states receive each link.
                    while (true)
                    {
                        Direction dir = successors[coords.row * puzzle.Cols + coords.col];
                        Coords nextCoords = coords.Displace(dir);

                        if (dir == Direction.NONE || !puzzle.IsCellWithinBounds(nextCoords.row, nextCoords.col) || !puzzle.IsViableDirectSuccessor(coords, nextCoords))
                        {
                            break;
                        }

                        status.EstablishedSuccessor = status.PotentialSuccessor = dir;
                        changedCells[coords] = status;

                        coords = nextCoords;
                        status = cellStatus[coords.row, coords.col];
                        status.EstablishedPredecessor = status.PotentialPredecessor = Mirror(dir);
                        status.EstablishedRootCoords = status.PotentialRootCoords = root;
                        changedCells[coords] = status;
                        PotentialRegularCellsReached = EstablishedRegularCellsReached = PotentialRegularCellsReached + 1;
                    }
                }

                // Marked as part of the load process for the handlers.
                NotifyAboutChangedCellsAndClear(changedCells, true);
            }
        }

        /// <summary>
        /// Mutable per-cell record. It is handed out as ICellSolutionData through GetCellStatus and
        /// the change events. Its default root coords are replaced by the cell's own coords when a
        /// puzzle is loaded.
        /// </summary>
        private class CellSolutionData : ICellSolutionData
        {
            public Direction EstablishedSuccessor { get; set; } = Direction.NONE;
            public Direction EstablishedPredecessor { get; set; } = Direction.NONE;
            public Coords EstablishedRootCoords { get; set; } = default;
            public Direction PotentialSuccessor { get; set; } = Direction.NONE;
            public Direction PotentialPredecessor { get; set; } = Direction.NONE;
            public Coords PotentialRootCoords { get; set; } = default;
        }
    }
}
