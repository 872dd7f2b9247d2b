/*
 * Content definition for the clevis hanger family, loaded from MB_HangerClevis.rfa under basePath
 * at version 1.0, with no FamilyTypeName override.
 */
using System.IO;
using BradeLia.Revit.Families;
using Autodesk.Revit.DB;

namespace HangerWorksPro_Revit.Families
{
    class MB_ClevisHanger : RevitContent_Base
    {
        internal override FileInfo FilePath { get; }


        internal override double Version { get; } = 1.0;

        internal override string HumanReadableName { get; } = "MB Clevis Hanger";

        public MB_ClevisHanger(Document doc) : base(doc)
        {
            FilePath = new FileInfo( basePath+"\\MB_HangerClevis.rfa");
        }
    }
}
