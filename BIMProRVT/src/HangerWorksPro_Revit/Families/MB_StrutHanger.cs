/*
 * Content definition for the strut hanger family, loaded from MB_HangerStrut.rfa under basePath at
 * version 1.0; unlike the clevis hanger, it implements ISupportsMultiRun.
 */
using System.IO;
using BradeLia.Revit.Families;
using Autodesk.Revit.DB;
using HangerWorksPro.HangerSizing;

namespace HangerWorksPro_Revit.Families
{
    class MB_StrutHanger : RevitContent_Base, ISupportsMultiRun
    {
        internal override FileInfo FilePath { get; }


        internal override double Version { get; } = 1.0;

        internal override string HumanReadableName { get; } = "MB Strut Hanger";

        public MB_StrutHanger(Document doc) : base(doc)
        {
            FilePath = new FileInfo( basePath+"\\MB_HangerStrut.rfa");
        }

    }
}
