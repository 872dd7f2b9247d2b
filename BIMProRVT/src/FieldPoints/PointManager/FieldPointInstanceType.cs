namespace FieldPoints.PointManager
{
    /// <summary>
    /// FieldPoint instance type.
    /// </summary>
    public enum FieldPointInstanceType
    {
        /// <summary>
        /// Family instance.
        /// </summary>
        Family = 0,
        
        /// <summary>
        /// DirectShape instance.
        /// </summary>
        DirectShape = 1
    }
}
