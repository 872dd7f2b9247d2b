using BradeLia.Common.Attributes;
namespace FieldPoints.PointManager
{
    /// <summary>
    /// FieldPoint version type.
    /// </summary>
    [System.Flags]
    public enum FieldPointVersionType
    {
        /// <summary>
        /// Flags enum, so values are powers of two; All equals 3 and matches either version.
        /// </summary>
        Old = 1,

        New = 2,

        All = Old | New
    }
}
