/*
 * Sizes a fabrication hanger around the run it supports and moves it into place. The constructor
 * reads the hanger's family to decide whether it can carry several runs, binds three shared
 * parameters by GUID, and builds one rod sizable per vertical connector; all of this is set only
 * when the element is a FabricationPart. SetAttachmentSize then detaches the hanger from its host
 * and rewrites its span, rod offset and extension dimensions from the rods and the cut and global
 * settings. It mirrors the results into the shared parameters and regenerates the document.
 * ReCenterHanger moves the hanger so its top-of-attachment point lands on a given origin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using BradeLia;
using static BradeLia.Data.KeyDefs;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementData;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using HangerWorksPro.Settings;
using Autodesk.Revit.DB;
using System.Data;
using ObroLix.HELPERS.Creation;
using HangerWorksPro_Revit.HangerRodSizing;
using ZalraVel.Hangers;
using BradeLia.Revit.Utilities;

namespace HangerWorksPro_Revit.HangerSizing
{
    internal class HangerSizable_FabPart
    : HangerSizable_Revit
    {

        private FabricationPart FabHanger { get; }

        /// <summary>
        /// Evaluated from the family name captured in the constructor; stays null when the element
        /// is not a FabricationPart, as do the parameter lazies and RodSizables.
        /// </summary>
        private Lazy<bool> _canSupportMultiRun;

        /// <summary>
        /// Each parameter lazy resolves to null when the hanger lacks that shared parameter, which
        /// is why every write through them uses the null-conditional operator.
        /// </summary>
        private Lazy<Parameter> _mb_StrutSpanBetweenRods;

        private Lazy<Parameter> _mb_StrutExtension;

        private Lazy<Parameter> _mb_CutLength;

        public override Vector3 StartingPosition { get; }

        internal override bool CanSupportMultiRun => _canSupportMultiRun.Value;

        private Parameter MB_StrutSpanBetweenRods => _mb_StrutSpanBetweenRods.Value;

        private Parameter MB_StrutExtension => _mb_StrutExtension.Value;
        private Parameter MB_CutLength => _mb_CutLength.Value;

        internal override List<RodSizable_Base> RodSizables { get; }

        public HangerSizable_FabPart(Element hanger, XYZ position)
            : base(hanger)
        {
            // StartingPosition is the position passed in, not a point derived from the hanger's
            // geometry.
            StartingPosition = position.AsVector3();
            FabHanger = hanger as FabricationPart;

            if (FabHanger != null)
            {
                // The family name is read once here and captured by the lazy, so a type change
                // after construction is not seen.
                var _familyName = (hanger.Document.GetElement(FabHanger.GetTypeId()) as ElementType)?.FamilyName;
                _canSupportMultiRun = new Lazy<bool>(() => HangerUtilities.CanSupportMultiRun(_familyName));
                _mb_StrutSpanBetweenRods = new Lazy<Parameter>(() =>
                    FabHanger.get_Parameter(BradeLia.Data.KeyDefs.HangerWorksPro.StrutSpanBetweenRods.GUID)
                );
                _mb_StrutExtension = new Lazy<Parameter>(() =>
                    FabHanger.get_Parameter(BradeLia.Data.KeyDefs.HangerWorksPro.StrutExtension.GUID)
                );
                _mb_CutLength = new Lazy<Parameter>(() =>
                    FabHanger.get_Parameter(BradeLia.Data.KeyDefs.HangerWorksPro.CutLength.GUID)
                );

                // Only connectors whose Z axis lies within one degree (π/180 radians) of the
                // global Z axis count as rod connectors.
                var parallelToZ_Connectors = hanger.GetConnectorsSortedById(true)
                    .Where(x =>
                        x.CoordinateSystem.BasisZ.IsParallelTo(XYZ.BasisZ, 1 * Math.PI / 180))
                    .ToList();
                // Create may return null for a connector; those are dropped, so RodSizables can be
                // shorter than the connector list, or empty.
                RodSizables = parallelToZ_Connectors.Select(x =>
                        RodSizable_FabPart.Create(FabHanger, x))
                    .Where(x => x != null)
                    .ToList<RodSizable_Base>();
            }
        }



        public override void SetAttachmentSize(Length elementSpanLength, RackHangerCuts_Settings cutSettings,
            HangerSupport_Settings supportSettings, GlobalSettings globalSettings)
        {
            // Hangers whose family cannot support multiple runs are left untouched.
            if (CanSupportMultiRun)
            {
                // The hanger is disconnected from its host, if it has one, before any dimension is
                // changed.
                var HostedInfo = FabHanger.GetHostedInfo();
                HostedInfo?.DisconnectFromHost();
                setHangerDimensions(elementSpanLength, cutSettings, supportSettings, globalSettings);
            }
        }

        private void setHangerDimensions(Length elementSpanLength,
            RackHangerCuts_Settings cutSettings,
            HangerSupport_Settings supportSettings,
            GlobalSettings globalSettings)
        {
            IList<FabricationDimensionDefinition> dimensions = FabHanger.GetDimensions();

            // Each slot takes the first dimension whose name matches, compared case-insensitively;
            // later matches for a filled slot are ignored.
            FabricationDimensionDefinition hangerSpanDimension = null,
                rodRightOffsetDimension = null,
                rodLeftOffsetDimension = null,
                attachmentExtensionDimension = null;

            foreach (var dim in dimensions)
            {
                if (hangerSpanDimension == null)
                {
                    if (dim.Name.Equals("Width", StringComparison.InvariantCultureIgnoreCase) ||
                        dim.Name.Equals("Duct Width", StringComparison.InvariantCultureIgnoreCase) ||
                        dim.Name.Equals("Diameter", StringComparison.InvariantCultureIgnoreCase))
                    {
                        hangerSpanDimension = dim;
                        // continue keeps a dimension already taken as the span from also filling
                        // one of the other slots.
                        continue;
                    }
                }

                if (rodRightOffsetDimension == null &&
                    dim.Name.Equals("Right Rod Offset", StringComparison.InvariantCultureIgnoreCase))
                    rodRightOffsetDimension = dim;
                else if (rodLeftOffsetDimension == null &&
                         dim.Name.Equals("Left Rod Offset", StringComparison.InvariantCultureIgnoreCase))
                    rodLeftOffsetDimension = dim;
                else if (attachmentExtensionDimension == null)
                {
                    if (dim.Name.Equals("Strut Extension", StringComparison.InvariantCultureIgnoreCase) ||
                        dim.Name.Equals("Bearer Extn", StringComparison.InvariantCultureIgnoreCase))
                        attachmentExtensionDimension = dim;
                }
            }

            // With no span dimension found by name, fall back to the modifiable length dimension
            // with the largest current value, skipping clip-side and girth types and names
            // containing Rod or Depth (a case-sensitive test).
            if (hangerSpanDimension == null)
            {
                var _hangerDimensionValues = new Dictionary<FabricationDimensionDefinition, double>();
                foreach (FabricationDimensionDefinition fabDimensionDefinition in dimensions)
                {
                    if (fabDimensionDefinition.IsModifiable)
                    {
                        // Filter by type of FabricationDimensionDefinition
                        if (fabDimensionDefinition.UnitType.Equals(FabricationDimensionUnitType.Length) &&
                            fabDimensionDefinition.Type != FabricationDimensionType.ClipSide &&
                            fabDimensionDefinition.Type != FabricationDimensionType.Girth &&
                            !fabDimensionDefinition.Name.Contains("Rod") &&
                            !fabDimensionDefinition.Name.Contains("Depth"))
                        {
                            var defToAdd = fabDimensionDefinition;
                            var valToAdd = FabHanger.GetDimensionValue(fabDimensionDefinition);
                            _hangerDimensionValues.Add(defToAdd, valToAdd);
                        }
                    }
                }

                // On ties an entry holding the maximum wins; when nothing qualified,
                // FirstOrDefault on the empty dictionary yields a null Key without running the
                // predicate, so the method returns below.
                hangerSpanDimension = _hangerDimensionValues
                    .FirstOrDefault(x => x.Value == _hangerDimensionValues.Values.Max())
                    .Key;
            }

            if (hangerSpanDimension == null)
                return;

            // Sum of all rod diameters. With no rods the width is zero.
            Length rodsWidth = RodSizables.Select(x => x.GetRodDiameter()).ToList()
                .Aggregate(new Length(0, LengthUnits.DecimalFeet), (x, y) => x + y);

            Length elementLength = elementSpanLength;


            // The extension is twice the rod offset from the element plus half the total rod
            // width, e.g. a 2 in offset and two 3/8 in rods give 4 in + 0.375 in = 4.375 in; with
            // no extension dimension it is zero.
            var attachmentExtensionLength = attachmentExtensionDimension == null
                ? new Length(0, LengthUnits.DecimalFeet)
                : cutSettings.RodOffsetFromElementLength * 2 + 0.5 * rodsWidth;

            // The extension is written and taken off elementLength only if the dimension accepts
            // it; if SetDimensionValue throws InvalidOperationException, elementLength keeps its
            // full value, but the computed extension still enters the total and the cut length
            // below.
            if (attachmentExtensionDimension != null && attachmentExtensionDimension.IsModifiable)
            {
                try
                {
                    FabHanger.SetDimensionValue(attachmentExtensionDimension,
                        attachmentExtensionLength[LengthUnits.DecimalFeet]);
                    MB_StrutExtension?.SetParameterValue(
                        attachmentExtensionLength[LengthUnits.DecimalFeet]);
                    elementLength -= attachmentExtensionLength;
                }
                catch (InvalidOperationException)
                {
                }
            }

            // Without a right offset dimension the offset defaults to a quarter of the rod width
            // (3/4 in of rods gives 3/16 in); with one, the settings' AttachmentExtensionLength is
            // used.
            var rodRightOffsetLength = rodRightOffsetDimension == null
                ? rodsWidth * 0.5 * 0.5
                : cutSettings.AttachmentExtensionLength;

            if (rodRightOffsetDimension != null)
            {
                if (rodRightOffsetDimension.IsModifiable)
                {
                    try
                    {
                        FabHanger.SetDimensionValue(rodRightOffsetDimension,
                            rodRightOffsetLength[LengthUnits.DecimalFeet]);
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
                else
                {
                    // A dimension that cannot be modified keeps its current value, and that value,
                    // not the setting, is what gets added to the span.
                    rodRightOffsetLength = new Length(FabHanger.GetDimensionValue(rodRightOffsetDimension),
                        LengthUnits.DecimalFeet);
                }
            }

            // Both offsets are added to the span whether or not a dimension exists for them.
            elementLength += rodRightOffsetLength;

            var rodLeftOffsetLength = rodLeftOffsetDimension == null
                ? rodsWidth * 0.5 * 0.5
                : cutSettings.AttachmentExtensionLength;

            if (rodLeftOffsetDimension != null)
            {
                if (rodLeftOffsetDimension.IsModifiable)
                {
                    try
                    {
                        FabHanger.SetDimensionValue(rodLeftOffsetDimension,
                            rodLeftOffsetLength[LengthUnits.DecimalFeet]);
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
                else
                {
                    // Same handling as the right offset: a left offset that cannot be modified
                    // contributes its existing value.
                    rodLeftOffsetLength = new Length(FabHanger.GetDimensionValue(rodLeftOffsetDimension),
                        LengthUnits.DecimalFeet);
                }
            }

            elementLength += rodLeftOffsetLength;

            // Rounding is judged on this total, which also counts half the rod width;
            // elementLength already holds both offsets at this point.
            var totalExtensionLength =
                rodRightOffsetLength + rodLeftOffsetLength + elementLength + attachmentExtensionLength +
                rodsWidth * 0.5;

            // The increment is the absolute gap between the total and its RoundTo_Ceiling result
            // at AttachmentRoundingLength, and zero when rounding is off or the rounding length is
            // not above zero; e.g. a total of 2.3 ft that rounds to 2.5 ft adds 0.2 ft.
            var roundedIncrementLength = new Length(
                Math.Abs(((globalSettings.RoundAttachmentLength &&
                           globalSettings.AttachmentRoundingLength > "0''"
                    ? totalExtensionLength.RoundTo_Ceiling<Length, LengthUnits>(globalSettings.AttachmentRoundingLength)
                    : totalExtensionLength) -
                          totalExtensionLength)[LengthUnits.DecimalFeet]), LengthUnits.DecimalFeet);

            // Only the span absorbs the rounding increment, so the total rises to the rounded
            // value while the offsets and extension stay as set.
            elementLength += roundedIncrementLength;
            try
            {
                // If setting the span throws InvalidOperationException, the two shared parameters
                // after it are not written either.
                FabHanger.SetDimensionValue(hangerSpanDimension, elementLength[LengthUnits.DecimalFeet]);
                MB_StrutSpanBetweenRods?.SetParameterValue(elementLength[LengthUnits.DecimalFeet]);
                // Cut length is the span plus one extension on each end, e.g. a 2 ft span with
                // 4.375 in extensions gives 2 ft 8.75 in.
                MB_CutLength?.SetParameterValue((elementLength + attachmentExtensionLength * 2)[LengthUnits.DecimalFeet]);
            }
            catch (InvalidOperationException)
            {
            }

            // Regenerate runs even if some writes failed, so later reads of the model reflect
            // whichever dimensions were accepted.
            FabHanger.Document.Regenerate();
        }

        public override void ReCenterHanger(Vector3 newOrigin)
        {
            var hangerConnector = FabHanger.GetPrimaryConnector();
            var attachmentElevation = FabHanger.GetTopOfHangerAttachmentElevation();
            // The reference point takes X and Y from the primary connector and Z from the top of
            // the hanger attachment.
            var hangerOrigin = new XYZ(
                hangerConnector.Origin.X,
                hangerConnector.Origin.Y,
                attachmentElevation).AsVector3();
            var moveVector = newOrigin - hangerOrigin;
            // The hanger moves by the gap from that point to newOrigin; a gap that is almost zero
            // causes no move.
            if (!moveVector.IsAlmostEqualTo_Point(Vector3.Zero))
                FabHanger.Location.Move(moveVector.AsXYZ());

        }

    }
}
