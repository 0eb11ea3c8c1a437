using UnityEngine;
using Puzzles;
using Storage;
using Utilities;

namespace UI.Options
{
	public class ColorEditUndoAction : UndoRedoHistoryAction
	{
		public readonly int colorConfigIndex;
		public readonly EditableColor editedColor;
		public readonly HSV32 oldValue;
		public readonly HSV32 newValue;

		public ColorEditUndoAction(int colorConfigIndex, EditableColor editedColor, HSV32 oldValue, HSV32 newValue)
        {
			this.colorConfigIndex = colorConfigIndex;
			this.editedColor = editedColor;
			this.oldValue = oldValue;
			this.newValue = newValue;
		}

		/// <summary>
		/// Writes oldValue back, then returns the inverse action so undo and redo can keep
		/// alternating.
		/// </summary>
		public UndoRedoHistoryAction PerformAction()
		{
			HSV32 currentValue = ThemesData.GetColorInCustomConfig(colorConfigIndex, editedColor);
			ThemesData.SetColorInCustomConfig(colorConfigIndex, editedColor, oldValue);

			// this will load the theme that we've just edited
			ColorThemeEditor.CurrentColorToEdit = editedColor;

			// The inverse restores currentValue, the value read just before the write above.
			return new ColorEditUndoAction(colorConfigIndex, editedColor, currentValue, oldValue);
		}

		/// <summary>
		/// Only the target and newValue are compared; oldValue plays no part in the match.
		/// </summary>
		public bool OverridesAction(UndoRedoHistoryAction newAction)
		{
			// An existing undo or redo action is overridden if we're doing the same action as it on the same color.
			return newAction is ColorEditUndoAction editAction && colorConfigIndex == editAction.colorConfigIndex && editedColor == editAction.editedColor && newValue == editAction.newValue;
		}
	}
}
