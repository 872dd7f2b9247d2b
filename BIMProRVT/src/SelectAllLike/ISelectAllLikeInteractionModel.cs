using System.Collections.ObjectModel;
using SelectAllLike.Model;

namespace SelectAllLike
{
    /// <summary>
    /// Changes the model selection from the search dialog, keeping undo and redo histories whose
    /// first entry is the newest.
    /// </summary>
    public interface ISelectAllLikeInteractionModel
    {
        ObservableCollection<ISelectAllLike_History> UndoHistory { get; }
        ObservableCollection<ISelectAllLike_History> RedoHistory { get; }

        void AddToSelection(ISAL_SearcherQuery query);
        void FilterSelectionTo(ISAL_SearcherQuery query);
        void RemoveFromSelection(ISAL_SearcherQuery query);
        void ClearSelection();

        /// <summary>
        /// Undoes the newest change.
        /// </summary>
        void UndoSelection();

        /// <summary>
        /// Undoes the changes up to and including the one at <paramref name="index"/> of the undo
        /// history.
        /// </summary>
        void UndoSelection(int index);

        void RedoSelection();

        void RedoSelection(int index);
    }
}
