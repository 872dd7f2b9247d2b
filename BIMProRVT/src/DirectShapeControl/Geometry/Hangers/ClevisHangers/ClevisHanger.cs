/*
 * Abstract base for clevis hangers that builds the clevis from ClevisHangerDimensions. The parts
 * are a cross bolt, a footer supplied by each subclass, a bent header plate, the parts from
 * WasherStyledMonoRodHanger and two bolt ends. Bolt and header share one vertical shift: (E−D)
 * minus half CrossBolt, plus half the material left over when the opening (C−B)×2 exceeds MepSize.
 * This keeps them on one bolt axis. HangerDimensions must be a ClevisHangerDimensions, because
 * each method casts it with as. Profiles are drawn around center with X across, Y as the extrusion
 * direction and Z up, then placed by transform.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Dimensions;
using static DirectShapeControl.Static.Constants;
using BradeLia.Maths.Units;
using System;
using System.Collections.Generic;
using DirectShapeModel.Catalogs;
using BradeLia.Revit.VectorMath;
using System.Numerics;

namespace DirectShapeControl.Geometry.Hangers.ClevisHangers
{
    public abstract class ClevisHanger : WasherStyledMonoRodHanger
    {
        public abstract ClevisHangerTypes Type { get; }


        protected abstract GeometryObject createClevisFooter(Transform transform, XYZ center);

        /// <summary>
        /// The list order is fixed: cross bolt, footer and header first, then the inherited parts,
        /// then the two bolt ends.
        /// </summary>
        public override IList<GeometryObject> CreateHangerGeometry(XYZ center, Transform transform)
        {
            var geometries = new List<GeometryObject>() {
                createCrossBolt(transform, center),
                createClevisFooter(transform, center),
                createClevisHeader(transform, center) };

            geometries.AddRange(base.CreateHangerGeometry(center, transform));
            geometries.AddRange(createCrossBoltBolts(transform, center));

            return geometries;
        }


        protected virtual GeometryObject createCrossBolt(Transform transform, XYZ center)
        {
            var dim = HangerDimensions as ClevisHangerDimensions;
            // Inner opening of the clevis; for example, C = 3 and B = 1 give 4.
            var recommendedMaterialLength = (dim.C - dim.B).Value * 2;
            var fullMaterialLength = recommendedMaterialLength + dim.MaterialThickness.Value * 2 + dim.BottomMaterialThickness.Value * 2;
            // The bolt-scale allowance is added on both sides, so the bolt sticks out past the
            // outer plate faces.
            var hasScale = dim.CrossBolt.Value / DirectShapeControl.Static.Constants.Geometry.Clevis.BOLT_SCALE;
            var boltLength = fullMaterialLength + hasScale * 2;
            // Half the bolt length; the cylinder starts this far along −X so it is centred on the
            // hanger.
            var boltRadius = boltLength / 2;
            var boltInnerDiameter = dim.CrossBolt.Value / 2;
            var boltOffset = (dim.E - dim.D).Value - boltInnerDiameter;
            var additionalMaterial = recommendedMaterialLength - _properties.MepSize;
            // For example, E−D = 2 and CrossBolt = 0.5 give a boltOffset of 1.75; an opening of 4
            // with MepSize 3 adds 0.5, so the bolt axis rises 2.25.
            center += XYZ.BasisZ.Multiply(boltOffset + additionalMaterial / 2);
            return GeometryUtils.CreateCylinder(center - XYZ.BasisX * boltRadius, XYZ.BasisX, boltLength, boltInnerDiameter, transform);
        }

        protected virtual GeometryObject createClevisHeader(Transform transform, XYZ center)
        {
            var dim = HangerDimensions as ClevisHangerDimensions;
            var recommendedMaterialLength = (dim.C - dim.B).Value * 2;
            var fullMaterialLength = recommendedMaterialLength + dim.BottomMaterialThickness.Value * 2;
            var boltInnerDiameter = dim.CrossBolt.Value / 2;
            var boltOffset = (dim.E - dim.D).Value - boltInnerDiameter - dim.Overlap.Value / 2;
            var verticalMinOffset = -dim.Overlap.Value / 2 + boltInnerDiameter + dim.D.Value + dim.B.Value - dim.E.Value;
            var headerBaseWidth = (fullMaterialLength - dim.TopExtension.Value) / 2;
            var additionalMaterial = recommendedMaterialLength - _properties.MepSize;
            // The centre moves back half MaterialWidth in Y, so the +Y extrusion of that width is
            // centred. It also rises by the bolt offset, less half the overlap, plus half the
            // extra material.
            center -= XYZ.BasisY.Multiply(dim.MaterialWidth.Value / 2) - XYZ.BasisZ.Multiply(boltOffset + additionalMaterial / 2);
            // Outer outline: A and F are the outer plate edges, B and E rise by Overlap, and C and
            // D step inward by headerBaseWidth and up by verticalMinOffset.
            var pointA = center - XYZ.BasisX.Multiply(fullMaterialLength / 2 + dim.MaterialThickness.Value);
            var pointB = pointA + XYZ.BasisZ.Multiply(dim.Overlap.Value);
            var pointC = pointB + XYZ.BasisX.Multiply(headerBaseWidth) + XYZ.BasisZ.Multiply(verticalMinOffset);
            var pointF = center + XYZ.BasisX.Multiply(fullMaterialLength / 2 + dim.MaterialThickness.Value);
            var pointE = pointF + XYZ.BasisZ.Multiply(dim.Overlap.Value);
            var pointD = pointE - XYZ.BasisX.Multiply(headerBaseWidth) + XYZ.BasisZ.Multiply(verticalMinOffset);
            var pointI = center - XYZ.BasisX.Multiply(fullMaterialLength / 2);
            var firstSideBasisNormilized = (pointC - pointB).Normalize();
            var firstSideXAngle = XYZ.BasisX.AngleTo(firstSideBasisNormilized);
            // Shifting a sloped edge vertically by thickness / cos(angle) keeps the inner edge
            // exactly MaterialThickness away from it, measured perpendicular.
            var perpendicularFirstSideVerticalShift = dim.MaterialThickness.Value / Math.Cos(firstSideXAngle);
            // The slope direction is scaled so its X part equals MaterialThickness.
            // headerBaseWidth must be non-zero here and verticalMinOffset non-zero at the Z
            // division below, or the divisors are zero.
            var firstSideBasisMultiplier = dim.MaterialThickness.Value / firstSideBasisNormilized.X;
            firstSideBasisNormilized = firstSideBasisNormilized.Multiply(firstSideBasisMultiplier);
            var pointG = pointB - XYZ.BasisZ.Multiply(perpendicularFirstSideVerticalShift) + firstSideBasisNormilized;
            var secondSideBasisNormalized = (pointB - pointC).Normalize();
            // The second side uses the complementary angle to get the horizontal shift that places
            // inner point H.
            var secondSideXAngle = Math.PI / 2 - firstSideXAngle;
            var perpendicularSecondSideHorisontalShift = dim.MaterialThickness.Value / Math.Cos(secondSideXAngle);
            var secondSideBasisMultiplier = dim.MaterialThickness.Value / secondSideBasisNormalized.Z;
            secondSideBasisNormalized = secondSideBasisNormalized.Multiply(secondSideBasisMultiplier);
            var pointH = pointC + XYZ.BasisX.Multiply(perpendicularSecondSideHorisontalShift) - secondSideBasisNormalized;
            var pointJ = center + XYZ.BasisX.Multiply(fullMaterialLength / 2);
            // The right side mirrors the left: L and M reuse the same multipliers on the
            // directions from E to D.
            var basisToOPositionedPointNormalized = (pointD - pointE).Normalize();
            basisToOPositionedPointNormalized = basisToOPositionedPointNormalized.Multiply(firstSideBasisMultiplier);
            var pointL = pointE - XYZ.BasisZ.Multiply(perpendicularFirstSideVerticalShift) + basisToOPositionedPointNormalized;
            var basisToKPositionedPointNormalized = (pointE - pointD).Normalize();
            basisToKPositionedPointNormalized = basisToKPositionedPointNormalized.Multiply(secondSideBasisMultiplier);
            var pointM = pointD - XYZ.BasisX.Multiply(perpendicularSecondSideHorisontalShift) - basisToKPositionedPointNormalized;
            // The loop runs along the outer edge from A to F, then back along the inner edge
            // through J, L, M, H, G and I, closing one plate of uniform thickness.
            var loop = CurveLoop.Create(new List<Curve>
            {
                Line.CreateBound (pointA, pointB),
                Line.CreateBound (pointB, pointC),
                Line.CreateBound (pointC, pointD),
                Line.CreateBound (pointD, pointE),
                Line.CreateBound (pointE, pointF),
                Line.CreateBound (pointF, pointJ),
                Line.CreateBound (pointJ, pointL),
                Line.CreateBound (pointL, pointM),
                Line.CreateBound (pointM, pointH),
                Line.CreateBound (pointH, pointG),
                Line.CreateBound (pointG, pointI),
                Line.CreateBound (pointI, pointA)
            });
            // The loop is moved into place before extruding, so the extrusion direction is also
            // transformed.
            loop.Transform(transform);
            return GeometryCreationUtilities.CreateExtrusionGeometry(new CurveLoop[] { loop }, transform.OfVector(XYZ.BasisY), dim.MaterialWidth.Value);
        }

        /// <summary>
        /// Each bolt end is made with GeometryUtils.CreateBolt, scaled by CrossBolt / BOLT_SCALE.
        /// The two ends are rotated a quarter turn about opposite Y directions, so they mirror each
        /// other at either end of the bolt.
        /// </summary>
        protected virtual IEnumerable<GeometryObject> createCrossBoltBolts(Transform transform, XYZ center)
        {
            var dim = HangerDimensions as ClevisHangerDimensions;
            var recommendedMaterialLength = (dim.C - dim.B).Value * 2;
            // The full width is halved, so boltStart and boltEnd land on the outer faces of the
            // clevis.
            var fullMaterialLength = (recommendedMaterialLength + dim.MaterialThickness.Value * 2 + dim.BottomMaterialThickness.Value * 2) / 2;
            var boltInnerDiameter = dim.CrossBolt.Value / 2;
            var boltOffset = (dim.E - dim.D).Value - boltInnerDiameter;
            var additionalMaterial = recommendedMaterialLength - _properties.MepSize;
            center += XYZ.BasisZ.Multiply(boltOffset + additionalMaterial / 2);
            var boltStart = center - XYZ.BasisX.Multiply(fullMaterialLength);
            var boltEnd = center + XYZ.BasisX.Multiply(fullMaterialLength);
            // The local rotation is applied first, then the hanger transform.
            var firstTransfrom = transform.Multiply(Transform.CreateRotationAtPoint(-XYZ.BasisY, Math.PI / 2, boltStart));
            var secondTransform = transform.Multiply(Transform.CreateRotationAtPoint(XYZ.BasisY, Math.PI / 2, boltEnd));
            var scale = dim.CrossBolt.Value / DirectShapeControl.Static.Constants.Geometry.Clevis.BOLT_SCALE;
            return new List<GeometryObject>
            {
                GeometryUtils.CreateBolt(firstTransfrom, boltStart, scale),
                GeometryUtils.CreateBolt(secondTransform, boltEnd, scale),
            };
        }
    }
}
