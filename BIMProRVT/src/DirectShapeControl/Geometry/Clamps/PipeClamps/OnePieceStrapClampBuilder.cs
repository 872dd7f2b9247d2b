/*
 * Builds the solids for one-piece strap clamps, one set per clamp model of a hanger whose clamp
 * type is OnePieceStrap. BuildGeometry looks up each pipe's size in the strap catalog and places a
 * transform beside the tier point, toward the pipe axis. It turns that transform over for inverted
 * clamps. CreateGeometry draws the brackets, locks and bolt around the origin and moves every
 * solid by that transform. The class is exported for the composition container, which is how
 * ClampBuilderManager finds it.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Enums;
using static DirectShapeControl.Static.Constants.Geometry;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Clamps;
using DirectShapeModel.Hangers.Clamps;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeControl.Geometry.Clamps.PipeClamps
{
    [Export(typeof(IPipeClampBuilder))]
    internal class OnePieceStrapClampBuilder : IPipeClampBuilder
    {
        /// <summary>
        /// The manager matches on this list, and BuildGeometry rejects any owner type outside it.
        /// </summary>
        public PipeClampTypes[] CompatibleClampsTypes { get; } = { PipeClampTypes.OnePieceStrap };

        /// <summary>
        /// Arc limits of the bottom bracket in degrees, converted to radians before use.
        /// </summary>
        private const double ClampingBracketStartAngle = 35.0;
        private const double ClampingBracketEndAngle = 145;
        /// <summary>
        /// Combined below with catalog values read in decimal feet.
        /// </summary>
        private const double BracketBaseLength = 0.13541666666666666;
        private const double FittingMargin = 0.010416666977107525;

        private OnePieceStrapClampBuilder() { }

        public IEnumerable<GeometryObject> BuildGeometry(
            Document doc,
            IClampsOwner clampsOwner,
            Transform transform,
            XYZ center,
            Transform linkTransform)
        {
            doc.ThrowIfNull(nameof(doc));
            clampsOwner.ThrowIfNull(nameof(clampsOwner));
            transform.ThrowIfNull(nameof(transform));
            center.ThrowIfNull(nameof(center));

            var ownerClampType = clampsOwner.ClampType;
            var clampModels = clampsOwner.Clamps;

            if (!CompatibleClampsTypes.Contains(ownerClampType))
            {
                throw new InvalidOperationException($"This builder is not compatible with the specified clamp type: {ownerClampType}");
            }

            var clampsGeometry = new List<GeometryObject>();
            var clampCatalog = CatalogRegister.Instance.GetClampCatalog<OnePieceStrapClampDimensions>();

            foreach (var clampModel in clampModels)
            {
                // Clamps the manager set to None, because the trapeze type does not allow this
                // clamp, get no geometry.
                if (clampModel.ClampType == PipeClampTypes.None) continue;

                var mepElement = clampModel.GetMepElement(doc);
                // A missing size throws rather than skipping, so the manager's catch drops every
                // clamp of this owner.
                if (clampCatalog.TryGetForPipeDiameter(mepElement, out var clampDimensions))
                {
                    var pipeOuterDiameter = clampDimensions.MaxDiameter[LengthUnits.DecimalFeet];
                    var pipeOuterRadius = pipeOuterDiameter / 2;
                    var correctionFactor = pipeOuterDiameter * 0.2;
                    var location = clampModel.LocationOnTier;

                    var mepCurve = BradeLia.Revit.ElementDistillation.ElementLocation.GetTransformedLocationCurveLine(mepElement, linkTransform);
                    // Vector from the tier point toward the pipe axis, scaled to the radius plus a
                    // fifth of the diameter. A 0.5 ft pipe gives 0.25 + 0.1 = 0.35 ft, and the
                    // clamp origin is placed that far away.
                    var toCurve = (mepCurve.Project(location).XYZPoint - location).Normalize().Multiply(pipeOuterRadius + correctionFactor);

                    // The new Transform is a copy, so setting the origin leaves the caller's
                    // transform unchanged.
                    var clampTransform = clampModel.IsInverted ? ClampGeometryUtils.TurnOver(transform) : new Transform(transform);
                    clampTransform.Origin = location.Add(toCurve);

                    clampsGeometry.AddRange(CreateGeometry(clampDimensions, clampTransform));
                }
                else
                {
                    var message = $"Cannot create a clamp pipe. There is no available clamp type for the pipe`s diameter.";
                    throw new InvalidOperationException(message);
                }
            }

            return clampsGeometry;
        }

        private static IEnumerable<GeometryObject> CreateGeometry(OnePieceStrapClampDimensions dimensions, Transform transform)
        {
            var materialThickness = dimensions.MaterialThickness[LengthUnits.DecimalFeet];
            var pipeDiameter = dimensions.MaxDiameter[LengthUnits.DecimalFeet];
            var pipeRadius = pipeDiameter / 2.0;

            // The bracket loses one kink width at each end, and its fillet radius is a sixth of
            // the remaining length.
            var bracketLength = BracketBaseLength - Trapeze.KINK_WIDTH * 2;
            var kinkFilletRadius = bracketLength / 6;

            var correctionFactor = pipeDiameter * 0.20;
            // The same fifth-of-diameter correction lowers the bottom bracket here and is also
            // passed to the hook lock.
            var translateFromZero = new XYZ(0, 0, -correctionFactor);

            var topBracket = ClampGeometryUtils.CreateBracket(bracketLength, materialThickness, pipeRadius, out var _, 0, Math.PI, kinkFilletRadius);
            // The top bracket spans 0 to π; the bottom one spans only 35° to 145° and is then
            // moved down by the correction.
            var bottomBracket = ClampGeometryUtils.CreateBracket(bracketLength, materialThickness, pipeRadius, out var bottomCenter,
                BradeLia.Maths.ScalarMath.ToRadians(ClampingBracketStartAngle), BradeLia.Maths.ScalarMath.ToRadians(ClampingBracketEndAngle), kinkFilletRadius);
            bottomBracket = SolidUtils.CreateTransformed(bottomBracket, Transform.CreateTranslation(translateFromZero));

            var lockGeometry = ClampGeometryUtils.CreateHookLock(bracketLength, materialThickness, pipeRadius, correctionFactor, kinkFilletRadius);

            var xzPlane = Plane.CreateByOriginAndBasis(XYZ.Zero, XYZ.BasisX, XYZ.BasisZ);
            // Second lock: the first lock mirrored by MirrorSolid with no plane, then mirrored
            // across the XZ plane through the origin.
            var additionalLockGeometry = GeometryUtils.MirrorSolid(GeometryUtils.MirrorSolid(lockGeometry, null), xzPlane);

            var enclosingSolidBox = topBracket.GetBoundingBox();
            // The bolt sits at the top bracket's full Z extent plus the margin and is turned π
            // about Y at that point. Its length covers the correction, the material thickness and
            // one margin on each side.
            var cornerX = enclosingSolidBox.Max.Z - enclosingSolidBox.Min.Z + FittingMargin;
            var position = new XYZ(0, 0, cornerX);
            var length = correctionFactor + materialThickness + FittingMargin * 2;
            var boltGeometry = GeometryUtils.CreateFullBolt(Transform.CreateRotationAtPoint(XYZ.BasisY, Math.PI, position), position, FittingMargin, length).OfType<Solid>();

            var clampGeometry = new List<Solid> { topBracket, bottomBracket, lockGeometry, additionalLockGeometry };
            clampGeometry.AddRange(boltGeometry.OfType<Solid>());

            // All parts are built around the origin and moved into place together here.
            return clampGeometry
                .Select(solid => SolidUtils.CreateTransformed(solid, transform))
                .ToList();
        }
    }
}
