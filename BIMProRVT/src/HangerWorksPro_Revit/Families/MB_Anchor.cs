/*
 * Three content definitions for anchor family types. All three load the same MB_Anchor.rfa file
 * from basePath at version 1.0. They differ only in FamilyTypeName, which is "Anchor", "Anchor2"
 * or "Anchor1", and in their readable name.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using BradeLia;
using BradeLia.Revit;
using BradeLia.Revit.Families;
using BradeLia.Revit.Utilities;
using System;

namespace HangerWorksPro_Revit.Families
{
    internal class MB_Anchor : RevitContent_Base
    {
        /// <summary>
        /// A const, so callers can get the type name without an instance.
        /// </summary>
        internal const string TypeName = "Anchor";

        internal override System.IO.FileInfo FilePath { get; }

        internal override string FamilyTypeName => TypeName;

        internal override double Version { get; } = 1.0;

        internal override string HumanReadableName { get; } = "MB Anchor";

        public MB_Anchor(Autodesk.Revit.DB.Document doc) : base(doc)
        {
            // basePath is inherited from RevitContent_Base; the file name is joined to it with a
            // backslash.
            FilePath = new System.IO.FileInfo( basePath+"\\MB_Anchor.rfa");
        }
    }

    internal class MB_Anchor2 : RevitContent_Base
    {
        internal const string TypeName = "Anchor2";

        internal override System.IO.FileInfo FilePath { get; }

        internal override string FamilyTypeName => TypeName;

        internal override double Version { get; } = 1.0;

        internal override string HumanReadableName { get; } = "MB Anchor 2";

        public MB_Anchor2(Autodesk.Revit.DB.Document doc) : base(doc)
        {
            // Same file as MB_Anchor; only the type name tells the two apart.
            FilePath = new System.IO.FileInfo(basePath + "\\MB_Anchor.rfa");
        }
    }

    internal class MB_Anchor1 : RevitContent_Base
    {
        internal const string TypeName = "Anchor1";

        internal override System.IO.FileInfo FilePath { get; }

        internal override string FamilyTypeName => TypeName;

        internal override double Version { get; } = 1.0;

        internal override string HumanReadableName { get; } = "MB Anchor 1";

        public MB_Anchor1(Autodesk.Revit.DB.Document doc) : base(doc)
        {
            FilePath = new System.IO.FileInfo(basePath + "\\MB_Anchor.rfa");
        }
    }
}
