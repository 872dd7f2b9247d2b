/*
 * A WPF control that lets the user apply, save, reset and delete parameter sets for a content
 * override, and filter the property overrides by name. Picking from the parameter-set combo box
 * either runs a command, found by the ComboBoxItem's text, or applies an existing ParameterSet_VM
 * to the view model. Every command goes through deleteOldCustomParamSet, which records the current
 * set, runs the change, then removes the old set if it was named "Custom". The save commands open
 * a modal dialog first and stop if it was canceled.
 */
using BradeLia.UI.Extensions;
using ContentManager.UI.FormData;
using ContentManager.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ContentManager.UI
{
    /// <summary>
    /// Interaction logic for ContentOverrideControl.xaml
    /// </summary>
    public partial class ContentOverrideControl : UserControl
    {
        /// <summary>
        /// The selection handler matches ComboBoxItem content against these exact strings, so the
        /// item text must stay identical to them.
        /// </summary>
        public const string SaveAsNew = "• Save as new";
        public const string SaveAsExisting = "• Save as existing";
        public const string Default = "• <Default> (clear definitions)";
        /// <summary>
        /// Null whenever DataContext is not a ContentOverride_VM.
        /// </summary>
        public ContentOverride_VM ViewModel => DataContext is ContentOverride_VM vm ? vm : null;

        public ContentOverrideControl()
        {
            // Merged before InitializeComponent so the XAML can resolve resources from this
            // dictionary while it loads.
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }

        /// <summary>
        /// When true, the next SelectionChanged is ignored once and the flag is cleared.
        /// </summary>
        private bool revertingSelection { get; set; }

        private void ParamSet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (revertingSelection)
            {
                revertingSelection = false;
                return;
            }
            var cb = sender as ComboBox;
            if (cb == null)
            {
                return;
            }
            if (cb.SelectedItem is ComboBoxItem cbi)
            {
                switch (cbi.Content?.ToString())
                {
                    case SaveAsNew:
                        saveAsNew();
                        break;
                    case SaveAsExisting:
                        saveAsExisting();
                        break;
                    case Default:
                        resetParamSetToDefault();
                        break;
                }
            }
            else if (cb.SelectedItem is ParameterSet_VM paramSetVM)
            {
                ViewModel.OverwriteWithExisting(paramSetVM);
            }
            // Clearing the selection lets the same entry be chosen again. The SelectionChanged it
            // raises has no selected item, so neither branch runs.
            cb.SelectedIndex = -1;
        }

        /// <summary>
        /// Hides the "&lt;Default&gt;" and "Custom" sets. Items that are not ParameterSet_VM, such
        /// as the command entries, always pass.
        /// </summary>
        private void paramsets_Filter(object sender, FilterEventArgs e)
        {
            var paramSetVM = e.Item as ParameterSet_VM;
            if (paramSetVM == null)
            {
                e.Accepted = true;
                return;
            }
            e.Accepted = paramSetVM.Name != "<Default>" && paramSetVM.Name != "Custom";
        }

        private void saveAsNew()
        {
            var paramSetVM = new ParamSetSave_VM(true, ViewModel.ContentOverrideData.ParameterSets);
            launchParamSetSaveDlg(paramSetVM);
            // A canceled dialog leaves both the view model and the parameter-set collection
            // unchanged.
            if (paramSetVM.Canceled)
                return;
            deleteOldCustomParamSet(() => ViewModel.Save(paramSetVM.NewName));
        }

        private void saveAsExisting()
        {
            var paramSetVM = new ParamSetSave_VM(false, ViewModel.ContentOverrideData.ParameterSets);
            launchParamSetSaveDlg(paramSetVM);
            if (paramSetVM.Canceled)
                return;
            // The chosen set takes the current overrides first, then is applied, so the content
            // ends up on it with the new values.
            paramSetVM.SelectedExistingParameterSet.UpdateFromContentOverride(ViewModel);
            deleteOldCustomParamSet(() => ViewModel.OverwriteWithExisting(paramSetVM.SelectedExistingParameterSet));
        }

        private void launchParamSetSaveDlg(ParamSetSave_VM viewModel)
        {
            // ShowDialog blocks until the dialog closes, so callers can read Canceled straight
            // afterwards.
            var owner = this.TryFindAncestor<Window>();
            var dialog = new ParamSetSaveDlg(viewModel) { Owner = owner };
            dialog.ShowDialog();
        }

        private void resetParamSetToDefault()
        {
            deleteOldCustomParamSet(() => ViewModel.OverwriteWithExisting(ViewModel.ContentOverrideData.GetDefaultParameterSet_VM()));
        }

        private void deleteOldCustomParamSet(Action actionBeforeDelete)
        {
            // Key and name are captured before the action runs, since the action may move the view
            // model to another set. Example: with "Custom" under key K, after saving as a new set
            // the entry with key K is removed; if none matches, nothing is removed.
            var oldKey = ViewModel?.ContentItem?.ParameterSetKey;
            var oldName = ViewModel?.ParamSetName;
            actionBeforeDelete.Invoke();
            if (oldName == "Custom")
            {
                var oldParamSet = ViewModel.ContentOverrideData.ParameterSets
                                    .FirstOrDefault(x => x.Key == oldKey);
                if (oldParamSet != null)
                {
                    ViewModel.ContentOverrideData.ParameterSets.Remove(oldParamSet);
                }
            }
        }

        private void TxtBox_Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(sender is TextBox tb))
            {
                return;
            }
            if (!(ViewModel?.PropertyOverridesView is ListCollectionView lcv))
            {
                return;
            }
            // Each keystroke replaces the filter. The lambda reads tb.Text whenever the view
            // evaluates it.
            lcv.Filter = x => passesSearch((ConstructedProperty_VM)x, tb.Text);
        }

        /// <summary>
        /// Case-insensitive substring match on the property name, so "wid" matches "Width". Empty
        /// text passes every non-null item, and a missing name fails.
        /// </summary>
        private bool passesSearch(ConstructedProperty_VM propOverride, string text)
        {
            if (propOverride == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }
            return propOverride?.PropertyToOverride?.Name?.ToLower()
                .Contains(text.ToLower()) ?? false;
        }

        private void btn_DeleteParamSet_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            var button = sender as Button;
            if (button == null)
                return;
            var paramSetVM = button?.DataContext as ParameterSet_VM;
            if (paramSetVM == null)
                return;
            var result = MessageBox.Show($"Any content assigned to parameter set \"{paramSetVM.Name}\"" +
                $" will be reverted to the default configuration. Proceed?", "Warning",
                MessageBoxButton.YesNo, MessageBoxImage.Warning);
            // The set is removed only after an explicit Yes. The button's DataContext supplies the
            // row's parameter set.
            if (result != MessageBoxResult.Yes)
                return;
            ViewModel.ContentOverrideData.ParameterSets.Remove(paramSetVM);
        }
    }
}
