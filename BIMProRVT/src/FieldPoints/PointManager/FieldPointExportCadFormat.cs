using System.ComponentModel;
using BradeLia.Common.Attributes;
namespace FieldPoints.PointManager
{
    /// <summary>
    /// FieldPointExportCadFormat.
    /// </summary>
    public enum FieldPointExportCadFormat
    {
        /// <summary>
        /// DXF file.
        /// </summary>
        [Description("DXF")]
        [DefaultExtension(".dxf")]
        DXF = 0,

        /// <summary>
        /// DWG file.
        /// </summary>
        [Description("DWG")]
        [DefaultExtension(".dwg")]
        DWG = 1,

        /// <summary>
        /// IFC file.
        /// </summary>
        [Description("IFC")]
        [DefaultExtension(".ifc")]
        IFC = 2
    }
}
