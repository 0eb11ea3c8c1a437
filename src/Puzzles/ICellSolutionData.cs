using Utilities;
using static Utilities.DirectionUtilities;

namespace Puzzles
{
    // Read-only view of the solution state of one cell. "Established" is the state after the last finished press,
    // "Potential" also includes the chain that is being drawn right now. A cell that no chain reaches is its own root.
    public interface ICellSolutionData
    {
        /// <summary>
        /// Directions point from this cell toward its neighbour in the chain. DynamicBorderEdge
        /// compares them against the edge direction.
        /// </summary>
        Direction EstablishedSuccessor { get; }
        Direction EstablishedPredecessor { get; }
        Coords EstablishedRootCoords { get; }
        Direction PotentialSuccessor { get; }
        Direction PotentialPredecessor { get; }
        Coords PotentialRootCoords { get; }
    }
}
