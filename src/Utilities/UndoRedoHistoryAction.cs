namespace Utilities
{
	/// <summary>
	/// An action kept in an <see cref="UndoRedoStack"/>, such as the one that undoes an edit.
	/// </summary>
	public interface UndoRedoHistoryAction
	{
		/// <summary>
		/// Performs the action and returns the action that reverts it (performing an undo action returns the matching redo action and vice versa).
		/// </summary>
		UndoRedoHistoryAction PerformAction();

		/// <summary>
		/// Returns whether this action, when it is the latest one registered, should be replaced by the given new action.
		/// </summary>
		bool OverridesAction(UndoRedoHistoryAction newAction);
	}
}
