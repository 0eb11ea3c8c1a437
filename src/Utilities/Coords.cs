using System;
using static Utilities.DirectionUtilities;


namespace Utilities
{
	/// <summary>
	/// Row and column of a cell within a grid. Rows grow southwards and columns grow eastwards.
	/// </summary>
	public struct Coords : IEquatable<Coords>
	{
		public readonly int row;
		public readonly int col;

		public Coords(int row, int col)
		{
			this.row = row;
			this.col = col;
		}

		/// <summary>
		/// Returns the neighbouring coordinates in the given direction, or the same coordinates for NONE.
		/// </summary>
		public Coords Displace(Direction direction)
		{
			// No bounds are checked, so the result can be negative or outside the grid. Example:
			// (0, 3) moved NORTH gives (-1, 3).
			switch (direction)
			{
				case Direction.NORTH:
					return new Coords(row - 1, col);
				case Direction.EAST:
					return new Coords(row, col + 1);
				case Direction.SOUTH:
					return new Coords(row + 1, col);
				case Direction.WEST:
					return new Coords(row, col - 1);
				default:
					return this;
			}
		}

		public static Coords operator +(Coords a, Coords b)
		{
			return new Coords(a.row + b.row, a.col + b.col);
		}

		public static Coords operator -(Coords a, Coords b)
		{
			return new Coords(a.row - b.row, a.col - b.col);
		}

		public static bool operator ==(Coords a, Coords b)
		{
			return a.row == b.row && a.col == b.col;
		}

		public static bool operator !=(Coords a, Coords b)
		{
			return !(a == b);
		}

		public bool Equals(Coords other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is Coords other && this == other;
		}

		public override int GetHashCode()
		{
			// unchecked lets the multiplication wrap instead of throwing in checked builds; equal
			// coordinates always give equal hashes, so Coords works as a dictionary key.
			return unchecked((row * 397) ^ col);
		}
	}
}
