// Stand-in for the Xceed WPF toolkit's IntegerUpDown (not served here): a plain control that keeps its value within Minimum and Maximum; it draws nothing of its own.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>An integer the user sets; Value is bound both ways by default and held between Minimum and Maximum.</summary>
    public class IntegerUpDown : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(int?), typeof(IntegerUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, coerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(int), typeof(IntegerUpDown),
            new FrameworkPropertyMetadata(int.MinValue, (d, e) => d.CoerceValue(ValueProperty)));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(int), typeof(IntegerUpDown),
            new FrameworkPropertyMetadata(int.MaxValue, (d, e) => d.CoerceValue(ValueProperty)));

        public int? Value
        {
            get => (int?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public int Minimum
        {
            get => (int)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public int Maximum
        {
            get => (int)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        private static object coerceValue(DependencyObject d, object baseValue)
        {
            var upDown = (IntegerUpDown)d;
            if (baseValue is not int value)
                return baseValue;
            if (value < upDown.Minimum)
                return upDown.Minimum;
            if (value > upDown.Maximum)
                return upDown.Maximum;
            return value;
        }
    }
}
