namespace Utilities
{
	public static class DirectionUtilities
	{
		/// <summary>
		/// The four cardinal directions on the puzzle grid (NORTH is row - 1, EAST is col + 1, SOUTH is row + 1, WEST is col - 1) or no direction at all.
		/// The values are stored in save files, so they must not change.
		/// </summary>
		public enum Direction
		{
			NONE = 0,
			NORTH = 1,
			EAST = 2,
			SOUTH = 3,
			WEST = 4
		}

		/// <summary>
		/// Returns the direction in which one has to go from the first to the second coordinates.
		/// The coordinates must share a row or a column; NONE is returned if they are equal or if they share neither.
		/// </summary>
		public static Direction RelativeDirection(Coords from, Coords to)
		{
			int rowDiff = to.row - from.row;
			int colDiff = to.col - from.col;

			// Only the signs matter, so distance is ignored. Example: (2, 3) to (2, 9) is EAST and
			// (5, 1) to (0, 1) is NORTH.
			if (rowDiff == 0 && colDiff != 0)
			{
				return colDiff > 0 ? Direction.EAST : Direction.WEST;
			}
			else if (colDiff == 0 && rowDiff != 0)
			{
				return rowDiff > 0 ? Direction.SOUTH : Direction.NORTH;
			}
			else
			{
				return Direction.NONE;
			}
		}

		/// <summary>
		/// Returns the opposite direction (NORTH becomes SOUTH, EAST becomes WEST and vice versa). NONE stays NONE.
		/// </summary>
		public static Direction Mirror(Direction direction)
		{
			switch (direction)
			{
				case Direction.NORTH:
					return Direction.SOUTH;
				case Direction.EAST:
					return Direction.WEST;
				case Direction.SOUTH:
					return Direction.NORTH;
				case Direction.WEST:
					return Direction.EAST;
				// Values outside the enum also map to NONE.
				default:
					return Direction.NONE;
			}
		}

		/// <summary>
		/// Returns whether the direction goes along a row (EAST or WEST).
		/// </summary>
		public static bool IsHorizontal(Direction direction)
		{
			return direction == Direction.EAST || direction == Direction.WEST;
		}
	}
}
