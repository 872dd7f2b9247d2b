/*
 * Shows a preview of the given objects for a job and lets the user confirm with the push button or
 * Enter, or cancel with Escape. A data model built from the document and the objects serves as the
 * window's DataContext. Ticking a grouping check box shows or hides the grid column whose header
 * equals the box's content, then rebuilds the grouping from every checked item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.UI.Views;
using BradeLia.Controllers;

namespace ObroLix.ProjectManagement.UI
{
    /// <summary>
    /// Interaction logic for RunItemsPreviewDlg.xaml
    /// </summary>
    public partial class RunItemsPreviewDlg
    {
        internal RunItemsPreviewDataModel DataModel;

        private readonly Document _doc;

        internal RunItemsPreviewDlg(Document doc, IEnumerable<FabProObject> fabProObjects, string modelJobName, string modelJobNumber)
        {
            _doc = doc;
            DataModel = new RunItemsPreviewDataModel(_doc, fabProObjects, modelJobName, modelJobNumber);

            InitializeComponent();

            // DataContext is set only after InitializeComponent, and the model is already built by
            // then.
            DataContext = DataModel;
        }

        #region [ Event Handlers ]

        /// <summary>
        /// Setting DialogResult to true makes the caller's ShowDialog return true; Escape sets it
        /// to false instead.
        /// </summary>
        private void push_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    push_Click(sender, e);
                    break;
                case Key.Escape:
                    DialogResult = false;
                    Close();
                    break;
            }
        }

        private void listBoxItem_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Only check boxes are handled; any other sender is ignored.
            if (!(sender is CheckBox checkBox))
            { return; }

            // Header and Content are compared with object Equals, so a column matches only when
            // its header equals the box's content; with no match the handler returns before any
            // regrouping.
            var column = fabProObjects.Columns.FirstOrDefault(p => p.Header.Equals(checkBox.Content));
            if (column == null)
            { return; }

            // An indeterminate (null) state counts as unchecked and hides the column.
            if (checkBox.IsChecked ?? false)
            { column.Visibility = System.Windows.Visibility.Visible; }
            else
            { column.Visibility = System.Windows.Visibility.Hidden; }

            // The list is rebuilt from all checked grouping items on each change, in their list
            // order, not just from the toggled one.
            var enabledProperties = new List<FabProObjectProperty>();
            foreach (var item in DataModel.GroupingItems)
            {
                if (!(item.IsChecked ?? false))
                { continue; }

                // Names that do not parse as a FabProObjectProperty value are skipped, so such
                // items never affect grouping.
                if (!Enum.TryParse(item.Name, out FabProObjectProperty property))
                { continue; }

                enabledProperties.Add(property);
            }

            DataModel.ApplyGrouping(_doc, enabledProperties);
        }

        #endregion [ Event Handlers ]
    }
}
