using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using BradeLia.Logging;
using DirectShapeModel;
using DirectShapeModel.Catalogs;
using DirectShapeModel.CableHangerSystems.WireLockingDevices.Dimensions.SquareLocks;
using DirectShapeModel.Enums;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DirectShapeControl.Model.CableHangerSystems;
using Log = BradeLia.Logging.Log;

namespace DirectShapeControl.Geometry.Hangers.CableSquareLockHangers.Hangers
{
    /// <summary>
    /// Cable Hanger type DEFAULT
    /// </summary>
    [Export(typeof(CableSquareLockHanger))]
    public class DefaultCableSquareLockHanger : CableSquareLockHanger
    {
        /// <summary>
        /// See <see cref="CableSquareLockHanger.Type"/>
        /// </summary>
        public override CableSquareLockHangerTypes Type => CableSquareLockHangerTypes.DEFAULT;

        /// <summary>
        /// See Hangers
        /// </summary>
        public override double GetHangerBodyLength()
        {
            // This hanger type has no body along the wire, so its length is reported as zero.
            return 0;
        }

        /// <summary>
        /// Square lock dimensions
        /// </summary>
        private SquareLockDimensions HangerDimension => GetHangerDimensions(SquareLockName);

        /// <summary>
        /// Saddle height
        /// </summary>
        protected double SaddleHeight => 0.24 * HangerDimension.L.Value;

        /// <summary>
        /// Square lock body height
        /// </summary>
        private double BodyHeight => HangerDimension.L.Value;

        /// <summary>
        /// Square lock body profile length
        /// </summary>
        private double BodyProfileLength => HangerDimension.L.Value * 0.5;

        /// <summary>
        /// Square lock body profile width
        /// </summary>
        private double BodyProfileWidth => HangerDimension.D.Value - SaddleProfileLength;

        /// <summary>
        /// Saddle profile length
        /// </summary>
        protected double SaddleProfileLength => 0.82 * HangerDimension.D.Value;

        /// <summary>
        /// Saddle profile width
        /// </summary>
        protected double SaddleProfileWidth => BodyProfileLength;

        /// <summary>
        /// Distance between fastener holes
        /// </summary>
        private double DistanceBetweenFastenerHoles => 0.84 * HangerDimension.W.Value;

        /// <summary>
        /// Saddle slope width
        /// </summary>
        protected double SaddleSlopeWidth => 0.61 * SaddleProfileLength;

        /// <summary>
        /// Saddle straight part height
        /// </summary>
        protected double SaddleStraightPartHeight => 0.22 * SaddleHeight;

        /// <summary>
        /// Fastener length
        /// </summary>
        private double FastenerLength => (HangerDimension.W.Value - BodyProfileLength) * 0.5;

        /// <summary>
        /// Fastener height
        /// </summary>
        private double FastenerHeight => BodyProfileWidth * 0.5;

        /// <summary>
        /// Fastener width
        /// </summary>
        private double FastenerWidth => 0.6 * HangerDimension.L.Value;

        /// <summary>
        /// Fastener circle radius
        /// </summary>
        private double FastenerCircleRadius => (HangerDimension.W.Value - DistanceBetweenFastenerHoles) * 0.5;

        /// <summary>
        /// Fastener circle diameter
        /// </summary>
        private double FastenerCircleDiameter => FastenerCircleRadius * 2;

        /// <summary>
        /// Square lock name
        /// </summary>
        private string SquareLockName { get; set; } = string.Empty;

        public override IList<GeometryObject> BuildGeometry(
            Transform transform, 
            XYZ geometryCenter, 
            List<XYZ> wiresCenters)
        {
            var geometry = new List<GeometryObject>();
            var wires = wiresCenters;

            Properties.TrapezeWireModels.ForEach((wire, index) =>
            {
                // The dimension properties depend on this name and are read again during every
                // later call, so it must be set before any geometry for this wire is computed.
                SquareLockName = wire.WireSize;

                // ElementAtOrDefault returns null when there are fewer centers than wire models,
                // so the lists are expected to match in length and order.
                var wireCenter = wires.ElementAtOrDefault(index);
                var isInverted = IsInverted(geometryCenter, wireCenter);

                XYZ lockPoint = wireCenter;
                if (HangerDimension != null)
                {
                    // Moves the wire off the lock centre by half the body width, toward the side
                    // chosen by the inversion.
                    wireCenter -= GetHalfBodyShift(isInverted);

                    // The lock is placed one saddle height below the shifted wire centre.
                    lockPoint = wireCenter - (XYZ.BasisZ.Multiply(SaddleHeight));
                }
                var topHardwarePoint = wire.GetWireTopHardwarePoint(wireCenter.AsPoint(9));
                var endPoint = topHardwarePoint.AsXYZ();

                geometry.AddRange(WireGeometryUtils.CreateWireGeometry(wire, wireCenter, endPoint, transform, Document, isInverted));

                var lockGeometry = CreateSquareLock(
                    lockPoint,
                    transform,
                    isInverted);

                if (lockGeometry != null)
                {
                    geometry.AddRange(lockGeometry);
                }
            });

            return geometry;
        }

        /// <summary>
        /// Create components of square lock and generate gemetry of it
        /// </summary>
        /// <param name="center">Center</param>
        /// <param name="transform">Transform</param>
        /// <param name="isInverted">Invertion flag</param>
        /// <returns>Generated solids</returns>
        internal List<GeometryObject> CreateSquareLock(XYZ center, Transform transform, bool isInverted)
        {
            // A missing dimension is detected here, before any property dereferences .Value, and
            // an empty list is returned instead.
            if (HangerDimension == null)
            {
                Log.Instance.Error("SquareLock dimensions were not found.");

                return new List<GeometryObject>();
            }

            return new List<GeometryObject>
            {
                GetSquareWasherBody(center, XYZ.BasisX, XYZ.BasisY, transform),
                GetSaddle(center, transform, isInverted),
                GetLeftFastener(center, transform, isInverted),
                GetRightFastener(center, transform, isInverted)
            };
        }

        /// <summary>
        /// Creates main rectangular body of square washer
        /// </summary>
        /// <param name="center">Center</param>
        /// <param name="profileWidthDir">Width direction</param>
        /// <param name="profileHeightDir">Length direction</param>
        /// <param name="transform">Target transform</param>
        /// <returns>Generated body</returns>
        private GeometryObject GetSquareWasherBody(XYZ center, XYZ profileWidthDir, XYZ profileHeightDir, Transform transform)
        {
            return GeometryUtils.CreateRectangularExtrude(
                center,
                profileWidthDir, profileHeightDir,
                BodyProfileWidth, BodyProfileLength,
                BodyHeight,
                transform);
        }

        /// <summary>
        /// Creates saddle geometry
        /// </summary>
        /// <param name="center">Center</param>
        /// <param name="transform">Transform</param>
        /// <param name="isInverted">Is inverted flag</param>
        /// <returns>Created saddle geometry</returns>
        private GeometryObject GetSaddle(XYZ center, Transform transform, bool isInverted)
        {
            var shiftedCenter = GetSaddleShiftedCenter(center, isInverted);

            var heightDir = XYZ.BasisZ;
            var widthDir = XYZ.BasisX;

            var halfHeight = SaddleHeight * 0.5;
            var halfLength = SaddleProfileLength * 0.5;

            var pt1 = shiftedCenter + heightDir * halfHeight - widthDir * halfLength * GetInvertionCoefficient(isInverted);
            var pt2 = shiftedCenter + heightDir * halfHeight + widthDir * halfLength * GetInvertionCoefficient(isInverted);
            // pt1 and pt2 form the flat top. pt2 to pt3 is the straight drop of
            // SaddleStraightPartHeight. pt3 to pt4 is the slope, and pt4 to pt5 returns to the
            // lower corner on the first side. The inversion coefficient mirrors every X offset.
            var pt3 = shiftedCenter + heightDir * (halfHeight - SaddleStraightPartHeight) + widthDir * halfLength * GetInvertionCoefficient(isInverted);
            var pt4 = shiftedCenter + heightDir * (halfHeight - SaddleStraightPartHeight) -
                      widthDir * (halfLength - SaddleSlopeWidth) * GetInvertionCoefficient(isInverted);
            var pt5 = shiftedCenter - heightDir * halfHeight - widthDir * halfLength * GetInvertionCoefficient(isInverted);

            var loop = CurveLoop.Create(new List<Curve>()
            {
                Line.CreateBound(pt1, pt2),
                Line.CreateBound(pt2, pt3),
                Line.CreateBound(pt3, pt4),
                Line.CreateBound(pt4, pt5),
                Line.CreateBound(pt5, pt1)
            });

            // The loop is only transformed when a non-identity transform is given, but
            // transform.OfVector below is called without a null check, so a null transform is not
            // supported.
            if (transform != null && !transform.IsIdentity)
            {
                loop.Transform(transform);
            }

            // The profile lies in the XZ plane and is extruded along Y by the saddle profile
            // width, which is half of L.
            return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>() { loop }, transform.OfVector(XYZ.BasisY), SaddleProfileWidth);
        }

        /// <summary>
        /// Creates left fastener geometry
        /// </summary>
        /// <param name="center">Center</param>
        /// <param name="transform">Transform</param>
        /// <param name="isInverted">Is inverted flag</param>
        /// <returns>Created left fastener geometry</returns>
        private GeometryObject GetLeftFastener(XYZ center, Transform transform, bool isInverted)
        {
            var shiftedCenter = GetFasteningShiftedCenter(center);
            var heightDir = XYZ.BasisZ;

            var halfWidth = FastenerWidth * 0.5;
            // The straight edge runs the fastener length less one circle radius, so the rounded
            // end adds that radius back at the tip.
            var measureInterval = FastenerLength - FastenerCircleRadius;

            var pt1 = shiftedCenter + heightDir * halfWidth;
            // The segment from pt1 leans at 30 degrees from horizontal toward negative Y, using
            // cos 30 and sin 30. For example, a measure interval of 2 moves pt2 about 1.732 along
            // -Y and 1 up.
            var pt2 = new XYZ(pt1.X, pt1.Y - measureInterval * 0.86602540378, pt1.Z + measureInterval * 0.5);
            var pt3 = GetPerpendicularPointToVectorOnDistance(pt1, pt2, FastenerCircleDiameter);
            // The arc passes through a point offset by one radius from the chord's middle, giving
            // the rounded end of the tab around the fastener hole.
            var pt4 = GetPerpendicularPointToMiddlePointOfVectorOnDistance(pt3, pt2, FastenerCircleRadius);
            var pt5 = shiftedCenter - heightDir * halfWidth;

            var loop = CurveLoop.Create(new List<Curve>()
            {
                Line.CreateBound(pt1, pt2),
                Arc.Create(pt2, pt3, pt4),
                Line.CreateBound(pt3, pt5),
                Line.CreateBound(pt5, pt1)
            });

            if (transform != null && !transform.IsIdentity)
            {
                loop.Transform(transform);
            }

            var profileLoops = new List<CurveLoop>();
            profileLoops.Add(loop);
            var profileOrientation = XYZ.BasisX * GetInvertionCoefficient(isInverted);

            return GeometryCreationUtilities.CreateExtrusionGeometry(profileLoops, transform.OfVector(profileOrientation), FastenerHeight);
        }

        /// <summary>
        /// Creates right fastener geometry
        /// </summary>
        /// <param name="center">Center</param>
        /// <param name="transform">Transform</param>
        /// <param name="isInverted">Is inverted flag</param>
        /// <returns>Created right fastener geometry</returns>
        private GeometryObject GetRightFastener(XYZ center, Transform transform, bool isInverted)
        {
            var shiftedCenter = GetFasteningShiftedCenter(center, true);
            var heightDir = XYZ.BasisZ;

            var halfWidth = FastenerWidth / 2;
            var measureInterval = FastenerLength - FastenerCircleRadius;

            var pt1 = shiftedCenter + heightDir * halfWidth;
            // Mirror of the left fastener: the same 30 degree lean, but toward positive Y.
            var pt2 = new XYZ(pt1.X, pt1.Y + measureInterval * 0.86602540378, pt1.Z + measureInterval * 0.5);
            // The perpendicular is flipped here so the tab end bends to the outer side of the
            // mirrored fastener.
            var pt3 = GetPerpendicularPointToVectorOnDistance(pt1, pt2, FastenerCircleDiameter, true);
            // Arguments are swapped compared with the left fastener so the arc's third point sits
            // on the matching side of the chord between pt2 and pt3.
            var pt4 = GetPerpendicularPointToMiddlePointOfVectorOnDistance(pt2, pt3, FastenerCircleRadius);
            var pt5 = shiftedCenter - heightDir * halfWidth;

            var loop = CurveLoop.Create(new List<Curve>()
            {
                Line.CreateBound(pt1, pt2),
                Arc.Create(pt2, pt3, pt4),
                Line.CreateBound(pt3, pt5),
                Line.CreateBound(pt5, pt1)
            });

            if (transform != null && !transform.IsIdentity)
            {
                loop.Transform(transform);
            }

            var profileLoops = new List<CurveLoop>();
            profileLoops.Add(loop);
            var profileOrientation = XYZ.BasisX * GetInvertionCoefficient(isInverted);

            return GeometryCreationUtilities.CreateExtrusionGeometry(profileLoops, transform.OfVector(profileOrientation), FastenerHeight);
        }

        /// <summary>
        /// Gets saddle shifted center
        /// </summary>
        /// <param name="center">Start Center</param>
        /// <param name="isInverted">Is inverted flag</param>
        /// <returns>Saddle shifted center</returns>
        private XYZ GetSaddleShiftedCenter(XYZ center, bool isInverted)
        {
            // The saddle starts half a body width past the lock centre and is then offset by half
            // its own length. Both offsets follow the inversion side.
            var widthDirShift = -GetHalfBodyShift(isInverted) - GetLengthShift(SaddleProfileLength / 2, isInverted);
            // The extrusion runs along +Y, so the profile is first moved back by half its
            // extrusion depth to centre it on the lock.
            var lengthDirShift = XYZ.BasisY.Multiply(SaddleProfileWidth / 2);
            var heightDirShift = XYZ.BasisZ.Multiply(SaddleHeight / 2);

            return center - widthDirShift - lengthDirShift + heightDirShift;
        }

        /// <summary>
        /// Gets fastener shifted center
        /// </summary>
        /// <param name="center">Start center</param>
        /// <param name="isOpposite">Is opposite flag</param>
        /// <returns>Fastener shifted center</returns>
        private XYZ GetFasteningShiftedCenter(XYZ center, bool isOpposite = false)
        {
            var widthDirShift = XYZ.BasisY.Multiply(BodyProfileLength * 0.5);
            // The tab is centred vertically at L minus half its width. Its top edge, at
            // +halfWidth, therefore lines up with the body height L.
            var heightDirShift = XYZ.BasisZ.Multiply(HangerDimension.L.Value - FastenerWidth * 0.5);

            // isOpposite mirrors the tab to the other side along Y. It does not depend on the
            // wire's inversion.
            return center - widthDirShift * GetInvertionCoefficient(isOpposite) + heightDirShift;
        }

        /// <summary>
        /// Gets perpendicular point to vector on distance
        /// </summary>
        /// <param name="pt1">Point 1</param>
        /// <param name="pt2">Point 2</param>
        /// <param name="distance">Target distance</param>
        /// <param name="inverted">Is inverted flag</param>
        /// <returns>Perpendicular point to vector on distance</returns>
        private XYZ GetPerpendicularPointToVectorOnDistance(XYZ pt1, XYZ pt2, double distance, bool inverted = false)
        {
            // Only the Y and Z components are normalised, so this helper assumes both points lie
            // in the same YZ plane; the X of the result is always taken from pt1. If pt1 and pt2
            // coincide the divisor is zero and the result is not a finite point.
            var vector = (pt1 - pt2) / (Math.Sqrt(Math.Pow(pt2.Z - pt1.Z, 2) + Math.Pow(pt2.Y - pt1.Y, 2)));
            // Rotates the unit YZ direction by a quarter turn; the inverted flag picks which side
            // of the segment the new point falls on.
            var normVector = new XYZ(pt1.X, vector.Z * GetInvertionCoefficient(inverted), -vector.Y * GetInvertionCoefficient(inverted));

            return new XYZ(pt1.X, normVector.Y * distance + pt2.Y, normVector.Z * distance + pt2.Z);
        }

        /// <summary>
        /// Gets middle perpendicular point to vector on distance
        /// </summary>
        /// <param name="pt1">Point 1</param>
        /// <param name="pt2">Point 2</param>
        /// <param name="distance">Target distance</param>
        /// <returns>Gets middle perpendicular point to vector on distance</returns>
        private XYZ GetPerpendicularPointToMiddlePointOfVectorOnDistance(XYZ pt1, XYZ pt2, double distance)
        {
            var middlePoint = ((pt2 - pt1) / 2) + pt1;

            return GetPerpendicularPointToVectorOnDistance(pt1, middlePoint, distance);
        }

        /// <summary>
        /// Gets half shift of body
        /// </summary>
        /// <param name="isInverted">Is inverted flag</param>
        /// <returns>Second vector that is basis to body shift</returns>
        private XYZ GetHalfBodyShift(bool isInverted)
        {
            return XYZ.BasisX.Multiply(BodyProfileWidth * 0.5 * GetInvertionCoefficient(isInverted));
        }

        /// <summary>
        /// Gets length shift
        /// </summary>
        /// <param name="length">Target length</param>
        /// <param name="isInverted">Is inverted flag</param>
        /// <returns>Vector with is basis to construct length shift</returns>
        private XYZ GetLengthShift(double length, bool isInverted)
        {
            return XYZ.BasisX.Multiply(length * GetInvertionCoefficient(isInverted));
        }

        /// <summary>
        /// Gets dimensions by specified hanger name
        /// </summary>
        /// <param name="name">Hanger name</param>
        /// <returns>Loaded dimensions</returns>
        private SquareLockDimensions GetHangerDimensions(string name)
        {
            // An empty or null name falls back to the first catalog entry, and that result is not
            // cached. If the catalog is empty, execution continues to the dictionary lookup, which
            // throws on a null key.
            if (string.IsNullOrEmpty(name))
            {
                var catalog = CatalogRegister.Instance.GetDimensions<SquareLockDimensions>();

                if (catalog != null && catalog.Any())
                {
                    return catalog.First();
                }
            }

            if (_dimensions.TryGetValue(name, out var dimensions))
            {
                return dimensions;
            }

            var newDimension = CatalogRegister.Instance.GetDimensionByWireName<SquareLockDimensions>(name);

            // A null result from the catalog is cached as well, so later calls for that wire size
            // skip the lookup and also return null.
            _dimensions[name] = newDimension;

            return newDimension;
        }

        /// <summary>
        /// Caches <see cref="SquareLockDimensions"/>
        /// </summary>
        private static readonly Dictionary<string, SquareLockDimensions> _dimensions = new Dictionary<string, SquareLockDimensions>();
    }
}
