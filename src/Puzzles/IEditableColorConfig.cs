using System.Collections.ObjectModel;
using Utilities;

namespace Puzzles {
    // The colors of a theme that the player can edit
    public interface IEditableColorConfig {
        /// <summary>
        /// PuzzleLoader passes this to LoadEditableColorConfig of its own ColorConfiguration.
        /// </summary>
        HSV32 BG { get; }
        HSV32 UI { get; }
        ReadOnlyCollection<HSV32> Roots { get; } // May be null
    }
}
