using System.Collections.Generic;


namespace Utilities
{
	/// <summary>
	/// Undo and redo history. The registered actions are undo actions: performing one reverts an edit that has already been made.
	/// </summary>
	public class UndoRedoStack
	{
		private readonly Stack<UndoRedoHistoryAction> undoActions = new Stack<UndoRedoHistoryAction>();
		private readonly Stack<UndoRedoHistoryAction> redoActions = new Stack<UndoRedoHistoryAction>();

		/// <summary>
		/// Whether there is an action to undo.
		/// </summary>
		public bool CanUndo
		{
			get
			{
				return undoActions.Count > 0;
			}
		}

		/// <summary>
		/// Whether there is an action to redo.
		/// </summary>
		public bool CanRedo
		{
			get
			{
				return redoActions.Count > 0;
			}
		}

		/// <summary>
		/// Registers the undo action of an edit that has just been made. If the latest undo action overrides the new one, the new one takes its place.
		/// Any redo history is discarded, since it doesn't follow from the new edit.
		/// </summary>
		public void RegisterAction(UndoRedoHistoryAction action)
		{
			if (action == null)
			{
				// A null action returns before Clear(), so the redo history survives.
				return;
			}

			// Only the latest undo action is checked; the overriding one is popped so the new one
			// takes its slot.
			if (undoActions.Count > 0 && undoActions.Peek().OverridesAction(action))
			{
				undoActions.Pop();
			}

			undoActions.Push(action);
			redoActions.Clear();
		}

		/// <summary>
		/// Returns the action that the next Undo() will perform, or null if there is none.
		/// </summary>
		public UndoRedoHistoryAction PeekUndo()
		{
			return undoActions.Count > 0 ? undoActions.Peek() : null;
		}

		/// <summary>
		/// Returns the action that the next Redo() will perform, or null if there is none.
		/// </summary>
		public UndoRedoHistoryAction PeekRedo()
		{
			return redoActions.Count > 0 ? redoActions.Peek() : null;
		}

		/// <summary>
		/// Performs the latest undo action and keeps the action that reverts it for Redo(). Does nothing if there is nothing to undo.
		/// </summary>
		public void Undo()
		{
			if (undoActions.Count > 0)
			{
				// The action is popped before it runs; if it returns no inverse, it can't be
				// redone and is gone.
				UndoRedoHistoryAction inverse = undoActions.Pop().PerformAction();

				if (inverse != null)
				{
					redoActions.Push(inverse);
				}
			}
		}

		/// <summary>
		/// Performs the latest redo action and keeps the action that reverts it for Undo(). Does nothing if there is nothing to redo.
		/// </summary>
		public void Redo()
		{
			if (redoActions.Count > 0)
			{
				UndoRedoHistoryAction inverse = redoActions.Pop().PerformAction();

				if (inverse != null)
				{
					// Unlike RegisterAction(), Redo() keeps the remaining redo actions, so several
					// redos can follow in a row.
					undoActions.Push(inverse);
				}
			}
		}
	}
}
