using FieldPoints;

namespace ObroLix.FieldPoints
{
    /// <summary>
    /// How the points of one type are named and described when they are placed: the name is the
    /// prefix followed by a number, counting up from the number the suffix holds; the status is
    /// the text of a field point status ("Stake Out").
    /// </summary>
    public class PointPlacementSetting : IPointPlacementSetting
    {
        public FieldPointType Type { get; set; }

        public string Prefix { get; set; } = string.Empty;

        public string Suffix { get; set; } = string.Empty;

        /// <summary>
        /// Adds the placed element's own description to the point's description.
        /// </summary>
        public bool SupplementPointDescription { get; set; }

        public string Description { get; set; } = string.Empty;

        public string Status { get; set; } = string.Empty;

        public PointPlacementSetting() { }

        public PointPlacementSetting(FieldPointType type, string prefix, string suffix, string description, string status)
        {
            Type = type;
            Prefix = prefix;
            Suffix = suffix;
            Description = description;
            Status = status;
        }
    }
}
