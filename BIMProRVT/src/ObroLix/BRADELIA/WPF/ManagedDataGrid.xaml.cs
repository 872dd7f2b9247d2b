using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BradeLia.Common.Attributes;
using BradeLia.Logging;
using BradeLia.UI.Extensions;
using MelleVik.HELPERS.ViewModels;
using DataGridExtensions = BradeLia.UI.Extensions.DataGridExtensions;
using ObroLix.BRADELIA.WPF.Controls;

namespace ObroLix.BRADELIA.WPF
{
    /// <summary>
    /// Interaction logic for ManagedDataGrid.xaml
    /// </summary>
    public partial class ManagedDataGrid : BIMProWindow
    {
        internal ManagedDataGridDataModel<object> DataModel { get; set; }
        /// <summary>
        /// The model is stored in DataModel and also set as DataContext, so the XAML bindings and
        /// showHideAllColumns work on the same instance.
        /// </summary>
        internal ManagedDataGrid(ManagedDataGridDataModel<object> dataModel)
        {
            InitializeComponent();
            this.DataContext = DataModel = dataModel;
        }

        /// <summary>
        /// Visibility is applied to whatever columns the grid holds once the window has loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            showHideAllColumns();
        }
        private void objects_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                // If the descriptor is not a PropertyDescriptor, the cast gives null and the next
                // line throws; the catch logs the error and the column keeps its default header.
                var propertyDescriptor = e.PropertyDescriptor as PropertyDescriptor;
                var header = propertyDescriptor
                                .Attributes
                                .OfType<DataTableColumnNameAttribute>()
                                .FirstOrDefault();
                // The header text chosen here is what GetIsVisible and showHideColumns later
                // compare against, so renaming a column through the attribute changes which
                // configuration entries match it.
                var headerText = header == null ? propertyDescriptor.Name : header.GetColumnName();
                e.Column.Header = headerText;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }

        }

        /// <summary>
        /// Each handler ignores senders of the wrong type and hands the event to the matching
        /// extension method.
        /// </summary>
        private void objects_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is DataGrid)) return;
            (sender as DataGrid).UpdateSelectedRows_LeftMousePreviewMouseDown(e);
        }

        private void objects_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (!(sender is DataGrid)) return;
            (sender as DataGrid).UpdateSelectedRows_CellEditEnding(e);
        }

        private void DataGridCell_KeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is DataGridCell)) return;
            (sender as DataGridCell).UpdateSelectedRows_KeyDown(e);
        }

        private void showHideAllColumns()
        {
            var _currentColumns = objects.Columns.ToList();
            // When ColumnNames is null or empty, the visible set is empty and every column is
            // hidden. Otherwise, only columns whose header GetIsVisible accepts are left
            // untouched; they are not set to Visible.
            var _configColumns = DataModel.ColumnNames == null || DataModel.ColumnNames.Count == 0
                ? new List<DataGridColumn>()
                : _currentColumns.Where(p => DataModel.GetIsVisible(p.Header.ToString())).ToList();
            // Except compares the columns by reference, leaving exactly the columns to hide.
            _currentColumns.Except(_configColumns)
                .ToList()
                .ForEach(_column => _column.Visibility = Visibility.Hidden);
        }
        private void tglBtn_HideShowHangersColumn_Click(object sender, RoutedEventArgs e)
        {
            // The target column is found from the text of the first TextBlock inside the toggle
            // button, so that text must equal a column header exactly.
            var tglBtn = sender as System.Windows.Controls.Primitives.ToggleButton;
            var txtblk = tglBtn?.GetChildOfType<System.Windows.Controls.TextBlock>();
            var header = txtblk?.Text;
            showHideColumns(tglBtn.IsChecked.Value, header, objects);
        }
        private void showHideColumns(bool isChecked, string header, DataGrid dataGrid)
        {
            // Only the first column whose header text matches is changed; if none matches, no
            // column is touched.
            var column = dataGrid.Columns.FirstOrDefault(x => x.Header.ToString() == header);
            if (column == null) return;
            column.Visibility = isChecked ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
