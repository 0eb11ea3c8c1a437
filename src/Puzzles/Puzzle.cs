/*
 * Stores a puzzle grid as a serialized asset. The grid is a row-major int array: non-negative
 * numbers are regular cells, root marks root cells and hole marks holes. Lookups index data as row
 * * cols + col without bounds checks; IsCellWithinBounds is the separate test for that. The
 * successor rule and ToString read the same encoding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using UnityEngine;
using Utilities;

namespace Puzzles {
    [CreateAssetMenu(fileName = "puzzle_1", menuName = "Puzzle")]
    public class Puzzle : ScriptableObject {
        public const int root = -1;
        public const int hole = -2;
        public const int invalid = int.MinValue;
        public const string rootStr = "X", holeStr = "-";

        [SerializeField] int rows, cols;
        [SerializeField] int[] data = new int[0];

        public ReadOnlyCollection<int> Data => Array.AsReadOnly(data);

        public int Rows => rows;
        public int Cols => cols;

        public int Cell(int row, int col) {
            return data[row * cols + col];
        }

        public bool IsCellWithinBounds(int row, int col) {
            return row >= 0 && row < rows && col >= 0 && col < cols;
        }

        public bool IsPlayableCell(int row, int col) {
            int entry = data[row * cols + col];
            return entry >= 0 || entry == root; // Root is special case of playable - non explorable border
        }

        /// <summary>
        /// A regular cell may be followed by a regular cell with an equal or higher number, and a
        /// root only by a regular cell. For example, 2 to 3 and root to 0 pass, while 3 to 2, any
        /// move into a root, and any move from or into a hole fail.
        /// </summary>
        public bool IsViableDirectSuccessor(Coords predecessor, Coords successor) {
            int predecessorEntry = data[predecessor.row * cols + predecessor.col];
            int successorEntry = data[successor.row * cols + successor.col];
            return (predecessorEntry >= 0 && successorEntry >= predecessorEntry) // Regular cells are easy
                || (predecessorEntry == root && successorEntry >= 0); // Roots yield only to regular successors
        }

        /// <summary>
        /// Cells print as their number, rootStr or holeStr, separated by spaces within a row, with
        /// rows joined by newlines. For example, a 2x2 grid with data {root, 0, 1, hole} gives "X
        /// 0\n1 -".
        /// </summary>
        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            for (int r = 0; r < rows; ++r) {
                // c walks the flat indices of row r, from r * cols up to ii - 1.
                for (int ii = (r + 1) * cols, c = r * cols; c < ii; ++c) {
                    if (data[c] == root)
                        sb.Append(rootStr);
                    else if (data[c] == hole)
                        sb.Append(holeStr);
                    else
                        sb.Append(data[c]);
                    if (c < ii - 1)
                        sb.Append(' ');
                }
                if (r < rows - 1)
                    sb.Append('\n');
            }
            return sb.ToString();
        }
    }
}
