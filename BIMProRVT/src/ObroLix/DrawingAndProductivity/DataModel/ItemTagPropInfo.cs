using System.Collections.Generic;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary>
    /// What item numbering knows of one item: the item, its property fields and the names of the
    /// tag families that can annotate it.
    /// </summary>
    public class ItemTagPropInfo
    {
        public object Item { get; set; }

        public List<FilterFieldWithSource> Props { get; set; } = new List<FilterFieldWithSource>();

        public List<string> Tags { get; set; } = new List<string>();
    }
}
