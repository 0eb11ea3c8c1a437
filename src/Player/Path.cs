using System.Collections.ObjectModel;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// A trajectory through the cells of a puzzle, shown by the <see cref="TutorialInputIndicator" />.
    /// Each point is a cell, where x is its column and y is its row.
    /// </summary>
    [System.Serializable]
    public class Path
    {
        [SerializeField]
        private Vector3[] points = new Vector3[0];

        /// <summary>
        /// Returns the points of the path in the order in which they are visited.
        /// </summary>
        public ReadOnlyCollection<Vector3> GetPoints()
        {
            // A null array gives an empty collection. The read-only wrapper stops callers from
            // replacing the serialized points.
            return System.Array.AsReadOnly(points ?? new Vector3[0]);
        }
    }
}
