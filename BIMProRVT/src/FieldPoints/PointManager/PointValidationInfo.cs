namespace FieldPoints.PointManager
{
    /// <summary>
    /// Identifies a point by its unique id and name.
    /// </summary>
    public class PointValidationInfo
    {
        /// <summary>
        /// The uniqueId of the element - also represents the Id in Revit.
        /// </summary>
        public string UniqueId { get; set; }

        /// <summary>
        /// The name of the element.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Creates the info from the unique id and name of the element.
        /// </summary>
        /// <param name="uniqueId"></param>
        /// <param name="name"></param>
        public PointValidationInfo(string uniqueId, string name)
        {
            // Values are stored as given, with no checks for null or empty.
            UniqueId = uniqueId;
            Name = name;
        }
    }
}
