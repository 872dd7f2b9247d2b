/*
 * Expanded editor for one quick tag rule, whose DataContext is a QuickTagRule_ViewModel. It can
 * place tags for that rule alone, or replace the rule's search with one imported through the
 * interaction controller. On load it gives the rule's validator the names of every other rule in
 * the parent QuickTag_ViewModel, then validates. The two Loaded handlers run in the order they are
 * added, so the name list is in place before Validate runs.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Views;
using BradeLia.Revit;
using SelectAllLike.Model;
using SelectAllLike.ViewModel;
using Tags.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Tags.UI.ViewModel;
using System.Windows;
using System.Windows.Controls;
using BradeLia.UI.Extensions;
using ObroLix.BRADELIA.WPF.Controls;

namespace Tags.UI
{
    /// <summary>
    /// Interaction logic for QuickTagExpanded.xaml
    /// </summary>
    public partial class QuickTagExpanded: UserControl
    {
        public QuickTagRule_ViewModel ViewModel
        {
            get
            {
                return this.DataContext as QuickTagRule_ViewModel;
            }
        }

        /// <summary>
        /// Null until a rule view model becomes the DataContext.
        /// </summary>
        public IQuickTagInteractionController QuickTagInteractionModel => ViewModel?.InteractionModel;
        public QuickTagExpanded()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
            this.Loaded += captureCurrentRuleNames;
            this.Loaded += runValidator;
        }

        private void btn_PlaceTags(object sender, RoutedEventArgs e)
        {
            if (!ViewModel.IsSelected)
            {
                MessageBox.Show("Please select rule(s) to run.", "Select Rules",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Follows the same hide, place, reopen steps as the main dialog, but passes only this
            // rule.
            var window = Window.GetWindow(this);
            window.Hide();

            QuickTagInteractionModel.PlaceTags(new List<QuickTagRule> { ViewModel.Model });
              

            window.ShowDialog();
        }

        private void btn_ImportSearch(object sender, RoutedEventArgs e)
        {
             Search search = QuickTagInteractionModel.ImportSearch();
                
            // A null search means nothing was imported, so the rule keeps its current search.
            if(search != null)
            {
                ViewModel.SALRule = new Search_ViewModel(QuickTagInteractionModel.SALFormData, search);
            }
        }

        private void captureCurrentRuleNames(object sender, RoutedEventArgs e)
        {
            // sender is either a TextBox inside the rule control or the control itself; other
            // senders are ignored.
            UserControl currentControl;
            if (sender is TextBox textBox)
            {
                currentControl = textBox.FindParent<UserControl>();
            }
            else if (sender is UserControl)
            {
                currentControl = sender as UserControl;
            }
            else
            {
                return;
            }

            var currentRule = currentControl.DataContext as QuickTagRule_ViewModel;

            if (currentRule == null)
            {
                return;
            }

            Guid activeId = currentRule.ID;

            // The nearest UserControl above this one is expected to hold the QuickTag_ViewModel
            // with the full rule list.
            var parentControl = currentControl.FindParent<UserControl>();

            if (parentControl == null)
            {
                return;
            }

            var context = parentControl.DataContext as QuickTag_ViewModel;

            if (context == null)
            {
                return;
            }
            // Rules are matched by ID, so the active rule's own name is left out and is not seen
            // as a duplicate of itself.
            ViewModel.Validator.CurrentRules = context
                .QuickTagRules
                .Where(x => x.ID != activeId)
                .Select(x => x.RuleName)
                .ToList();
        }

        private void runValidator(object sender, RoutedEventArgs e)
        {
            ViewModel.Validator.Validate();
        }

    }
}
