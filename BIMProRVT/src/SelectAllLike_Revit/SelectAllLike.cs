/*
 * Collects the ids of the non-type elements in the active view and shares them, as one
 * ModelSearchData, between a SAL_Searcher and the form data of a modal dialog that calls back into
 * this object. Each selection method asks the searcher for matching ids, combines them with the
 * current Revit selection and hands the result to changeSelection, which applies it and records a
 * history entry. Undo and redo move entries between the two histories, newest at index 0, and
 * restore the stored selection. RunMethod must run before any selection method, because searcher
 * is assigned only there.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.XMLSettings;
using ObroLix.HELPERS;
using SelectAllLike;
using SelectAllLike.Model;
using SelectAllLike.View;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SelectAllLike_Revit
{
    /// <summary>
    /// The Select All Like command's work: opens the search dialog over the elements of the
    /// active view and changes the model selection from it, keeping undo and redo histories.
    /// </summary>
    internal class SelectAllLike : ISelectAllLikeInteractionModel
    {
        private readonly IBIMProCommand command;
        /// <summary>
        /// Null until RunMethod builds it from the current view's element ids.
        /// </summary>
        private SAL_Searcher searcher;

        /// <summary>
        /// Index 0 always holds the most recent entry, in both histories.
        /// </summary>
        public ObservableCollection<ISelectAllLike_History> UndoHistory { get; } = new ObservableCollection<ISelectAllLike_History>();
        public ObservableCollection<ISelectAllLike_History> RedoHistory { get; } = new ObservableCollection<ISelectAllLike_History>();

        /// <summary>
        /// Read on every use, so each call sees the command's active UI document at that moment.
        /// </summary>
        private UIDocument uiDocument => command.ActiveUIDoc;

        internal SelectAllLike(IBIMProCommand command)
        {
            this.command = command;
        }

        /// <summary>
        /// The saved searches of the settings folder.
        /// </summary>
        internal static SettingsXML<SelectAllLikeSettings> GetSelectAllLikeSettings(string settingsFolderPath)
        {
            return new SettingsXML<SelectAllLikeSettings>(settingsFolderPath);
        }

        internal Result RunMethod()
        {
            var document = command.Doc;
            // Without an active view there is nothing to collect, so the command ends before any
            // dialog is shown.
            if (document?.ActiveView == null)
                return Result.Cancelled;

            // The collector is limited to elements visible in the active view, and element types
            // are dropped.
            var viewElementIds = new FilteredElementCollector(document, document.ActiveView.Id).WhereElementIsNotElementType().ToElementIds();
            var modelData = new ModelSearchData(document, viewElementIds);
            searcher = new SAL_Searcher(modelData);

            var settings = GetSelectAllLikeSettings(command.SettingsFolderPath);
            var dialog = new SelectAllLikeDlg(new SelectAllLike_FormData_Revit(modelData), settings, this, System.Windows.Controls.SelectionMode.Extended);
            // Blocks until the dialog closes; the selection, undo and redo calls arrive while it
            // is open.
            dialog.ShowDialog();

            // Criteria read from older settings may have been given their property keys while
            // searching; saving keeps them.
            if (settings.XMLSettings.Searches.Any(s => s != null && s.NoPropertyKeyUpdated))
                settings.SerializeToXML();

            return Result.Succeeded;
        }

        #region Selection

        public void AddToSelection(ISAL_SearcherQuery query)
        {
            var found = searcher.GetSearchCriteriaElementIds(query);
            // Union drops duplicates: current {1,2} with found {2,3} becomes {1,2,3}.
            changeSelection("Add to Selection", query, current => current.Union(found).ToList());
        }

        /// <summary>
        /// Narrows the current selection to the elements found; with nothing selected, selects
        /// them.
        /// </summary>
        public void FilterSelectionTo(ISAL_SearcherQuery query)
        {
            var found = searcher.GetSearchCriteriaElementIds(query);
            // With found {4,5}: an empty selection becomes {4,5}, and {1,4} becomes {4}.
            changeSelection("Filter Selection", query, current => current.Count == 0 ? found : current.Intersect(found).ToList());
        }

        public void RemoveFromSelection(ISAL_SearcherQuery query)
        {
            var found = searcher.GetSearchCriteriaElementIds(query);
            changeSelection("Remove from Selection", query, current => current.Except(found).ToList());
        }

        public void ClearSelection()
        {
            // A null query leaves the history entry's Name empty.
            changeSelection("Clear Selection", null, current => new List<ElementId>());
        }

        /// <summary>
        /// Applies the new selection and records it as the newest undo entry; a new change clears
        /// the redo history.
        /// </summary>
        private void changeSelection(string action, ISAL_SearcherQuery query, System.Func<List<ElementId>, List<ElementId>> getNewSelection)
        {
            // Copied to a list before the selection changes, so the undo entry keeps the earlier
            // state.
            var oldSelection = uiDocument.Selection.GetElementIds().ToList();
            var newSelection = getNewSelection(oldSelection);
            uiDocument.Selection.SetElementIds(newSelection);

            UndoHistory.Insert(0, new SelectAllLike_History
            {
                Action = action,
                Name = string.Join(", ", query?.Searches?.Where(s => s != null).Select(s => s.SearchName) ?? Enumerable.Empty<string>()),
                Count = newSelection.Count,
                OldSelection = oldSelection,
                NewSelection = newSelection
            });
            RedoHistory.Clear();
        }

        #endregion

        #region Undo Redo

        public void UndoSelection() => UndoSelection(0);

        public void UndoSelection(int index)
        {
            if (index < 0 || index >= UndoHistory.Count)
                return;

            SelectAllLike_History entry = null;
            // Moves index+1 entries; undo [A,B,C] with index 2 leaves redo [C,B,A], so the
            // earliest undone change is redone first.
            for (int i = 0; i <= index; i++)
            {
                entry = (SelectAllLike_History)UndoHistory[0];
                UndoHistory.RemoveAt(0);
                RedoHistory.Insert(0, entry);
            }

            // The last entry moved is the oldest one undone, so its OldSelection is the state
            // before all of them.
            uiDocument.Selection.SetElementIds(entry.OldSelection);
        }

        public void RedoSelection() => RedoSelection(0);

        public void RedoSelection(int index)
        {
            if (index < 0 || index >= RedoHistory.Count)
                return;

            // Mirrors UndoSelection: entries return to the front of UndoHistory in their original
            // order.
            SelectAllLike_History entry = null;
            for (int i = 0; i <= index; i++)
            {
                entry = (SelectAllLike_History)RedoHistory[0];
                RedoHistory.RemoveAt(0);
                UndoHistory.Insert(0, entry);
            }

            // The last entry moved is the newest one redone, so its NewSelection is the final
            // state.
            uiDocument.Selection.SetElementIds(entry.NewSelection);
        }

        #endregion
    }
}
