/*
 * Code-behind of the Select All Like dialog: it binds to SelectAllLike_ViewModel, turns button
 * clicks into calls on an optional interaction model (add, filter, remove, clear, undo and redo)
 * and writes the XML settings on the save buttons. When an interaction model is given, changes to
 * its undo and redo histories raise PropertyChanged for UndoEnable and RedoEnable, and moving or
 * resizing the window nudges the undo and redo popups so they follow it. Rule-based actions go
 * through checkForSelectedSearchesThenRun, which needs at least one selected search.
 * AddSettingsItem appends a new search with a unique name and starts editing it.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using SelectAllLike.Model;
using SelectAllLike.ViewModel;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace SelectAllLike.View
{
    /// <summary>
    /// Interaction logic for SelectAllLikeDlg.xaml
    /// </summary>
    public partial class SelectAllLikeDlg : BIMProWindow, IBIMProSettingsListBoxOperator, INotifyPropertyChanged
    {
        public SelectionMode SelectionMode { get; set; }
        public SelectAllLike_ViewModel ViewModel { get; set; }

        internal SettingsXML<SelectAllLikeSettings> Settings { get; set; }

        public ISelectAllLikeInteractionModel InteractionModel { get; }

        /// <summary>
        /// False both when there is no interaction model and when its undo history is empty.
        /// </summary>
        public bool UndoEnable => InteractionModel?.UndoHistory?.Any() ?? false;

        public bool RedoEnable => InteractionModel?.RedoHistory?.Any() ?? false;

        /// <summary>
        /// Collapsed when the dialog was opened without an interaction model.
        /// </summary>
        public System.Windows.Visibility InteractionVisibility
        {
            get
            {
                return InteractionModel != null ?
                    System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Builds the view model from the selection manager and hands off to the other constructor;
        /// the default mode here is Single, whereas the other constructor defaults to Extended.
        /// </summary>
        internal SelectAllLikeDlg(ISelectAllLike_FormData selectionManager,
            SettingsXML<SelectAllLikeSettings> settings,
            ISelectAllLikeInteractionModel interactionModel = null,
            SelectionMode selectionMode = SelectionMode.Single)
            : this(settings, new SelectAllLike_ViewModel(settings, selectionManager), interactionModel, selectionMode)
        { }

        internal SelectAllLikeDlg(SettingsXML<SelectAllLikeSettings> settings, SelectAllLike_ViewModel formData, ISelectAllLikeInteractionModel interactionModel,
            SelectionMode selectionMode = SelectionMode.Extended)
        {
            Settings = settings;

            ViewModel = formData;
            InteractionModel = interactionModel;
            // The history and move subscriptions exist only when there is a model to track.
            if (interactionModel != null)
            {
                InteractionModel.UndoHistory.CollectionChanged += UndoHistory_CollectionChanged;
                InteractionModel.RedoHistory.CollectionChanged += RedoHistory_CollectionChanged;


                LocationChanged += forceUndoRedoPopUpsToMoveWithForm;
                SizeChanged += forceUndoRedoPopUpsToMoveWithForm;

            }
            SelectionMode = selectionMode;
            // DataContext is set before InitializeComponent, so the XAML bindings resolve against
            // ViewModel from the start.
            DataContext = ViewModel;
            InitializeComponent();

        }

        private void forceUndoRedoPopUpsToMoveWithForm(object sender, EventArgs e)
        {
            // The net offset is unchanged, but altering it makes each Popup redo its placement so
            // it follows the moved or resized window.
            popupUndo.HorizontalOffset++;
            popupUndo.HorizontalOffset--;
            popupRedo.HorizontalOffset++;
            popupRedo.HorizontalOffset--;
        }

        private void RedoHistory_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(RedoEnable));
        }

        private void UndoHistory_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(UndoEnable));
        }

        private void btn_MatchesAny_click(object sender, RoutedEventArgs e)
        {
            // True combines rule results as "matches any"; the other button sets false for
            // "matches all".
            ViewModel.UnionResults = true;
        }

        private void btn_MatchesAll_click(object sender, RoutedEventArgs e)
        {
            ViewModel.UnionResults = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void undoHistory_selectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // UnselectAll below raises SelectionChanged again with nothing added, and this guard
            // ends that second call.
            if (InteractionModel == null || !(sender is ListBox)
                                         || !(e.AddedItems?.Count > 0))
            {
                return;
            }

            var interactionModel = InteractionModel;
            // The index is looked up in the model's UndoHistory, whereas the redo handler uses the
            // ListBox's own Items.
            var targetIndex = interactionModel.UndoHistory.IndexOf(e.AddedItems[0] as ISelectAllLike_History);
            interactionModel.UndoSelection(targetIndex);
            (sender as ListBox).UnselectAll();
        }

        private void redoHistory_selectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (InteractionModel == null || !(sender is ListBox)
                                         || !(e.AddedItems?.Count > 0))
            {
                return;
            }

            var interactionModel = InteractionModel;
            var targetIndex = (sender as ListBox).Items.IndexOf(e.AddedItems[0]);
            interactionModel.RedoSelection(targetIndex);
            (sender as ListBox).UnselectAll();
        }


        /// <summary>
        /// Returns true only when the action ran; with no rule selected it shows a message box and
        /// returns false.
        /// </summary>
        private bool checkForSelectedSearchesThenRun(Action<SelectAllLike_ViewModel> action)
        {
            if (action == null) { return false; }
            if (ViewModel.Searches.Any(x => x.IsSelected))
            {
                action.Invoke(ViewModel);
                return true;
            }

            MessageBox.Show("No rule selected", "Please select a rule");
            return false;

        }



        private void btn_AddToSelection_click(object sender, RoutedEventArgs e)
        {
            // The method group binds as Action<SelectAllLike_ViewModel>, so AddToSelection
            // receives the whole view model rather than a single query.
            checkForSelectedSearchesThenRun(InteractionModel.AddToSelection);
        }

        private void btn_FilterSelectionTo_click(object sender, RoutedEventArgs e)
        {
            checkForSelectedSearchesThenRun(InteractionModel.FilterSelectionTo);
        }

        private void btn_RemoveFromSelection_click(object sender, RoutedEventArgs e)
        {
            checkForSelectedSearchesThenRun(InteractionModel.RemoveFromSelection);
        }



        private void btn_Hide_click(object sender, RoutedEventArgs e)
        {
            InteractionModel.ClearSelection();
        }

        private void btn_ToggleAll(object sender, RoutedEventArgs e)
        {
            SearchListBox.ToggleVisibleRules();
        }

        private void btn_Redo_click(object sender, EventArgs e)
        {
            // The parameterless redo and undo calls are used here, while the history lists pass an
            // index.
            InteractionModel.RedoSelection();
        }

        private void btn_Undo_click(object sender, EventArgs e)
        {
            InteractionModel.UndoSelection();
        }

        private void btn_Cancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btn_SaveClose(object sender, RoutedEventArgs e)
        {
            // Saves and closes without setting DialogResult, unlike btn_SaveRun.
            Settings.SerializeToXML();
            this.Close();
        }


        private void btn_SaveRun(object sender, RoutedEventArgs e)
        {
            // Settings are saved before the run, so they stay saved even when the dialog then
            // stays open.
            Settings.SerializeToXML();
            if (InteractionModel != null)
            {
                if (checkForSelectedSearchesThenRun(InteractionModel.FilterSelectionTo))
                {
                    // True when the history is empty or its first entry has a Count of 0; the
                    // dialog then stays open after the message.
                    if (!(InteractionModel.UndoHistory.FirstOrDefault()?.Count > 0))
                    {
                        MessageBox.Show("No items found with the given search criteria.\nPlease refine your search and try again.", "No Items Found.", MessageBoxButton.OK);
                        return;
                    }
                }
            }
            // Also reached when there is no interaction model or when no rule was selected, after
            // the message box.
            this.DialogResult = true;
            this.Close();
        }

        public void AddSettingsItem()
        {
            string ruleName = null;
            int ii = 1;
            // Example: with "New Search 1" and "new search 2" present, the case-insensitive check
            // skips 1 and 2 and picks "New Search 3".
            do
            {
                ruleName = $"New Search {ii}";
                ii++;
            } while (ViewModel.Searches.Any(x => x?.SearchName?.ToUpper() == ruleName.ToUpper()));
            var newSearch = new Search_ViewModel(ViewModel.FormData, new Search())
            {
                SearchName = ruleName,
                MatchesAllCriteria = false
            };
            // Missing data is filled and validity computed before the search joins Searches, and
            // the first empty criterion is added after editing is switched on.
            newSearch.UpdateMissingData(ViewModel);
            newSearch.ComputeIsValidRule();
            ViewModel.Searches.Add(newSearch);
            newSearch.IsBeingEdited = true;
            newSearch.SearchCriteria.Add(new SearchCriteria_ViewModel(ViewModel.FormData, new SearchCriteria()));
        }

        /// <summary>
        /// CallerMemberName supplies the caller's name when none is given; the optional action runs
        /// before the event is raised.
        /// </summary>
        internal void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "", Action action = null)
        {
            if (action != null) { action(); }
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
