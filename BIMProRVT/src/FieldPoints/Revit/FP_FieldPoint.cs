/*
 * Describes the field point family to the shared family-content base class: its type name,
 * version, display name and the .rfa file to load it from.
 */
using System;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using System.IO;
using BradeLia.Revit.Families;

using RevitApp = Autodesk.Revit.ApplicationServices;
using RevitDB = Autodesk.Revit.DB;

namespace FieldPoints.Revit
{
    #region FP_FieldPoint
    /// <summary>
    /// Field point family
    /// </summary> 
    internal class FP_FieldPoint : RevitContent_Base
    {
        #region Common Interface Implementation
        /// <summary>
        /// The filename of this family.
        /// </summary>
        internal const string TypeName = "FabPro_FieldPoint";
        internal override FileInfo FilePath { get; }
        internal override string FamilyTypeName => TypeName;

        internal override double Version { get; } = 1.00;
        internal override string HumanReadableName { get; } = "FP Field Point";
        #endregion
        public FP_FieldPoint(Autodesk.Revit.DB.Document doc) : base(doc)
        {
            // The path joins the base class's basePath with the type name, giving basePath
            // followed by \FabPro_FieldPoint.rfa; it is set here because FilePath is get-only.
            this.FilePath = new FileInfo(this.basePath + @"\" + TypeName + ".rfa");
        }
    }
    #endregion
}
