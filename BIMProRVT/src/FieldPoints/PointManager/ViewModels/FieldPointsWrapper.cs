using System.Collections;
using System.Windows;

namespace ObroLix.FieldPoints.PointManager.ViewModels
{
    /// <summary>
    /// Carries the grid's points into a validation rule, which cannot take a binding itself.
    /// </summary>
    public class FieldPointsWrapper : DependencyObject
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(FieldPointsWrapper), new PropertyMetadata(null));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
    }
}
