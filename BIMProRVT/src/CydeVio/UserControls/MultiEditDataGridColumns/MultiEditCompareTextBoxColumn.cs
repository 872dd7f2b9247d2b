/*
 * Places a read-only source value beside the value being edited in one grid cell. The editing path
 * builds a live Grid each time a cell enters edit mode, while the display path builds a
 * DataTemplate through FrameworkElementFactory. Both paths use the same star, auto, star layout
 * and the same style helpers. The left side is bound to SourceColumnBinding and the right side to
 * the inherited ColumnBinding. The brush converter and the two highlight brushes are static, built
 * once and shared by every column instance.
 */
using BradeLia.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace CydeVio.UserControls.MultiEditDataGridColumns
{
    /// <summary>
    /// Grid column that shows the source value on the left, a divider, and the editable value on
    /// the right, colouring the right side red when the row's validity flag is false.
    /// </summary>
    public class MultiEditCompareTextBoxColumn : MultiEditTextBoxColumn
    {
        #region Ctor and Attached Property

        /// <summary>
        /// A single converter turns the hex colour strings for the grey fills and the divider into
        /// brushes.
        /// </summary>
        private static readonly BrushConverter _brushConverter = new BrushConverter();
        /// <summary>
        /// These are set only in the static constructor and reused by every style that
        /// getSourceBlockStyle returns.
        /// </summary>
        private static readonly SolidColorBrush _highlightBrush;
        private static readonly SolidColorBrush _inactiveHighlightBrush;
        private BindingBase _sourceColumnBinding;
        /// <summary>
        /// Its value drives the left-hand text in both the editing element and the display
        /// template.
        /// </summary>
        public BindingBase SourceColumnBinding
        {
            get => _sourceColumnBinding;
            set
            {
                var old = _sourceColumnBinding;
                _sourceColumnBinding = value;
                // The old and new bindings are both handed on, so the change can be handled after
                // the field is updated.
                OnSelectedValueBindingChanged(old, _sourceColumnBinding);
            }
        }
        /// <summary>
        /// This is a property path on the row item, joined after "DataContext." in the compare
        /// style's trigger binding.
        /// </summary>
        public string IsValidProperty { get; set; }

        /// <summary>
        /// Brushes are cloned so their opacity can be changed; the system brushes themselves are
        /// frozen and shared.
        /// </summary>
        static MultiEditCompareTextBoxColumn()
        {
            _highlightBrush = SystemColors.MenuHighlightBrush.CloneCurrentValue();
            _highlightBrush.Opacity = 0.5;

            _inactiveHighlightBrush = SystemColors.InactiveSelectionHighlightBrush.CloneCurrentValue();
            _inactiveHighlightBrush.Opacity = 0.5;
        }

        public MultiEditCompareTextBoxColumn()
        {
        }
        #endregion

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            // Returns no element when the cell does not belong to a compare column, so the editing
            // text box is built from that column's settings.
            if (!(cell.Column as MultiEditCompareTextBoxColumn is MultiEditCompareTextBoxColumn meColumn))
                return null;

            // Star, auto, star: source and edited value split the width evenly around the
            // one-pixel divider.
            var compareGrid = new Grid()
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                }
            };

            // The panel carries the background style and the text block inside it carries the
            // text, so the grey or highlight fill covers the whole left area.
            var sourceValueStackPanel = new StackPanel()
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(1),
                Style = getSourceBlockStyle()
            };
            // The Grid column index matches the ColumnDefinitions above: 0 for the source, 1 for
            // the divider and 2 for the editor.
            Grid.SetColumn(sourceValueStackPanel, 0);

            // Long source values are cut with an ellipsis instead of widening the column.
            var sourceTextBlock = new TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            // The source side stays read-only while editing; only the right-hand text box takes
            // input.
            BindingOperations.SetBinding(sourceTextBlock, TextBlock.TextProperty, SourceColumnBinding);

            sourceValueStackPanel.Children.Add(sourceTextBlock);


            // The border draws only its left edge, and with a width of 1 it shows as a thin
            // vertical line in the auto-sized middle column.
            var lineBorder = new System.Windows.Controls.Border()
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(1),
                BorderBrush = (Brush)_brushConverter.ConvertFrom("#EBEBEB"),
                BorderThickness = new Thickness(1, 0, 0, 0),
                Width = 1
            };
            Grid.SetColumn(lineBorder, 1);


            // The text box comes from the column the cell belongs to and is then stretched to fill
            // the right-hand column.
            var editingTb = meColumn.buildEditingTextBox(cell, dataItem);
            editingTb.HorizontalAlignment = HorizontalAlignment.Stretch;
            editingTb.Margin = new Thickness(1);
            Grid.SetColumn(editingTb, 2);


            // The Grid.SetColumn calls above fix each child's column, so the order they are added
            // in does not change the layout.
            compareGrid.Children.Add(sourceValueStackPanel);
            compareGrid.Children.Add(lineBorder);
            compareGrid.Children.Add(editingTb);

            return compareGrid;
        }

        /// <summary>
        /// Without both bindings there is nothing to compare, so no template is built.
        /// </summary>
        protected override DataTemplate BuildCellTypeTemplate()
        {
            // If either binding is null the method returns before any factory is created.
            if (SourceColumnBinding == null || ColumnBinding == null)
                return null;

            #region VisualTree
            // FrameworkElementFactory describes the tree rather than building it, so each cell
            // that uses the template gets its own Grid, panels and bindings.
            FrameworkElementFactory gridFactory = new FrameworkElementFactory(typeof(Grid));

            // Column definitions are added as child factories of the Grid factory, which gives the
            // same star, auto, star split as the editing element.
            var col1Factory = new FrameworkElementFactory(typeof(ColumnDefinition));
            col1Factory.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            var col2Factory = new FrameworkElementFactory(typeof(ColumnDefinition));
            col2Factory.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Auto));
            var col3Factory = new FrameworkElementFactory(typeof(ColumnDefinition));
            col3Factory.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            gridFactory.AppendChild(col1Factory);
            gridFactory.AppendChild(col2Factory);
            gridFactory.AppendChild(col3Factory);


            #region source value
            // These settings repeat the editing element's left panel, so the source side looks the
            // same in both modes.
            var sourceValueStackPanelFactory = new FrameworkElementFactory(typeof(StackPanel));
            sourceValueStackPanelFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            sourceValueStackPanelFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            sourceValueStackPanelFactory.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            sourceValueStackPanelFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(1));
            // Each call to getSourceBlockStyle creates a new Style object, and this one is used by
            // every cell made from this template.
            sourceValueStackPanelFactory.SetValue(FrameworkElement.StyleProperty, getSourceBlockStyle());
            sourceValueStackPanelFactory.SetValue(Grid.ColumnProperty, 0);

            var sourceValueTbFactory = new FrameworkElementFactory(typeof(TextBlock));
            sourceValueTbFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            sourceValueTbFactory.SetBinding(TextBlock.TextProperty, SourceColumnBinding);
            sourceValueTbFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            sourceValueStackPanelFactory.AppendChild(sourceValueTbFactory);
            #endregion

            #region divider
            // This factory mirrors the editing divider, apart from its extra bottom edge.
            var lineBorderTemplate = new FrameworkElementFactory(typeof(System.Windows.Controls.Border));
            lineBorderTemplate.SetValue(FrameworkElement.MarginProperty, new Thickness(1));
            lineBorderTemplate.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            lineBorderTemplate.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            lineBorderTemplate.SetValue(System.Windows.Controls.Border.BorderBrushProperty, (Brush)_brushConverter.ConvertFrom("#EBEBEB"));
            // The read-only divider also draws a bottom edge, unlike the editing divider which
            // only has a left edge.
            lineBorderTemplate.SetValue(System.Windows.Controls.Border.BorderThicknessProperty, new Thickness(1, 0, 0, 1));
            // The literal is written as 1.0 because the factory checks each value against the
            // property's type, and Width is a double.
            lineBorderTemplate.SetValue(FrameworkElement.WidthProperty, 1.0);
            lineBorderTemplate.SetValue(Grid.ColumnProperty, 1);
            #endregion

            #region compareValue
            //Used to change the areas Background color
            var compareValueStackPanelFactory = new FrameworkElementFactory(typeof(StackPanel));
            compareValueStackPanelFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            compareValueStackPanelFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            compareValueStackPanelFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(1));
            compareValueStackPanelFactory.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            // The background changes are made on this panel and not on the text block, so the red
            // fill spans the whole right half of the cell.
            compareValueStackPanelFactory.SetValue(FrameworkElement.StyleProperty, getCompareBlockStyle());
            compareValueStackPanelFactory.SetValue(Grid.ColumnProperty, 2);

            //does not change the background color
            var compareValueTbFactory = new FrameworkElementFactory(typeof(TextBlock));
            compareValueTbFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            // This binds to the inherited ColumnBinding, the same value the editing text box
            // edits.
            compareValueTbFactory.SetBinding(TextBlock.TextProperty, ColumnBinding);
            compareValueTbFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            compareValueStackPanelFactory.AppendChild(compareValueTbFactory);
            #endregion

            // The order here only affects which child is drawn on top; placement comes from the
            // Grid.Column values set earlier.
            gridFactory.AppendChild(sourceValueStackPanelFactory);
            gridFactory.AppendChild(lineBorderTemplate);
            gridFactory.AppendChild(compareValueStackPanelFactory);
            #endregion
            // The returned template holds only the factory tree, and the DataGrid builds a copy of
            // it for each cell.
            return new DataTemplate() { VisualTree = gridFactory };
        }
        
        

        /// <summary>
        /// Background for the source block: grey normally, half-opacity highlight when the cell is
        /// selected, and the inactive highlight when selected while the grid has no keyboard focus.
        /// </summary>
        private Style getSourceBlockStyle()
        {
            return new Style(typeof(StackPanel))
            {
                Setters =
                {
                    new Setter(StackPanel.BackgroundProperty, (Brush)_brushConverter.ConvertFrom("#EEEEEE")),
                },
                Triggers =
                {
                    new DataTrigger()
                    {
                        // With AncestorType set and no Mode given, the binding searches up the
                        // visual tree for the nearest DataGridCell.
                        Binding = new Binding("IsSelected") { RelativeSource = new RelativeSource() { AncestorType = typeof(DataGridCell) } },
                        Value = true,
                        Setters =
                        {
                            new Setter(StackPanel.BackgroundProperty, _highlightBrush)
                        }
                    },
                    new MultiDataTrigger()
                    {
                        Conditions =
                        {

                            new Condition()
                            {
                                // This trigger comes after the plain IsSelected trigger, so when
                                // both match, the later one wins. A cell that is selected while
                                // the grid has no keyboard focus therefore gets the inactive
                                // brush.
                                Binding = new Binding("IsSelected") { RelativeSource = new RelativeSource() { AncestorType = typeof(DataGridCell) } },
                                Value = true
                            },
                            new Condition()
                            {
                                Binding = new Binding("IsKeyboardFocusWithin") { RelativeSource = new RelativeSource() { AncestorType = typeof(DataGrid) } },
                                Value = false
                            }
                        },
                        Setters =
                        {
                            new Setter(StackPanel.BackgroundProperty, _inactiveHighlightBrush)
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Background for the edited block, transparent unless the row reports itself invalid.
        /// </summary>
        private Style getCompareBlockStyle()
        {
            // A new Style is built for each template, and its default transparent fill lets the
            // row background show through when the row is valid.
            var style = new Style(typeof(StackPanel))
            {
                Setters =
                {
                    new Setter(StackPanel.BackgroundProperty, new SolidColorBrush(Colors.Transparent)),
                },
                Triggers =
                {
                    //Colours Failed cells
                    new DataTrigger()
                    {
                        // IsValidProperty names a bool on the row item; if it is unset or the path
                        // is wrong the binding never yields false and nothing turns red.
                        Binding = new Binding("DataContext." + IsValidProperty) { RelativeSource = new RelativeSource() { AncestorType = typeof(DataGridCell) } },
                        Value = false,
                        Setters =
                        {
                            //If data is invalid draws red
                            new Setter(TextBlock.BackgroundProperty, new SolidColorBrush(Colors.White)),
                            new Setter(StackPanel.BackgroundProperty, new SolidColorBrush(Colors.Red)),
                        }
                    },
                }
            };
            // The trigger is compared with false, so a null or true value from the binding leaves
            // the transparent default in place.
            return style;
        }
    }
}
