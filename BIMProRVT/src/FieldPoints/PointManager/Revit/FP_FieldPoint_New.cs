/*
 * Describes the field point family for loading into a document, keeping the requested type name
 * and locating the family file under the base folder that RevitContent_Base supplies.
 */
using BradeLia.Revit.Families;
using System.IO;
using Autodesk.Revit.DB;

namespace FieldPoints.PointManager.Revit
{
    internal class FP_FieldPoint_New : RevitContent_Base
    {
        internal override FileInfo FilePath { get; }
        internal override string FamilyTypeName { get; }
        /// <summary>
        /// Never assigned, so it is always false.
        /// </summary>
        internal override bool RequiresVersionCheck { get; }
        internal override double Version { get; } = 1.0;
        internal override string HumanReadableName { get; } = "Field Point";

        internal FP_FieldPoint_New
        (
        Document document,
        string familyTypeName
        )
        : base(document)
        {
            FamilyTypeName = familyTypeName;
            // basePath is joined to the file name with a backslash.
            FilePath = new FileInfo(basePath + @"\m_FieldPoint.rfa");
        }
    }
}
