/*
 * Draws a DataGrid cell that puts a value from SourceColumnBinding on the left and the column's
 * own bound value on the right, split by a thin divider, with an arrow glyph after the right
 * value. BuildCellTypeTemplate assembles that layout from FrameworkElementFactory pieces and
 * returns it as a DataTemplate. Two style helpers supply the backgrounds: the left panel follows
 * cell selection and grid focus, and the right part turns red when the row's property named by
 * IsValidProperty is false. The static brushes are built once and shared by every instance.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace CydeVio.UserControls.MultiEditDataGridColumns {
    public class MultiEditCompareComboBoxColumn : MultiEditComboBoxColumn {
        private static readonly BrushConverter _brushConverter;
        private static readonly SolidColorBrush _highlightBrush;
        private static readonly SolidColorBrush _inactiveHighlightBrush;
        
        /// <summary>
        /// System brushes are frozen, so each is cloned with CloneCurrentValue into a modifiable
        /// copy before its Opacity is set to half.
        /// </summary>
        static MultiEditCompareComboBoxColumn() {
            _brushConverter = new BrushConverter();

            _highlightBrush = SystemColors.MenuHighlightBrush.CloneCurrentValue();
            _highlightBrush.Opacity = 0.5;

            _inactiveHighlightBrush = SystemColors.InactiveSelectionHighlightBrush.CloneCurrentValue();
            _inactiveHighlightBrush.Opacity = 0.5;
        }

        public MultiEditCompareComboBoxColumn() { }


        private BindingBase _sourceColumnBinding;
        /// <summary>
        /// The setter passes the previous and new bindings to the inherited
        /// OnSelectedValueBindingChanged, in that order.
        /// </summary>
        public BindingBase SourceColumnBinding {
            get { return _sourceColumnBinding; }
            set {
                var oldValue = _sourceColumnBinding;
                _sourceColumnBinding = value;
                OnSelectedValueBindingChanged(oldValue, _sourceColumnBinding);
            }
        }

        /// <summary>
        /// Holds a property name on the row object. getCompareBlockStyle appends it to
        /// "DataContext." to build its trigger binding path, so it must be set before the template
        /// is built.
        /// </summary>
        public string IsValidProperty { get; set; }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem) {
            return null;
        }

        /// <summary>
        /// Returns null unless SourceColumnBinding is set and ColumnBinding is a Binding, because
        /// the right-hand text needs the concrete Binding's Path. The outer grid has star, auto and
        /// star columns. The auto column holds only the 1-pixel divider and its 1-pixel margins. In
        /// a 201-pixel cell it takes 3 pixels, and the two sides get 99 each.
        /// </summary>
        protected override DataTemplate BuildCellTypeTemplate() {
            if(SourceColumnBinding == null || ColumnBinding == null) { return null; }

            var binding = ColumnBinding as System.Windows.Data.Binding;
            if(binding == null) { return null; }


            var gridTemplate = new FrameworkElementFactory(typeof(Grid));

            var col1 = new FrameworkElementFactory(typeof(ColumnDefinition));
            col1.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));

            var col2 = new FrameworkElementFactory(typeof(ColumnDefinition));
            col2.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Auto));

            var col3 = new FrameworkElementFactory(typeof(ColumnDefinition));
            col3.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));

            gridTemplate.AppendChild(col1);
            gridTemplate.AppendChild(col2);
            gridTemplate.AppendChild(col3);

            var sourcePanel = new FrameworkElementFactory(typeof(StackPanel));
            sourcePanel.SetValue(StackPanel.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            sourcePanel.SetValue(StackPanel.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            sourcePanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            sourcePanel.SetValue(StackPanel.MarginProperty, new Thickness(1));
            // The style comes from getSourceBlockStyle, which supplies the grey background and the
            // selection highlights.
            sourcePanel.SetValue(StackPanel.StyleProperty, getSourceBlockStyle());
            sourcePanel.SetValue(Grid.ColumnProperty, 0);

            var sourceText = new FrameworkElementFactory(typeof(TextBlock));
            sourceText.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            sourceText.SetBinding(TextBlock.TextProperty, SourceColumnBinding);
            sourceText.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

            sourcePanel.AppendChild(sourceText);



            // A 1-pixel-wide Border with only a left and bottom edge, drawn in a fixed hex colour,
            // acts as the vertical divider between the two values.
            var centerBlock = new FrameworkElementFactory(typeof(Border));
            centerBlock.SetValue(Border.MarginProperty, new Thickness(1));
            centerBlock.SetValue(Border.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            centerBlock.SetValue(Border.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            centerBlock.SetValue(Border.BorderBrushProperty, (Brush)_brushConverter.ConvertFrom("#EBEBEB"));
            centerBlock.SetValue(Border.BorderThicknessProperty, new Thickness(1, 0, 0, 1));
            centerBlock.SetValue(Border.WidthProperty, 1.0);
            centerBlock.SetValue(Grid.ColumnProperty, 1);

            var comboGrid = new FrameworkElementFactory(typeof(Grid));
            // The style comes from getCompareBlockStyle, which turns this grid red when the row
            // reports it is invalid.
            comboGrid.SetValue(Border.StyleProperty, getCompareBlockStyle());
            comboGrid.SetValue(Grid.ColumnProperty, 2);

            // The first inner column keeps the default star width so the value text fills the
            // space the auto-width arrow column leaves.
            var gCol1 = new FrameworkElementFactory(typeof(ColumnDefinition));
            var gCol2 = new FrameworkElementFactory(typeof(ColumnDefinition));
            gCol2.SetValue(ColumnDefinition.WidthProperty, GridLength.Auto);

            
            comboGrid.AppendChild(gCol1);
            comboGrid.AppendChild(gCol2);

            

            var valueText = new FrameworkElementFactory(typeof(TextBlock));
            
            // When a display member and items source are both set, the text binds to the same path
            // through a converter given this column. This new binding copies only the path, not
            // other settings of the original binding. Otherwise the original binding is used as
            // is.
            if(!string.IsNullOrEmpty(DisplayMemberPath) && ItemsSource != null) {
                var valueBinding = new Binding(binding.Path.Path) {
                    Converter = new SelectedValuePathToDisplayValueConverter(this)
                };
                valueText.SetBinding(TextBlock.TextProperty, valueBinding);
            } else {
                valueText.SetBinding(TextBlock.TextProperty, binding);
            }
            


            valueText.SetValue(TextBlock.PaddingProperty, new Thickness(5, 2, 5, 2));
            valueText.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

            

            // The arrow glyph is drawn from a symbol font at 8 points in the second inner column.
            var arrow = new FrameworkElementFactory(typeof(TextBlock));
            arrow.SetValue(TextBlock.FontFamilyProperty, new FontFamily("Segoe MDL2 Assets"));
            arrow.SetValue(TextBlock.TextProperty, "\uE70D");
            arrow.SetValue(TextBlock.FontSizeProperty, 8.0);
            arrow.SetValue(TextBlock.MarginProperty, new Thickness(4));
            arrow.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            arrow.SetValue(Grid.ColumnProperty, 1);


            comboGrid.AppendChild(valueText);
            comboGrid.AppendChild(arrow);

            gridTemplate.AppendChild(sourcePanel);
            gridTemplate.AppendChild(centerBlock);
            gridTemplate.AppendChild(comboGrid);

            return new DataTemplate() {
                VisualTree = gridTemplate
            };
        }


        /// <summary>
        /// Builds a grey default background and two triggers that read IsSelected from the nearest
        /// enclosing DataGridCell. The second trigger is added last, so it wins when both apply. A
        /// selected cell in a grid without keyboard focus therefore gets the inactive brush instead
        /// of the active one.
        /// </summary>
        private Style getSourceBlockStyle() {
            var style = new Style(typeof(StackPanel));
            style.Setters.Add(new Setter(Panel.BackgroundProperty, (Brush)_brushConverter.ConvertFrom("#EEEEEE")));

            var mouseHighlight = new DataTrigger();
            var highlightBinding = new Binding("IsSelected");
            highlightBinding.RelativeSource = new RelativeSource() {
                AncestorType = typeof(DataGridCell)
            };
            mouseHighlight.Binding = highlightBinding;
            mouseHighlight.Value = true;
            mouseHighlight.Setters.Add(new Setter(Panel.BackgroundProperty, _highlightBrush));

            var dataGridInactiveSelectedCombo = new MultiDataTrigger();
            var condition = new Condition();
            var conditionBinding = new Binding("IsSelected");
            conditionBinding.RelativeSource = new RelativeSource() {
                AncestorType = typeof(DataGridCell)
            };

            condition.Binding = conditionBinding;
            condition.Value = true;
            dataGridInactiveSelectedCombo.Conditions.Add(condition);

            var condition2 = new Condition();
            var conditionBinding2 = new Binding("IsKeyboardFocusWithin");
            conditionBinding2.RelativeSource = new RelativeSource() {
                AncestorType = typeof(DataGrid)
            };
            condition2.Binding = conditionBinding2;
            condition2.Value = false;
            dataGridInactiveSelectedCombo.Conditions.Add(condition2);
            dataGridInactiveSelectedCombo.Setters.Add(new Setter(Panel.BackgroundProperty, _inactiveHighlightBrush));

            style.Triggers.Add(mouseHighlight);
            style.Triggers.Add(dataGridInactiveSelectedCombo);

            return style;
        }


        /// <summary>
        /// The right-hand grid stays transparent unless the bound property on the cell's
        /// DataContext equals false. A null or missing value leaves it transparent.
        /// </summary>
        private Style getCompareBlockStyle() {
            var style = new Style(typeof(Grid));
            style.Setters.Add(new Setter(Panel.BackgroundProperty, new SolidColorBrush(Colors.Transparent)));

            var validationTrigger = new DataTrigger();
            var validationBinding = new Binding("DataContext." + IsValidProperty);
            validationBinding.RelativeSource = new RelativeSource() {
                AncestorType = typeof(DataGridCell)
            };
            validationTrigger.Binding = validationBinding;
            validationTrigger.Value = false;
            validationTrigger.Setters.Add(new Setter(Grid.BackgroundProperty, new SolidColorBrush(Colors.Red)));

            style.Triggers.Add(validationTrigger);

            return style;
        }
    }
}
