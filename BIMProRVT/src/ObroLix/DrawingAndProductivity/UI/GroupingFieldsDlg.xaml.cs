/*
 * Shows a dialog for choosing grouping fields from a model that is bound as its data context. The
 * list of fields is filtered as the user types or picks, by a source combo box and a search box.
 * OK asks the model to save the chosen fields and closes with a true dialog result, and
 * deselect-all is handed to the model.
 */
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using System;
using System.Windows;

namespace ObroLix.DrawingAndProductivity.UI
{
    /// <summary>
    /// Interaction logic for GroupingFieldsDlg.xaml
    /// </summary>
    public partial class GroupingFieldsDlg : BIMProWindow
    {
        public GroupingFieldsDataModel GroupingFieldsDataModel;

        internal GroupingFieldsDlg(GroupingFieldsDataModel groupingFieldsDataModel):base()
        {
            GroupingFieldsDataModel = groupingFieldsDataModel;
            this.DataContext = GroupingFieldsDataModel;
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();
        }

        /// <summary>
        /// Shows the fields of the chosen source (all, while none is chosen) whose names hold the
        /// search text.
        /// </summary>
        private void Filter_Changed(object sender, RoutedEventArgs e)
        {
            // Case is ignored, and an empty search box matches every name, because IndexOf with an
            // empty string returns 0.
            itemsControl_FilterFields.Items.Filter = item => item is FilterFieldWithSource field
                && (cb_Tag.SelectedItem == null || field.Source == (string)cb_Tag.SelectedItem)
                && field.Name.IndexOf(tb_SearchFields.Text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void btn_DeselectAll_Click(object sender, RoutedEventArgs e)
        {
            GroupingFieldsDataModel.DeselectAll();
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            GroupingFieldsDataModel.SaveFields();
            DialogResult = true;
            Close();
        }
    }
}
