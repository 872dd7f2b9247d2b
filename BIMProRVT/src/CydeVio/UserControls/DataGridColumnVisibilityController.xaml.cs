/*
 * Lets a user show or hide columns of a bound DataGrid by clicking toggle buttons, and supplies a
 * multi-value converter that decides per column whether a toggle is enabled. The click handler
 * finds the column through the clicked button's DataContext and flips its Visibility directly, so
 * the grid updates without any other state kept here. The converter pairs a column with a
 * predicate of the same type as ColumnToggleEnabledFunction and falls back to enabled whenever
 * that pair is incomplete.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace CydeVio.UserControls
{
    /// <summary>
    /// Interaction logic for DataGridColumnVisibilityController.xaml
    /// </summary>
    public partial class DataGridColumnVisibilityController : UserControl
    {
        public static readonly DependencyProperty DataGridProperty =
            DependencyProperty.Register("DataGrid", typeof(DataGrid),
            typeof(DataGridColumnVisibilityController), new PropertyMetadata(null, DataGridPropertyChangedCallback));

        public static readonly DependencyProperty ExpandDirectionProperty =
            DependencyProperty.Register("ExpandDirection", typeof(ExpandDirection),
                typeof(DataGridColumnVisibilityController), new PropertyMetadata(ExpandDirection.Left, ExpandDirectionPropertyChangedCallback));

        public static readonly DependencyProperty ColumnToggleEnabledFunctionProperty =
            DependencyProperty.Register("ColumnToggleEnabledFunction", typeof(Func<DataGridColumn, bool>), typeof(DataGridColumnVisibilityController),
                new PropertyMetadata(null, ColumnToggleEnabledFunctionPropertyChangedCallback));

        public DataGrid DataGrid
        {
            get { return (DataGrid)GetValue(DataGridProperty); }
            set { SetValue(DataGridProperty, value); }
        }

        private static void DataGridPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
        }

        public ExpandDirection ExpandDirection
        {
            get { return (ExpandDirection)GetValue(ExpandDirectionProperty); }
            set { SetValue(ExpandDirectionProperty, value); }
        }

        private static void ExpandDirectionPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
        }

        public Func<DataGridColumn, bool> ColumnToggleEnabledFunction
        {
            get { return (Func<DataGridColumn, bool>)GetValue(ColumnToggleEnabledFunctionProperty); }
            set { SetValue(ColumnToggleEnabledFunctionProperty, value); }
        }

        private static void ColumnToggleEnabledFunctionPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
        }

        public DataGridColumnVisibilityController()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both checks return quietly, so a click from a different control type or from a button
        /// whose DataContext is not a DataGridColumn changes nothing.
        /// </summary>
        private void tglBtn_HideShowColumn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not ToggleButton checkBox)
            {
                return;
            }

            if (checkBox.DataContext is not DataGridColumn column)
            {
                return;
            }

            // Any state other than Visible counts as hidden, so Collapsed becomes Visible and
            // Hidden also becomes Visible, while Visible becomes Collapsed.
            column.Visibility = column.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }
    }

    /// <summary>
    /// Expects two bound values, the column first and the predicate second. For example, with a
    /// predicate returning false for a frozen column, that column's toggle gets false.
    /// </summary>
    public class ColumnToggleEnabledConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 2)
            {
                if (values[0] is DataGridColumn column)
                {
                    if (values[1] is Func<DataGridColumn, bool> func)
                    {
                        return func(column);
                    }
                }
            }
            // Reached when the count is not two, the first value is not a column, or the second is
            // not a predicate (such as a null function), so toggles default to enabled.
            return true;
        }

        /// <summary>
        /// One-way only, because a computed enabled flag cannot be mapped back to a column and a
        /// predicate.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
