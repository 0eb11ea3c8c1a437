/*
 * An undo/redo step for loading a whole custom color theme from a preset. Performing it writes the
 * stored config back into the custom slot and returns the opposite step, so undo and redo keep
 * trading snapshots.
 */
using UnityEngine;
using Puzzles;
using Storage;
using Utilities;

namespace UI.Options
{
	public class ColorThemeResetUndoAction : UndoRedoHistoryAction
	{
		private readonly int colorConfigIndex;
		private readonly IEditableColorConfig oldValueCopy;
		private readonly IEditableColorConfig presetCopy;

		public ColorThemeResetUndoAction(int colorConfigIndex, IEditableColorConfig oldValueCopy, IEditableColorConfig presetCopy)
		{
			this.colorConfigIndex = colorConfigIndex;
			this.oldValueCopy = oldValueCopy;
			this.presetCopy = presetCopy;
		}

		public UndoRedoHistoryAction PerformAction()
		{
			// Snapshot taken before overwriting, so the returned action can restore what was
			// there.
			EditableColorConfig currentValueCopy = ThemesData.GetCustomConfigCopyWithIndex(colorConfigIndex);
			ThemesData.CopyToCustomConfig(colorConfigIndex, oldValueCopy);

			return new ColorThemeResetUndoAction(colorConfigIndex, currentValueCopy, oldValueCopy);
		}

		/// <summary>
		/// Matches on the slot index and on the two preset configs holding the same colors.
		/// </summary>
		public bool OverridesAction(UndoRedoHistoryAction newAction)
		{
			// An existing undo or redo action is overridden if we're doing the same action as it on the same color.
			return newAction is ColorThemeResetUndoAction resetThemeAction && colorConfigIndex == resetThemeAction.colorConfigIndex && EditableColorUtilities.ConfigsMatch(presetCopy, resetThemeAction.presetCopy);
		}
	}
}
