/*
 * Four content definitions. ITMAnchor loads ItmAnchor.rfa and does not override FamilyTypeName.
 * The other three share MB_ItmSupportSystem.rfa and select the types "Anchor", "Anchor2" and
 * "Anchor1". These are the same type names the MB_Anchor classes use, but they come from a
 * different family file. All four report version 1.0.
 */
using Autodesk.Revit.DB;
using BradeLia;
using BradeLia.Revit.Families;
using BradeLia.Revit.Utilities;
using System;
using Autodesk.Revit.DB.Electrical;

namespace HangerWorksPro_Revit.Families
{
    class ITMAnchor : RevitContent_Base
    {
        internal override System.IO.FileInfo FilePath { get; }

        internal override double Version { get; } = 1.0;

        internal override string HumanReadableName { get; } = "ITM Anchor";

        public ITMAnchor(Autodesk.Revit.DB.Document doc) : base(doc)
        {
            FilePath = new System.IO.FileInfo(basePath+"\\ItmAnchor.rfa");
        }
    }

    internal class MB_ItmSupportSystem : RevitContent_Base
    {
        /// <summary>
        /// Same text as the .rfa file name these classes load.
        /// </summary>
        internal const string FamilyName = "MB_ItmSupportSystem";

        internal override System.IO.FileInfo FilePath { get; }

        /// <summary>
        /// Same text as MB_Anchor.TypeName, but written as a separate literal, so changing one does
        /// not change the other.
        /// </summary>
        internal override string FamilyTypeName => "Anchor";

        internal override double Version { get; } = 1.0;

        internal override string HumanReadableName { get; } = "ITM Support System";

        public MB_ItmSupportSystem(Autodesk.Revit.DB.Document doc) : base(doc)
        {
            FilePath = new System.IO.FileInfo(basePath+"\\MB_ItmSupportSystem.rfa");
        }
    }

    internal class MB_ItmSupportSystem2 : RevitContent_Base
    {
        internal override System.IO.FileInfo FilePath { get; }

        internal override string FamilyTypeName => "Anchor2";

        internal override double Version { get; } = 1.0;

        internal override string HumanReadableName { get; } = "ITM Support System 2";

        public MB_ItmSupportSystem2(Autodesk.Revit.DB.Document doc) : base(doc)
        {
            // Same file as MB_ItmSupportSystem; only the type name differs.
            FilePath = new System.IO.FileInfo(basePath + "\\MB_ItmSupportSystem.rfa");
        }
    }

    internal class MB_ItmSupportSystem1 : RevitContent_Base
    {
        internal override System.IO.FileInfo FilePath { get; }

        internal override string FamilyTypeName => "Anchor1";

        internal override double Version { get; } = 1.0;

        internal override string HumanReadableName { get; } = "ITM Support System 1";

        public MB_ItmSupportSystem1(Autodesk.Revit.DB.Document doc) : base(doc)
        {
            FilePath = new System.IO.FileInfo(basePath+"\\MB_ItmSupportSystem.rfa");
        }
    }
}
