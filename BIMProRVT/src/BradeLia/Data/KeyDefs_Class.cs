/*
 * Declares keys named after members of Revit API classes, grouped as Element, ElementType,
 * FabPart, MEPSystem and MEPSystemType. Each key is converted from a string that, in every entry,
 * equals its C# property name. Each group has its own definition type, so the same text in two
 * groups, such as "Name" or "ConnectorManager", yields keys of different types. Groupings builds
 * no set from these classes.
 */
namespace BradeLia.Data
{
    internal static partial class KeyDefs
    {

        #region "Class"

        /// <summary>
        /// Each nested class pairs with its own KeyDefinition_Class_* type, so a method that takes
        /// KeyDefinition_Class_RevitFabPart accepts only FabPart keys, even where the same text,
        /// such as "Name", also appears under Element.
        /// </summary>
        internal static class Class
        {
            /// <summary>
            /// Keys for members of Autodesk.Revit.DB.Element, the base of the Revit types behind
            /// the other nested classes; those classes still declare their own keys rather than
            /// reusing these.
            /// </summary>
            internal static class Element
            {
                /// <summary>
                /// AssemblyInstanceId and GroupId are ElementId values in the Revit API, set to
                /// ElementId.InvalidElementId when the element is in no assembly or group.
                /// </summary>
                public static KeyDefinition_Class_RevitElement AssemblyInstanceId { get; } = (KeyDefinition_Class_RevitElement)"AssemblyInstanceId";
                /// <summary>
                /// BoundingBox and Geometry (two lines down) are indexed properties in the Revit
                /// API, read as get_BoundingBox(View) and get_Geometry(Options), so resolving these
                /// keys needs that argument, unlike the plain properties around them.
                /// </summary>
                public static KeyDefinition_Class_RevitElement BoundingBox { get; } = (KeyDefinition_Class_RevitElement)"BoundingBox";
                public static KeyDefinition_Class_RevitElement Category { get; } = (KeyDefinition_Class_RevitElement)"Category";
                public static KeyDefinition_Class_RevitElement Geometry { get; } = (KeyDefinition_Class_RevitElement)"Geometry";
                public static KeyDefinition_Class_RevitElement GroupId { get; } = (KeyDefinition_Class_RevitElement)"GroupId";
                /// <summary>
                /// Id is the ElementId, which is valid within one document; UniqueId further down
                /// is the string identifier that stays stable across sessions.
                /// </summary>
                public static KeyDefinition_Class_RevitElement Id { get; } = (KeyDefinition_Class_RevitElement)"Id";
                /// <summary>
                /// IsValidObject turns false once the Revit element is deleted or its document is
                /// closed, and reading other members of such an object throws.
                /// </summary>
                public static KeyDefinition_Class_RevitElement IsValidObject { get; } = (KeyDefinition_Class_RevitElement)"IsValidObject";
                /// <summary>
                /// LevelId and OwnerViewId are ElementId values; OwnerViewId is set only when
                /// ViewSpecific is true.
                /// </summary>
                public static KeyDefinition_Class_RevitElement LevelId { get; } = (KeyDefinition_Class_RevitElement)"LevelId";
                public static KeyDefinition_Class_RevitElement Location { get; } = (KeyDefinition_Class_RevitElement)"Location";
                public static KeyDefinition_Class_RevitElement Name { get; } = (KeyDefinition_Class_RevitElement)"Name";
                public static KeyDefinition_Class_RevitElement OwnerViewId { get; } = (KeyDefinition_Class_RevitElement)"OwnerViewId";
                public static KeyDefinition_Class_RevitElement Pinned { get; } = (KeyDefinition_Class_RevitElement)"Pinned";
                public static KeyDefinition_Class_RevitElement UniqueId { get; } = (KeyDefinition_Class_RevitElement)"UniqueId";
                public static KeyDefinition_Class_RevitElement ViewSpecific { get; } = (KeyDefinition_Class_RevitElement)"ViewSpecific";
                public static KeyDefinition_Class_RevitElement WorksetId { get; } = (KeyDefinition_Class_RevitElement)"WorksetId";
            }

            /// <summary>
            /// Keys for ElementType members; Name here has the same text as Element.Name above but
            /// is a KeyDefinition_Class_RevitElementType key.
            /// </summary>
            internal static class ElementType
            {
                /// <summary>
                /// CanBeCopied, CanBeDeleted and CanBeRenamed are read-only boolean members of
                /// ElementType.
                /// </summary>
                public static KeyDefinition_Class_RevitElementType CanBeCopied { get; } = (KeyDefinition_Class_RevitElementType)"CanBeCopied";
                public static KeyDefinition_Class_RevitElementType CanBeDeleted { get; } = (KeyDefinition_Class_RevitElementType)"CanBeDeleted";
                public static KeyDefinition_Class_RevitElementType CanBeRenamed { get; } = (KeyDefinition_Class_RevitElementType)"CanBeRenamed";
                /// <summary>
                /// BuiltInRevit also has a FamilyName key, but that one identifies a parameter by
                /// number and is a different definition type.
                /// </summary>
                public static KeyDefinition_Class_RevitElementType FamilyName { get; } = (KeyDefinition_Class_RevitElementType)"FamilyName";
                public static KeyDefinition_Class_RevitElementType Name { get; } = (KeyDefinition_Class_RevitElementType)"Name";
            }

            /// <summary>
            /// Keys for FabricationPart members, listed in alphabetical order of property name.
            /// </summary>
            internal static class FabPart
            {
                public static KeyDefinition_Class_RevitFabPart Alias { get; } = (KeyDefinition_Class_RevitFabPart)"Alias";

                public static KeyDefinition_Class_RevitFabPart BottomOfPartElevation { get; } = (KeyDefinition_Class_RevitFabPart)"BottomOfPartElevation";

                public static KeyDefinition_Class_RevitFabPart CenterlineLength { get; } = (KeyDefinition_Class_RevitFabPart)"CenterlineLength";

                /// <summary>
                /// ConnectorManager is also a MEPSystem key below; the two are separate keys of
                /// different definition types.
                /// </summary>
                public static KeyDefinition_Class_RevitFabPart ConnectorManager { get; } = (KeyDefinition_Class_RevitFabPart)"ConnectorManager";

                public static KeyDefinition_Class_RevitFabPart CutType { get; } = (KeyDefinition_Class_RevitFabPart)"CutType";

                public static KeyDefinition_Class_RevitFabPart DomainType { get; } = (KeyDefinition_Class_RevitFabPart)"DomainType";

                /// <summary>
                /// DoubleWallMaterial with its Area and Thickness sits beside the HasDoubleWall
                /// flag, just as the insulation and lining keys sit beside HasInsulation and
                /// HasLining.
                /// </summary>
                public static KeyDefinition_Class_RevitFabPart DoubleWallMaterial { get; } = (KeyDefinition_Class_RevitFabPart)"DoubleWallMaterial";

                public static KeyDefinition_Class_RevitFabPart DoubleWallMaterialArea { get; } = (KeyDefinition_Class_RevitFabPart)"DoubleWallMaterialArea";

                public static KeyDefinition_Class_RevitFabPart DoubleWallMaterialThickness { get; } = (KeyDefinition_Class_RevitFabPart)"DoubleWallMaterialThickness";

                public static KeyDefinition_Class_RevitFabPart FreeSize { get; } = (KeyDefinition_Class_RevitFabPart)"FreeSize";

                public static KeyDefinition_Class_RevitFabPart GeometryChecksum { get; } = (KeyDefinition_Class_RevitFabPart)"GeometryChecksum";

                public static KeyDefinition_Class_RevitFabPart HangerRodKit { get; } = (KeyDefinition_Class_RevitFabPart)"HangerRodKit";

                public static KeyDefinition_Class_RevitFabPart HasDoubleWall { get; } = (KeyDefinition_Class_RevitFabPart)"HasDoubleWall";

                public static KeyDefinition_Class_RevitFabPart HasInsulation { get; } = (KeyDefinition_Class_RevitFabPart)"HasInsulation";

                public static KeyDefinition_Class_RevitFabPart HasLining { get; } = (KeyDefinition_Class_RevitFabPart)"HasLining";

                public static KeyDefinition_Class_RevitFabPart InsulationArea { get; } = (KeyDefinition_Class_RevitFabPart)"InsulationArea";

                public static KeyDefinition_Class_RevitFabPart InsulationSpecification { get; } = (KeyDefinition_Class_RevitFabPart)"InsulationSpecification";

                /// <summary>
                /// InsulationThickness and InsulationType share their text with BuiltInRevit keys
                /// that identify parameters by number; these keys name FabricationPart members
                /// instead.
                /// </summary>
                public static KeyDefinition_Class_RevitFabPart InsulationThickness { get; } = (KeyDefinition_Class_RevitFabPart)"InsulationThickness";

                public static KeyDefinition_Class_RevitFabPart InsulationType { get; } = (KeyDefinition_Class_RevitFabPart)"InsulationType";

                public static KeyDefinition_Class_RevitFabPart IsBoughtOut { get; } = (KeyDefinition_Class_RevitFabPart)"IsBoughtOut";

                public static KeyDefinition_Class_RevitFabPart ItemCustomId { get; } = (KeyDefinition_Class_RevitFabPart)"ItemCustomId";

                public static KeyDefinition_Class_RevitFabPart ItemNumber { get; } = (KeyDefinition_Class_RevitFabPart)"ItemNumber";

                public static KeyDefinition_Class_RevitFabPart LevelOffset { get; } = (KeyDefinition_Class_RevitFabPart)"LevelOffset";

                public static KeyDefinition_Class_RevitFabPart LiningArea { get; } = (KeyDefinition_Class_RevitFabPart)"LiningArea";

                public static KeyDefinition_Class_RevitFabPart LiningThickness { get; } = (KeyDefinition_Class_RevitFabPart)"LiningThickness";

                public static KeyDefinition_Class_RevitFabPart LiningType { get; } = (KeyDefinition_Class_RevitFabPart)"LiningType";

                /// <summary>
                /// Material, MaterialGauge and MaterialThickness name FabricationPart members,
                /// while BuiltInRevit's Material_Gauge and Material_Thickness and the HangerWorks
                /// MaterialThickness family key are parameters of other definition types.
                /// </summary>
                public static KeyDefinition_Class_RevitFabPart Material { get; } = (KeyDefinition_Class_RevitFabPart)"Material";

                public static KeyDefinition_Class_RevitFabPart MaterialGauge { get; } = (KeyDefinition_Class_RevitFabPart)"MaterialGauge";

                public static KeyDefinition_Class_RevitFabPart MaterialThickness { get; } = (KeyDefinition_Class_RevitFabPart)"MaterialThickness";

                /// <summary>
                /// Name also appears under Element, ElementType, MEPSystem and MEPSystemType,
                /// giving five keys with one text that differ only by definition type.
                /// </summary>
                public static KeyDefinition_Class_RevitFabPart Name { get; } = (KeyDefinition_Class_RevitFabPart)"Name";

                public static KeyDefinition_Class_RevitFabPart Notes { get; } = (KeyDefinition_Class_RevitFabPart)"Notes";

                public static KeyDefinition_Class_RevitFabPart Origin { get; } = (KeyDefinition_Class_RevitFabPart)"Origin";

                public static KeyDefinition_Class_RevitFabPart OverallSize { get; } = (KeyDefinition_Class_RevitFabPart)"OverallSize";

                /// <summary>
                /// PartGuid is the fabrication part's own Guid member, not one of the
                /// shared-parameter GUIDs gathered in Groupings.
                /// </summary>
                public static KeyDefinition_Class_RevitFabPart PartGuid { get; } = (KeyDefinition_Class_RevitFabPart)"PartGuid";

                public static KeyDefinition_Class_RevitFabPart PartStatus { get; } = (KeyDefinition_Class_RevitFabPart)"PartStatus";

                /// <summary>
                /// The Product keys run from ProductCode to ProductSpecificationDescription;
                /// ProductListEntry is a FabricationPart member, while
                /// CalculatedValue.ProductListEntryName is a separate calculated key.
                /// </summary>
                public static KeyDefinition_Class_RevitFabPart ProductCode { get; } = (KeyDefinition_Class_RevitFabPart)"ProductCode";

                public static KeyDefinition_Class_RevitFabPart ProductDataRange { get; } = (KeyDefinition_Class_RevitFabPart)"ProductDataRange";

                public static KeyDefinition_Class_RevitFabPart ProductFinishDescription { get; } = (KeyDefinition_Class_RevitFabPart)"ProductFinishDescription";

                public static KeyDefinition_Class_RevitFabPart ProductInstallType { get; } = (KeyDefinition_Class_RevitFabPart)"ProductInstallType";

                public static KeyDefinition_Class_RevitFabPart ProductListEntry { get; } = (KeyDefinition_Class_RevitFabPart)"ProductListEntry";

                public static KeyDefinition_Class_RevitFabPart ProductLongDescription { get; } = (KeyDefinition_Class_RevitFabPart)"ProductLongDescription";

                public static KeyDefinition_Class_RevitFabPart ProductMaterialDescription { get; } = (KeyDefinition_Class_RevitFabPart)"ProductMaterialDescription";

                public static KeyDefinition_Class_RevitFabPart ProductName { get; } = (KeyDefinition_Class_RevitFabPart)"ProductName";

                public static KeyDefinition_Class_RevitFabPart ProductOriginalEquipmentManufacture { get; } = (KeyDefinition_Class_RevitFabPart)"ProductOriginalEquipmentManufacture";

                public static KeyDefinition_Class_RevitFabPart ProductShortDescription { get; } = (KeyDefinition_Class_RevitFabPart)"ProductShortDescription";

                public static KeyDefinition_Class_RevitFabPart ProductSizeDescription { get; } = (KeyDefinition_Class_RevitFabPart)"ProductSizeDescription";

                public static KeyDefinition_Class_RevitFabPart ProductSpecificationDescription { get; } = (KeyDefinition_Class_RevitFabPart)"ProductSpecificationDescription";

                public static KeyDefinition_Class_RevitFabPart ServiceAbbreviation { get; } = (KeyDefinition_Class_RevitFabPart)"ServiceAbbreviation";

                public static KeyDefinition_Class_RevitFabPart ServiceId { get; } = (KeyDefinition_Class_RevitFabPart)"ServiceId";

                public static KeyDefinition_Class_RevitFabPart ServiceName { get; } = (KeyDefinition_Class_RevitFabPart)"ServiceName";

                public static KeyDefinition_Class_RevitFabPart ServiceType { get; } = (KeyDefinition_Class_RevitFabPart)"ServiceType";

                public static KeyDefinition_Class_RevitFabPart SheetMetalArea { get; } = (KeyDefinition_Class_RevitFabPart)"SheetMetalArea";

                public static KeyDefinition_Class_RevitFabPart Size { get; } = (KeyDefinition_Class_RevitFabPart)"Size";

                public static KeyDefinition_Class_RevitFabPart Slope { get; } = (KeyDefinition_Class_RevitFabPart)"Slope";

                /// <summary>
                /// Specification shares its text with CalculatedValue.Specification, a separate key
                /// of another definition type.
                /// </summary>
                public static KeyDefinition_Class_RevitFabPart Specification { get; } = (KeyDefinition_Class_RevitFabPart)"Specification";

                public static KeyDefinition_Class_RevitFabPart SpoolName { get; } = (KeyDefinition_Class_RevitFabPart)"SpoolName";

                public static KeyDefinition_Class_RevitFabPart TopOfPartElevation { get; } = (KeyDefinition_Class_RevitFabPart)"TopOfPartElevation";

                public static KeyDefinition_Class_RevitFabPart ValidationStatus { get; } = (KeyDefinition_Class_RevitFabPart)"ValidationStatus";

                public static KeyDefinition_Class_RevitFabPart Vendor { get; } = (KeyDefinition_Class_RevitFabPart)"Vendor";

                public static KeyDefinition_Class_RevitFabPart VendorCode { get; } = (KeyDefinition_Class_RevitFabPart)"VendorCode";

                /// <summary>
                /// Weight also appears as a HangerWorks family key, which names a family parameter
                /// rather than this FabricationPart member.
                /// </summary>
                public static KeyDefinition_Class_RevitFabPart Weight { get; } = (KeyDefinition_Class_RevitFabPart)"Weight";
            }

            /// <summary>
            /// Keys for MEPSystem members; in the Revit API BaseEquipment can be null when the
            /// system has no base equipment.
            /// </summary>
            internal static class MEPSystem
            {
                public static KeyDefinition_Class_MEPSystem BaseEquipment { get; } = (KeyDefinition_Class_MEPSystem)"BaseEquipment";
                public static KeyDefinition_Class_MEPSystem BaseEquipmentConnector { get; } = (KeyDefinition_Class_MEPSystem)"BaseEquipmentConnector";

                public static KeyDefinition_Class_MEPSystem ConnectorManager { get; } = (KeyDefinition_Class_MEPSystem)"ConnectorManager";
                /// <summary>
                /// In the Revit API Elements is an ElementSet, so resolving this key gives a
                /// collection rather than a single value.
                /// </summary>
                public static KeyDefinition_Class_MEPSystem Elements { get; } = (KeyDefinition_Class_MEPSystem)"Elements";
                public static KeyDefinition_Class_MEPSystem HasDesignParts { get; } = (KeyDefinition_Class_MEPSystem)"HasDesignParts";
                public static KeyDefinition_Class_MEPSystem HasFabricationParts { get; } = (KeyDefinition_Class_MEPSystem)"HasFabricationParts";
                public static KeyDefinition_Class_MEPSystem HasPlaceholders { get; } = (KeyDefinition_Class_MEPSystem)"HasPlaceholders";
                /// <summary>
                /// IsEmpty and IsValid are states of the system, distinct from
                /// Element.IsValidObject, which reports whether the object itself can still be
                /// used.
                /// </summary>
                public static KeyDefinition_Class_MEPSystem IsEmpty { get; } = (KeyDefinition_Class_MEPSystem)"IsEmpty";
                public static KeyDefinition_Class_MEPSystem IsMultipleNetwork { get; } = (KeyDefinition_Class_MEPSystem)"IsMultipleNetwork";
                public static KeyDefinition_Class_MEPSystem IsValid { get; } = (KeyDefinition_Class_MEPSystem)"IsValid";
                public static KeyDefinition_Class_MEPSystem Name { get; } = (KeyDefinition_Class_MEPSystem)"Name";
                public static KeyDefinition_Class_MEPSystem PressureLossOfCriticalPath { get; } = (KeyDefinition_Class_MEPSystem)"PressureLossOfCriticalPath";
                public static KeyDefinition_Class_MEPSystem SectionsCount { get; } = (KeyDefinition_Class_MEPSystem)"SectionsCount";
            }

            /// <summary>
            /// Keys for MEPSystemType members; in the Revit API MEPSystemType derives from
            /// ElementType, yet its Name key here is a separate KeyDefinition_Class_MEPSystemType.
            /// </summary>
            internal static class MEPSystemType
            {
                /// <summary>
                /// Abbreviation is the system type's own member; BuiltInRevit.SystemAbbreviation
                /// and CalculatedValue.ConnectedMepSystemTypeAbbreviation are other keys for an
                /// abbreviation, each of a different definition type.
                /// </summary>
                public static KeyDefinition_Class_MEPSystemType Abbreviation { get; } = (KeyDefinition_Class_MEPSystemType)"Abbreviation";
                public static KeyDefinition_Class_MEPSystemType CalculationLevel { get; } = (KeyDefinition_Class_MEPSystemType)"CalculationLevel";
                public static KeyDefinition_Class_MEPSystemType FillColor { get; } = (KeyDefinition_Class_MEPSystemType)"FillColor";
                public static KeyDefinition_Class_MEPSystemType FillPatternId { get; } = (KeyDefinition_Class_MEPSystemType)"FillPatternId";
                public static KeyDefinition_Class_MEPSystemType FillVisible { get; } = (KeyDefinition_Class_MEPSystemType)"FillVisible";
                public static KeyDefinition_Class_MEPSystemType LineColor { get; } = (KeyDefinition_Class_MEPSystemType)"LineColor";

                public static KeyDefinition_Class_MEPSystemType LinePatternId { get; } = (KeyDefinition_Class_MEPSystemType)"LinePatternId";

                public static KeyDefinition_Class_MEPSystemType LineWeight { get; } = (KeyDefinition_Class_MEPSystemType)"LineWeight";
                public static KeyDefinition_Class_MEPSystemType MaterialId { get; } = (KeyDefinition_Class_MEPSystemType)"MaterialId";
                public static KeyDefinition_Class_MEPSystemType Name { get; } = (KeyDefinition_Class_MEPSystemType)"Name";
                /// <summary>
                /// SystemClassification is an enumeration value in the Revit API.
                /// </summary>
                public static KeyDefinition_Class_MEPSystemType SystemClassification { get; } = (KeyDefinition_Class_MEPSystemType)"SystemClassification";
            }
        }
        #endregion
    }
}
