using System.Windows;

namespace CydeVio.UserControls
{
    /// <summary>
    /// Carries the range of a RangeSlider when its RangeChanged event is raised.
    /// </summary>
    public class SliderRangeEventArgs : RoutedEventArgs
    {
        public double Start { get; }
        public double End { get; }

        public SliderRangeEventArgs(double start, double end)
        {
            Start = start;
            End = end;
        }
    }
}
