using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace CydeVio.UserControls.MultiEditDataGridColumns
{
    /// <summary>
    /// Represent a column that shows the row value as text and edits it in a text box. Keys
    /// released in the editing text box are passed on through KeyUp, so a view can copy the typed
    /// text to the other selected rows.
    /// </summary>
    public class MultiEditTextBoxColumn : DataGridTemplateColumn, IDataGridColumnBindable, IDataGridColumnRefreshable
    {
        /// <summary>
        /// Name of the button that reverts the edits of a cell; a click on it is left to the
        /// button instead of starting a cell edit.
        /// </summary>
        public const string CancelEditsButtonName = "CancelEditsButton";

        /// <summary>
        /// Raised for each key released in the editing text box; the sender is that text box.
        /// </summary>
        public event KeyEventHandler KeyUp;

        public bool IsApplyOutside { get; set; } = true;

        #region IDataGridColumnBindable
        BindingBase _columnBinding;
        public virtual BindingBase ColumnBinding
        {
            get => _columnBinding;
            // Each change rebuilds the cell template and the sort member path.
            set { var oldVal = _columnBinding; _columnBinding = value; OnSelectedValueBindingChanged(oldVal, _columnBinding); }
        }
        #endregion

        /// <summary>
        /// Same binding as ColumnBinding, under the name the grid columns of WPF use.
        /// </summary>
        public BindingBase Binding
        {
            get => ColumnBinding;
            set => ColumnBinding = value;
        }

        public virtual void OnSelectedValueBindingChanged(BindingBase oldValue, BindingBase newValue)
        {
            CellTemplate = BuildCellTypeTemplate();
            SortMemberPath = (ColumnBinding as Binding)?.Path?.Path;
        }

        protected virtual DataTemplate BuildCellTypeTemplate()
        {
            if (ColumnBinding == null) return null;

            FrameworkElementFactory textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
            textBlockFactory.SetBinding(TextBlock.TextProperty, ColumnBinding);
            textBlockFactory.SetValue(TextBlock.PaddingProperty, new Thickness(5, 2, 5, 2));
            textBlockFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

            return new DataTemplate() { VisualTree = textBlockFactory };
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            if (!(cell.Column is MultiEditTextBoxColumn column)) return null;

            return column.buildEditingTextBox(cell, dataItem);
        }

        internal TextBox buildEditingTextBox(DataGridCell cell, object dataItem)
        {
            var textBox = new TextBox
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = IsReadOnly
            };

            if (ColumnBinding != null)
            {
                BindingOperations.SetBinding(textBox, TextBox.TextProperty, ColumnBinding);
            }

            textBox.KeyUp += (sender, e) => KeyUp?.Invoke(sender, e);

            return textBox;
        }

        #region IDataGridColumnRefreshable
        public void RefreshColumn()
        {
            CellTemplate = BuildCellTypeTemplate();
        }
        #endregion
    }
}
