/*
 * Event data carrying the changed cells by coordinates and a flag marking changes made during
 * puzzle loading.
 */
using System;
using System.Collections.Generic;
using Utilities;

namespace Puzzles
{
    public class SolutionChangedEventArgs : EventArgs
    {
        public readonly Dictionary<Coords, ICellSolutionData> changedCells;
        public readonly bool isPartOfLoadProcess;

        public SolutionChangedEventArgs(Dictionary<Coords, ICellSolutionData> changedCells, bool isPartOfLoadProcess)
        {
            // Null becomes an empty dictionary, so handlers can iterate without a null check.
            this.changedCells = changedCells ?? new Dictionary<Coords, ICellSolutionData>();
            this.isPartOfLoadProcess = isPartOfLoadProcess;
        }
    }
}
