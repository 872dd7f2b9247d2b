/*
 * Runs the item numbering dialog over a numbering model bound as its data context. Most handlers
 * pass clicks and check changes straight to the model. The window itself decides only how it
 * closes: OK and the select icon both set DialogResult to true, and the icon also raises
 * FlagSelectionIcon so the caller can tell the two apart. The grouping button opens a nested
 * grouping-fields dialog built from the model's parameters and settings.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using ObroLix.DrawingAndProductivity.DataModel;
using BradeLia.UI.Extensions;
using ObroLix.BRADELIA.WPF.Controls;

namespace ObroLix.DrawingAndProductivity.UI
{
    /// <summary>
    /// Interaction logic for RunItemNumberingDlg.xaml
    /// </summary>

    public partial class RunItemNumberingDlg : BIMProWindow
    {
        public NumberItemsDataModel NumberItemsDataModel;
        /// <summary>
        /// Set only by the select-icon button, so it stays false after OK or cancel.
        /// </summary>
        public bool FlagSelectionIcon = false;

        internal RunItemNumberingDlg(NumberItemsDataModel numberItemsDataModel):base()
        {
            NumberItemsDataModel = numberItemsDataModel;
            this.DataContext = NumberItemsDataModel;
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves DialogResult unset, so ShowDialog returns false.
            Close();
        }
        private void GroupSimilar_Click(object sender, RoutedEventArgs e)
        {
            
            var parametersDlg = new GroupingFieldsDlg(new GroupingFieldsDataModel(NumberItemsDataModel.GetParamsObject(), NumberItemsDataModel.Settings));
            parametersDlg.ShowDialog();
            if (parametersDlg.DialogResult == false)
                return;
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs as the window closes, whichever button or frame control caused the close.
            NumberItemsDataModel.OnClose();
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            NumberItemsDataModel.SelectDeSelectAll(true);
        }

        private void SelectOnly_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the ItemStructure of its row, and its Id tells the model
            // which item to keep selected.
            var id = (sender as Button).DataContext as ItemStructure;
            NumberItemsDataModel.SelectOnly(id.Id);
        }
        private void OnTreeViewCheckChange(object sender, RoutedEventArgs e)
        {
            NumberItemsDataModel.OnTreeViewCheckChange();
        }
        private void OnChangeFilterBySource(object sender, RoutedEventArgs e)
        {
            // The checkbox's DataContext is the source name string that is passed to the model as
            // the filter to change.
            var text = (e.OriginalSource as CheckBox).DataContext as string;
            NumberItemsDataModel.ChangeSelectedTargetFilters(text);
        }
        private void DataGridCell_Selected(object sender, RoutedEventArgs e)
        {
            // Only a cell in the Property Name column picks a parameter: the cell's text is
            // matched by exact name against the model's parameter list, and a match becomes the
            // target parameter and closes the parameter drop-down.
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                DataGridCell cell = e.OriginalSource as DataGridCell;
                if (cell.Column.Header.ToString() == "Property Name")
                {
                    var parameter = NumberItemsDataModel.ItemsParametersList.FirstOrDefault(i => i.Name == (cell.Content as TextBlock).Text);
                    if (parameter != null)
                    {
                        NumberItemsDataModel.TargetParameter = parameter;
                        cb_arameter.IsDropDownOpen = false;
                    }
                }
            }
        }

        private void SelectIcon_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            FlagSelectionIcon = true;
            Close();
        }
    }
}
