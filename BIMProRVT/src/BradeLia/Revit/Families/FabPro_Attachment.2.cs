/*
 * Describes the FabPro_Attachment.rfa family in the base content folder for one document, at
 * version 1, shown as Legacy Attachment and exempt from version checks.
 */
using System.IO;
using Autodesk.Revit.DB;


namespace BradeLia.Revit.Families
{
    class FabPro_Attachment : RevitContent_Base
    {
        internal override FileInfo FilePath { get; }
        internal override double Version { get; } = 1;
        internal override bool RequiresVersionCheck => false;
        internal override string HumanReadableName { get; } = "Legacy Attachment";
        public FabPro_Attachment(Document doc)
            : base(doc)
        {
            FilePath = new FileInfo(basePath + @"\FabPro_Attachment.rfa");
        }
    }

}
