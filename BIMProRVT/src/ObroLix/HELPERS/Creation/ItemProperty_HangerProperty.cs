/*
 * Computes read-only hanger values for a fabrication element, one value per
 * KeyDefinition_BIMProHangerProperty. ReadModelValue looks the definition up in a static map of
 * six getter functions, and each getter receives the property instance. The getters work from the
 * hanger set found by intersecting the parent element with its neighbours, from the element's rod
 * info, or from its fabrication service. These three inputs are Lazy, so each is computed at most
 * once per instance and only when a getter needs it. Writes are ignored, and Clone builds a new
 * instance from the same inputs, so its lazy values are computed again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Maths.Units;
using BradeLia.Revit.Data;
using BradeLia.Revit.ElementSets;
using BradeLia.Revit.Utilities;

namespace ObroLix.HELPERS.Creation
{
    internal class ItemProperty_HangerProperty : ItemProperty
    {
        /// <summary>
        /// Dispatch table from definition to getter. A definition not listed here makes
        /// ReadModelValue return null, and lookup relies on the equality of
        /// KeyDefinition_BIMProHangerProperty.
        /// </summary>
        private static ReadOnlyDictionary<KeyDefinition_BIMProHangerProperty, Func<ItemProperty_HangerProperty, object>> propertyValueMap = 
            new ReadOnlyDictionary<KeyDefinition_BIMProHangerProperty, Func<ItemProperty_HangerProperty, object>>(
            new Dictionary<KeyDefinition_BIMProHangerProperty, Func<ItemProperty_HangerProperty, object>>
            {
                { KeyDefs.BIMPro.Ancillaries, getAnillaries },
                { KeyDefs.BIMPro.BottomOfPipeInsulationElevation, getBottomOfPipeInsulationElevation },
                { KeyDefs.BIMPro.Dimensions, getDimensions },
                { KeyDefs.BIMPro.Group, getGroup },
                { KeyDefs.BIMPro.RodCount, getRodCount },
                { KeyDefs.BIMPro.RodDiameter, getRodDiameter }
           });

        /// <summary>
        /// Categories treated as structure when getBottomOfPipeInsulationElevation casts downward
        /// from a hanger.
        /// </summary>
        static readonly ReadOnlyCollection<BuiltInCategory> structuralCategories =
            new ReadOnlyCollection<BuiltInCategory>(new List<BuiltInCategory>
            {
                BuiltInCategory.OST_Floors,
                BuiltInCategory.OST_Roofs,
                (BuiltInCategory)(-2000601),
                (BuiltInCategory)(-2000591),
                BuiltInCategory.OST_StructuralFoundation,
                BuiltInCategory.OST_StructuralFraming,
                BuiltInCategory.OST_StructuralTruss
            });

        #region Fields

        /// <summary>
        /// Each is deferred because it needs Revit queries; the hanger set initializer runs an
        /// intersection search over the model.
        /// </summary>
        private Lazy<FabricationRodInfo> hangerRodInfoInitializer;
        private Lazy<HangerSet> parenteHangerSetInitializer;
        private Lazy<FabricationService> fabricationServiceInitializer;
        #endregion

        #region Properties
        public override bool IsInstance { get; }

        protected internal override object SourceObject => parentElement;

        protected internal override bool IsString { get; }

        protected internal override KeyDefinition GetKeyDefinition() => PropertyDefiniton;

        protected internal override object Clone() => new ItemProperty_HangerProperty(parentElement, config, PropertyDefiniton, hangerView_3D) { _key = _key };

        /// <summary>
        /// Length, Angle and Weight values use their DisplayValue. Everything else, including the
        /// strings most getters return, falls back to ToString, and null stays null.
        /// </summary>
        private protected override string ReadModelDisplayValue()
        {
            var result = this.ReadModelValue();
            switch(result)
            {
                case Length len: return len.DisplayValue;
                case Angle ang: return ang.DisplayValue;
                case Weight wt: return wt.DisplayValue;
                default:
                    return result?.ToString();
            }
        }
        private protected override object ReadModelValue()
        {
            if (propertyValueMap.TryGetValue(PropertyDefiniton, out var f))
                return f(this);
            else
                return default;
        }

        /// <summary>
        /// Writes are discarded; every value here is computed from the model.
        /// </summary>
        private protected override void WriteValueToModel(object value)
        {
            return;
        }

        protected internal override string Source { get; } = "BIMPro Hanger Property";

        protected internal override bool IsNumber { get; } = true;

        public KeyDefinition_BIMProHangerProperty PropertyDefiniton { get; }
        private Element parentElement { get; }
        private FabricationConfiguration config { get; }

        private View3D hangerView_3D {  get; }

        private FabricationRodInfo hangerRodInfo => hangerRodInfoInitializer.Value;

        private HangerSet parentHangerSet => parenteHangerSetInitializer.Value;

        private FabricationService FabricationService => this.fabricationServiceInitializer.Value;
        #endregion

        #region Constructors

        public ItemProperty_HangerProperty() { }

        /// <summary>
        /// The hanger set, rod info and service are wrapped in Lazy instead of being computed here,
        /// so construction does no model queries. Rod info and service are taken from element cast
        /// to FabricationPart, not from the hanger set.
        /// </summary>
        public ItemProperty_HangerProperty(Element element, FabricationConfiguration config,
            KeyDefinition_BIMProHangerProperty propertyDefinition, View3D fpHangerView3d) : base(propertyDefinition.PropertyName, PropertySource.BIMProHangerProperty)
        {
            PropertyDefiniton = propertyDefinition;
            parentElement = element;
            this.config = config;
            hangerView_3D = fpHangerView3d;
            parenteHangerSetInitializer = new Lazy<HangerSet>(() => getParentHangerSet());

            hangerRodInfoInitializer = new Lazy<FabricationRodInfo>(() => (element as FabricationPart).GetRodInfo());
            fabricationServiceInitializer = new Lazy<FabricationService>(() => FabricationParts.GetFabricationService(element as FabricationPart, element.Document));
        }

        /// <summary>
        /// HangerSet is built from the parent element and the elements that intersect it; the
        /// getters read its Hanger and SupportedStraightElements.
        /// </summary>
        private HangerSet getParentHangerSet()
        {
            var intersectingElements = BradeLia.Revit.Utilities.ElementUtils.GetIntersectingElements(parentElement);
            return new HangerSet(parentElement, intersectingElements);
        }
        #endregion

        #region PropertyMaps

        /// <summary>
        /// Each ancillary usage becomes Name[Quantity; Length], with the name from the
        /// configuration and the length in fractional feet-inches. Entries are joined with ;, so
        /// two usages give A[2; L1];B[1; L2]. Returns null when the hanger is not a
        /// FabricationPart.
        /// </summary>
        static object getAnillaries(ItemProperty_HangerProperty hangerProp)
        {
            var fabHanger = hangerProp.parentHangerSet.Hanger as FabricationPart;
            if (fabHanger is null) return null;

            List<string> strings = fabHanger.GetPartAncillaryUsage()
                .Select(x => (hangerProp.config.GetAncillaryName(x.AncillaryId), x.Quantity.ToString(),
                new Length(x.Length, LengthUnits.FractionalFootInches).DisplayValue))
                .Select(x => $"{x.Item1}[{x.Item2}; {x.Item3}]").ToList();

            return string.Join(";", strings);
        }

        /// <summary>
        /// Height from the structure or level below up to the lowest supported straight fabrication
        /// part at the hanger origin. Returns null without a fabrication hanger or without any such
        /// part.
        /// </summary>
        static object getBottomOfPipeInsulationElevation(ItemProperty_HangerProperty hangerProp)
        {
            var fabHanger = hangerProp.parentHangerSet.Hanger as FabricationPart;
            if (fabHanger is null) return null;
            var pipes = hangerProp.parentHangerSet.SupportedStraightElements
                .Select(x => x as FabricationPart).Where(x => x is not null).ToList();

            if (pipes.Count < 1) return null;

            var lowestPipeElevation = FabricationUtils.GetLowestElevationAtPoint(pipes, fabHanger.Origin);

            // Casts a ray straight down from the hanger origin in the hanger 3D view, also
            // searching linked models, and keeps the nearest hit among structuralCategories.
            var adskDocumentObstruction = new ReferenceIntersector(
                new ElementMulticategoryFilter(structuralCategories), FindReferenceTarget.All, hangerProp.hangerView_3D)
            { FindReferencesInRevitLinks = true }.FindNearest(fabHanger.Origin, XYZ.BasisZ.Negate());
            var adskFloorPt = adskDocumentObstruction?.GetReference()?.GlobalPoint;

            // Without a structural hit, the elevation of the level below the origin is used.
            // Example: a lowest part at 12.5 ft and a slab hit at 2.0 ft give 10.5 ft, returned as
            // a fractional feet-inches display string.
            double floorElevation = adskDocumentObstruction is not null ? adskFloorPt.Z : LevelUtils.GetElevationBelow(fabHanger.Document, fabHanger.Origin.Z);

            return new Length(lowestPipeElevation - floorElevation, LengthUnits.FractionalFootInches).DisplayValue;
        }

        /// <summary>
        /// Builds one Name [ value ]; entry per recognised dimension and concatenates them with no
        /// separator, so the trailing ; in each entry divides them.
        /// </summary>
        static object getDimensions(ItemProperty_HangerProperty hangerProp)
        {
            var fabHanger = hangerProp.parentHangerSet.Hanger as FabricationPart;
            if (fabHanger is null) return null;
            var fabDims = fabHanger.GetDimensions();
            List<string> dimStrings = new List<string>();
            foreach (var fabDim in fabDims)
            {
                var dim = fabHanger.GetDimensionValue(fabDim);
                string dimRepr = String.Empty;
                // Hanger-to-support, hanger-to-structure, pipe offset, rod length and template
                // dimensions display in fractional feet-inches, and rod size in fractional inches.
                // Any other type leaves dimRepr empty and is omitted.
                switch (fabDim.Type)
                {
                    case FabricationDimensionType.EDS_HangerToSupport:
                    case FabricationDimensionType.EDS_HangerToStructure:
                    case FabricationDimensionType.EDS_PipeOffset:
                    case FabricationDimensionType.EDS_RodLength:
                        dimRepr = new Length(dim, LengthUnits.FractionalFootInches).DisplayValue;
                        break;

                    case FabricationDimensionType.EDS_RodSize:
                        dimRepr = new Length(dim, LengthUnits.FractionalInches).DisplayValue;
                        break;

                    case FabricationDimensionType.EDS_TemplateDimension:
                        dimRepr = new Length(dim, LengthUnits.FractionalFootInches).DisplayValue;
                        break;

                }

                if (!String.IsNullOrEmpty(dimRepr)) dimStrings.Add($"{fabDim.Name} [ {dimRepr} ];");
            }

            return string.Join(String.Empty, dimStrings);
        }

        /// <summary>
        /// Group name of the fabrication service, which is looked up lazily from the parent element
        /// rather than from the hanger set's hanger.
        /// </summary>
        static object getGroup(ItemProperty_HangerProperty hangerProp)
        {
            var fabHanger = hangerProp.parentHangerSet.Hanger as FabricationPart;
            if (fabHanger is null) return null;
            return FabricationParts.GetFabricationServiceGroupName(hangerProp.FabricationService, fabHanger.Document);
        }

        static object getRodCount(ItemProperty_HangerProperty hangerProp)
        {
            // The hanger set check only gates the result; the count itself comes from the rod info
            // read from the parent element.
            if (hangerProp.parentHangerSet.Hanger is not FabricationPart fabHanger) return null;

            return hangerProp.hangerRodInfo.RodCount;
        }

        /// <summary>
        /// Rod size of the hanger set's hanger, as a fractional feet-inches display string.
        /// </summary>
        static object getRodDiameter(ItemProperty_HangerProperty hangerProp)
        {
            var fabHanger = hangerProp.parentHangerSet.Hanger as FabricationPart;
            if (fabHanger is null) return null;

            return fabHanger.GetRodSizeValue(LengthUnits.FractionalFootInches).DisplayValue;
        }
    #endregion
    }
}
