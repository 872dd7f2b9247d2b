/*
 * Hosts an abbreviations view whose layout direction is set through an Orientation dependency
 * property, which defaults to Vertical, so XAML, styles or bindings can set it.
 */
namespace DirectShapeManagement.Views
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class Abbreviations : UserControl
    {
        public const int MaxAbbreviationLength = 10;

        /// Orientation
        public static readonly DependencyProperty OrienationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(Abbreviations), new PropertyMetadata(Orientation.Vertical));
        /// <summary>
        /// Reads and writes go through OrienationProperty, so bindings and code share one stored
        /// value.
        /// </summary>
        public Orientation Orientation
        {
            get => (Orientation) GetValue(OrienationProperty);
            set => SetValue(OrienationProperty, value);
        }

        public Abbreviations()
        {
            InitializeComponent();
        }
    }
}
