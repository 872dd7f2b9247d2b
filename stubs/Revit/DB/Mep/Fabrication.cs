// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB.Fabrication;

namespace Autodesk.Revit.DB
{
    public enum FabricationDimensionType { Angle, Center, ClipSide, Diameter, Distance, EDS_HangerToStructure, EDS_HangerToSupport, EDS_PipeOffset, EDS_RodLength, EDS_RodSize, EDS_TemplateDimension, Elevation, Girth, Height, HorizontalDiameter, Insert, Instance, Length, Offset, Percent, Primary, Rise, Run, Slope, Thickness, VericalDiameter, Width, YieldsDefaultValue }

    public enum FabricationDimensionUnitType { Length, Angle }

    /// <summary>A fabrication part: keeps its product data, dimensions, custom data, rods and connectors.</summary>
    public class FabricationPart : Element
    {
        public FabricationPart()
        {
            ConnectorManager = new ConnectorManager(this);
        }

        public ConnectorManager ConnectorManager { get; }

        internal bool IsHanger { get; set; }
        internal bool IsStraight { get; set; }
        internal bool IsTap { get; set; }
        internal Transform Transform { get; set; }
        internal List<FabricationDimensionDefinition> Dimensions { get; } = new List<FabricationDimensionDefinition>();
        internal Dictionary<FabricationDimensionDefinition, double> DimensionValues { get; } = new Dictionary<FabricationDimensionDefinition, double>();
        internal HashSet<FabricationDimensionDefinition> CalculatedDimensions { get; } = new HashSet<FabricationDimensionDefinition>();
        internal Dictionary<int, object> CustomData { get; } = new Dictionary<int, object>();
        internal Dictionary<int, string> ProductListEntryNames { get; } = new Dictionary<int, string>();
        internal List<FabricationAncillaryUsage> AncillaryUsage { get; } = new List<FabricationAncillaryUsage>();
        internal FabricationHostedInfo HostedInfo { get; set; }
        internal FabricationRodInfo RodInfo { get; set; }

        public string Alias { get; internal set; } = string.Empty;
        public double BottomOfPartElevation { get; internal set; }
        public double CenterlineLength { get; internal set; }
        public ConnectorDomainType DomainType { get; internal set; }
        public string FreeSize { get; internal set; } = string.Empty;
        public int HangerRodKit { get; set; }
        public bool HasInsulation { get; internal set; }
        public double InsulationArea { get; internal set; }
        public int InsulationSpecification { get; internal set; }
        public double InsulationThickness { get; internal set; }
        public string InsulationType { get; internal set; } = string.Empty;
        public bool IsBoughtOut { get; internal set; }
        public int ItemCustomId { get; internal set; }
        public string ItemNumber { get; set; } = string.Empty;
        public int Material { get; internal set; }
        public double MaterialThickness { get; internal set; }
        public string Notes { get; set; } = string.Empty;
        public XYZ Origin { get; internal set; } = XYZ.Zero;
        public Guid PartGuid { get; internal set; } = Guid.NewGuid();
        public string ProductDataRange { get; internal set; } = string.Empty;
        public string ProductInstallType { get; internal set; } = string.Empty;
        public int ProductListEntry { get; internal set; } = -1;
        public string ProductLongDescription { get; internal set; } = string.Empty;
        public string ProductMaterialDescription { get; internal set; } = string.Empty;
        public string ProductName { get; internal set; } = string.Empty;
        public string ProductShortDescription { get; internal set; } = string.Empty;
        public string ProductSizeDescription { get; internal set; } = string.Empty;
        public int ServiceId { get; internal set; }
        public string ServiceName { get; internal set; } = string.Empty;
        public int ServiceType { get; internal set; }
        public string Size { get; internal set; } = string.Empty;
        public int Specification { get; internal set; }
        public string SpoolName { get; set; } = string.Empty;
        public double Weight { get; internal set; }

        public bool IsAHanger() => IsHanger;

        public bool IsAStraight() => IsStraight;

        public bool IsATap() => IsTap;

        public Transform GetTransform() => Transform ?? Transform.Identity;

        public IList<FabricationDimensionDefinition> GetDimensions() => Dimensions.ToList();

        public double GetDimensionValue(FabricationDimensionDefinition dimension) =>
            DimensionValues.TryGetValue(dimension, out var value) ? value : 0.0;

        public void SetDimensionValue(FabricationDimensionDefinition dimension, double value) => DimensionValues[dimension] = value;

        public bool IsDimensionCalculated(FabricationDimensionDefinition dimension) => CalculatedDimensions.Contains(dimension);

        public double GetCalculatedDimensionValue(FabricationDimensionDefinition dimension) => GetDimensionValue(dimension);

        public bool HasCustomData(int customId) => CustomData.ContainsKey(customId);

        public int GetPartCustomDataInteger(int customId) => CustomData.TryGetValue(customId, out var value) ? (int)value : 0;

        public double GetPartCustomDataReal(int customId) => CustomData.TryGetValue(customId, out var value) ? (double)value : 0.0;

        public string GetPartCustomDataText(int customId) => CustomData.TryGetValue(customId, out var value) ? (string)value : string.Empty;

        public void SetPartCustomDataInteger(int customId, int value) => CustomData[customId] = value;

        public void SetPartCustomDataReal(int customId, double value) => CustomData[customId] = value;

        public void SetPartCustomDataText(int customId, string value) => CustomData[customId] = value;

        public string GetProductListEntryName(int entry) =>
            ProductListEntryNames.TryGetValue(entry, out var name) ? name : string.Empty;

        public IList<FabricationAncillaryUsage> GetPartAncillaryUsage() => AncillaryUsage.ToList();

        public FabricationHostedInfo GetHostedInfo() => HostedInfo;

        public FabricationRodInfo GetRodInfo() => RodInfo;

        /// <summary>Adds a new part of the button's condition to the document.</summary>
        public static FabricationPart Create(Document document, FabricationServiceButton button, int condition, ElementId levelId) =>
            document.AddElement(new FabricationPart { LevelId = levelId });

        /// <summary>Adds a new part of the button with the given width and depth to the document.</summary>
        public static FabricationPart Create(Document document, FabricationServiceButton button, double width, double depth, ElementId levelId) =>
            document.AddElement(new FabricationPart { LevelId = levelId });

        /// <summary>Adds a new hanger on the host, at the distance from the connector, to the document.</summary>
        public static FabricationPart CreateHanger(Document document, FabricationServiceButton button, ElementId hostId, Connector connector, double distance, bool attachToStructure) =>
            AddHanger(document, new FabricationPart { HostedInfo = new FabricationHostedInfo { HostId = hostId } });

        /// <summary>Adds a new hanger at the level to the document.</summary>
        public static FabricationPart CreateHanger(Document document, FabricationServiceButton button, int condition, ElementId levelId) =>
            AddHanger(document, new FabricationPart { LevelId = levelId, HostedInfo = new FabricationHostedInfo() });

        private static FabricationPart AddHanger(Document document, FabricationPart hanger)
        {
            hanger.IsHanger = true;
            hanger.RodInfo = new FabricationRodInfo();
            document.AddElement(hanger);
            hanger.Category = document.GetCategory(new ElementId(BuiltInCategory.OST_FabricationHangers));
            return hanger;
        }

        /// <summary>Connects the two connectors; true once they are connected.</summary>
        public static bool ConnectAndCouple(Document document, Connector connector, Connector otherConnector)
        {
            connector.ConnectTo(otherConnector);
            return connector.IsConnectedTo(otherConnector);
        }

        /// <summary>
        /// The distance and both angles are ignored, so the tap is only connected, whereas Revit
        /// also positions and rotates the tap on the main part.
        /// </summary>
        public static void PlaceAsTap(Document document, Connector tapConnector, Connector mainConnector, double distance, double primaryAngle, double secondaryAngle) =>
            tapConnector.ConnectTo(mainConnector);

        /// <summary>
        /// Always returns false and moves nothing in this stub, whereas Revit aligns the part to
        /// the other connector.
        /// </summary>
        public static bool AlignPartByConnectors(Document document, Connector connector, Connector otherConnector, double angle) => false;

        /// <summary>
        /// Empty body in this stub, so the tap keeps its orientation, whereas Revit rotates the
        /// connected tap by the given angles.
        /// </summary>
        public static void RotateConnectedTap(Document document, FabricationPart tap, double angle, double secondaryAngle)
        {
        }

        /// <summary>The ids stand as they are: nothing is re-cut.</summary>
        public static ISet<ElementId> OptimizeLengths(Document document, ISet<ElementId> partIds) => new HashSet<ElementId>(partIds);

        /// <summary>Connects the connector to the route end; the stretched part is the route end's owner.</summary>
        public static void StretchAndFit(Document document, Connector connector, FabricationPartRouteEnd routeEnd, out ISet<ElementId> newPartIds)
        {
            connector.ConnectTo(routeEnd.Connector);
            newPartIds = new HashSet<ElementId> { routeEnd.Connector.Owner.Id };
        }

        /// <summary>
        /// Writes no file in this stub, unlike Revit, which saves the given parts as a fabrication
        /// job file.
        /// </summary>
        public static void SaveAsFabricationJob(Document document, ISet<ElementId> ids, string filename, FabricationSaveJobOptions options)
        {
        }
    }

    /// <summary>A fabrication part type; the service button of each condition lists the types it makes.</summary>
    public class FabricationPartType : ElementType
    {
        public static ElementId Lookup(Document document, FabricationServiceButton button, int condition) =>
            condition >= 0 && condition < button.PartTypes.Count ? button.PartTypes[condition].Id : ElementId.InvalidElementId;
    }

    /// <summary>The fabrication configuration of a document (one a document): services and the names of its ids.</summary>
    public class FabricationConfiguration
    {
        private static readonly ConditionalWeakTable<Document, FabricationConfiguration> configurations = new ConditionalWeakTable<Document, FabricationConfiguration>();

        internal bool IsValid { get; set; }
        internal List<FabricationService> Services { get; } = new List<FabricationService>();
        internal Dictionary<int, string> MaterialNames { get; } = new Dictionary<int, string>();
        internal Dictionary<int, string> MaterialGroups { get; } = new Dictionary<int, string>();
        internal Dictionary<int, string> InsulationSpecificationNames { get; } = new Dictionary<int, string>();
        internal Dictionary<int, string> InsulationSpecificationGroups { get; } = new Dictionary<int, string>();
        internal Dictionary<int, string> SpecificationNames { get; } = new Dictionary<int, string>();
        internal Dictionary<int, string> SpecificationAbbreviations { get; } = new Dictionary<int, string>();
        internal Dictionary<int, string> ServiceTypeNames { get; } = new Dictionary<int, string>();
        internal Dictionary<int, string> ConnectorNames { get; } = new Dictionary<int, string>();
        internal Dictionary<int, string> ConnectorGroups { get; } = new Dictionary<int, string>();
        internal Dictionary<int, string> AncillaryNames { get; } = new Dictionary<int, string>();
        internal Dictionary<int, string> AncillaryGroups { get; } = new Dictionary<int, string>();
        internal Dictionary<int, FabricationAncillaryType> AncillaryTypes { get; } = new Dictionary<int, FabricationAncillaryType>();
        internal Dictionary<int, string> CustomDataNames { get; } = new Dictionary<int, string>();
        internal Dictionary<int, FabricationCustomDataType> CustomDataTypes { get; } = new Dictionary<int, FabricationCustomDataType>();

        public Document Document { get; private set; }

        public static FabricationConfiguration GetFabricationConfiguration(Document document) =>
            configurations.GetValue(document, d => new FabricationConfiguration { Document = d });

        public bool HasValidConfiguration() => IsValid;

        public IList<FabricationService> GetAllServices() => Services.ToList();

        /// <summary>
        /// Returns every service, just as GetAllServices does, whereas Revit lists only the
        /// services loaded in the document.
        /// </summary>
        public IList<FabricationService> GetAllLoadedServices() => Services.ToList();

        /// <summary>The services that fabrication parts of the document use.</summary>
        public IList<FabricationService> GetAllUsedServices() =>
            Services.Where(s => Document.Elements.OfType<FabricationPart>().Any(p => p.ServiceId == s.ServiceId)).ToList();

        public FabricationService GetService(int serviceId) => Services.FirstOrDefault(s => s.ServiceId == serviceId);

        /// <summary>
        /// The part is ignored, so every material is listed, whereas Revit returns only the
        /// materials valid for that part.
        /// </summary>
        public IList<int> GetAllMaterials(FabricationPart part) => MaterialNames.Keys.ToList();

        public string GetMaterialName(int materialId) => Name(MaterialNames, materialId);

        public string GetMaterialGroup(int materialId) => Name(MaterialGroups, materialId);

        /// <summary>
        /// The part is ignored, so every insulation specification is listed, whereas Revit returns
        /// only those valid for that part.
        /// </summary>
        public IList<int> GetAllInsulationSpecifications(FabricationPart part) => InsulationSpecificationNames.Keys.ToList();

        public string GetInsulationSpecificationName(int specificationId) => Name(InsulationSpecificationNames, specificationId);

        public string GetInsulationSpecificationGroup(int specificationId) => Name(InsulationSpecificationGroups, specificationId);

        public string GetSpecificationName(int specificationId) => Name(SpecificationNames, specificationId);

        public string GetSpecificationAbbreviation(int specificationId) => Name(SpecificationAbbreviations, specificationId);

        public string GetServiceTypeName(int serviceTypeId) => Name(ServiceTypeNames, serviceTypeId);

        public string GetFabricationConnectorName(int connectorId) => Name(ConnectorNames, connectorId);

        public string GetFabricationConnectorGroup(int connectorId) => Name(ConnectorGroups, connectorId);

        /// <summary>
        /// The includeKits and includeNonKits flags are ignored in this stub; only the ancillary
        /// type filters the ids.
        /// </summary>
        public IList<int> GetAncillaries(FabricationAncillaryType type, bool includeKits, bool includeNonKits) =>
            AncillaryTypes.Where(a => a.Value == type).Select(a => a.Key).ToList();

        public string GetAncillaryName(int ancillaryId) => Name(AncillaryNames, ancillaryId);

        public string GetAncillaryGroup(int ancillaryId) => Name(AncillaryGroups, ancillaryId);

        public bool CustomDataExists(int customId) => CustomDataNames.ContainsKey(customId);

        public IList<int> GetAllPartCustomData() => CustomDataNames.Keys.ToList();

        public string GetPartCustomDataName(int customId) => Name(CustomDataNames, customId);

        public FabricationCustomDataType GetPartCustomDataType(int customId) =>
            CustomDataTypes.TryGetValue(customId, out var type) ? type : default;

        private static string Name(Dictionary<int, string> names, int id) => names.TryGetValue(id, out var name) ? name : string.Empty;
    }

    /// <summary>A fabrication service: its palettes, each a name and its buttons.</summary>
    public class FabricationService
    {
        internal List<(string Name, List<FabricationServiceButton> Buttons)> Palettes { get; } = new List<(string, List<FabricationServiceButton>)>();
        internal List<int> CompatibleServiceIds { get; } = new List<int>();

        public int ServiceId { get; internal set; }

        public string Name { get; internal set; } = string.Empty;

        public string Abbreviation { get; internal set; } = string.Empty;

        public int PaletteCount => Palettes.Count;

        public string GetPaletteName(int palette) => Palettes[palette].Name;

        public int GetButtonCount(int palette) => Palettes[palette].Buttons.Count;

        public FabricationServiceButton GetButton(int palette, int index) => Palettes[palette].Buttons[index];

        /// <summary>The buttons of every palette, palette by palette.</summary>
        public IList<FabricationServiceButton> GetServiceButtons() => Palettes.SelectMany(p => p.Buttons).ToList();

        public bool IsCompatibleWith(FabricationService service) => service == this || CompatibleServiceIds.Contains(service.ServiceId);
    }

    /// <summary>A service button: one part type a condition.</summary>
    public class FabricationServiceButton
    {
        internal List<FabricationPartType> PartTypes { get; } = new List<FabricationPartType>();

        public string Name { get; internal set; } = string.Empty;

        public bool IsAHanger { get; internal set; }

        public int ConditionCount => PartTypes.Count;

        public bool ContainsFabricationPartType(FabricationPartType partType) => PartTypes.Contains(partType);

        /// <summary>
        /// Always null in this stub, unlike Revit, which returns the button's image.
        /// </summary>
        public System.Drawing.Bitmap GetImage() => null;
    }

    public class FabricationAncillaryUsage
    {
        public int AncillaryId { get; internal set; }

        public FabricationAncillaryType Type { get; internal set; }

        public FabricationAncillaryUsageType UsageType { get; internal set; }

        public string ProductCode { get; internal set; } = string.Empty;

        public double Quantity { get; internal set; }

        public double Length { get; internal set; }

        public double AncillaryDepth { get; internal set; }

        public double AncillaryWidthOrDiameter { get; internal set; }
    }

    public class FabricationConnectorInfo
    {
        public int BodyConnectorId { get; internal set; }

        /// <summary>-1 when the connector has no fabrication connector.</summary>
        public int FabricationIndex { get; internal set; } = -1;

        public bool IsValid() => FabricationIndex != -1;
    }

    public class FabricationDimensionDefinition
    {
        public string Name { get; internal set; } = string.Empty;

        public FabricationDimensionType Type { get; internal set; }

        public FabricationDimensionUnitType UnitType { get; internal set; }

        public bool IsModifiable { get; internal set; }
    }

    public class FabricationHostedInfo
    {
        internal Curve BearerCenterline { get; set; }

        public ElementId HostId { get; internal set; } = ElementId.InvalidElementId;

        public Curve GetBearerCenterline() => BearerCenterline;

        public void DisconnectFromHost() => HostId = ElementId.InvalidElementId;

        /// <summary>
        /// The connector and distance are ignored, so only the host id changes, whereas Revit also
        /// moves the hanger onto the host.
        /// </summary>
        public void PlaceOnHost(ElementId hostId, Connector connector, double distance) => HostId = hostId;
    }

    /// <summary>The rods of a hanger: the end position and length of each.</summary>
    public class FabricationRodInfo
    {
        internal List<XYZ> RodEndPositions { get; } = new List<XYZ>();
        internal List<double> RodLengths { get; } = new List<double>();

        public bool CanRodsBeHosted { get; set; }

        /// <summary>
        /// Empty body in this stub, unlike Revit, which attaches the hanger's rods to the structure
        /// above.
        /// </summary>
        public void AttachToStructure()
        {
        }

        public int RodCount => RodLengths.Count;

        public XYZ GetRodEndPosition(int rodIndex) => RodEndPositions[rodIndex];

        public double GetRodLength(int rodIndex) => RodLengths[rodIndex];

        public void SetRodLength(int rodIndex, double length) => RodLengths[rodIndex] = length;
    }

    public class FabricationPartRouteEnd
    {
        internal Connector Connector { get; private set; }

        public static FabricationPartRouteEnd CreateFromConnector(Connector connector) => new FabricationPartRouteEnd { Connector = connector };
    }
}

namespace Autodesk.Revit.DB.Fabrication
{
    public enum FabricationAncillaryType { Hanger, HangingRod, SupportRod }

    public enum FabricationAncillaryUsageType { }

    public enum FabricationCustomDataType { Integer, Real, Text }

    public class FabricationSaveJobOptions
    {
        public FabricationSaveJobOptions(bool includeDynamicHoles)
        {
        }
    }

    public static class FabricationUtils
    {
        /// <summary>
        /// Writes no file in this stub, unlike Revit, which exports the given parts to a PCF file.
        /// </summary>
        public static void ExportToPCF(Document document, IList<ElementId> ids, string filename)
        {
        }
    }
}
