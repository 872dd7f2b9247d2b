/*
 * Gathers the text names of hanger parameters in one static class, so other code can refer to them
 * through fields instead of string literals. Nearly every string field copies the PropertyName of
 * the KeyDefs.HangerWorks entry with the same name when the class is first initialized. Two Guid
 * fields hold fixed identifiers beside them. Three lookup methods turn a 1-based tier index from 1
 * to 5 into the matching attachment, attachment elevation or attachment facing-down name. They
 * read the fields at call time and return an empty string for any other index.
 */
using BradeLia.Data;
using System;

namespace MelleVik.MepSystems
{
    /// <summary>
    /// The class is static and has no instances, so all its state is the public static fields
    /// below. These are plain assignable fields, not constants or readonly fields. A value assigned
    /// to one of them anywhere in the program is therefore seen by every later reader, including
    /// the three lookup methods at the end.
    /// </summary>
    public static class ParameterName
    {
        /// <summary>
        /// Parsed from literal text once, during type initialization. The Guid string constructor
        /// throws on text it cannot parse, and a throw here would reach the first code that touches
        /// the class as a TypeInitializationException.
        /// </summary>
        public static Guid Anchor1ElevationID = new Guid("655e297f-f0bf-4413-b4f0-efdb3e37408e");
        /// <summary>
        /// Held as a Guid, while Attachment1Elevation further down holds a text name taken from
        /// KeyDefs. The two fields are independent, and nothing in this class ties this identifier
        /// to that name.
        /// </summary>
        public static Guid Attachment1ElevationID = new Guid("5dca53e7-1a2f-48eb-bf6a-0415192c74f2");

        /// <summary>
        /// From here on, each string field takes the PropertyName of the KeyDefs.HangerWorks entry
        /// with the same name; the only exceptions are LowerHardwareType and UpperHardwareType.
        /// Static initializers run once, in textual order, so each field keeps the string
        /// PropertyName gave at that moment and does not follow any later change to it.
        /// </summary>
        public static string AdditionalMaterialLength = KeyDefs.HangerWorks.AdditionalMaterialLength.PropertyName;
        public static string AdditionalSupportMaterialLength = KeyDefs.HangerWorks.AdditionalSupportMaterialLength.PropertyName;
        /// <summary>
        /// Anchor names come in numbered pairs, 1 and 2, for the anchor itself, its visibility,
        /// elevation, shear and tension. Unlike the attachment names, they have no tier lookup
        /// method, so callers pick the numbered field directly.
        /// </summary>
        public static string Anchor1 = KeyDefs.HangerWorks.Anchor1.PropertyName;
        public static string Anchor1Visibility = KeyDefs.HangerWorks.Anchor1Visibility.PropertyName;
        public static string Anchor2Visibility = KeyDefs.HangerWorks.Anchor2Visibility.PropertyName;
        public static string Anchor1Elevation = KeyDefs.HangerWorks.Anchor1Elevation.PropertyName;
        public static string Anchor1Shear = KeyDefs.HangerWorks.Anchor1Shear.PropertyName;
        public static string Anchor1Tension = KeyDefs.HangerWorks.Anchor1Tension.PropertyName;
        public static string Anchor2 = KeyDefs.HangerWorks.Anchor2.PropertyName;
        public static string Anchor2Elevation = KeyDefs.HangerWorks.Anchor2Elevation.PropertyName;
        public static string Anchor2Shear = KeyDefs.HangerWorks.Anchor2Shear.PropertyName;
        public static string Anchor2Tension = KeyDefs.HangerWorks.Anchor2Tension.PropertyName;
        public static string AnchorSupportOffset = KeyDefs.HangerWorks.AnchorSupportOffset.PropertyName;
        public static string AnchorSupportRecessDepth = KeyDefs.HangerWorks.AnchorSupportRecessDepth.PropertyName;
        public static string AttachmentCutLength = KeyDefs.HangerWorks.AttachmentCutLength.PropertyName;
        public static string AttachmentCutRoundingIncrement = KeyDefs.HangerWorks.AttachmentCutRoundingIncrement.PropertyName;
        public static string AttachmentElevationToClampTop = KeyDefs.HangerWorks.AttachmentElevationToClampTop.PropertyName;
        /// <summary>
        /// Bending, Compression, Deflection, Shear and Tension each come as a set of four names:
        /// the bare name plus Capacity, DCR and Demand variants. Capacity, DCR and Demand also
        /// appear on their own, without a prefix, as separate strings.
        /// </summary>
        public static string Bending = KeyDefs.HangerWorks.Bending.PropertyName;
        public static string BendingCapacity = KeyDefs.HangerWorks.BendingCapacity.PropertyName;
        public static string BendingDCR = KeyDefs.HangerWorks.BendingDCR.PropertyName;
        public static string BendingDemand = KeyDefs.HangerWorks.BendingDemand.PropertyName;
        /// <summary>
        /// BodyQuantity, CouplingQuantity, StiffenerQuantity and ZoneOfInfluenceRadius each have an
        /// unnumbered name plus numbered 1 and 2 variants. The three are distinct strings, so a
        /// value written under one name is not seen under the others.
        /// </summary>
        public static string BodyQuantity = KeyDefs.HangerWorks.BodyQuantity.PropertyName;
        public static string BodyQuantity1 = KeyDefs.HangerWorks.BodyQuantity1.PropertyName;
        public static string BodyQuantity2 = KeyDefs.HangerWorks.BodyQuantity2.PropertyName;
        public static string BottomOfSupportMinimumExtension = KeyDefs.HangerWorks.BottomOfSupportMinimumExtension.PropertyName;
        public static string BraceType = KeyDefs.HangerWorks.BraceType.PropertyName;
        public static string CalculatedSupportSpan = KeyDefs.HangerWorks.CalculatedSupportSpan.PropertyName;
        public static string CalculatedSupport1Length = KeyDefs.HangerWorks.CalculatedSupport1Length.PropertyName;
        public static string CalculatedSupport2Length = KeyDefs.HangerWorks.CalculatedSupport2Length.PropertyName;
        public static string Capacity = KeyDefs.HangerWorks.Capacity.PropertyName;
        public static string ClampDiameter = KeyDefs.HangerWorks.ClampDiameter.PropertyName;
        public static string ClampHeight = KeyDefs.HangerWorks.ClampHeight.PropertyName;
        public static string ClampThickness = KeyDefs.HangerWorks.ClampThickness.PropertyName;
        public static string Compression = KeyDefs.HangerWorks.Compression.PropertyName;
        public static string CompressionCapacity = KeyDefs.HangerWorks.CompressionCapacity.PropertyName;
        public static string CompressionDCR = KeyDefs.HangerWorks.CompressionDCR.PropertyName;
        public static string CompressionDemand = KeyDefs.HangerWorks.CompressionDemand.PropertyName;
        public static string CouplingQuantity = KeyDefs.HangerWorks.CouplingQuantity.PropertyName;
        public static string CouplingQuantity1 = KeyDefs.HangerWorks.CouplingQuantity1.PropertyName;
        public static string CouplingQuantity2 = KeyDefs.HangerWorks.CouplingQuantity2.PropertyName;
        public static string DCR = KeyDefs.HangerWorks.DCR.PropertyName;
        public static string Deflection = KeyDefs.HangerWorks.Deflection.PropertyName;
        public static string DeflectionCapacity = KeyDefs.HangerWorks.DeflectionCapacity.PropertyName;
        public static string DeflectionDCR = KeyDefs.HangerWorks.DeflectionDCR.PropertyName;
        public static string DeflectionDemand = KeyDefs.HangerWorks.DeflectionDemand.PropertyName;
        /// <summary>
        /// The DeflectionRatioDenominator names repeat the Demand, Capacity and DCR layout of the
        /// Deflection set above, but as names of their own, separate from that set.
        /// </summary>
        public static string DeflectionRatioDenominatorDemand = KeyDefs.HangerWorks.DeflectionRatioDenominatorDemand.PropertyName;
        public static string DeflectionRatioDenominatorCapacity = KeyDefs.HangerWorks.DeflectionRatioDenominatorCapacity.PropertyName;
        public static string DeflectionRatioDenominatorDCR = KeyDefs.HangerWorks.DeflectionRatioDenominatorDCR.PropertyName;
        public static string Demand = KeyDefs.HangerWorks.Demand.PropertyName;
        public static string DoubleStrut = KeyDefs.HangerWorks.DoubleStrut.PropertyName;
        public static string FieldLabor = KeyDefs.HangerWorks.FieldLabor.PropertyName;
        public static string FillWeight = KeyDefs.HangerWorks.FillWeight.PropertyName;
        /// <summary>
        /// Fill, insulation, lining and part weight each pair a plain name with an Override name.
        /// This class holds no rule about which of the two a reader should prefer.
        /// </summary>
        public static string FillWeightOverride = KeyDefs.HangerWorks.FillWeightOverride.PropertyName;
        public static string FillWeightPerLength = KeyDefs.HangerWorks.FillWeightPerLength.PropertyName;
        public static string FirstStiffenerFromStrutEdge = KeyDefs.HangerWorks.FirstStiffenerFromStrutEdge.PropertyName;
        public static string FlangeHeight = KeyDefs.HangerWorks.FlangeHeight.PropertyName;
        public static string GravityLoad = KeyDefs.HangerWorks.GravityLoad.PropertyName;
        public static string GrippleProductCode = KeyDefs.HangerWorks.GrippleProductCode.PropertyName;
        public static string Cost = KeyDefs.HangerWorks.Cost.PropertyName;
        public static string HangerAssemblyID = KeyDefs.HangerWorks.HangerAssemblyID.PropertyName;
        public static string HangerCost = KeyDefs.HangerWorks.HangerCost.PropertyName;
        public static string HangerDCR = KeyDefs.HangerWorks.HangerDCR.PropertyName;
        public static string Hangers = KeyDefs.HangerWorks.Hangers.PropertyName;
        public static string HangerSpacingResult = KeyDefs.HangerWorks.HangerSpacingResult.PropertyName;
        public static string HangerSpacingRule = KeyDefs.HangerWorks.HangerSpacingRule.PropertyName;
        public static string HeadRoom = KeyDefs.HangerWorks.HeadRoom.PropertyName;
        public static string InsulationWeight = KeyDefs.HangerWorks.InsulationWeight.PropertyName;
        public static string InsulationWeightOverride = KeyDefs.HangerWorks.InsulationWeightOverride.PropertyName;
        public static string InteractionDCR = KeyDefs.HangerWorks.InteractionDCR.PropertyName;
        public static string LiningWeight = KeyDefs.HangerWorks.LiningWeight.PropertyName;
        public static string LiningWeightOverride = KeyDefs.HangerWorks.LiningWeightOverride.PropertyName;
        public static string LoadResult = KeyDefs.HangerWorks.LoadResult.PropertyName;
        public static string Locked = KeyDefs.HangerWorks.Locked.PropertyName;
        /// <summary>
        /// Reads KeyDefs.HangerWorks.Attachment1, not an entry named LowerHardwareType. This field
        /// therefore holds the same string as Attachment1 and as GetAttachmentParameterName(1), and
        /// a parameter looked up through either name is the same parameter.
        /// </summary>
        public static string LowerHardwareType = KeyDefs.HangerWorks.Attachment1.PropertyName;
        public static string Mark = KeyDefs.HangerWorks.Mark.PropertyName;
        public static string MaterialThickness = KeyDefs.HangerWorks.MaterialThickness.PropertyName;
        public static string OffsetOverride = KeyDefs.HangerWorks.OffsetOverride.PropertyName;
        public static string MaterialSpecification = KeyDefs.HangerWorks.MaterialSpecification.PropertyName;
        public static string PartWeightOverride = KeyDefs.HangerWorks.PartWeightOverride.PropertyName;
        public static string PartWeight = KeyDefs.HangerWorks.PartWeight.PropertyName;
        public static string PrefabID = KeyDefs.HangerWorks.PrefabID.PropertyName;
        public static string ProfileHeight = KeyDefs.HangerWorks.ProfileHeight.PropertyName;
        public static string RodSpan = KeyDefs.HangerWorks.RodSpan.PropertyName;
        public static string SeismicAmplificationFactor = KeyDefs.HangerWorks.SeismicAmplificationFactor.PropertyName;
        public static string SeismicImportanceFactor = KeyDefs.HangerWorks.SeismicImportanceFactor.PropertyName;
        public static string SeismicLongitudinalLoad = KeyDefs.HangerWorks.SeismicLongitudinalLoad.PropertyName;
        public static string SeismicOverstrengthFactor = KeyDefs.HangerWorks.SeismicOverstrengthFactor.PropertyName;
        public static string SeismicResponseModificationFactor = KeyDefs.HangerWorks.SeismicResponseModificationFactor.PropertyName;
        public static string SeismicSupports = KeyDefs.HangerWorks.SeismicSupports.PropertyName;
        public static string SeismicTransverseLoad = KeyDefs.HangerWorks.SeismicTransverseLoad.PropertyName;
        public static string Shear = KeyDefs.HangerWorks.Shear.PropertyName;
        public static string ShearCapacity = KeyDefs.HangerWorks.ShearCapacity.PropertyName;
        public static string ShearDCR = KeyDefs.HangerWorks.ShearDCR.PropertyName;
        public static string ShearDemand = KeyDefs.HangerWorks.ShearDemand.PropertyName;
        public static string ShopLabor = KeyDefs.HangerWorks.ShopLabor.PropertyName;
        public static string StiffenerQuantity = KeyDefs.HangerWorks.StiffenerQuantity.PropertyName;
        public static string StiffenerQuantity1 = KeyDefs.HangerWorks.StiffenerQuantity1.PropertyName;
        public static string StiffenerQuantity2 = KeyDefs.HangerWorks.StiffenerQuantity2.PropertyName;
        /// <summary>
        /// The strap names put the number inside the name, as Strap1CutLength and Strap2CutLength,
        /// unlike the BodyQuantity1 style; Support1CutLength and Support2CutLength below follow the
        /// same inner-number form.
        /// </summary>
        public static string StrapCutLength = KeyDefs.HangerWorks.StrapCutLength.PropertyName;
        public static string Strap1CutLength = KeyDefs.HangerWorks.Strap1CutLength.PropertyName;
        public static string Strap2CutLength = KeyDefs.HangerWorks.Strap2CutLength.PropertyName;
        public static string SupportBraceDCR = KeyDefs.HangerWorks.SupportBraceDCR.PropertyName;
        public static string SupportedStraights = KeyDefs.HangerWorks.SupportedStraights.PropertyName;
        public static string SupportRecessIntoClamp = KeyDefs.HangerWorks.SupportRecessIntoClamp.PropertyName;
        public static string SupportRecessIntoAnchor1Depth = KeyDefs.HangerWorks.SupportRecessIntoAnchor1Depth.PropertyName;
        public static string SupportRecessIntoAnchor2Depth = KeyDefs.HangerWorks.SupportRecessIntoAnchor2Depth.PropertyName;
        public static string SupportSpan = KeyDefs.HangerWorks.SupportSpan.PropertyName;
        public static string Support1Compression = KeyDefs.HangerWorks.Support1Compression.PropertyName;
        public static string Support1CutLength = KeyDefs.HangerWorks.Support1CutLength.PropertyName;
        public static string Support1OffsetFromEndOfAttachment = KeyDefs.HangerWorks.Support1OffsetFromEndOfAttachment.PropertyName;
        public static string Support2Compression = KeyDefs.HangerWorks.Support2Compression.PropertyName;
        public static string Support2CutLength = KeyDefs.HangerWorks.Support2CutLength.PropertyName;
        public static string Support2OffsetFromEndOfAttachment = KeyDefs.HangerWorks.Support2OffsetFromEndOfAttachment.PropertyName;
        public static string SupportBottomOffset = KeyDefs.HangerWorks.SupportBottomOffset.PropertyName;
        public static string SupportCost = KeyDefs.HangerWorks.SupportCost.PropertyName;
        public static string SupportCutRoundingIncrement = KeyDefs.HangerWorks.SupportCutRoundingIncrement.PropertyName;
        public static string SupportElevationToClampTop = KeyDefs.HangerWorks.SupportElevationToClampTop.PropertyName;
        public static string Support1 = KeyDefs.HangerWorks.Support1.PropertyName;
        public static string Support1Tension = KeyDefs.HangerWorks.Support1Tension.PropertyName;
        public static string Support2 = KeyDefs.HangerWorks.Support2.PropertyName;
        public static string Support2Tension = KeyDefs.HangerWorks.Support2Tension.PropertyName;
        public static string Tension = KeyDefs.HangerWorks.Tension.PropertyName;
        public static string TensionCapacity = KeyDefs.HangerWorks.TensionCapacity.PropertyName;
        public static string TensionDCR = KeyDefs.HangerWorks.TensionDCR.PropertyName;
        public static string TensionDemand = KeyDefs.HangerWorks.TensionDemand.PropertyName;
        public static string TradeSize = KeyDefs.HangerWorks.TradeSize.PropertyName;
        public static string TypeComments = KeyDefs.HangerWorks.TypeComments.PropertyName;
        public static string UpperBraceOffsetCalculation = KeyDefs.HangerWorks.UpperBraceOffsetCalculation.PropertyName;
        public static string VerticalSupportAngle = KeyDefs.HangerWorks.VerticalSupportAngle.PropertyName;
        public static string ZoneOfInfluenceRadius = KeyDefs.HangerWorks.ZoneOfInfluenceRadius.PropertyName;
        public static string ZoneOfInfluenceRadius1 = KeyDefs.HangerWorks.ZoneOfInfluenceRadius1.PropertyName;
        public static string ZoneOfInfluenceRadius2 = KeyDefs.HangerWorks.ZoneOfInfluenceRadius2.PropertyName;
        public static string ShowZoneOfInfluence3D = KeyDefs.HangerWorks.ShowZoneOfInfluence3D.PropertyName;
        public static string PointVisibility = KeyDefs.HangerWorks.PointVisibility.PropertyName;
        public static string TopElevationOfRod = KeyDefs.HangerWorks.TopElevationOfRod.PropertyName;
        public static string TopOfRod1 = KeyDefs.HangerWorks.TopOfRod1.PropertyName;
        public static string TopOfRod2 = KeyDefs.HangerWorks.TopOfRod2.PropertyName;

        public static string TotalWeight = KeyDefs.HangerWorks.TotalWeight.PropertyName;
        /// <summary>
        /// Reads KeyDefs.HangerWorks.Attachment2, so it holds the same string as Attachment2 and as
        /// GetAttachmentParameterName(2).
        /// </summary>
        public static string UpperHardwareType = KeyDefs.HangerWorks.Attachment2.PropertyName;
        public static string Weight = KeyDefs.HangerWorks.Weight.PropertyName;

        /// <summary>
        /// These five names, plus the empty string, are the only values GetAttachmentParameterName
        /// can return. Adding a sixth tier needs a field in each of the three attachment groups and
        /// a case in each lookup method; without them, index 6 falls through to the empty string.
        /// </summary>
        public static string Attachment1 = KeyDefs.HangerWorks.Attachment1.PropertyName;
        public static string Attachment2 = KeyDefs.HangerWorks.Attachment2.PropertyName;
        public static string Attachment3 = KeyDefs.HangerWorks.Attachment3.PropertyName;
        public static string Attachment4 = KeyDefs.HangerWorks.Attachment4.PropertyName;
        public static string Attachment5 = KeyDefs.HangerWorks.Attachment5.PropertyName;

        /// <summary>
        /// These elevation names are returned by GetAttachmentElevationParameterName, tier 1
        /// through tier 5 in order.
        /// </summary>
        public static string Attachment1Elevation = KeyDefs.HangerWorks.Attachment1Elevation.PropertyName;
        public static string Attachment2Elevation = KeyDefs.HangerWorks.Attachment2Elevation.PropertyName;
        public static string Attachment3Elevation = KeyDefs.HangerWorks.Attachment3Elevation.PropertyName;
        public static string Attachment4Elevation = KeyDefs.HangerWorks.Attachment4Elevation.PropertyName;
        public static string Attachment5Elevation = KeyDefs.HangerWorks.Attachment5Elevation.PropertyName;
        /// <summary>
        /// These facing-down names are returned by GetAttachmentFacingDownParameterName, tier 1
        /// through tier 5 in order.
        /// </summary>
        public static string Attachment1FacingDown = KeyDefs.HangerWorks.Attachment1FacingDown.PropertyName;
        public static string Attachment2FacingDown = KeyDefs.HangerWorks.Attachment2FacingDown.PropertyName;
        public static string Attachment3FacingDown = KeyDefs.HangerWorks.Attachment3FacingDown.PropertyName;
        public static string Attachment4FacingDown = KeyDefs.HangerWorks.Attachment4FacingDown.PropertyName;
        public static string Attachment5FacingDown = KeyDefs.HangerWorks.Attachment5FacingDown.PropertyName;

        /// <summary>
        /// Maps a 1-based tier index to an attachment name by reading the matching field at call
        /// time. For example, tierIndex 3 returns whatever Attachment3 currently holds, which is
        /// KeyDefs.HangerWorks.Attachment3.PropertyName unless the field has been reassigned.
        /// </summary>
        public static string GetAttachmentParameterName(int tierIndex)
        {
            // Starts as string.Empty, because the switch has no default branch. An index of 0, a
            // negative value or 6 and above matches no case and returns this empty string without
            // throwing, so callers passing a computed index should test for an empty result.
            string attachmentParameterName = string.Empty;

            switch (tierIndex)
            {
                case 1:
                    // Tier 1 yields the same string as LowerHardwareType, since both come from
                    // KeyDefs.HangerWorks.Attachment1.
                    attachmentParameterName = ParameterName.Attachment1;
                    break;
                case 2:
                    // Tier 2 yields the same string as UpperHardwareType, since both come from
                    // KeyDefs.HangerWorks.Attachment2.
                    attachmentParameterName = ParameterName.Attachment2;
                    break;
                case 3:
                    attachmentParameterName = ParameterName.Attachment3;
                    break;
                case 4:
                    attachmentParameterName = ParameterName.Attachment4;
                    break;
                case 5:
                    attachmentParameterName = ParameterName.Attachment5;
                    break;
            }

            return attachmentParameterName;
        }
        /// <summary>
        /// Gets the attachment elevation parameter name based on the attachment tier index.
        /// </summary>
        public static string GetAttachmentElevationParameterName(int tierIndex)
        {
            // Uses the same 1-to-5 mapping and empty-string fallback as
            // GetAttachmentParameterName, so for any index the two methods give names for the same
            // tier. It returns the text name held in an elevation field, never the
            // Attachment1ElevationID Guid.
            string elevationParameterName = string.Empty;

            switch (tierIndex)
            {
                case 1:
                    // tierIndex 1 gives Attachment1Elevation, which was copied from
                    // KeyDefs.HangerWorks.Attachment1Elevation when the class initialized.
                    elevationParameterName = ParameterName.Attachment1Elevation;
                    break;
                case 2:
                    elevationParameterName = ParameterName.Attachment2Elevation;
                    break;
                case 3:
                    elevationParameterName = ParameterName.Attachment3Elevation;
                    break;
                case 4:
                    elevationParameterName = ParameterName.Attachment4Elevation;
                    break;
                case 5:
                    elevationParameterName = ParameterName.Attachment5Elevation;
                    break;
            }

            return elevationParameterName;
        }

        /// <summary>
        /// Gets the attachment facing down parameter name based on the attachment tier index.
        /// </summary>
        public static string GetAttachmentFacingDownParameterName(int tierIndex)
        {
            // Same 1-based mapping and empty-string fallback as the two lookups above. A caller
            // looping tiers 1 to 5 gets a matching attachment, elevation and facing-down name for
            // each tier. Passing a 0-based counter instead yields empty for index 0 and never
            // reaches tier 5.
            string facingDownParameterName = string.Empty;

            switch (tierIndex)
            {
                case 1:
                    facingDownParameterName = ParameterName.Attachment1FacingDown;
                    break;
                case 2:
                    facingDownParameterName = ParameterName.Attachment2FacingDown;
                    break;
                case 3:
                    facingDownParameterName = ParameterName.Attachment3FacingDown;
                    break;
                case 4:
                    facingDownParameterName = ParameterName.Attachment4FacingDown;
                    break;
                case 5:
                    facingDownParameterName = ParameterName.Attachment5FacingDown;
                    break;
            }

            return facingDownParameterName;
        }
    }
}
