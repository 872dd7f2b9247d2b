using System;

namespace Brimeto.FieldLink.Data.Interface
{
    /// <summary>
    /// A read-only summary: every member is a getter. Counts are plain ints. ModifiedDate may be
    /// null, while CreatedDate always holds a value.
    /// </summary>
    public interface IMetadata
    {
        /// <summary>
        ///  Arc count
        /// </summary>
        int ArcsCount { get; }

        /// <summary>
        /// Creating user name
        /// </summary>
        string CreatedBy { get; }

        /// <summary>
        /// Date project is created
        /// </summary>
        DateTime CreatedDate { get; }

        /// <summary>
        /// LinesCount
        /// </summary>
        int LinesCount { get; }

        /// <summary>
        /// Modifying user name
        /// </summary>
        string ModifiedBy { get; }

        /// <summary>
        /// Date project is modified
        /// </summary>
        DateTime? ModifiedDate { get; }
        /// <summary>
        /// Points count
        /// </summary>
        int PointsCount { get; }

        /// <summary>
        /// StakedPointsCount
        /// </summary>
        int StakedPointsCount { get; }
        /// <summary>
        /// User defined index relating to this support file.
        /// If support file has no associated project, SupportIndex and ProjectIndex can have a different value.
        /// </summary>
        string SupportIndex { get; }

        /// <summary>
        /// Version info
        /// </summary>
        string Version { get; }
    }
}
