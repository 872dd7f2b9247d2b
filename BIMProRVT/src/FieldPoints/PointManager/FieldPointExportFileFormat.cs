using System.ComponentModel;
using BradeLia.Common.Attributes;
namespace FieldPoints.PointManager
{
    /// <summary>
    /// FieldPointExportFileFormat.
    /// </summary>
    public enum FieldPointExportFileFormat
    {
        /// <summary>
        /// CSV file.
        /// </summary>
        [Description("CSV")]
        [DefaultExtension(".csv")]
        [FileDialogFilter("CSV Files (*.csv) | *.csv")]
        CSV = 0,

        /// <summary>
        /// BrateRio Robotics file.
        /// </summary>
        [Description("BrateRio Robotics - CSV")]
        [DefaultExtension(".csv")]
        [FileDialogFilter("CSV Files (*.csv) | *.csv")]
        BrateRioRoboticsCSV = 1,
       
        /// <summary>
        /// DAT file.
        /// </summary>
        [Description("DAT")]
        [DefaultExtension(".dat")]
        [FileDialogFilter("DAT Files (*.dat) | *.dat")]
        DAT = 2,
       
        /// <summary>
        /// TXT file.
        /// </summary>
        [Description("TXT")]
        [DefaultExtension(".txt")]
        [FileDialogFilter("TXT Files (*.txt) | *.txt")]
        TXT = 3
    }
}
