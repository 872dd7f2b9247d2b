/*
 * Finds the rods on a placed hanger and wraps each one in an object that can read and change that
 * rod. GetSizeables picks the wrapper by element kind: fabrication parts give one
 * RodSizable_FabPart per vertical connector that matches a rod end, and family instances give one
 * RodSizable_Family per nested anchor with a known type name. Both wrappers expose the rod's
 * direction, its attachment point and the shared-parameter keys for its structure data, and can
 * set the rod length, diameter or rod kit. The fabrication wrapper works through
 * FabricationRodInfo, the family wrapper through hanger parameters.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;
using HangerWorksPro.HangerSizing;
using HangerWorksPro_Revit.AnchorPlacement;
using BradeLia.Data;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Families;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HangerWorksPro_Revit.HangerRodSizing
{
    internal static class RodSizing
    {
        /// <summary>
        /// An element that is neither a fabrication part nor a family instance yields an empty
        /// list, as does a hanger with no rods that can be wrapped.
        /// </summary>
        internal static List<RodSizable_Base> GetSizeables(Element hanger, AnchorPlacement.AnchorSymbolDataPool anchorPool)
        {
            if (hanger is FabricationPart fabPart)
            {
                // Only connectors whose Z axis is parallel to the global Z axis within the given
                // angular tolerance are kept; Create returns null for a connector that matches no
                // rod end, and those nulls are dropped.
                return hanger.GetConnectorsSortedById(true)
                    .Where(x => x.CoordinateSystem.BasisZ.IsParallelTo(XYZ.BasisZ, 0.017453292519943295))
                    .ToList()
                    .Select(x => (RodSizable_Base)RodSizable_FabPart.Create(fabPart, x))
                    .Where(x => x != null)
                    .ToList();
            }

            // Anchors come from nested families found through the shared anchor pool; anchors
            // whose type name is not in anchorTypeToParametersMap give null and are dropped.
            if (hanger is FamilyInstance familyHanger)
                return familyHanger.GetNestedFamilyAnchors(anchorPool)
                    .Select(x => (RodSizable_Base)RodSizable_Family.Create(familyHanger, x))
                    .Where(x => x != null)
                    .ToList();

            return new List<RodSizable_Base>();
        }
    }

    internal class RodSizable_FabPart : RodSizable_Base
    {
        /// <summary>
        /// Returns null unless the hanger has rod info and one of its rods ends at the connector
        /// origin; the pattern is not int rodIndex is true when the lookup returns null.
        /// </summary>
        internal static RodSizable_FabPart Create(FabricationPart hanger, Connector connector)
        {
            FabricationRodInfo hangerRodInfo = hanger?.GetRodInfo();
            if (hanger == null || connector == null || hangerRodInfo == null || getRodIndexByConnector(connector, hangerRodInfo) is not int rodIndex)
                return null;

            return new RodSizable_FabPart(hanger, connector, hangerRodInfo, rodIndex);
        }

        /// <summary>
        /// Scans rods in index order and returns the first whose end position is almost equal to
        /// the connector origin, or null when none matches or RodCount is 0.
        /// </summary>
        private static int? getRodIndexByConnector(Connector connector, FabricationRodInfo hangerRodInfo)
        {
            int? rodIndex = null;
            for (int i = 0; i < hangerRodInfo.RodCount; i++)
            {
                if (hangerRodInfo.GetRodEndPosition(i).IsAlmostEqualTo(connector.Origin))
                {
                    rodIndex = i;
                    break;
                }
            }

            return rodIndex;
        }

        private RodSizable_FabPart(FabricationPart hanger, Connector connector, FabricationRodInfo rodInfo, int rodIndex) : base(hanger)
        {
            FabHanger = hanger;
            Connector = connector;
            RodInfo = rodInfo;
            RodIndex = rodIndex;

            RodInfo.CanRodsBeHosted = false; // required for lengthening of rod to work properly when a floor or something hosts the rod
            // Both values are computed on first read and then cached, so the attachment point
            // reflects the rod length at that moment and does not follow a later SetRodLength.
            _direction = new Lazy<XYZ>(() => Connector.CoordinateSystem.BasisZ);
            _rodAttachmentIntersection = new Lazy<XYZ>(() => getRodAttachmentIntersection());

            // Only rod indices 0 and 1 have key definitions; for any other index the three
            // key-definition properties stay null.
            if (rodIndexToParametersMap.TryGetValue(rodIndex,
                                                    out RodFabPartKeyDefinitionSet rodipSet))
            {
                StructureIdKeyDef = rodipSet.StructureId;
                AnchorStructureFamilyKeyDef = rodipSet.MBAnchorStructureFamily;
                AnchorStructureThicknessKeyDef = rodipSet.MBAnchorStructureThickness;
            }
        }

        private FabricationPart FabHanger { get; }
        private Connector Connector { get; }
        private Lazy<XYZ> _rodAttachmentIntersection;
        internal override XYZ RodAttachmentIntersection => _rodAttachmentIntersection.Value;

        private Lazy<XYZ> _direction;
        internal override XYZ Direction => _direction.Value;

        /// <summary>
        /// Walks back from the rod end along Direction by the rod length; for example, an origin at
        /// Z 10 with a Z axis of (0, 0, 1) and a length of 2 gives Z 8.
        /// </summary>
        private XYZ getRodAttachmentIntersection()
        {
            var rodLength = RodInfo.GetRodLength(RodIndex);
            return Connector.Origin - (Direction * rodLength); // rod direction is downward
        }

        /// <summary>
        /// Index 0 maps to the first rod's structure and anchor parameters, and index 1 to the
        /// second rod's.
        /// </summary>
        private static Dictionary<int, RodFabPartKeyDefinitionSet> rodIndexToParametersMap =
            new Dictionary<int, RodFabPartKeyDefinitionSet>()
        {
            { 0, new RodFabPartKeyDefinitionSet(
                KeyDefs.HangerWorksPro.Rod1StructureId,
                KeyDefs.HangerWorksPro.Anchor1StructureFamily,
                KeyDefs.HangerWorksPro.Anchor1StructureThickness
               )},
            { 1, new RodFabPartKeyDefinitionSet(
                KeyDefs.HangerWorksPro.Rod2StructureId,
                KeyDefs.HangerWorksPro.Anchor2StructureFamily,
                KeyDefs.HangerWorksPro.Anchor2StructureThickness
               )}
        };

        private class RodFabPartKeyDefinitionSet
        {
            internal KeyDefinition_SharedParam_HangerWorksPro StructureId { get; }
            internal KeyDefinition_SharedParam_HangerWorksPro MBAnchorStructureFamily { get; }
            internal KeyDefinition_SharedParam_HangerWorksPro MBAnchorStructureThickness { get; }

            internal RodFabPartKeyDefinitionSet(KeyDefinition_SharedParam_HangerWorksPro structureId,
                                                KeyDefinition_SharedParam_HangerWorksPro anchorStructureFamily,
                                                KeyDefinition_SharedParam_HangerWorksPro anchorStructureThickness)
            {
                StructureId = structureId;
                MBAnchorStructureFamily = anchorStructureFamily;
                MBAnchorStructureThickness = anchorStructureThickness;
            }
        }

        internal override KeyDefinition_SharedParam_HangerWorksPro StructureIdKeyDef { get; }
        internal override KeyDefinition_SharedParam_HangerWorksPro AnchorStructureFamilyKeyDef { get; }
        internal override KeyDefinition_SharedParam_HangerWorksPro AnchorStructureThicknessKeyDef { get; }

        private FabricationRodInfo RodInfo { get; }
        private int RodIndex { get; }

        internal override void AssignRodKit(HangerWorksPro.Settings.HangerSupport_Settings settings)
        {
            if (FabHanger is null || settings is null)
                return;

            // The ID comes from the fabrication rod map built in HangerFormData, where the Default
            // entry carries 0.
            FabHanger.HangerRodKit = settings.ID;
        }

        protected override void SetRodLength(double distance_FromRodAttachmentIntersection_ToStructure)
        {
            // Changes only this wrapper's rod, through the rod info captured at creation.
            RodInfo.SetRodLength(RodIndex, distance_FromRodAttachmentIntersection_ToStructure);
        }

        internal override Length GetRodDiameter()
        {
            if (FabHanger is null)
                return new Length(0, LengthUnits.DecimalFeet);

            // Reads fresh rod info from the part rather than using RodInfo, and returns zero feet
            // when the part has no rods.
            if (FabHanger.GetRodInfo().RodCount > 0)
                return HangerUtils.GetRodSizeValue(FabHanger, LengthUnits.FractionalFootInches);

            return new Length(0, LengthUnits.DecimalFeet);
        }
    }

    internal class RodSizable_Family : RodSizable_Base
    {
        /// <summary>
        /// Returns null for a missing hanger or anchor, or when the anchor's type name is not a key
        /// in anchorTypeToParametersMap.
        /// </summary>
        internal static RodSizable_Family Create(FamilyInstance hanger, FamilyInstance anchor)
        {
            if (hanger is null || anchor is null)
                return null;

            if (anchorTypeToParametersMap.TryGetValue(anchor.Symbol.Name,
                                                      out RodFamilyKeyDefinitionSet rodfSet) is not true)
                return null;

            return new RodSizable_Family(hanger, anchor, rodfSet);
        }

        private RodSizable_Family(FamilyInstance hanger, FamilyInstance anchor, RodFamilyKeyDefinitionSet parmeterSet) : base(hanger)
        {
            Hanger = hanger;
            Anchor = anchor;
            // Parameters are looked up on the hanger by the GUIDs of the chosen key definitions
            // and are null when the hanger lacks them; the rod length comes from the anchor offset
            // key.
            RodLengthParam = hanger.get_Parameter(parmeterSet.RodLength.GUID);
            RodDiameterParam = hanger.get_Parameter(parmeterSet.RodDiameter.GUID);
            StructureIdKeyDef = parmeterSet.StructureId;
            AnchorStructureFamilyKeyDef = parmeterSet.MBAnchorStructureFamily;
            AnchorStructureThicknessKeyDef = parmeterSet.MBAnchorStructureThickness;

            _rodAttachmentIntersection = new Lazy<XYZ>(() => getRodAttachmentIntersetion());
        }

        /// <summary>
        /// nameof(Anchor) evaluates to the string Anchor, so the accepted anchor type names are
        /// Anchor, Anchor1 and Anchor2, each tied to its own offset, diameter, structure and
        /// thickness parameters.
        /// </summary>
        private static Dictionary<string, RodFamilyKeyDefinitionSet> anchorTypeToParametersMap =
            new Dictionary<string, RodFamilyKeyDefinitionSet>()
        {
            { nameof(Anchor), new RodFamilyKeyDefinitionSet(
                KeyDefs.HangerWorksPro.AnchorOffset,
                KeyDefs.HangerWorksPro.RodDiameter,
                KeyDefs.HangerWorksPro.RodStructureId,
                KeyDefs.HangerWorksPro.AnchorStructureFamily,
                KeyDefs.HangerWorksPro.AnchorStructureThickness
               )},
            { "Anchor1", new RodFamilyKeyDefinitionSet(
                KeyDefs.HangerWorksPro.Anchor1Offset,
                KeyDefs.HangerWorksPro.Rod1Diameter,
                KeyDefs.HangerWorksPro.Rod1StructureId,
                KeyDefs.HangerWorksPro.Anchor1StructureFamily,
                KeyDefs.HangerWorksPro.Anchor1StructureThickness
               )},
            { "Anchor2", new RodFamilyKeyDefinitionSet(
                KeyDefs.HangerWorksPro.Anchor2Offset,
                KeyDefs.HangerWorksPro.Rod2Diameter,
                KeyDefs.HangerWorksPro.Rod2StructureId,
                KeyDefs.HangerWorksPro.Anchor2StructureFamily,
                KeyDefs.HangerWorksPro.Anchor2StructureThickness
               )}
        };

        /// <summary>
        /// Keys 0 to 4 are the rod-kit IDs offered by HangerFormData and resolved by AssignRodKit;
        /// each value is a fractional-inch rod diameter.
        /// </summary>
        internal static Dictionary<int, Length> RodSizeOptions { get; } = new Dictionary<int, Length>()
        {
            { 0, new Length("1/4''", LengthUnits.FractionalInches) },
            { 1, new Length("3/8''", LengthUnits.FractionalInches) },
            { 2, new Length("1/2''", LengthUnits.FractionalInches) },
            { 3, new Length("5/8''", LengthUnits.FractionalInches) },
            { 4, new Length("3/4''", LengthUnits.FractionalInches) },
        };

        private class RodFamilyKeyDefinitionSet
        {
            internal KeyDefinition_SharedParam_HangerWorksPro RodLength { get; }
            internal KeyDefinition_SharedParam_HangerWorksPro RodDiameter { get; }
            internal KeyDefinition_SharedParam_HangerWorksPro StructureId { get; }
            internal KeyDefinition_SharedParam_HangerWorksPro MBAnchorStructureFamily { get; }
            internal KeyDefinition_SharedParam_HangerWorksPro MBAnchorStructureThickness { get; }

            internal RodFamilyKeyDefinitionSet(KeyDefinition_SharedParam_HangerWorksPro rodLength,
                                               KeyDefinition_SharedParam_HangerWorksPro rodDiameter,
                                               KeyDefinition_SharedParam_HangerWorksPro structureId,
                                               KeyDefinition_SharedParam_HangerWorksPro anchorStructureFamily,
                                               KeyDefinition_SharedParam_HangerWorksPro anchorStructureThickness)
            {
                RodLength = rodLength;
                RodDiameter = rodDiameter;
                StructureId = structureId;
                MBAnchorStructureFamily = anchorStructureFamily;
                MBAnchorStructureThickness = anchorStructureThickness;
            }
        }

        private Lazy<XYZ> _rodAttachmentIntersection;
        internal override XYZ RodAttachmentIntersection => _rodAttachmentIntersection.Value;
        /// <summary>
        /// Family rods are always taken as running along the global Z axis, whatever the hanger's
        /// rotation.
        /// </summary>
        internal override XYZ Direction => XYZ.BasisZ;
        internal override KeyDefinition_SharedParam_HangerWorksPro StructureIdKeyDef { get; }
        internal override KeyDefinition_SharedParam_HangerWorksPro AnchorStructureFamilyKeyDef { get; }
        internal override KeyDefinition_SharedParam_HangerWorksPro AnchorStructureThicknessKeyDef { get; }

        private FamilyInstance Hanger { get; }
        private FamilyInstance Anchor { get; }
        private Parameter RodLengthParam { get; }
        private Parameter RodDiameterParam { get; }

        internal override void AssignRodKit(HangerWorksPro.Settings.HangerSupport_Settings settings)
        {
            if (settings is null)
                return;

            // An unknown ID is ignored. The size is written in decimal feet, so ID 2 writes 0.5 /
            // 12, about 0.0417, and the cached RodDiameter changes only when the parameter write
            // reports success.
            if (RodSizeOptions.TryGetValue(settings.ID,
                                           out Length len) is true)
            {
                if (RodDiameterParam?.SetParameterValue(len[LengthUnits.DecimalFeet]) is true)
                    RodDiameter = len;
            }
        }

        private Length RodDiameter { get; set; }

        private XYZ getRodAttachmentIntersetion()
        {
            var anchPt = (Anchor.Location as LocationPoint).Point;
            if (RodLengthParam is null)
                return anchPt;
            // The length is parsed from the parameter's display text and converted to decimal feet
            // before it is subtracted along Z; for example, an anchor at Z 12 with a 2 foot rod
            // gives Z 10.
            var len = new Length(RodLengthParam.GetParameterDisplayValue());
            return anchPt - (len[LengthUnits.DecimalFeet] * XYZ.BasisZ); // rod direction is downward
        }

        protected override void SetRodLength(double distance_FromRodAttachmentIntersection_ToStructure)
        {
            // A hanger without the rod length parameter leaves the rod unchanged.
            if (RodLengthParam is null)
                return;

            RodLengthParam.SetParameterValue(distance_FromRodAttachmentIntersection_ToStructure);
        }

        internal override Length GetRodDiameter()
        {
            // Read from the parameter only once, treating a missing or non-double value as 0 feet;
            // after that the cached value, or one set by AssignRodKit, is returned.
            if (this.RodDiameter == null)
            {
                var value = (RodDiameterParam?.GetParameterValue() as double?) ?? 0;
                this.RodDiameter = new Length(value, LengthUnits.DecimalFeet);
            }

            return this.RodDiameter;
        }
    }
}
