/*
 * Builds trapeze hanger geometry from its settings. Each tier that covers more than one rod gets
 * its tier geometry and hardware, placed at the running sum of tier offsets. Each rod becomes a
 * cylinder plus a centerline line. Each clamp gets an insulation insert cylinder next to its MEP
 * element. Rod center lists are matched to Properties.Rods by index, so they must not be longer
 * than that list.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Clamps.PipeClamps;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Geometry.Hardware;
using DirectShapeControl.Geometry.Tiers;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Settings;
using static DirectShapeControl.Static.Constants;
using DirectShapeModel.Clamps;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DirectShapeModel.Clamps.Dimensions;
using Galrinix;
using Galrinix.Revit;


namespace DirectShapeControl.Geometry.Hangers.TrapezeHangers
{
    /// <summary>
    /// Base logic for Building Trapeze Hanger
    /// </summary>
    public abstract class TrapezeHanger : IInsulationInsertableHanger
    {
        /// <summary>
        /// HangerGeometry properties
        /// </summary>
        public TrapezeHangerSettings Properties { get; set; }

        /// <summary>
        /// Type of Hanger Geometry
        /// </summary>
        public abstract TrapezeHangerTypes Type { get; }

        /// <summary>
        /// Create Trapezes based on Hanger's properties
        /// </summary>
        public virtual IEnumerable<GeometryObject> CreateTrapezes(List<XYZ> rodsCenters, XYZ center, Transform transform)
        {
            var geometry = new List<GeometryObject>();
            // Offsets accumulate, so tiers with offsets 1 and 0.5 sit at Z 1 and Z 1.5 above the
            // center.
            double offset = 0;

            for (int i = 0; i < Properties.Trapezes.Count; i++)
            {
                var tier = Properties.Trapezes[i];
                offset += tier.Offset;

                // Tiers covering one rod or none are skipped, but their offset still counts toward
                // the tiers after them.
                if (tier.RodCover > 1)
                {
                    var leftRod = Properties.Rods[tier.RodStart].Shift;
                    // RodStart and RodCover must address existing rods, since the last covered rod
                    // is at index RodStart + RodCover - 1.
                    var rightRod = Properties.Rods[tier.RodStart + tier.RodCover - 1].Shift;
                    var rodsCenter = Properties.RightRod.Shift;

                    // The X shift from the center is (leftRod + rightRod - rodsCenter) / 2; for
                    // example, shifts 0 and 2 with a RightRod shift of 4 give -1.
                    var tierCenter = center + new XYZ(leftRod / 2, 0, offset) - new XYZ((rodsCenter - rightRod) / 2, 0, 0);

                    geometry.AddRange(TrapezeHangerTierBuilder.GetInstance(tier, Properties)
                        .BuildGeometry(transform, tierCenter));

                    geometry.AddRange(CreateHardware(tier, rodsCenters, tierCenter, transform));
                }
            }


            return geometry;
        }

        /// <summary>
        /// Create Trapeze Rods based on Hanger Properties
        /// </summary>
        public virtual IEnumerable<GeometryObject> CreateRods(List<XYZ> rodsCenters, Transform transform)
        {
            // Each rod center takes the length and the radius (half the diameter) of the rod at
            // the same index.
            var result = rodsCenters.Select((rodCenter, index) =>
                GeometryUtils.CreateCylinder(rodCenter,
                XYZ.BasisZ, Properties.Rods[index].Length, Properties.Rods[index].Diameter / 2, transform)).ToList<GeometryObject>();

            // All centerlines are appended after all the cylinders, so the list holds the solids
            // first and then the lines.
            result.AddRange(rodsCenters.Select((created, index) =>
                Line.CreateBound(created, created + XYZ.BasisZ.Multiply(Properties.Rods[index].Length))
                .CreateTransformed(transform)));

            return result;
        }

        /// <summary>
        /// Create hardware for Tier
        /// </summary>
        public virtual IEnumerable<GeometryObject> CreateHardware(TrapezeModel tier, List<XYZ> rodsCenters, XYZ tierCenter, Transform transform)
        {
            return HardwareUtils.CreateHardware(tier,
                Properties.HasCenterRod,
                Properties.Rods,
                rodsCenters,
                tierCenter,
                transform);
        }

        /// <summary>
        /// Create InsulationsInserts for Hanger
        /// </summary>
        public IEnumerable<GeometryObject> CreateInsulationInserts(Document document, Transform transform, XYZ center, Transform linkTransform)
        {
            document.ThrowIfNull(nameof(document));
            transform.ThrowIfNull(nameof(transform));
            center.ThrowIfNull(nameof(center));

            var result = new List<GeometryObject>();

            foreach (var clamp in Properties.Clamps)
            {
                var mep = clamp.GetMepElement(document);
                var mepOuterSize = mep.GetOuterMepSize(Properties.IncludeInsulation ?? false);
                // The larger outer dimension sets the insert size, and an unset IncludeInsulation
                // counts as false.
                double mepSize = Math.Max(mepOuterSize.Width, mepOuterSize.Height);
                var clampPoint = clamp.LocationOnTier;
                var locationCurve = mep.GetTransformedLocationCurveLine(linkTransform);
                // This points from the clamp point toward the nearest point on the MEP centerline
                // and is scaled to half the MEP size. A clamp lying half the MEP size from the
                // centerline therefore puts the insert origin on the centerline.
                var offset = (locationCurve.Project(clampPoint).XYZPoint - clampPoint).Normalize().Multiply(mepSize / 2);
                // Inverted clamps use a turned-over transform; otherwise the transform is copied,
                // so setting Origin below does not change the caller's transform.
                var localTransform = clamp.IsInverted ? ClampGeometryUtils.TurnOver(transform) : new Transform(transform);

                localTransform.Origin = clampPoint.Add(offset);

                result.Add(CreateInsulationInsert(localTransform, center, mepSize));
            }

            return result;
        }

        /// <summary>
        /// Create InsulationsInserts for Clamp
        /// </summary>
        public GeometryObject CreateInsulationInsert(Transform transform, XYZ center, double mepSize)
        {
            transform.ThrowIfNull(nameof(transform));
            center.ThrowIfNull(nameof(center));

            var insertLength = DirectShapeControl.Static.Constants.Geometry.INSULATION_INSERT_LENGTH;
            // The cylinder runs along Y and starts half its length before the center, so it is
            // centered there, with a radius of half the MEP size.
            return GeometryUtils.CreateCylinder(center - XYZ.BasisY.Multiply(insertLength / 2), XYZ.BasisY, insertLength, mepSize / 2, transform);
        }
    }
}
