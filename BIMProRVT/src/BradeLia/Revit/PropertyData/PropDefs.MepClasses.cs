/*
 * Declares fixed key objects for properties of four Revit classes. Each group is a nested static
 * class under PropDefs.Class that holds get-only static properties. Every key is created once from
 * its name string through a target-typed new, so the property's declared type, such as
 * ClassDef_FabricationPart or ClassDef_MEPSystem, picks the constructor and marks which class the
 * key belongs to. PropDefs and Class are both partial, so these groups join any other declarations
 * of them, and Class being internal keeps the keys within code that has internal access.
 */
using Autodesk.Revit.DB;
using BradeLia.Common.Constants;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Class;

namespace BradeLia.Revit.PropertyData;

public static partial class PropDefs
{
    internal static partial class Class
    {
        /// <summary>
        /// Keys for fabrication-part properties. Each key is built from a fixed string, and that
        /// string is the only thing that tells one key from another, so renaming a string changes
        /// which property the key refers to.
        /// </summary>
        internal static class FabricationPart
        {
            #region Public Properties

            /// <summary>
            /// The strings match the property names they stand for. Keep each one spelled exactly
            /// as its property so that every lookup by name still resolves.
            /// </summary>
            public static ClassDef_FabricationPart Alias { get; } = new("Alias");
            /// <summary>
            /// Entries in each group run in alphabetical order. BottomOfPartElevation and
            /// TopOfPartElevation are separate keys with separate strings.
            /// </summary>
            public static ClassDef_FabricationPart BottomOfPartElevation { get; } = new("BottomOfPartElevation");
            public static ClassDef_FabricationPart CenterlineLength { get; } = new("CenterlineLength");
            /// <summary>
            /// MEPSystem also has a ConnectorManager key, but reading this one through
            /// FabricationPart always yields the ClassDef_FabricationPart instance.
            /// </summary>
            public static ClassDef_FabricationPart ConnectorManager { get; } = new("ConnectorManager");
            public static ClassDef_FabricationPart CutType { get; } = new("CutType");
            public static ClassDef_FabricationPart DomainType { get; } = new("DomainType");
            public static ClassDef_FabricationPart DoubleWallMaterial { get; } = new("DoubleWallMaterial");
            /// <summary>
            /// The DoubleWall, Insulation and Lining entries each combine a Has* flag key with
            /// their own area, thickness, material or type keys. Every one is a separate instance,
            /// and nothing here links a flag to its values.
            /// </summary>
            public static ClassDef_FabricationPart DoubleWallMaterialArea { get; } = new("DoubleWallMaterialArea");
            public static ClassDef_FabricationPart DoubleWallMaterialThickness { get; } = new("DoubleWallMaterialThickness");
            public static ClassDef_FabricationPart FreeSize { get; } = new("FreeSize");
            public static ClassDef_FabricationPart GeometryChecksum { get; } = new("GeometryChecksum");
            public static ClassDef_FabricationPart HangerRodKit { get; } = new("HangerRodKit");
            public static ClassDef_FabricationPart HasDoubleWall { get; } = new("HasDoubleWall");
            public static ClassDef_FabricationPart HasInsulation { get; } = new("HasInsulation");
            public static ClassDef_FabricationPart HasLining { get; } = new("HasLining");
            public static ClassDef_FabricationPart InsulationArea { get; } = new("InsulationArea");
            public static ClassDef_FabricationPart InsulationSpecification { get; } = new("InsulationSpecification");
            public static ClassDef_FabricationPart InsulationThickness { get; } = new("InsulationThickness");
            public static ClassDef_FabricationPart InsulationType { get; } = new("InsulationType");
            public static ClassDef_FabricationPart IsBoughtOut { get; } = new("IsBoughtOut");
            public static ClassDef_FabricationPart ItemCustomId { get; } = new("ItemCustomId");
            public static ClassDef_FabricationPart ItemNumber { get; } = new("ItemNumber");
            public static ClassDef_FabricationPart LevelOffset { get; } = new("LevelOffset");
            public static ClassDef_FabricationPart LiningArea { get; } = new("LiningArea");
            public static ClassDef_FabricationPart LiningThickness { get; } = new("LiningThickness");
            public static ClassDef_FabricationPart LiningType { get; } = new("LiningType");
            /// <summary>
            /// Material appears again as PipeSegment.Material under a different definition type,
            /// while MEPSystemType uses MaterialId instead.
            /// </summary>
            public static ClassDef_FabricationPart Material { get; } = new("Material");
            public static ClassDef_FabricationPart MaterialThickness { get; } = new("MaterialThickness");
            /// <summary>
            /// Within FabricationPart, the simple name Name binds to this key rather than to any
            /// outer member, so code added to this class must qualify any other Name.
            /// </summary>
            public static ClassDef_FabricationPart Name { get; } = new("Name");
            public static ClassDef_FabricationPart Notes { get; } = new("Notes");
            public static ClassDef_FabricationPart Origin { get; } = new("Origin");
            public static ClassDef_FabricationPart OverallSize { get; } = new("OverallSize");
            /// <summary>
            /// The static property initializers create each key object once per type, so every
            /// reader gets the same instance for a given name.
            /// </summary>
            public static ClassDef_FabricationPart PartGuid { get; } = new("PartGuid");
            public static ClassDef_FabricationPart PartStatus { get; } = new("PartStatus");
            public static ClassDef_FabricationPart ProductCode { get; } = new("ProductCode");
            public static ClassDef_FabricationPart ProductDataRange { get; } = new("ProductDataRange");
            public static ClassDef_FabricationPart ProductFinishDescription { get; } = new("ProductFinishDescription");
            public static ClassDef_FabricationPart ProductInstallType { get; } = new("ProductInstallType");
            public static ClassDef_FabricationPart ProductListEntry { get; } = new("ProductListEntry");
            public static ClassDef_FabricationPart ProductLongDescription { get; } = new("ProductLongDescription");
            public static ClassDef_FabricationPart ProductMaterialDescription { get; } = new("ProductMaterialDescription");
            public static ClassDef_FabricationPart ProductName { get; } = new("ProductName");
            public static ClassDef_FabricationPart ProductOriginalEquipmentManufacture { get; } = new("ProductOriginalEquipmentManufacture");
            public static ClassDef_FabricationPart ProductShortDescription { get; } = new("ProductShortDescription");
            public static ClassDef_FabricationPart ProductSizeDescription { get; } = new("ProductSizeDescription");
            public static ClassDef_FabricationPart ProductSpecificationDescription { get; } = new("ProductSpecificationDescription");
            public static ClassDef_FabricationPart ServiceAbbreviation { get; } = new("ServiceAbbreviation");
            public static ClassDef_FabricationPart ServiceId { get; } = new("ServiceId");
            public static ClassDef_FabricationPart ServiceName { get; } = new("ServiceName");
            public static ClassDef_FabricationPart ServiceType { get; } = new("ServiceType");
            public static ClassDef_FabricationPart SheetMetalArea { get; } = new("SheetMetalArea");
            public static ClassDef_FabricationPart Size { get; } = new("Size");
            public static ClassDef_FabricationPart Slope { get; } = new("Slope");
            public static ClassDef_FabricationPart Specification { get; } = new("Specification");
            public static ClassDef_FabricationPart SpoolName { get; } = new("SpoolName");
            public static ClassDef_FabricationPart TopOfPartElevation { get; } = new("TopOfPartElevation");
            public static ClassDef_FabricationPart ValidationStatus { get; } = new("ValidationStatus");
            public static ClassDef_FabricationPart Vendor { get; } = new("Vendor");
            public static ClassDef_FabricationPart VendorCode { get; } = new("VendorCode");
            public static ClassDef_FabricationPart Weight { get; } = new("Weight");

            #endregion
        }

        /// <summary>
        /// Keys for system-level properties. The ConnectorManager and Name strings are also used
        /// under FabricationPart; the definition type is what tells them apart, not the string.
        /// </summary>
        internal static class MEPSystem
        {
            #region Public Properties

            /// <summary>
            /// BaseEquipment and BaseEquipmentConnector are distinct keys even though one name
            /// begins with the other; each is built from its full string.
            /// </summary>
            public static ClassDef_MEPSystem BaseEquipment { get; } = new("BaseEquipment");

            public static ClassDef_MEPSystem BaseEquipmentConnector { get; } = new("BaseEquipmentConnector");

            public static ClassDef_MEPSystem ConnectorManager { get; } = new("ConnectorManager");

            public static ClassDef_MEPSystem Elements { get; } = new("Elements");

            public static ClassDef_MEPSystem HasDesignParts { get; } = new("HasDesignParts");

            public static ClassDef_MEPSystem HasFabricationParts { get; } = new("HasFabricationParts");

            public static ClassDef_MEPSystem HasPlaceholders { get; } = new("HasPlaceholders");

            /// <summary>
            /// IsEmpty, IsValid and the Has* entries are flag-style properties read from a system.
            /// </summary>
            public static ClassDef_MEPSystem IsEmpty { get; } = new("IsEmpty");

            public static ClassDef_MEPSystem IsMultipleNetwork { get; } = new("IsMultipleNetwork");

            public static ClassDef_MEPSystem IsValid { get; } = new("IsValid");

            /// <summary>
            /// MEPSystem.Name, FabricationPart.Name and MEPSystemType.Name share the string "Name"
            /// but are three separate objects of three different types.
            /// </summary>
            public static ClassDef_MEPSystem Name { get; } = new("Name");

            public static ClassDef_MEPSystem PressureLossOfCriticalPath { get; } = new("PressureLossOfCriticalPath");

            public static ClassDef_MEPSystem SectionsCount { get; } = new("SectionsCount");

            #endregion
        }

        /// <summary>
        /// Keys for properties of a pipe's segment.
        /// </summary>
        internal static class PipeSegment
        {
            /// <summary>
            /// The only PipeSegment key. A new one goes into this class, with the
            /// ClassDef_PipeSegment type.
            /// </summary>
            public static ClassDef_PipeSegment Material { get; } = new("Material");
        }

        /// <summary>
        /// Keys for system-type properties. The Id-suffixed names refer to element ids, not to the
        /// pattern or material objects themselves.
        /// </summary>
        internal static class MEPSystemType
        {
            #region Public Properties

            /// <summary>
            /// The Fill* and Line* entries form two sets: fill has color, pattern and visibility,
            /// and line has color, pattern and weight.
            /// </summary>
            public static ClassDef_MEPSystemType Abbreviation { get; } = new("Abbreviation");
            public static ClassDef_MEPSystemType CalculationLevel { get; } = new("CalculationLevel");
            public static ClassDef_MEPSystemType FillColor { get; } = new("FillColor");
            public static ClassDef_MEPSystemType FillPatternId { get; } = new("FillPatternId");
            public static ClassDef_MEPSystemType FillVisible { get; } = new("FillVisible");
            public static ClassDef_MEPSystemType LineColor { get; } = new("LineColor");
            public static ClassDef_MEPSystemType LinePatternId { get; } = new("LinePatternId");
            public static ClassDef_MEPSystemType LineWeight { get; } = new("LineWeight");
            public static ClassDef_MEPSystemType MaterialId { get; } = new("MaterialId");
            public static ClassDef_MEPSystemType Name { get; } = new("Name");
            public static ClassDef_MEPSystemType SystemClassification { get; } = new("SystemClassification");

            #endregion
        }
    }
}
