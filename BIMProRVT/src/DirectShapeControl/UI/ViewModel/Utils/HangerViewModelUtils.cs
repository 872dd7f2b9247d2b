/*
 * Builds the option lists and default picks shown by hanger editors. These cover primary anchors
 * filtered by rod or wire size, secondary anchors that can join a given primary anchor, and rod
 * diameters, channel depths, wires, tiers, couplers and beam attachment side modes. Primary anchor
 * lists merge descriptions from the anchor manager with catalog anchors, then remove duplicates
 * and sort by name. Secondary anchors come from looking up a primary anchor by description and
 * matching its dimensions against the anchors allowed for a wire abbreviation; that same match
 * filters primary anchors and drives the warning built when nothing fits. The class keeps no
 * state; it reads singleton managers and the catalog register.
 */
using DirectShapeControl.Model;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Static;
using DirectShapeControl.UI.ViewModel.SelectLists;
using DirectShapeModel;
using DirectShapeModel.CableHangerSystems.WireAttachments.SecondaryAnchors;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors;
using DirectShapeModel.PrimaryAnchors.Models;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using Rules.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DirectShapeUI.ViewModel.CableHangers;

namespace DirectShapeControl.UI.ViewModel.Utils
{
    internal class HangerViewModelUtils
    {
        /// <summary>
        /// A plain double size is read as decimal feet before delegating to the Length overload.
        /// </summary>
        public static IEnumerable<string> GetPossiblePrimaryAnchors(WireRodTypes wireRodType, double wireSize, string wireAbbreviation)
        => GetPossiblePrimaryAnchors(wireRodType, new Length(wireSize, LengthUnits.DecimalFeet), wireAbbreviation);
        public static IEnumerable<string> GetPossiblePrimaryAnchors(WireRodTypes wireRodType, Length wireSize, string wireAbbreviation)
        {
            // A null or invalid size yields an empty list rather than querying the managers.
            if(wireSize == null || !wireSize.IsValid)
                return new List<string>();

            // The catalog lookup takes the size as a number in fractional foot-inch units, while
            // the anchor manager below takes the Length itself.
            var wireAsDouble = wireSize[LengthUnits.FractionalFootInches];
            // Rods get only the anchor descriptions matching the diameter; wire and other types
            // start from every description.
            var visual = wireRodType == WireRodTypes.ROD
                    ? Model.Anchors.Management.AnchorManager.GetAnchorDescriptionsByDiameter(wireSize)
                    : Model.Anchors.Management.AnchorManager.GetAnchorDescriptions();   

            // For rods the predicate is always true, so this filter only removes anchors for wire
            // and other types that have no fitting secondary anchor.
            var anchorNames = visual
                        .Where(anchor => PrimaryAnchorHasValidSecondaryAnchorsToChoose(wireRodType, anchor, wireAbbreviation));
            
            // Catalog anchors are kept when the wire attaches to them directly or a secondary
            // anchor fits. Both sources are merged by visual name, so a name found in both appears
            // once in the sorted result.
            return anchorNames
                .Concat(
                    (wireRodType == WireRodTypes.ROD
                        ? CatalogRegister.Instance.GetPrimaryAnchors(wireRodType, wireAsDouble)
                        : CatalogRegister.Instance.GetPrimaryAnchors())
                    .Where(anchor => IsSelfWireAttachable(anchor, wireAbbreviation) || PrimaryAnchorHasValidSecondaryAnchorsToChoose(wireRodType, anchor.VisualName, wireAbbreviation))
                    .Select(anchor => anchor.VisualName))
                .Distinct().OrderBy(name => name);
        }

        /// <summary>
        /// Rods always pass. Other types pass only when GetPossibleSecondaryAnchors finds at least
        /// one match for this anchor and wire abbreviation.
        /// </summary>
        public static bool PrimaryAnchorHasValidSecondaryAnchorsToChoose(
            WireRodTypes wireRodType, 
            string anchorVisualName, 
            string wireAbbreviation)
        => wireRodType == WireRodTypes.ROD || GetPossibleSecondaryAnchors(anchorVisualName, wireAbbreviation).Any();

        /// <summary>
        /// An empty description gives an empty sequence at once. An unknown description leaves
        /// anchor null, and GetSecondaryAnchors then also returns empty.
        /// </summary>
        public static IEnumerable<DefaultItem> GetPossibleSecondaryAnchors(string primaryAnchorAnchorDescription, string wireAbbreviation)
        {
            if (string.IsNullOrEmpty(primaryAnchorAnchorDescription))
            {
                return Enumerable.Empty<DefaultItem>();
            }
            var anchor = PrimaryAnchorManager.GetInstance().GetAnchorByDescription(primaryAnchorAnchorDescription);

            if(anchor != null)
            {
                // The found anchor's Description is overwritten with the text it was looked up by.
                anchor.Description = primaryAnchorAnchorDescription;
            }

            return GetSecondaryAnchors(anchor?.DimensionBase, wireAbbreviation);
        }
        
        /// <summary>
        /// Duplicates are removed and names sorted before DIFFERENT_VALUES is appended, so that
        /// marker always sits last whatever its spelling.
        /// </summary>
        public static IEnumerable<string> GetPossibleWiredPrimaryAnchors()
        {
            var anchors = Model.Anchors.Management.AnchorManager.GetAnchorDescriptions();
            return CatalogRegister.GetPrimaryAnchorVisualNames().Concat(anchors).Distinct().OrderBy(name => name).Append(Constants.DIFFERENT_VALUES);
        }

        /// <summary>
        /// The wireSize text is passed on as the wire abbreviation for the secondary anchor match.
        /// A null anchor gives an empty list with both strings empty, and the result bundles the
        /// list with the two texts.
        /// </summary>
        public static DirectShapeUI.ViewModel.CableHangers.CableClevisHangerViewModel.SecondaryAnchorValidationResult GetValidatedSecondaryAnchors(PrimaryAnchor anchor, string wireSize)
        {
            var secondaryAnchors = GetSecondaryAnchors(anchor?.DimensionBase, wireSize);
            string warningMessage = string.Empty;
            string fullDetails = string.Empty;

            // Warning text is built only when an anchor is given and no secondary anchor fits.
            // Otherwise both strings stay empty.
            if (anchor != null && (secondaryAnchors == null || !secondaryAnchors.Any()))
            {
                warningMessage = CreateWarningMessage(wireSize, anchor.Description);
                fullDetails = CreateWarningDetails(wireSize, anchor);
            }
            return new DirectShapeUI.ViewModel.CableHangers.CableClevisHangerViewModel.SecondaryAnchorValidationResult(secondaryAnchors, warningMessage, fullDetails);
        }

        /// <summary>
        /// Precedence: the condition's TopHardwareDescription, then the first name in the sorted
        /// primary anchor list, then an empty string when that list is empty.
        /// </summary>
        public static string GetAvaliablePrimaryAnchor(HangerSettingsConditions condition, WireRodTypes wireRodType, double rodDiameter, string wireAbbreviation = "")
        => condition.TopHardwareDescription
            ?? GetPossiblePrimaryAnchors(wireRodType, rodDiameter, wireAbbreviation).FirstOrDefault()
            ?? string.Empty;

        /// <summary>
        /// Returns the condition's explicit type, otherwise the first possible secondary anchor,
        /// otherwise LOOP_END.
        /// </summary>
        public static WireSecondaryAnchorTypes GetAvaliableSecondaryAnchor(
        HangerSettingsConditions condition,
        string primaryAnchorAnchorDescription,
        string wireAbbreviation = "")
        {
            // Any type other than NONE set in the condition wins without a lookup.
            if (condition.SecondaryAnchorType != WireSecondaryAnchorTypes.NONE)
                return condition.SecondaryAnchorType;

            var possibleSecondaryAnchors = GetPossibleSecondaryAnchors(primaryAnchorAnchorDescription, wireAbbreviation);

            if (possibleSecondaryAnchors.IsNullOrEmpty())
                return WireSecondaryAnchorTypes.LOOP_END;

            // Each DefaultItem's Value was built from the secondary anchor's WireAttachmentType in
            // GetSecondaryAnchors, which is why it can be cast back to the enum.
            return (WireSecondaryAnchorTypes)possibleSecondaryAnchors.FirstOrDefault().Value;
        }

        public static string GetRodTypeContent(bool isFlexDuct)
        => isFlexDuct
            ? "Wire/Strap"
            : "Wire/Rod/Strap";

        /// <summary>
        /// True only for a duct rule whose shape is FLEX; any non-duct rule gives false.
        /// </summary>
        public static bool GetsIsFlexDuctFlag(bool isDuctRule, global::Rules.DuctShapeType ductShapeType)
        => isDuctRule && ductShapeType == global::Rules.DuctShapeType.FLEX;

        public static bool IsDifferentValuesAnchor(DirectShapeControl.Model.RodModel rod)
        => IsDifferentValuesAnchor(rod.RodTopHardware, rod.Anchor);
        /// <summary>
        /// True when the top hardware is one the primary anchor manager lists, or None, and the
        /// anchor name is not the DIFFERENT_VALUES marker.
        /// </summary>
        public static bool IsDifferentValuesAnchor(RodTopHardware currentRodTopHardwares, string anchorName)
        => (PrimaryAnchorManager.GetInstance().RodTopHardwares.Contains(currentRodTopHardwares)
            || currentRodTopHardwares == RodTopHardware.None)
            && anchorName != Constants.DIFFERENT_VALUES;

        /// <summary>
        /// Generates a list of possible primary anchor descriptions based on the provided rod diameter.
        /// </summary>
        /// <param name="diameter">The diameter of the rod.</param>
        /// <returns>A list of string representing the available primary anchors.</returns>
        internal static List<string> GetAnchorsList(Length diameter)
        {
            // Passing an empty abbreviation is fine here because the rod path never checks
            // secondary anchors.
            var result = GetPossiblePrimaryAnchors(WireRodTypes.ROD, diameter, string.Empty).ToList();
            result.Add(Constants.DIFFERENT_VALUES);
            return result;
        }

        /// <summary>
        /// Generates a list of possible primary anchor descriptions based on the provided rod diameter.
        /// </summary>
        /// <param name="diameter">The diameter of the rod.</param>
        /// <returns>A list of string representing the available anchors.</returns>
        internal static List<string> GetAnchorsList(double diameter)
        => GetAnchorsList(new Length(diameter, LengthUnits.DecimalFeet));

        /// <summary>
        /// Offers StrutNut then Bolt, as their descriptions, and GetHangerToHangerAttachment maps
        /// that text back.
        /// </summary>
        internal static List<string> GetHangerToHangerAttachments()
        => new List<string>
        {
            RodTopHardware.StrutNut.GetDescription(),
            RodTopHardware.Bolt.GetDescription()
        };

        /// <summary>
        /// Text that matches no RodTopHardware description maps to None.
        /// </summary>
        internal static RodTopHardware GetHangerToHangerAttachment(string value)
        => value.GetByDescription<RodTopHardware>() ?? RodTopHardware.None;

        /// <summary>
        /// Keeps the old anchor when one with the same Number exists for the new diameter.
        /// Otherwise it takes the first anchor for that diameter, or null when there is none.
        /// </summary>
        internal static Model.Anchors.Anchor GetNewAnchor(string oldAnchorName, Length diameter)
        {
            var anchors = Model.Anchors.Management.AnchorManager.GetInstance().GetAnchorsByDiameter(diameter);
            return anchors.FirstOrDefault(a => a.Number.Equals(oldAnchorName)) ?? anchors.FirstOrDefault();            
        }

        /// <summary>
        /// Same keep-or-first rule, matching by Name against attachments that fit the diameter in
        /// decimal feet; null when none fit.
        /// </summary>
        internal static DirectShapeModel.CableHangerSystems.WireAttachments.Dimensions.WireAttachment.WireAttachmentDimensions GetNewWireAttachmentDimensions(string oldSKU, Length diameter)
        {
            var wireAttachments = DirectShapeControl.Model.CableHangerSystems.CatalogCableHangerSystemExtensions.GetWireAttachmentsByWireDiameter(DirectShapeModel.Catalogs.CatalogRegister.Instance, diameter[LengthUnits.DecimalFeet]);
            return wireAttachments.FirstOrDefault(attachment => string.Equals(oldSKU, attachment.Name)) ?? wireAttachments.FirstOrDefault();
        }

        /// <summary>
        /// Returns the old SKU if a device of this type still fits the diameter, else the first
        /// fitting device's name, else an empty string.
        /// </summary>
        internal static string GetNewWireLockingDeviceSKU(string oldSKU, Length diameter, WireLockingDeviceTypes deviceType)
        {
            var wireAttachments = DirectShapeControl.Model.CableHangerSystems.CatalogCableHangerSystemExtensions.GetWireLockingDevicesByTypeAndWireDiameter(DirectShapeModel.Catalogs.CatalogRegister.Instance, deviceType, diameter[LengthUnits.DecimalFeet]);
            return wireAttachments.FirstOrDefault(device => string.Equals(oldSKU, device.Name))?.Name ?? wireAttachments.FirstOrDefault()?.Name ?? string.Empty;
        }

        internal static List<DefaultItem> GetDiametersList()
        => GetDefaultItemsFromLengths(Model.Utils.HangerModelUtils.GetPossibleRodSizes(), true);

        /// <summary>
        /// If StrongBack is among the tier types, the strongback rod sizes replace the general
        /// ones; the varies entry is appended either way.
        /// </summary>
        internal static List<DefaultItem> GetDiametersList(IEnumerable<Model.Enums.TrapezeHangerTierTypes> hangerTierTypes)
        {
            if (hangerTierTypes.Contains(Model.Enums.TrapezeHangerTierTypes.StrongBack))
                return GetDefaultItemsFromLengths(Model.Hangers.Settings.TrapezeHangerSettings.GetPossibleRodSizes(Model.Enums.TrapezeHangerTierTypes.StrongBack), true);

            return GetDiametersList();
        }

        /// <summary>
        /// A tier type with no channel dimensions yields an empty list.
        /// </summary>
        internal static List<DefaultItem> GetAvailableChannelDepthsList(
            Model.Enums.TrapezeHangerTierTypes tierType
        )
        {
            var channel = DirectShapeModel.Hangers.Dimensions.Channels.ChannelManager.GetInstance().GetChannelDimensionsByTierType(tierType);
            if(channel == null)
            {
                return new List<DefaultItem>();
            }
            return channel.GetDefaultItemFromAvailableChannelDepths(true);
        }
        /// <summary>
        /// Collects every size name from the SizeRange of all T dimensions into a set, then keeps
        /// only wires whose Name is in that set, each shown by name with its diameter as value.
        /// </summary>
        internal static List<DefaultItem> GetPossibleWires<T>(bool appendVaries = false)
        where T : Model.CableHangerSystems.WireLockingDeviceDimensions
        {
            var dimensionNames = Model.CableHangerSystems.CatalogCableHangerSystemExtensions.GetDimensions<T>(CatalogRegister.Instance).SelectMany(sld => sld.SizeRange).ToHashSet();
            var wires = Model.CableHangerSystems.CatalogCableHangerSystemExtensions.GetWireDimensions(CatalogRegister.Instance).Where(d => dimensionNames.Contains(d.Name))
            .Select(wire => new DefaultItem(wire.Name, wire.Diameter)).ToList();
            if (appendVaries)
                wires.Add(new DefaultItem(Constants.DIFFERENT_VALUES, new Length(Constants.VARIES_VALUE, LengthUnits.DecimalFeet)));
            return wires;
        }

        /// <summary>
        /// Unlike GetPossibleWires, every catalog wire is listed with no size-range filter.
        /// </summary>
        internal static List<DefaultItem> GetPossibleCableStrapHangerWires(bool appendVaries = false)
        {
            var wires = Model.CableHangerSystems.CatalogCableHangerSystemExtensions.GetWireDimensions(CatalogRegister.Instance)
            .Select(wire => new DefaultItem(wire.Name, wire.Diameter)).ToList();
            if (appendVaries)
                wires.Add(new DefaultItem(Constants.DIFFERENT_VALUES, new Length(Constants.VARIES_VALUE, LengthUnits.DecimalFeet)));
            return wires;
        }

        /// <summary>
        /// Tiers are sorted by name in descending order before being turned into elevation items.
        /// </summary>
        internal static List<DefaultItem> GetTiersList(List<Model.TrapezeModel> trapezes)
        => trapezes.OrderByDescending(tier => tier.TierName).Select(tier => GetListItemFromTier(tier)).ToList();

        /// <summary>
        /// Returns empty when there are no primary dimensions, no abbreviation, or the primary
        /// anchor does not need a secondary one. Otherwise an allowed secondary anchor passes only
        /// if its first dimension has a connection size, the connector type is supported, the pair
        /// is not female to female, and any of its connection sizes is among the primary's.
        /// Example: a male primary with sizes {a, b} accepts a female secondary with size b.
        /// </summary>
        internal static IEnumerable<DefaultItem> GetSecondaryAnchors(PrimaryAnchorDimensionsBase primaryDimensions, string rodAbbreviation)
        {
            if (primaryDimensions == null || rodAbbreviation.IsNullOrEmpty() || !primaryDimensions.RequireSecondary)
                return Enumerable.Empty<DefaultItem>();
            return SecondaryAnchorsManager.GetInstance().GetAllowed(rodAbbreviation)
            .Where(a => a.Dimensions.FirstOrDefault().ConnectionSize != null
                        && IsConnectionTypeSupported(primaryDimensions, a)
                        && IsConnecting(primaryDimensions.ConnectorType, a.Dimensions.FirstOrDefault().ConnectorType)
                        && a.Dimensions.Any(dim => primaryDimensions.ConnectionSizes.Contains(dim.ConnectionSize.Value)
                        )
                    )
            .Select(a => new DefaultItem(a.NameCatalog, a.WireAttachmentType));
        }

        internal static BeamAttachmentSideModes GetBeamAttachmentSideMode(RodModel rod)
        {
            if (rod == null || rod.BeamType == BeamTypes.None)
                return BeamAttachmentSideModes.None;
            var type = rod.BeamType;
            var attachment = rod.CenterBeamAttachment;
            if (type == BeamTypes.LType || type == BeamTypes.CType)
                return BeamAttachmentSideModes.CenterSide;
            else if (type == BeamTypes.TType || (type == BeamTypes.KSeriesType && attachment != RodTopHardware.Bolt))
                return BeamAttachmentSideModes.LeftRight;
            else if (type == BeamTypes.IType || (type == BeamTypes.KSeriesType && attachment == RodTopHardware.Bolt))
                return BeamAttachmentSideModes.AllSides;
            else
                return BeamAttachmentSideModes.None;
        }

        internal static BeamAttachmentSideModes GetBeamAttachmentSideMode(StrapUpperAttachmentSettings strapPartsettings)
        {
            if (strapPartsettings == null || strapPartsettings.BeamType == BeamTypes.None)
                return BeamAttachmentSideModes.None;

            var type = strapPartsettings.BeamType;

            if (type == BeamTypes.KSeriesType || type == BeamTypes.IType)
                return BeamAttachmentSideModes.LeftRight;

            return BeamAttachmentSideModes.None;
        }


        /// <summary>
        /// The final expression reduces to isClamp or isTypeK: true for any clamp, or for a bolt on
        /// a K-series beam.
        /// </summary>
        internal static bool IsBeamAttachment(RodModel rodModel)
        {
            if (rodModel == null) return false;
            var isClamp = DirectShapeControl.DirectShapeUtils.BeamAttachmentUtils.IsClamp(rodModel);
            var isTypeK = (rodModel != null && rodModel.RodTopHardware == RodTopHardware.Bolt && rodModel?.BeamType == BeamTypes.KSeriesType);
            return (isClamp && !isTypeK) || isTypeK;
        }

        /// <summary>
        /// A null rod gives false; only I, C and K-series beams show the top connection.
        /// </summary>
        internal static bool IsTopConnectionVisible(RodModel rod)
        {
            var beamType = rod?.BeamType;
            if (!beamType.HasValue)
                return false;
            return beamType == BeamTypes.IType || beamType == BeamTypes.CType || beamType == BeamTypes.KSeriesType;
        }

        /// <summary>
        /// Bolt or StrutNut top hardware means hanger-to-hanger mode; a null rod gives false.
        /// </summary>
        internal static bool IsHangerToHangerMode(RodModel rodModel)
        => rodModel?.RodTopHardware == RodTopHardware.Bolt
        || rodModel?.RodTopHardware == RodTopHardware.StrutNut;

        /// <summary>
        /// The diameter is read as decimal feet before the coupler manager looks up names.
        /// </summary>
        internal static List<string> GetCouplerProductsNames(double diameter)
        => Model.Couplers.Management.CouplerManager.GetInstance()
        .GetCouplerProductsNamesByDiameter(new Length(diameter, LengthUnits.DecimalFeet));

        /// <summary>
        /// Keeps names of the given products compatible with the diameter, read as decimal feet,
        /// preserving their order.
        /// </summary>
        internal static List<string> GetCouplerProductsNames(List<Model.Couplers.CouplerProduct> couplerProduct, double diameter)
        {
            var lengthDiameter = new Length(diameter, LengthUnits.DecimalFeet);
            return couplerProduct.Where(cp => cp.IsCompatibleWith(lengthDiameter))
                                 .Select(c => c.Name).ToList();

        }

        /// <summary>
        /// A null hanger type gives an empty list. Types known to the cable hanger manager use its
        /// wire diameters. Other types use rod sizes, where each size's decimal-inch number is
        /// re-wrapped as a fractional-inch Length. The varies entry here carries a string value,
        /// not a Length as elsewhere.
        /// </summary>
        internal static List<DefaultItem> GetDiameterDefaultItemsByHangerType(string hangerType, bool includeVaries = false)
        {
            if (hangerType == null)
                return new List<DefaultItem>();

            var hangerTypesManager = DirectShapeModel.Enums.CableHangers.CableHangerTypesManager.GetInstance();
            var wireDiameters = hangerTypesManager.HasHangerType(hangerType)
                ? hangerTypesManager.GetWireDiameters(hangerType)
                : GetDefaultItemsFromLengths(DirectShapeControl.Model.Hangers.HangerSettings.GetPossibleRodSizes(hangerType).Select(size => new Length(size[LengthUnits.DecimalInches], LengthUnits.FractionalInches)));

            if (includeVaries)
                wireDiameters.Add(new DefaultItem(Constants.DIFFERENT_VALUES, "<direct_varies>"));

            return wireDiameters;
        }

        /// <summary>
        /// Copies only the five top-attachment and beam fields; all other rod fields are left as
        /// they were.
        /// </summary>
        internal static void UpdateRodBySettings(RodModel rod, RodModel rodSettings)
        {
            rod.RodTopHardware = rodSettings.RodTopHardware;
            rod.CloseClampAttachment = rodSettings.CloseClampAttachment;
            rod.ClampTopOfBeam = rodSettings.ClampTopOfBeam;
            rod.BeamType = rodSettings.BeamType;
            rod.CenterBeamAttachment = rodSettings.CenterBeamAttachment;
        }

        /// <summary>
        /// Label is the tier name plus the elevation caption. The value reads "bottom | top", with
        /// either side replaced by DIFFERENT_VALUES when it equals VARIES_VALUE.
        /// </summary>
        private static DefaultItem GetListItemFromTier(Model.TrapezeModel tier)
        {
            return new DefaultItem(
                 tier.TierName + " " + Constants.UI.Properties.ELEVATION,
                (tier.BotElevation != Constants.VARIES_VALUE ? new Length(tier.BotElevation, LengthUnits.FractionalFootInches).ToString() : Constants.DIFFERENT_VALUES)
               + " | " + (tier.TopElevation != Constants.VARIES_VALUE ? new Length(tier.TopElevation, LengthUnits.FractionalFootInches).ToString() : Constants.DIFFERENT_VALUES));
        }

        /// <summary>
        /// Display text is the length in fractional inches while the item keeps the Length as its
        /// value; appendVaries adds the DIFFERENT_VALUES entry with VARIES_VALUE in decimal feet.
        /// </summary>
        private static List<DefaultItem> GetDefaultItemsFromLengths(IEnumerable<Length> lengths, bool appendVaries = false)
        {
            var result = lengths.Select(length => new DefaultItem(length.Format(LengthUnits.FractionalInches), length)).ToList();
            if (appendVaries)
                result.Add(new DefaultItem(Constants.DIFFERENT_VALUES, new Length(Constants.VARIES_VALUE, LengthUnits.DecimalFeet)));
            return result;
        }



        /// <summary>
        /// A null or empty supported list means the primary anchor accepts any connector type.
        /// </summary>
        private static bool IsConnectionTypeSupported(PrimaryAnchorDimensionsBase primaryDimensions, DirectShapeModel.CableHangerSystems.WireAttachments.SecondaryAnchors.SecondaryAnchor secondaryAnchor)
        {
            return primaryDimensions.SupportedConnectionTypes.IsNullOrEmpty()
                                                   || primaryDimensions.SupportedConnectionTypes.Contains(
                                                            secondaryAnchor.Dimensions.FirstOrDefault().ConnectorType);
        }

        /// <summary>
        /// Only a female to female pair is rejected; for example Female with Male, or Male with
        /// Male, returns true.
        /// </summary>
        private static bool IsConnecting(BoltConnectorType type1, BoltConnectorType type2)
        => !(type1 == BoltConnectorType.Female && type2 == BoltConnectorType.Female);

        /// <summary>
        /// Short message naming the wire size and primary anchor, used as the headline warning.
        /// </summary>
        private static string CreateWarningMessage(string wireSize, string primaryAnchor) =>
            $"There are no secondary anchors, which support \"{wireSize}\" wire size and \"{primaryAnchor}\" primary anchor.";

        /// <summary>
        /// Builds a multi-line explanation. The first line gives the primary anchor's connector
        /// type and sizes. It then lists the secondary anchors allowed for the wire, and each of
        /// them on an indented line beginning with "-", with its connector kind and sizes.
        /// </summary>
        private static string CreateWarningDetails(string wireSize, PrimaryAnchor anchor)
        {
            string primaryName = anchor.DimensionBase.VisualName;
            string primaryConnectorTypeDescription = anchor.DimensionBase.ConnectorType.GetDescription();

            IEnumerable<DirectShapeModel.CableHangerSystems.WireAttachments.SecondaryAnchors.SecondaryAnchor> secondaryAnchors = DirectShapeModel.CableHangerSystems.WireAttachments.SecondaryAnchors.SecondaryAnchorsManager
                .GetInstance().GetAllowed(wireSize);

            string secondarySupportedWires = string.Join(", ", secondaryAnchors.Select(a => a.NameCatalog));

            IEnumerable<string> secondarySupportedSizes = secondaryAnchors
                .ToDictionary(a => a, a => a.GetConnectionSizes())
                .Select(size =>
                    $"{size.Key.NameCatalog} supports {size.Key.ConnectorDescription} connections: ({string.Join(", ", size.Value)})"
                );

            string primarySupportedSizes = $"{primaryName} primary anchor supports {primaryConnectorTypeDescription} connections: ({string.Join(", ", anchor.GetConnectionSizes())})";

            string tierDetails =
                $"{primarySupportedSizes}\n" +
                $"\"{wireSize}\" supports: {secondarySupportedWires} but also \n  -{string.Join("\n  -", secondarySupportedSizes)}";

            return tierDetails;
        }

        /// <summary>
        /// A wire attaches directly when the anchor needs no secondary anchor and its supported
        /// range contains the wire abbreviation; a null range counts as no match.
        /// </summary>
        private static bool IsSelfWireAttachable(PrimaryAnchorDimensionsBase anchor, string wireAbbreviation)
        => !anchor.RequireSecondary && (anchor.SupportedWireSizeRange?.Contains(wireAbbreviation) ?? false);
    }
}
