/*
 * Defines a DataGrid template column that shows each cell's bound value as text with a drop-down
 * glyph and, in edit mode, replaces it with a ComboBox filled from ItemsSource. The cell template
 * is rebuilt from ColumnBinding, DisplayMemberPath and ItemsSource whenever any of them changes,
 * and also when an item in ItemsSource raises PropertyChanged. While a cell is edited, the value
 * seen when the drop-down opens is kept in PreviousValue and compared with the choice when it
 * closes. A changed value is passed with the column binding to the owning grid's
 * UpdateSelectedRows, and then DropDownClosed is raised. Dispose detaches the item handlers and
 * the ItemsSource change hook.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace CydeVio.UserControls.MultiEditDataGridColumns
{
    /// <summary>
    /// Represent a column that allows the users to edit the row values
    /// in a stylized combobox selector. This will show in place of the
    /// original value.
    /// </summary>
    public class MultiEditComboBoxColumn : DataGridTemplateColumn, IDataGridColumnBindable, IDataGridColumnRefreshable, IDisposable
    {
        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(MultiEditComboBoxColumn), new PropertyMetadata(OnDisplayMemberPathPropertyChanged));
        public static readonly DependencyProperty SelectedValuePathProperty = DependencyProperty.Register("SelectedValuePath", typeof(string), typeof(MultiEditComboBoxColumn), new PropertyMetadata(OnSelectedValuePathPropertyChanged));
        /// <summary>
        /// Raised after the editing ComboBox closes, whether or not a value was pushed to the rows.
        /// It is not raised when both the previous value and the chosen value are null.
        /// </summary>
        public event EventHandler<EventArgs> DropDownClosed;
        /// <summary>
        /// Registered without a change callback. The constructor watches this property through a
        /// DependencyPropertyDescriptor instead.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(MultiEditComboBoxColumn));

        #region IDataGridColumnBindable
        BindingBase _columnBinding;
        /// <summary>
        /// Binding from the row item to the edited property. Setting it rebuilds the cell template
        /// and the sort path. Only a Binding produces a template; any other BindingBase yields a
        /// null template.
        /// </summary>
        public virtual BindingBase ColumnBinding
        {
            get => _columnBinding;
            set { var oldVal = _columnBinding; _columnBinding = value; OnSelectedValueBindingChanged(oldVal, _columnBinding); }
        }
        #endregion

        #region ItemsSource

        BindingBase _itemsSourceBinding;
        public virtual BindingBase ItemsSourceBinding
        {
            get => _itemsSourceBinding;
            // Setting this runs the same rebuild as ColumnBinding. The template itself reads
            // ItemsSource, not this binding.
            set { var oldVal = _itemsSourceBinding; _itemsSourceBinding = value; OnSelectedValueBindingChanged(oldVal, _itemsSourceBinding); }
        }

        public virtual Style ComboBoxStyle { get; set; }
        /// <summary>
        /// Shared by all rows of the column. It is set when a drop-down opens and read when that
        /// drop-down closes.
        /// </summary>
        internal object PreviousValue { get; set; }

        /// <summary>
        /// Called by both binding setters. Neither argument is read; the template and sort path are
        /// rebuilt from the column's current state.
        /// </summary>
        public virtual void OnSelectedValueBindingChanged(BindingBase oldValue, BindingBase newValue)
        {
            CellTemplate = BuildCellTypeTemplate();
            setSortMemeberPath();
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set => SetValue(DisplayMemberPathProperty, value);
        }


        public string SelectedValuePath
        {
            get => (string)GetValue(SelectedValuePathProperty);
            set => SetValue(SelectedValuePathProperty, value);
        }

        /// <summary>
        /// Runs through the descriptor hook installed in the constructor. It adds the column's
        /// cached handler to each item and stops at the first item that does not implement
        /// INotifyPropertyChanged, so for a list whose first item is a plain string no item is
        /// subscribed. It then rebuilds the template so the displayed text uses the new items.
        /// </summary>
        private static void OnItemsSourcePropertyChanged(object sender, EventArgs e)
        {
            if (!(sender is MultiEditComboBoxColumn column)) return;

            foreach (var item in column.ItemsSource ?? Enumerable.Empty<object>())
            {
                if (!(item is INotifyPropertyChanged notify))
                    break;

                notify.PropertyChanged += GetPropertyChangedEventHandler(column);
            }
            column.CellTemplate = column.BuildCellTypeTemplate();
        }

        /// <summary>
        /// Cached per column so the same delegate instance is added and later removed. A fresh
        /// lambda would not match the subscribed one when unsubscribing.
        /// </summary>
        private PropertyChangedEventHandler _itemPropertyChangedHandler;

        /// <summary>
        /// Creates the handler on the first call and returns that same instance on every later
        /// call.
        /// </summary>
        private static PropertyChangedEventHandler GetPropertyChangedEventHandler(MultiEditComboBoxColumn column)
        {
            return column._itemPropertyChangedHandler ?? (column._itemPropertyChangedHandler = (sender2, e2) =>
            {
                ItemPropertyChanged(sender2, e2, column);
            });
        }

        /// <summary>
        /// Binds the column into the static collection-change handler. Each call creates a new
        /// delegate.
        /// </summary>
        private static System.Collections.Specialized.NotifyCollectionChangedEventHandler GetCollectionChangedEventHandler(MultiEditComboBoxColumn column)
        {
            return (sender2, e2) =>
            {
                CollectionChangedCollection_CollectionChanged(sender2, e2, column);
            };
        }

        /// <summary>
        /// Only items in NewItems and OldItems that implement INotifyPropertyChanged are
        /// subscribed or unsubscribed; items of another type are skipped.
        /// </summary>
        private static void CollectionChangedCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e, MultiEditComboBoxColumn mecbc)
        {
            if (e.NewItems != null)
            {
                foreach (INotifyPropertyChanged item in e.NewItems.OfType<INotifyPropertyChanged>())
                {
                    item.PropertyChanged += GetPropertyChangedEventHandler(mecbc);
                }
            }

            if (e.OldItems != null)
            {
                foreach (INotifyPropertyChanged item in e.OldItems.OfType<INotifyPropertyChanged>())
                {
                    item.PropertyChanged -= GetPropertyChangedEventHandler(mecbc);
                }
            }
            // Rebuilt after adds and removes so the display converter works against the updated
            // list.
            mecbc.CellTemplate = mecbc.BuildCellTypeTemplate();
        }

        /// <summary>
        /// Any property change on any subscribed item rebuilds the whole cell template, whichever
        /// property changed.
        /// </summary>
        private static void ItemPropertyChanged(object sender, PropertyChangedEventArgs e, MultiEditComboBoxColumn mecbc)
        {
            mecbc.CellTemplate = mecbc.BuildCellTypeTemplate();
        }

        /// <summary>
        /// The display path affects both which text converter is used and the sort path, so both
        /// are rebuilt.
        /// </summary>
        private static void OnDisplayMemberPathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is MultiEditComboBoxColumn mecbc)) return;

            mecbc.CellTemplate = mecbc.BuildCellTypeTemplate();
            mecbc.setSortMemeberPath();
        }

        /// <summary>
        /// A selected value path clears SortMemberPath and a blank one restores it, so both the
        /// template and the sort path are rebuilt.
        /// </summary>
        private static void OnSelectedValuePathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is MultiEditComboBoxColumn mecbc)) return;

            mecbc.CellTemplate = mecbc.BuildCellTypeTemplate();
            mecbc.setSortMemeberPath();
        }

        #endregion

        /// <summary>
        /// Hooks ItemsSource changes through DependencyPropertyDescriptor.AddValueChanged. Dispose
        /// removes the same hook.
        /// </summary>
        public MultiEditComboBoxColumn()
        {
            DependencyPropertyDescriptor dp = DependencyPropertyDescriptor.FromProperty(ItemsSourceProperty, typeof(MultiEditComboBoxColumn));
            if (dp != null)
            {
                dp.AddValueChanged(this, OnItemsSourcePropertyChanged);
            }
        }

        /// <summary>
        /// Returns null unless ColumnBinding is a Binding. The Grid has two columns: column 0 keeps
        /// the default star width and holds the value text, and column 1 is Auto-sized and holds
        /// the glyph. Long text is therefore trimmed with an ellipsis instead of pushing the glyph
        /// out.
        /// </summary>
        protected virtual DataTemplate BuildCellTypeTemplate()
        {
            if (!(ColumnBinding is Binding columnBinding)) return null;

            FrameworkElementFactory wrapPanelFactory = new FrameworkElementFactory(typeof(Grid));
            FrameworkElementFactory column0Definition = new FrameworkElementFactory(typeof(ColumnDefinition));
            FrameworkElementFactory column1Definition = new FrameworkElementFactory(typeof(ColumnDefinition));
            column1Definition.SetValue(ColumnDefinition.WidthProperty, GridLength.Auto);
            wrapPanelFactory.AppendChild(column0Definition);
            wrapPanelFactory.AppendChild(column1Definition);


            FrameworkElementFactory textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));

            // Only the path is copied from the column binding; its mode, converter and source are
            // not carried over. With no source set, the text binds to the row item that is the
            // cell's data context.
            var textBlockBinding = new Binding(columnBinding.Path.Path);

            // When a display path and items are both present, the converter is given the column
            // itself so it can read them. Otherwise the value goes through the enum description
            // converter.
            if (!string.IsNullOrEmpty(DisplayMemberPath) && ItemsSource != null)
            {
                textBlockBinding.Converter = new SelectedValuePathToDisplayValueConverter(this);
            }
            else
            {
                textBlockBinding.Converter = new BradeLia.UI.Extensions.EnumToDescriptionConverter();
            }
            textBlockFactory.SetBinding(TextBlock.TextProperty, textBlockBinding);

            textBlockFactory.SetValue(TextBlock.PaddingProperty, new Thickness(5, 2, 5, 2));
            textBlockFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

            // The glyph is a fixed character from the Segoe MDL2 Assets font, placed in the
            // Auto-width column.
            FrameworkElementFactory glyphFactory = new FrameworkElementFactory(typeof(TextBlock));
            glyphFactory.SetValue(TextBlock.FontFamilyProperty, new FontFamily("Segoe MDL2 Assets"));
            glyphFactory.SetValue(TextBlock.TextProperty, "\xE70D");
            glyphFactory.SetValue(TextBlock.FontSizeProperty, 8.0);
            glyphFactory.SetValue(TextBlock.MarginProperty, new Thickness(4));
            glyphFactory.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            glyphFactory.SetValue(Grid.ColumnProperty, 1);

            wrapPanelFactory.AppendChild(textBlockFactory);
            wrapPanelFactory.AppendChild(glyphFactory);

            return new DataTemplate()
            {
                VisualTree = wrapPanelFactory
            };
        }

        /// <summary>
        /// Builds the editor from the cell's column rather than from this instance. A cell whose
        /// column is of another type gets no editor.
        /// </summary>
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            if (!(cell.Column is MultiEditComboBoxColumn column)) return null;


            return column.buildEditingCombobox(dataItem);
        }

        /// <summary>
        /// The ComboBox opens its drop-down as soon as it is created, so entering edit mode shows
        /// the list at once. The display and value paths are copied only when they are not blank.
        /// </summary>
        private ComboBox buildEditingCombobox(object dataItem)
        {
            ComboBox cb = new ComboBox
            {
                ItemsSource = ItemsSource,
                IsDropDownOpen = true,
            };

            if (ComboBoxStyle != null) cb.Style = this.ComboBoxStyle;

            if (!string.IsNullOrWhiteSpace(this.DisplayMemberPath))
            {
                cb.DisplayMemberPath = this.DisplayMemberPath;
            }

            if (!string.IsNullOrWhiteSpace(this.SelectedValuePath))
            {
                cb.SelectedValuePath = this.SelectedValuePath;
            }

            if (ColumnBinding != null)
            {
                var propertyInfo = this.GetColumnBindingProperty(dataItem);
                if (propertyInfo is object)
                {
                    // For a TwoWay binding to a property with no public setter, the ComboBox is
                    // returned unbound and without drop-down handlers. No value tracking or row
                    // update happens for it.
                    if ((ColumnBinding as Binding).Mode == BindingMode.TwoWay
                        && propertyInfo?.GetSetMethod() == null)
                        return cb;
                }
                // SelectedValue is bound with the column's own binding object, so the ComboBox
                // shows the row's current value and writes the choice back to it.
                BindingOperations.SetBinding(cb, Selector.SelectedValueProperty, ColumnBinding);
            }

            // The row item is captured so the open and close handlers know which row is being
            // edited.
            cb.DropDownOpened += (sender, e) =>
            {
                Cb_DropDownOpened(sender, e, dataItem);
            };

            cb.DropDownClosed += (sender, e) =>
            {
                Cb_DropDownClosed(sender, e, dataItem);
            };

            return cb;
        }

        /// <summary>
        /// Cleared first so a value left from an earlier row is never compared. It stays null when
        /// no bound property is found for the row.
        /// </summary>
        private void Cb_DropDownOpened(object sender, EventArgs e, object dataItem)
        {
            PreviousValue = null;
            if (this.GetColumnBindingProperty(dataItem) == null)
                return;

            PreviousValue = this.GetColumnBindingPropertyValue(dataItem);
        }

        private void Cb_DropDownClosed(object sender, EventArgs e, object dataItem)
        {
            var cb = sender as ComboBox;

            // SelectedValue falls back to SelectedItem, which covers a ComboBox used without a
            // SelectedValuePath.
            var cbValue = cb.SelectedValue ?? cb.SelectedItem;
            if (PreviousValue is null && cbValue is null)
                return;

            // Example: previous "A" and chosen "B" updates the rows, while chosen "A" does not.
            // Previous "A" with nothing chosen sends null. The comparison uses the chosen value's
            // Equals.
            if (cbValue is null || !(cbValue.Equals(PreviousValue)))
            {
                this.DataGridOwner.UpdateSelectedRows(this.ColumnBinding, cbValue);
            }

            DropDownClosed?.Invoke(sender, e);
        }

        /// <summary>
        /// Without a SelectedValuePath, sorting follows the bound path, extended by
        /// DisplayMemberPath when that is set: binding "Level" with display path "Name" gives
        /// "Level.Name". With a SelectedValuePath, SortMemberPath is cleared. A missing or empty
        /// binding path leaves SortMemberPath as it was.
        /// </summary>
        private void setSortMemeberPath()
        {
            var columnBindingPath = (ColumnBinding as Binding)?.Path?.Path;
            if (string.IsNullOrEmpty(columnBindingPath))
                return;

            if (string.IsNullOrEmpty(SelectedValuePath))
            {
                SortMemberPath = string.IsNullOrEmpty(DisplayMemberPath) ?
                columnBindingPath
                : columnBindingPath + "." + DisplayMemberPath;
            }
            else
            {
                SortMemberPath = null;
            }
        }

        #region IDataGridColumnRefreshable
        /// <summary>
        /// Lets callers of the refresh interface rebuild the cell template on demand.
        /// </summary>
        public void RefreshColumn()
        {
            CellTemplate = BuildCellTypeTemplate();
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Removes the item handlers using the cached delegate, stopping at the same first
        /// non-notifying item as subscription does. It then removes the ItemsSource hook before
        /// resetting ItemsSource, so the reset does not resubscribe through
        /// OnItemsSourcePropertyChanged. Setting ColumnBinding to null rebuilds the template as
        /// null and leaves the sort path unchanged.
        /// </summary>
        public void Dispose()
        {
            foreach (var item in ItemsSource ?? Enumerable.Empty<object>())
            {
                if (!(item is INotifyPropertyChanged notify))
                    break;
                notify.PropertyChanged -= GetPropertyChangedEventHandler(this);
            }
            DependencyPropertyDescriptor dp = DependencyPropertyDescriptor.FromProperty(ItemsSourceProperty, typeof(MultiEditComboBoxColumn));
            if (dp != null)
            {
                dp.RemoveValueChanged(this, OnItemsSourcePropertyChanged);
            }

            this.ItemsSource = Enumerable.Empty<object>();
            this.ColumnBinding = null;
        }
        #endregion
    }
}
