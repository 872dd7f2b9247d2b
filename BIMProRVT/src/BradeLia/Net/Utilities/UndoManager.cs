using BradeLia.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BradeLia.Net.Utilities
{
    /// <summary>
    /// This is a very basic UndoManager. Not the most performant but does seem to work
    /// Do NOT use undoable actions with context that can change throughout the undo/redo lifecycle.
    /// In this case use a link to the context rather to set actual data, or better yet rethink the context.
    /// </summary>
    internal class UndoManager<T>
    {
        /// <summary>
        /// Index 0 is always the newest entry in both histories.
        /// </summary>
        public ObservableCollection<T> UndoHistory { get; } = new ObservableCollection<T>();
        public ObservableCollection<T> RedoHistory { get; } = new ObservableCollection<T>();

        public T Redo()
        {
            return Redo(0).FirstOrDefault();
        }

        public List<T> Redo(int currentSelectionIndex)
        {
            return undoRedo(currentSelectionIndex, this.UndoHistory, this.RedoHistory);
        }

        public T Undo()
        {
            return Undo(0).FirstOrDefault();
        }

        public List<T> Undo(int currentSelectionIndex)
        {
            return undoRedo(currentSelectionIndex, this.RedoHistory, this.UndoHistory);
        }

        public void Add(T action)
        {
            // A new action clears the redo history, because those steps no longer follow from the
            // current state.
            UndoHistory.Insert(0, action);

            if (RedoHistory.Count > 0)
            {
                RedoHistory.Clear();
            }
        }

        /// <summary>
        /// Moves the newest actions up to the given index from <paramref name="undoHistory"/> to <paramref name="redoHistory"/> and returns the moved actions.
        /// </summary>
        private List<T> undoRedo(int actionCount, IList<T> redoHistory, IList<T> undoHistory)
        {
            try
            {
                if (undoHistory.Count > 0 && actionCount >= 0)
                {
                    // The index is clamped to the last entry, so one request can move at most the
                    // whole history. For example, index 5 with 3 entries moves all 3.
                    var maxCount = Math.Min(actionCount, undoHistory.Count - 1);
                    var lastAction = undoHistory[maxCount];
                    var undoList = undoHistory.Take(maxCount + 1).ToList();
                    foreach (var undoHistoryAction in undoList)
                    {
                        // Entries are moved from the newest first. Each one lands at index 0 of
                        // the other list, so the oldest moved entry ends up on top, ready to be
                        // reversed first.
                        redoHistory.Insert(0, undoHistoryAction);
                        undoHistory.RemoveAt(0);
                    }

                    return undoList;
                }
                else
                {
                    return new List<T>();
                }
            }
            catch (Exception ey)
            {
                Log.Instance.Error(ey);
                return new List<T>();
            }
        }

    }
}
