namespace Puzzles {
    // A color of an editable theme. Root colors have no names: (EditableColor)0 is the first root color, (EditableColor)1 the second, etc.
    public enum EditableColor {
        /// <summary>
        /// The named colors are negative so that every non-negative value is free for a root index.
        /// </summary>
        Background = -2,
        UI = -1
    }
}
