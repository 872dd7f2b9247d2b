using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.XMLSettings;
using System;
using System.ComponentModel;

namespace FieldPoints.PointManager
{
    /// <summary>
    /// Settings file for Fieldpoint Manager.
    /// </summary>
    public class PointManagerSettings : ISettingsXML
    {
        /// <summary>
        /// The version from BRADELIA Manager, this is the supported version.
        /// </summary>
        public BRADELIA_Version SettingsVersion { get; set; }

        /// <summary>
        /// Whether grouping is toggled on.
        /// </summary>
        public bool IsGroupingToggled { get; set; }

        /// <summary>
        /// Coordinate System selection.
        /// </summary>
        public string CoordinateSystem { get; set; }

        #region Traditional Points

        /// <summary>
        /// Fieldpoint prefix value
        /// </summary>
        public string TraditionalPointPrefix { get; set; }

        /// <summary>
        /// Start number for renumbering only traditional field points. In "001" format.
        /// </summary>
        public string TraditionalPointStartNumber { get; set; }

        /// <summary>
        /// Shows/hides the point name separator textbox.
        /// </summary>
        public bool UseTraditionalPointNameSeparator { get; set; }

        /// <summary>
        /// Point name separator 
        /// </summary>
        public string TraditionalPointNameSeparator { get; set; }

        #endregion Trad. Points


        #region Hanger Points

        /// <summary>
        /// Use the hanger name as the point prefix.
        /// </summary>
        public bool UseHangerNameAsPrefix { get; set; }

        /// <summary>
        /// Hanger point prefix value
        /// </summary>
        public string HangerPointPrefix { get; set; }

        /// <summary>
        /// Shows/hides the point name separator textbox.
        /// </summary>
        public bool UseHangerPointNameSeparator { get; set; }

        /// <summary>
        /// Hanger point name separator
        /// </summary>
        public string HangerPointNameSeparator { get; set; }

        /// <summary>
        /// Use the rod number as the starting number to start renumbering.
        /// </summary>
        public bool UseHangerRodNumberAsStartNumber { get; set; }

        /// <summary>
        /// Gets or sets whether to fill gaps in the points when renumbering
        /// </summary>
        public bool FillNumberGaps { get; set; }

        /// <summary>
        /// Start number for renumbering hanger points.
        /// </summary>
        public string HangerPointStartNumber { get; set; }

        #endregion Hanger Points

        #region Re-Number

        /// <summary>
        /// Reset is selected if true, otherwise we selected Continue
        /// </summary>
        public FieldPointRenumberOption RenumberOption { get; set; }

        /// <summary>
        /// The renumber direction
        /// </summary>
        public FieldPointRenumberDirection RenumberDirection { get; set; }

        /// <summary>
        /// Place Point number Tag.
        /// </summary>
        public bool RenumberPlaceTag { get; set; }

        /// <summary>
        /// Which tag are we using to reference.
        /// </summary>
        public string RenumberTagName { get; set; }

        /// <summary>
        /// Use the default point number category tag, and no selection of the tag will be required.
        /// </summary>
        public bool RenumberUseDefaultCategoryTag { get; set; }

        #endregion

        #region Export

        /// <summary>
        /// The default export file format.
        /// </summary>
        public FieldPointExportFileFormat ExportFileFormat { get; set; }

        /// <summary>
        /// The default export file delimiter.
        /// </summary>
        public FieldPointExportDelimiter ExportDelimiter { get; set; }

        /// <summary>
        /// The default export CAD format.
        /// </summary>
        public FieldPointExportCadFormat ExportCadFormat { get; set; }

        /// <summary>
        /// Whether a CAD file is exported as well.
        /// </summary>
        public bool IsExportCadFile { get; set; }

        /// <summary>
        /// Make the Z value always 0 in the event you want to drop it.
        /// </summary> 
        public bool ZeroZExport { get; set; }
        #endregion
        /// <summary>
        /// The X column in the results grid is set to visible.
        /// </summary>
        public bool IsXColumnVisible { get; set; } = true;

        /// <summary>
        /// The Y column in the results grid is set to visible.
        /// </summary>
        public bool IsYColumnVisible { get; set; } = true;

        /// <summary>
        /// The Z column in the results grid is set to visible.
        /// </summary>
        public bool IsZColumnVisible { get; set; } = true;

        /// <summary>
        /// The Description column in the results grid is set to visible.
        /// </summary>
        public bool IsDescriptionColumnVisible { get; set; } = true;

        /// <summary>
        /// The Type column in the results grid is set to visible.
        /// </summary>
        public bool IsTypeColumnVisible { get; set; } = true;

        /// <summary>
        /// The Status column in the results grid is set to visible.
        /// </summary>
        public bool IsStatusColumnVisible { get; set; } = true;

        /// <summary>
        /// The Category column in the results grid is set to visible.
        /// </summary>
        public bool IsCategoryColumnVisible { get; set; } = true;

        /// <summary>
        /// The Drill Diameter column in the results grid is set to visible.
        /// </summary>
        public bool IsDrillDiameterColumnVisible { get; set; } = true;

        /// <summary>
        /// The Drill Depth column in the results grid is set to visible.
        /// </summary>
        public bool IsDrillDepthColumnVisible { get; set; } = true;

        /// <summary>
        /// The Nested column in the results grid is set to visible.
        /// </summary>
        public bool IsNestedColumnVisible { get; set; } = true;

        /// <summary>
        /// The Host Name column in the results grid is set to visible.
        /// </summary>
        public bool IsHostColumnVisible { get; set; } = true;

        /// <summary>
        /// The Exported Date column in the results grid is set to visible.
        /// </summary>
        public bool IsExportedDateColumnVisible { get; set; } = true;

        /// <summary>
        /// The Layer column in the results grid is set to visible.
        /// </summary>
        public bool IsLayerColumnVisible { get; set; } = true;

        /// <summary>
        /// The Custom Parameter 1 column in the results grid is set to visible.
        /// </summary>
        public bool IsCustomParameter1ColumnVisible { get; set; } = true;

        /// <summary>
        /// The Custom Parameter 2 column in the results grid is set to visible.
        /// </summary>
        public bool IsCustomParameter2ColumnVisible { get; set; } = true;

        /// <summary>
        /// The Custom Parameter 3 column in the results grid is set to visible.
        /// </summary>
        public bool IsCustomParameter3ColumnVisible { get; set; } = true;

        /// <summary>
        /// The length units that are currently selected.
        /// </summary>
        public LengthUnits LengthUnits { get; set; } = LengthUnits.DecimalFeet;

        /// <summary>
        /// The precision of the length that we display based on the LengthUnits.
        /// </summary>
        public int Precision { get; set; } = 2;

    }

}
