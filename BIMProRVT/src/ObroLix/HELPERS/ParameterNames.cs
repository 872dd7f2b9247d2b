/*
 * Holds the string constants and GUIDs used to find Revit parameters by name or by
 * shared-parameter id, plus the prefixes and helpers that build log lines. The parameter names
 * fall into groups: Revit display names, project information fields, fabrication and spool
 * parameters, and Vic_ parameters. Each Get helper returns a fixed logging prefix followed by the
 * string form of one value, or by a comma-separated list when given a collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using BradeLia.Common;
using BradeLia.Common.Enumerations;

namespace ObroLix.HELPERS
{
    internal static class ParameterNames
    {
        #region Publich Logging Consts

        /// <summary>
        /// Each log prefix ends with ': ' so a value can be appended directly, as the Get helpers
        /// below do.
        /// </summary>
        public const string LogAssemblyIdPrefix = "AssemblyId: ";
        public const string LogAssemblyNamePrefix = "AssemblyName: ";
        /// <summary>
        /// Command names carry no suffix of their own. LogStartSuffix and LogEndSuffix begin with a
        /// space, so LogCmdRunCreateSpool + LogStartSuffix reads 'RunCreateSpool start'.
        /// </summary>
        public const string LogCmdRunCreateDiySpoolSheets = "RunCreateDIYSpoolSheet";
        public const string LogCmdBreakSpool = "RunBreakSpools";
        public const string LogCmdRunCreateSpool = "RunCreateSpool";
        public const string LogCmdRunCreateSpoolMap = "RunCreateSpoolMap";
        public const string LogCmdRunHangerPlacement = "RunHangerPlacement";
        public const string LogCmdRunRackHangerPlacement = "RunRackHangerPlacement";
        public const string LogCmdRunHangerReporting = "RunHangerReporting";
        public const string LogCmdRunPointConverting = "RunPointConverting";
        public const string LogCmdRunPointPlacement = "RunPointPlacement";
        public const string LogCmdRunPointReporting = "RunPointReporting";
        public const string LogCmdRunItemNumbering = "RunItemNumbering";
        public const string LogCmdRunExportPCF = "RunExportPCF";
        public const string LogCmdRunFixConnections = "RunFixConnections";
        public const string LogEndSuffix = " end";
        public const string LogModelPrefix = "RevitModel: ";
        public const string LogSettingsPrefix = "Settings: ";
        public const string LogStartSuffix = " start";
        public const string LogViewPrefix = "CommandView: ";
        public const string LogElementIdsPrefix = "ElementIds: ";
        public const string LogElementUniquedIdsPrefix = "UniqueIds: ";
        public const string LogCoordinationPrefix = "Coord: ";
        public const string LogResultsPrefix = "Results: ";

        #endregion
        #region Revit Project Info Parameter Names

        /// <summary>
        /// Holds the same ten strings as the ProjectInfo constants further down. The default string
        /// comparer is ordinal and case-sensitive, so 'author' would not match 'Author'. The set is
        /// a single static instance shared by all callers.
        /// </summary>
        public static HashSet<string> ProjectInformationParams = new HashSet<string>()
 {
     "OrganizationDescription",
     "OrganizationName",
     "BuildingName",
     "Author",
     "Number",
     "Name",
     "Address",
     "ClientName",
     "Status",
     "IssueDate"
 };

        #endregion

        // Names used in Revit commands
        public const string RvtArea = "Area";
        /// <summary>
        /// RvtName and ProjectInfoName hold the same string 'Name'.
        /// </summary>
        public const string RvtComments = "Comments";
        public const string RvtDiameter = "Diameter";
        public const string RvtFabricationService = "Fabrication Service";
        public const string RvtHost = "Host";
        public const string RvtImage = "Image";
        public const string RvtLength = "Length";
        public const string RvtName = "Name";
        public const string RvtOffset = "Offset";
        public const string RvtPipeSegment = "Pipe Segment";
        public const string RvtReferenceLevel = "Reference Level";
        public const string RvtSystemAbbreviation = "System Abbreviation";
        public const string RvtSystemType = "System Type";
        public const string RvtTrueNorthAngle = "True North Angle";
        public const string RvtViewportTitle = "Title";
        public const string RvtWidth = "Width";
        /// <summary>
        /// Each ProjectInfo constant repeats one entry of ProjectInformationParams, so the set and
        /// these constants have to be edited together to stay in step.
        /// </summary>
        public const string ProjectInfoOrganizationDescription = "OrganizationDescription";
        public const string ProjectInfoOrganizationName = "OrganizationName";
        public const string ProjectInfoBuildingName = "BuildingName";
        public const string ProjectInfoAuthor = "Author";
        public const string ProjectInfoNumber = "Number";
        public const string ProjectInfoName = "Name";
        public const string ProjectInfoAddress = "Address";
        public const string ProjectInfoClientName = "ClientName";
        public const string ProjectInfoStatus = "Status";
        public const string ProjectInfoIssueDate = "IssueDate";
        public const string BimObjectUrl = "Product data url";

        // Spool parameters
        public static Guid CadWorksUrl = new Guid("fdd52cc7-b368-4e20-a982-efa3d89f7c4d");
        /// <summary>
        /// A Guid cannot be a C# constant, so the shared-parameter ids are static fields rather
        /// than const.
        /// </summary>
        public static Guid EngWorksUrl = new Guid("078a2655-8c23-4c00-82fa-60299de3a350");
        /// <summary>
        /// SysManufacturerNameId and SysNominalSizeId have name counterparts below,
        /// SysManufacturerName and SysNominalSize.
        /// </summary>
        public static Guid SysManufacturerNameId = new Guid("ec84f3a9-938c-442f-b9fd-82286b126776");
        public static Guid SysProductDescriptionId = new Guid("076bc11b-bc45-4648-903b-1002bf56ee3f");
        public static Guid SysNominalSizeId = new Guid("18dcadfb-f77b-4b4c-97d5-4079f4c37e61");
        /// <summary>
        /// The four end-prep constants map onto 'Connector Name1' through 'Connector Name4', with
        /// the digit as part of the name.
        /// </summary>
        public const string SysEndPrep1 = "Connector Name1";
        public const string SysEndPrep2 = "Connector Name2";
        public const string SysEndPrep3 = "Connector Name3";
        public const string SysEndPrep4 = "Connector Name4";
        public const string SysPieceNumber = "Piece Number";
        public const string SysDescription = "Description";
        public const string SysLookupTableName = "Lookup Table Name";
        public const string SysManufacturerName = "Manufacturer Name";
        public const string SysNominalSize = "Nominal Size";
        public const string SysAdd6Inches = "Add 6 inches";
        public const string SysCapHeight = "Height";
        public const string SysNippleLength = "Pipe Length";
        public const string SysSpoolTag = "Spool Tag";
        public static Guid SysCopyright = new Guid("d9317f53-401a-4266-9b3c-f5a03902ba2d");

        // VIC Parameters
        public const string VicMark = "Vic_Mark";
        public const string VicBagTag = "Vic_BagTag";
        public const string VicMaterial = "Vic_Field Material";
        public const string VicEndPrep = "Pipe End Prep";
        public const string VicInsulationLoc = "Vic_Bottom of Insulation";
        public const string VicPipeBottom = "Vic_Bottom of Pipe";
        public const string VicPipeTop = "Vic_Top of Pipe";
        public const string VicCut = "Vic_Field Cut";
        public const string VicElevation = "Vic_Centerline Elevation";
        public const string VicSystem = "Vic_System_PT";
        public const string VicArea = "Vic_Area_PT";
        public const string VicDescription = "Description BOM";
        public const string VicZone = "Vic_Zone";
        public const string VicNotes = "Vic_Note";
        public const string VicSequence = "Vic_Sequence";
        public const string VicSpoolName = "Schedule Assembly Name";
        /// <summary>
        /// Unlike the other Vic_ names, this string holds a space after 'Vic_', so it has to be
        /// used exactly as written.
        /// </summary>
        public const string VicDoNotSchedule = "Vic_ Do Not Schedule";
        /// <summary>
        /// This is a shared-parameter id alongside VicDescription, whose name is 'Description BOM'.
        /// </summary>
        public static Guid VicDescriptionBomId = new Guid("8f5b5c40-e92c-4ef7-b18f-668d100d4de7");
        public const string VicSpoolStatus = "Vic_Assembly Status";
        public const string VicFabStatus = "Vic_Fabrication Status";
        public const string VicVersion = "Vic_Version";

        #region Public Log Functions

        public static string GetLogCommandView(UIDocument uiDoc)
        {
            // Logs the active view's ElementId, not its name, so the line reads 'CommandView: '
            // followed by the id's string form.
            return LogViewPrefix + uiDoc.ActiveView.Id;
        }

        public static string GetLogElementId(ElementId lEltId)
        {
            // Uses the same prefix as GetLogElementIds, so a single id and a one-item list produce
            // identical log text.
            return LogElementIdsPrefix + lEltId;
        }

        /// <summary>
        /// Ids are joined with a bare comma and no space, so ids 101 and 202 give 'ElementIds:
        /// 101,202'. An empty sequence leaves only 'ElementIds: '.
        /// </summary>
        public static string GetLogElementIds(IEnumerable<ElementId> elementIds)
        {
            var log = LogElementIdsPrefix;

            log += String.Join(",", elementIds);

            return log;
        }

        public static string GetLogElementUniqueIds(IEnumerable<string> uniqueIds)
        {
            // Same joining rule as GetLogElementIds, but with the 'UniqueIds: ' prefix.
            var log = LogElementUniquedIdsPrefix;

            log += String.Join(",", uniqueIds);

            return log;
        }

        public static string GetLogRevitModel(UIDocument uiDoc)
        {
            // Uses Document.Title, the model's title, rather than its file path.
            return LogModelPrefix + uiDoc.Document.Title;
        }

        public static string GetLogAssemblyName(AssemblyInstance spool)
        {
            // Logs the assembly's type name, not the instance's Name, so every instance of one
            // assembly type logs the same text.
            return LogAssemblyNamePrefix + spool.AssemblyTypeName;
        }
        public static string GetLogAssemblyId(AssemblyInstance spool)
        {
            return LogAssemblyIdPrefix + spool.Id;
        }

        public static string GetLogCoord(XYZ coord)
        {
            // The point is appended through XYZ's own string conversion.
            return LogCoordinationPrefix + coord;
        }

        #endregion

    }
}
