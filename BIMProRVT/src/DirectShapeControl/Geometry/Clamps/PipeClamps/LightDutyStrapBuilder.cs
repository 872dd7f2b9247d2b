/*
 * Builds Revit solids for light-duty pipe straps on a trapeze tier, one strap assembly per clamp.
 * BuildGeometry checks the owner and clamp type. For each clamp it looks up strap dimensions by
 * the pipe's diameter and places a transform one strap radius from the clamp point toward the pipe
 * axis. CreateGeometry then models the strap and its hardware at the local origin and moves every
 * solid through that transform. The clamp type picks the hardware: a strut nut under each ear, or
 * square washers and hex nuts below the tier.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Clamps;
using DirectShapeModel.Hardware.HardwareDimensions;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using IClampsOwner = DirectShapeModel.Hangers.Clamps.IClampsOwner;

namespace DirectShapeControl.Geometry.Clamps.PipeClamps
{
    [Export(typeof(IPipeClampBuilder))]
    internal class LightDutyStrapBuilder : IPipeClampBuilder
    {
        // The exact bolt size that is used to produce this clamp
        private const double BoltSize = 0.010416666977107525;
        private static readonly double BracketWidth = 1.625 / 12;
        /// <summary>
        /// BuildGeometry rejects any owner whose ClampType is not in this array, and the two
        /// entries choose between the two hardware layouts in CreateGeometry.
        /// </summary>
        public PipeClampTypes[] CompatibleClampsTypes { get; } = { PipeClampTypes.LightDutyStrapWithNut, PipeClampTypes.LightDutyStrapWithoutNut };

        /// <summary>
        /// Initializes a new instance of the <see cref="LightDutyStrapBuilder"/> class
        /// </summary>
        private LightDutyStrapBuilder()
        {
        }

        /// <summary>
        /// Returns the solids for every clamp of the owner, already placed by transform;
        /// linkTransform is used only to transform the pipe's location line before the clamp is
        /// positioned against it.
        /// </summary>
        public IEnumerable<GeometryObject> BuildGeometry(Document doc, IClampsOwner clampsOwner,
            Transform transform, XYZ center, Transform linkTransform)
        {
            doc.ThrowIfNull(nameof(doc));
            clampsOwner.ThrowIfNull(nameof(clampsOwner));
            transform.ThrowIfNull(nameof(transform));
            center.ThrowIfNull(nameof(center));

            var clampType = clampsOwner.ClampType;
            var clamps = clampsOwner.Clamps;
            var tiers = (clampsOwner as TrapezeHangerSettings)?.Trapezes ?? Enumerable.Empty<TrapezeModel>();

            if (!CompatibleClampsTypes.Contains(clampType))
            {
                throw new InvalidOperationException($"This builder is not compatible with the specified clamp type: {clampType}");
            }

            var geometry = new List<GeometryObject>();
            var catalog = CatalogRegister.Instance.GetClampCatalog<LightDutyStrapDimensions>();

            foreach (var clamp in clamps)
            {
                // Clamps of type None produce no solid.
                if (clamp.ClampType == PipeClampTypes.None)
                {
                    continue;
                }

                var pipe = clamp.GetMepElement(doc);

                // A missing catalog entry for any one pipe aborts the whole build with an
                // exception, and solids already made for earlier clamps are discarded with the
                // local list.
                if (!catalog.TryGetForPipeDiameter(pipe, out var dimensions))
                {
                    throw new InvalidOperationException(@"Cannot create a clamp pipe. There is no available clamp type for the pipe`s diameter.");
                }

                // HACK: LightDuty strap doesn`t have dimension that would normally provide a bottom-bound coordinates
                // Therefore, we will use the parent tier`s size as the Z-coordinate instead
                var tierHeight = tiers.FirstOrDefault(x => string.Equals(x.TierName, clamp.OwnerTier))?.TierSize.ChannelDepth ?? 1.625 / 12;

                // The radius comes from the catalog's MaxDiameter for the matched size, not from
                // the pipe element itself.
                var pipeRadius = dimensions.MaxDiameter[BradeLia.Maths.Units.LengthUnits.DecimalFeet] / 2.0d;
                var clampLocation = clamp.LocationOnTier;
                var pipeLocation = pipe.GetTransformedLocationCurveLine(linkTransform);
                // Points from the clamp location toward the nearest point on the pipe's location
                // line, scaled to one radius. Example: clamp at (0,0,0), axis along X through
                // (0,0,0.5), radius 0.1 give direction (0,0,1) and offset (0,0,0.1).
                var pipeOffset = (pipeLocation.Project(clampLocation).XYZPoint - clampLocation).Normalize().Multiply(pipeRadius);

                // A copy is taken when not inverted so that setting Origin below does not change
                // the caller's transform, which is reused for every later clamp.
                var tr = clamp.IsInverted ? ClampGeometryUtils.TurnOver(transform) : new Transform(transform);
                tr.Origin = clampLocation.Add(pipeOffset);

                geometry.AddRange(CreateGeometry(dimensions, tr, clampType, tierHeight));
            }

            return geometry;
        }

        #region Private implementation

        /// <summary>
        /// Builds the strap and its hardware around the local origin, with the ears at ±X and the
        /// hardware stacked downward in Z, then maps every solid through transform. Only Solid
        /// objects returned by the hardware helpers are kept.
        /// </summary>
        private static IEnumerable<GeometryObject> CreateGeometry(LightDutyStrapDimensions dimensions, Transform transform, PipeClampTypes clampType, double tierHeight)
        {
            var thickness = dimensions.MaterialThickness[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            var diameter = dimensions.MaxDiameter[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            var length = dimensions.Length[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

            var radius = diameter / 2.0d;
            // Each ear is the part of half the strap length that lies beyond the pipe radius.
            // Example: Length 0.5 and MaxDiameter 0.3 give radius 0.15 and earLength 0.1.
            var earLength = length / 2.0d - radius;

            // The strap is given the angle range 0 to π, a half turn, at the full bracket width.
            var mainPart = ClampGeometryUtils.CreateFullStrap(BracketWidth, thickness, radius, length, 0d, Math.PI);

            var solids = new List<Solid> { mainPart };

            solids.AddRange(clampType == PipeClampTypes.LightDutyStrapWithNut
                ? CreateBoltAndStrutNut(radius, earLength, thickness).OfType<Solid>()
                : CreateBoltAndWashers(radius, earLength, thickness, tierHeight).OfType<Solid>());

            return solids.Select(solid => SolidUtils.CreateTransformed(solid, transform)).ToList();
        }

        /// <summary>
        /// Hardware for the with-nut type: a flat washer on each ear, a rectangular nut below each
        /// ear, and a bolt through each stack, all in local coordinates.
        /// </summary>
        private static IEnumerable<GeometryObject> CreateBoltAndStrutNut(double pipeRadius, double earLength, double thickness)
        {
            var geometry = new List<GeometryObject>();
            // Centre of each ear; with the example above, 0.15 + 0.1/2 = 0.2, so the hardware sits
            // at X = ±0.2.
            var x = pipeRadius + earLength / 2.0d;
            // All hardware lookups use the fixed BoltSize, so washers, nuts and bolts do not
            // change with the pipe diameter.
            var flatWasherDim = FlatwasherDimensions.GetDimensionsBySize(BoltSize);
            var wTh = flatWasherDim.Thickness[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            var wRad = flatWasherDim.OutherRadius[BradeLia.Maths.Units.LengthUnits.DecimalFeet] / 2.0d;
            // Washers rest at the ear height, one strap thickness above -pipeRadius.
            var wZ = -pipeRadius + thickness;

            geometry.Add(GeometryUtils.CreateFlatWasher(Transform.Identity, new XYZ(x, 0, wZ), wRad, wTh));
            geometry.Add(GeometryUtils.CreateFlatWasher(Transform.Identity, new XYZ(-x, 0, wZ), wRad, wTh));

            var hexNutDim = SpringNutDimensions.GetDimensionsBySize(BoltSize);
            var nutWidth = hexNutDim.Width[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            var nutLength = hexNutDim.Length[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            var nutThickness = hexNutDim.Thickness[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

            // The nut is placed below the washer level by the strap thickness, the kink height and
            // its own thickness.
            var nutZ = wZ - thickness - Static.Constants.Geometry.Trapeze.KINK_HEIGHT - nutThickness;
            geometry.Add(GeometryUtils.CreateRectangularNut(Transform.Identity, new XYZ(x, 0, nutZ), nutLength, nutWidth, nutThickness));
            geometry.Add(GeometryUtils.CreateRectangularNut(Transform.Identity, new XYZ(-x, 0, nutZ), nutLength, nutWidth, nutThickness));

            // Bolt length spans the whole stack: one bolt size, the strap thickness, the kink
            // height and two nut thicknesses.
            var boltLength = BoltSize + thickness + Static.Constants.Geometry.Trapeze.KINK_HEIGHT + nutThickness * 2.0;
            var boltZ = wZ + wTh + BoltSize;
            // Both bolts share this half turn about the Y axis through (0,0,boltZ).
            var boltTr = Transform.CreateRotationAtPoint(XYZ.BasisY, Math.PI, new XYZ(0, 0, boltZ));

            geometry.AddRange(GeometryUtils.CreateFullBolt(boltTr, new XYZ(x, 0, boltZ), BoltSize, boltLength));
            geometry.AddRange(GeometryUtils.CreateFullBolt(boltTr, new XYZ(-x, 0, boltZ), BoltSize, boltLength));

            return geometry;
        }

        /// <summary>
        /// Hardware for the without-nut type: flat washers on the ears, square washers and hex nuts
        /// under the tier, and bolts running through strap, tier and nuts.
        /// </summary>
        private static IEnumerable<GeometryObject> CreateBoltAndWashers(double pipeRadius, double earLength, double thickness, double tierHeight)
        {
            var geometry = new List<GeometryObject>();
            var x = pipeRadius + earLength / 2.0d;
            var flatWasherDim = FlatwasherDimensions.GetDimensionsBySize(BoltSize);
            var wTh = flatWasherDim.Thickness[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            var wRad = flatWasherDim.OutherRadius[BradeLia.Maths.Units.LengthUnits.DecimalFeet] / 2.0d;
            var wZ = -pipeRadius + thickness;

            geometry.Add(GeometryUtils.CreateFlatWasher(Transform.Identity, new XYZ(x, 0, wZ), wRad, wTh));
            geometry.Add(GeometryUtils.CreateFlatWasher(Transform.Identity, new XYZ(-x, 0, wZ), wRad, wTh));

            var squareWasherDim = SquareWasherDimensions.GetDimensionsBySize(BoltSize);
            var squareWasherThickness = squareWasherDim.Thickness[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            var squareWasherSideLength = squareWasherDim.SideLength[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

            // Square washers sit below the tier: the tier height, or its fallback, is taken off
            // -pipeRadius, and then the washer's own thickness.
            var squareWasherZ = -pipeRadius - tierHeight - squareWasherThickness;

            geometry.Add(GeometryUtils.CreateSquareWasher(Transform.Identity, new XYZ(x, 0, squareWasherZ), squareWasherSideLength, squareWasherThickness));
            geometry.Add(GeometryUtils.CreateSquareWasher(Transform.Identity, new XYZ(-x, 0, squareWasherZ), squareWasherSideLength, squareWasherThickness));

            var hexNutDim = HexNutDimensions.GetDimensionsBySize(BoltSize);
            // outherDiameter holds half of the catalog OuterDiameter and is the size passed to
            // CreateHexNut.
            var outherDiameter = hexNutDim.OuterDiameter[BradeLia.Maths.Units.LengthUnits.DecimalFeet] / 2.0d;
            var hexNutThickness = hexNutDim.Thickness[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

            var hexNutZ = squareWasherZ - hexNutThickness;
            geometry.Add(GeometryUtils.CreateHexNut(Transform.Identity, new XYZ(x, 0, hexNutZ), outherDiameter, hexNutThickness));
            geometry.Add(GeometryUtils.CreateHexNut(Transform.Identity, new XYZ(-x, 0, hexNutZ), outherDiameter, hexNutThickness));

            // Bolt length sums one bolt size, the strap thickness, the tier height, the square
            // washer thickness and two hex nut thicknesses.
            var boltLength = BoltSize + thickness + tierHeight + squareWasherThickness + hexNutThickness * 2.0;
            var boltZ = wZ + squareWasherThickness + BoltSize;
            var boltTr = Transform.CreateRotationAtPoint(XYZ.BasisY, Math.PI, new XYZ(0, 0, boltZ));

            geometry.AddRange(GeometryUtils.CreateFullBolt(boltTr, new XYZ(x, 0, boltZ), BoltSize, boltLength));
            geometry.AddRange(GeometryUtils.CreateFullBolt(boltTr, new XYZ(-x, 0, boltZ), BoltSize, boltLength));

            return geometry;
        }

        #endregion
    }
}
