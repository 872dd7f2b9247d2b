/*
 * Builds U-bolt clamp solids, a U-bolt body plus four hex nuts, for each clamp model of a hanger
 * whose clamp type is UBolt. BuildGeometry sizes each clamp from the U-bolt catalog by pipe
 * diameter and sets its origin one pipe radius from the tier point toward the pipe axis. It turns
 * the transform over for inverted clamps. CreateGeometry and FurnishWithNuts build the parts
 * around the origin, and the combined list is moved by that transform. The skip and throw rules
 * match the strap builder, but without the strap's extra fifth-of-diameter offset.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Enums;
using static DirectShapeControl.Static.Constants.Geometry;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Clamps;
using DirectShapeModel.Hangers.Clamps;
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
    internal class UBoltBuilder : IPipeClampBuilder
    {
        /// <summary>
        /// The manager routes owners to this builder by this list, and BuildGeometry rejects any
        /// other type.
        /// </summary>
        public PipeClampTypes[] CompatibleClampsTypes { get; } = { PipeClampTypes.UBolt };

        private UBoltBuilder() { }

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
            var clampCatalog = CatalogRegister.Instance.GetClampCatalog<UBoltDimensions>();

            foreach (var clampModel in clampModels)
            {
                // Clamps the manager marked None are skipped.
                if (clampModel.ClampType == PipeClampTypes.None) continue;

                var mepElement = clampModel.GetMepElement(doc);
                // No matching size throws, and the manager's catch then drops all clamp geometry
                // for this owner.
                if (clampCatalog.TryGetForPipeDiameter(mepElement, out var clampDimensions))
                {
                    var materialThickness = clampDimensions.MaterialThickness[LengthUnits.DecimalFeet];
                    var pipeOuterDiameter = clampDimensions.MaxDiameter[LengthUnits.DecimalFeet];
                    var pipeOuterRadius = pipeOuterDiameter / 2;
                    var location = clampModel.LocationOnTier;

                    var mepCurve = BradeLia.Revit.ElementDistillation.ElementLocation.GetTransformedLocationCurveLine(mepElement, linkTransform);
                    // The offset is exactly the pipe radius: for a 0.5 ft pipe, the origin is 0.25
                    // ft from the tier point toward the pipe axis.
                    var toCurve = (mepCurve.Project(location).XYZPoint - location).Normalize().Multiply(pipeOuterRadius);
                    // A fresh copy keeps the caller's transform unchanged when the origin is set.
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

        private static IEnumerable<GeometryObject> CreateGeometry(UBoltDimensions dimensions, Transform transform)
        {
            var materialThickness = dimensions.MaterialThickness[LengthUnits.DecimalFeet];
            var pipeOuterDiameter = dimensions.MaxDiameter[LengthUnits.DecimalFeet];
            var pipeOuterRadius = pipeOuterDiameter / 2;
            var rodSize = dimensions.RodSize[LengthUnits.DecimalFeet];
            // The body is built from the pipe radius, the rod size and the catalog's TangentE
            // value.
            var uBoltTransform = ClampGeometryUtils.CreateUBolt(pipeOuterRadius, rodSize, dimensions.TangentE[LengthUnits.DecimalFeet]);

            var clampGeometry = new List<Solid> { uBoltTransform };
            // Nuts are appended after the body, and the whole list is transformed as one.
            clampGeometry.AddRange(FurnishWithNuts(rodSize, pipeOuterDiameter));

            return clampGeometry
                .Select(solid => SolidUtils.CreateTransformed(solid, transform))
                .ToList();
        }

        /// <summary>
        /// Places four nuts whose height and outer radius both equal the rod size. The top nuts sit
        /// at z = -r, half a rod outside the pipe on each side. The right nut is offset from the
        /// left by D + rod, which makes the pair symmetric about x = 0. For example, D = 0.5 and
        /// rod = 0.05 give x = -0.275 and 0.275. The bottom nuts copy the top ones, lowered by the
        /// tier material thickness plus one nut height. The method runs lazily, so the nuts are
        /// created when AddRange enumerates them.
        /// </summary>
        private static IEnumerable<Solid> FurnishWithNuts(double rodSize, double pipeDiameter)
        {
            var tempPipeRadius = pipeDiameter / 2.0;
            var nutHeight = rodSize;
            var nutOuterRadius = rodSize;
            var nutVerticalOffset = Trapeze.TIER_MATERIAL_THICKNESS + nutHeight;
            
            var leftNutPosition = new XYZ(-tempPipeRadius - rodSize / 2.0, 0, -tempPipeRadius);
            var rightNutPosition = leftNutPosition + new XYZ(pipeDiameter + rodSize, 0, 0);
            var leftBottomNutPosition = leftNutPosition - new XYZ(0, 0, nutVerticalOffset);
            var rightBottomNutPosition = rightNutPosition - new XYZ(0, 0, nutVerticalOffset);
            
            // _Top_Left_Nut
            yield return GeometryUtils.CreateHexNut(Transform.Identity, leftNutPosition, nutOuterRadius, nutHeight) as Solid;
            
            // _Top_Right_Nut
            yield return GeometryUtils.CreateHexNut(Transform.Identity, rightNutPosition, nutOuterRadius, nutHeight) as Solid;
            
            // _Bottom_Left_Nut
            yield return GeometryUtils.CreateHexNut(Transform.Identity, leftBottomNutPosition, nutOuterRadius, nutHeight) as Solid;
            
            // _Bottom_Right_Nut
            yield return GeometryUtils.CreateHexNut(Transform.Identity, rightBottomNutPosition, nutOuterRadius, nutHeight) as Solid;
        }
    }
}
