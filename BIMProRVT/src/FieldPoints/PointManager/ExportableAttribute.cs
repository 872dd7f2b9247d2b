using BradeLia.Maths.Geometry;
using System;

namespace FieldPoints.PointManager
{
    /// <summary>
    /// Tells that this property or field should be exported to an Excel file.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ExportableAttribute : Attribute
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ExportableAttribute()
        {
        }
    }
}
