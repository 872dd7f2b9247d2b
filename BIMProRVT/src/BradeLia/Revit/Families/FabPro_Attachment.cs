/*
 * Describes one family file for loading into a document, with its path under the base class's
 * basePath, a display name, version 1 and version checking turned off.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using BradeLia.Revit.Extensions;
using Newtonsoft.Json;
using System;

namespace BradeLia.Revit.Families
{
    class FabPro_Attachment : RevitContent_Base
    {
        #region constructors

        public FabPro_Attachment(Document doc) : base(doc)
        {
            // The base constructor runs before this body, so basePath is read only after the base
            // class has been set up.
            FilePath = new System.IO.FileInfo($"{basePath}\\FabPro_Attachment.rfa");
        }

        #endregion

        #region properties
        internal override string HumanReadableName { get; } = "Legacy Attachment";

        internal override double Version { get; } = 1;

        internal override System.IO.FileInfo FilePath { get; }

        internal override bool RequiresVersionCheck => false;

        #endregion
    }
}
