/*
 * Holds the bounds, current start and end, and step of a range filter as untyped objects. All five
 * are set by the constructor and can be changed afterwards.
 */
namespace CydeVio
{
    public class FilterRangeItem
    {
        public object Minimum { get; set; }

        public object Maximum { get; set; }

        public object Start { get; set; }

        public object End { get; set; }

        public object Step { get; set; }

        public FilterRangeItem(object minimum, object maximum, object start, object end, object step)
        {
            this.Minimum = minimum;
            this.Maximum = maximum;
            this.Start = start;
            this.End = end;
            this.Step = step;
        }
    }
}
