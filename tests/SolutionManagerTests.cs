/*
 * Checks the chain rules of SolutionManager on small puzzles built in memory: data is listed row
 * by row, -1 marks a root and -2 a cell no chain enters. Each drag is a sequence of
 * OnClickOrDragCell calls ended by OnNoCellClickedOrDragged, and chains are read back by walking
 * EstablishedSuccessor from a root. Completion counts the non-negative cells on chains, so 2 of 5
 * gives 40 and 2 of 3 gives 67 after rounding.
 */
using System;
using System.Text;
using Puzzles;
using UnityEngine;
using Utilities;
using Xunit;

namespace Tests
{
    // the rules of the chains, through SolutionManager on puzzles read with JsonUtility
    public class SolutionManagerTests
    {
        private static Puzzle MakePuzzle(int rows, int cols, params int[] data)
        {
            Puzzle puzzle = ScriptableObject.CreateInstance<Puzzle>();
            // FromJsonOverwrite fills the fields of an existing object, since a ScriptableObject
            // is made through CreateInstance rather than by deserializing a new one.
            JsonUtility.FromJsonOverwrite("{\"rows\":" + rows + ",\"cols\":" + cols + ",\"data\":[" + string.Join(",", data) + "]}", puzzle);
            return puzzle;
        }

        private static SolutionManager Load(Puzzle puzzle)
        {
            SolutionManager solution = new GameObject("solution").AddComponent<SolutionManager>();
            solution.OnPuzzleLoaded(puzzle);
            return solution;
        }

        // presses the first cell, drags through the others and lets go
        private static void Drag(SolutionManager solution, params (int row, int col)[] cells)
        {
            foreach ((int row, int col) in cells)
                solution.OnClickOrDragCell(new Coords(row, col));
            solution.OnNoCellClickedOrDragged();
        }

        // the chain from a root as "r,c r,c ..."
        private static string Chain(SolutionManager solution, int row, int col)
        {
            StringBuilder chain = new StringBuilder(row + "," + col);
            Coords coords = new Coords(row, col);
            // Stops at the first cell whose successor is NONE, moving the coords one cell per
            // step.
            for (DirectionUtilities.Direction next; (next = solution.GetCellStatus(coords).EstablishedSuccessor) != DirectionUtilities.Direction.NONE;)
            {
                coords = coords.Displace(next);
                chain.Append(" " + coords.row + "," + coords.col);
            }
            return chain.ToString();
        }

        [Fact]
        public void ChainGrowsThroughNonDecreasingDigitsUntilComplete()
        {
            // 1 2 on top and 4 3 3 below; the chain runs along the top and back along the bottom
            // as 3, 3, 4, never decreasing.
            SolutionManager solution = Load(MakePuzzle(2, 3, -1, 1, 2, 4, 3, 3));
            int completed = 0, pressesOnChains = 0;
            solution.OnPuzzleCompleted += (sender, e) => completed++;
            solution.OnConnectedCellPressStarted += (sender, e) => pressesOnChains++;

            Drag(solution, (0, 0), (0, 1), (0, 2));
            Assert.Equal("0,0 0,1 0,2", Chain(solution, 0, 0));
            Assert.Equal(40, solution.GetCompletionPercentage(false));

            // Pressing 0,2, the end of the chain, continues it; both this press and the one on the
            // root count as presses on a chain.
            Drag(solution, (0, 2), (1, 2), (1, 1), (1, 0));
            Assert.Equal("0,0 0,1 0,2 1,2 1,1 1,0", Chain(solution, 0, 0));
            Assert.Equal(100, solution.GetCompletionPercentage(false));
            Assert.Equal(1, completed);
            Assert.Equal(2, pressesOnChains);
            // One move per drag; in the test where the puzzle is already complete, the refused
            // drag adds none.
            Assert.Equal(2, solution.Moves);
        }

        [Fact]
        public void StepsToASmallerDigitOrAHoleAreRefused()
        {
            // Top 2 1, bottom -2 3 0: 1 and 0 are smaller than the digit before them and -2 is
            // refused; 2 and 3 are 2 of the 4 non-negative cells, 50.
            SolutionManager solution = Load(MakePuzzle(2, 3, -1, 2, 1, -2, 3, 0));

            Drag(solution, (0, 0), (0, 1), (0, 2));
            Assert.Equal("0,0 0,1", Chain(solution, 0, 0));

            Drag(solution, (0, 1), (1, 1), (1, 2));
            Assert.Equal("0,0 0,1 1,1", Chain(solution, 0, 0));

            Drag(solution, (1, 1), (1, 0));
            Assert.Equal("0,0 0,1 1,1", Chain(solution, 0, 0));
            Assert.Equal(50, solution.GetCompletionPercentage(false));
        }

        [Fact]
        public void LongStraightStepFillsTheCellsBetweenOnlyWhenEveryStepIsViable()
        {
            // Top 1 1 2 after the root; bottom root, 3, 1, 4. The jump to 0,3 fills 1, 1, 2; the
            // bottom jump would pass 3 then 1, so none of it is taken.
            SolutionManager solution = Load(MakePuzzle(2, 4, -1, 1, 1, 2, -1, 3, 1, 4));

            Drag(solution, (0, 0), (0, 3));
            Assert.Equal("0,0 0,1 0,2 0,3", Chain(solution, 0, 0));

            Drag(solution, (1, 0), (1, 2));
            Assert.Equal("1,0", Chain(solution, 1, 0));

            // 1 after 3 is smaller, so the chain stops at 1,1.
            Drag(solution, (1, 0), (1, 1), (0, 1));
            Assert.Equal("1,0 1,1", Chain(solution, 1, 0));
        }

        [Fact]
        public void GoingBackOverTheChainRewindsItAndAMiddlePressBranchesOff()
        {
            SolutionManager solution = Load(MakePuzzle(2, 3, -1, 1, 2, 0, 3, 3));

            // The final 0,2 returns to the cell before the end, rewinding 1,2 off the chain.
            Drag(solution, (0, 0), (0, 1), (0, 2), (1, 2), (0, 2));
            Assert.Equal("0,0 0,1 0,2", Chain(solution, 0, 0));
            Assert.Equal(40, solution.GetCompletionPercentage(false));

            // Pressing 0,1 in the middle and dragging down cuts off 0,2, which is left with no
            // predecessor.
            Drag(solution, (0, 1), (1, 1), (1, 2));
            Assert.Equal("0,0 0,1 1,1 1,2", Chain(solution, 0, 0));
            Assert.Equal(DirectionUtilities.Direction.NONE, solution.GetCellStatus(new Coords(0, 2)).EstablishedPredecessor);
        }

        [Fact]
        public void CellsTakenByAnotherChainAreReleasedFromTheirOldChain()
        {
            // Two roots, at 0,0 and 0,3, both next to the 2 at 0,2.
            SolutionManager solution = Load(MakePuzzle(1, 5, -1, 1, 2, -1, 3));

            Drag(solution, (0, 0), (0, 1), (0, 2));
            Drag(solution, (0, 3), (0, 2));

            Assert.Equal("0,0 0,1", Chain(solution, 0, 0));
            Assert.Equal("0,3 0,2", Chain(solution, 0, 3));
            // The taken cell now names the second root.
            Assert.Equal(new Coords(0, 3), solution.GetCellStatus(new Coords(0, 2)).EstablishedRootCoords);
        }

        [Fact]
        public void NothingGrowsOnceThePuzzleIsComplete()
        {
            // The only digit, 1, completes the puzzle on the first drag; the root at 0,2 then
            // cannot take it.
            SolutionManager solution = Load(MakePuzzle(1, 3, -1, 1, -1));

            Drag(solution, (0, 0), (0, 1));
            Assert.Equal(100, solution.GetCompletionPercentage(false));

            Drag(solution, (0, 2), (0, 1));
            Assert.Equal("0,0 0,1", Chain(solution, 0, 0));
            Assert.Equal("0,2", Chain(solution, 0, 2));
            Assert.Equal(1, solution.Moves);
        }

        [Fact]
        public void SavedProgressIsRestoredOnlyIntoAPuzzleOfTheSameSize()
        {
            // Root, 1 on top and 3, 2 below; the chain to 1 and then 2 covers two of the three
            // digits.
            Puzzle puzzle = MakePuzzle(2, 2, -1, 1, 3, 2);
            SolutionManager solution = Load(puzzle);
            Drag(solution, (0, 0), (0, 1), (1, 1));
            DirectionUtilities.Direction[] saved = solution.GetProgressForSaving();

            SolutionManager restored = Load(puzzle);
            // TryLoadSavedProgress takes a read-only view of the saved directions.
            restored.TryLoadSavedProgress(Array.AsReadOnly(saved));
            Assert.Equal("0,0 0,1 1,1", Chain(restored, 0, 0));
            Assert.Equal(67, restored.GetCompletionPercentage(false));

            SolutionManager other = Load(MakePuzzle(1, 3, -1, 1, 2));
            // A 1x3 puzzle has another size, so the saved chain is not loaded and only the bare
            // root remains.
            other.TryLoadSavedProgress(Array.AsReadOnly(saved));
            Assert.Equal("0,0", Chain(other, 0, 0));
            Assert.Equal(0, other.GetCompletionPercentage(false));
        }
    }
}
