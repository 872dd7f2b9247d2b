// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Autodesk.Revit.DB
{
    public enum Visibility
    {
        Visible,
        Invisible,
        InvisibleStuff
    }

    /// <summary>Base of every piece of geometry.</summary>
    public class GeometryObject
    {
        public Visibility Visibility { get; internal set; } = Visibility.Visible;
    }

    /// <summary>
    /// A curve given by a point function of a raw parameter over [start, end]. Bound curves keep their
    /// end parameters; unbound ones have none. Parameters given as normalized run 0..1 over the bound range.
    /// </summary>
    public abstract class Curve : GeometryObject
    {
        /// <summary>Distance under which two points count as one in intersections.</summary>
        internal const double IntersectionTolerance = 1.0e-6;

        private protected double _startParameter;
        private protected double _endParameter;

        public bool IsBound { get; private protected set; }

        /// <summary>The length of the bound range; unbound curves are infinitely long.</summary>
        public double Length => IsBound ? Math.Abs(_endParameter - _startParameter) * ParameterScale : double.PositiveInfinity;

        public double ApproximateLength => Length;

        public Reference Reference { get; internal set; }

        /// <summary>Length per unit of raw parameter.</summary>
        private protected abstract double ParameterScale { get; }

        private protected abstract XYZ PointAt(double parameter);

        /// <summary>First, second and third derivative at a raw parameter.</summary>
        private protected abstract (XYZ first, XYZ second, XYZ third) DerivativesAt(double parameter);

        /// <summary>The raw parameter of the point of the whole (unbound) curve nearest to point.</summary>
        private protected abstract double ClosestParameter(XYZ point);

        private protected abstract Curve Copy();

        public abstract Curve CreateTransformed(Transform transform);

        public double GetEndParameter(int index)
        {
            RequireBound();
            return index == 0 ? _startParameter : _endParameter;
        }

        public XYZ GetEndPoint(int index) => PointAt(GetEndParameter(index));

        /// <summary>
        /// Always null in this stub; Revit gives that end's reference when the curve comes from an
        /// element's geometry.
        /// </summary>
        public Reference GetEndPointReference(int index) => null;

        public double ComputeRawParameter(double normalizedParameter) =>
            IsBound ? _startParameter + normalizedParameter * (_endParameter - _startParameter) : normalizedParameter;

        public XYZ Evaluate(double parameter, bool normalized) =>
            PointAt(normalized ? ComputeRawParameter(parameter) : parameter);

        /// <summary>Origin is the point, BasisX/Y/Z the first, second and third derivatives (per raw parameter, or per normalized parameter if asked).</summary>
        public Transform ComputeDerivatives(double parameter, bool normalized)
        {
            double raw = normalized ? ComputeRawParameter(parameter) : parameter;
            double scale = normalized && IsBound ? _endParameter - _startParameter : 1.0;
            var (first, second, third) = DerivativesAt(raw);
            var result = Transform.Identity;
            result.Origin = PointAt(raw);
            result.BasisX = first.Multiply(scale);
            result.BasisY = second.Multiply(scale * scale);
            result.BasisZ = third.Multiply(scale * scale * scale);
            return result;
        }

        public Curve Clone() => Copy();

        public void MakeBound(double startParameter, double endParameter)
        {
            _startParameter = startParameter;
            _endParameter = endParameter;
            IsBound = true;
        }

        public Curve CreateReversed()
        {
            RequireBound();
            return Reversed();
        }

        private protected abstract Curve Reversed();

        /// <summary>The nearest point of the curve (within its bounds) to point.</summary>
        public IntersectionResult Project(XYZ point)
        {
            double parameter = ClosestParameter(point);
            if (IsBound)
            {
                double low = Math.Min(_startParameter, _endParameter);
                double high = Math.Max(_startParameter, _endParameter);
                if (parameter < low || parameter > high)
                {
                    // Outside the range: the nearer end point.
                    parameter = PointAt(low).DistanceTo(point) <= PointAt(high).DistanceTo(point) ? low : high;
                }
            }
            XYZ onCurve = PointAt(parameter);
            return new IntersectionResult { XYZPoint = onCurve, Parameter = parameter, Distance = onCurve.DistanceTo(point) };
        }

        public double Distance(XYZ point) => Project(point).Distance;

        public SetComparisonResult Intersect(Curve curve) => Intersect(curve, out _);

        /// <summary>
        /// Line with line and line with arc are computed; results hold the common points and their
        /// parameters on this curve. Other pairs are not computed by the stand-in and
        /// report Disjoint.
        /// </summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            if (this is Line thisLine && curve is Line otherLine)
            {
                return CurveIntersections.LineLine(thisLine, otherLine, out resultArray);
            }
            if (this is Line line && curve is Arc arc)
            {
                return CurveIntersections.LineArc(line, arc, false, out resultArray);
            }
            if (this is Arc thisArc && curve is Line lineOther)
            {
                return CurveIntersections.LineArc(lineOther, thisArc, true, out resultArray);
            }
            return SetComparisonResult.Disjoint;
        }

        /// <summary>The closest points between this curve and another; computed for two lines, else an empty list.</summary>
        public void ComputeClosestPoints(Curve otherCurve, bool withinThisCurveBounds, bool withinOtherCurveBounds,
            bool returnAllCriticalPoints, out IList<ClosestPointsPairBetweenTwoCurves> resultList)
        {
            // returnAllCriticalPoints is ignored here; Revit lists every critical pair when it is
            // true, not only the nearest one.
            resultList = new List<ClosestPointsPairBetweenTwoCurves>();
            if (this is Line first && otherCurve is Line second)
            {
                var pair = CurveIntersections.ClosestPoints(first, second, withinThisCurveBounds, withinOtherCurveBounds);
                resultList.Add(pair);
            }
        }

        internal bool ContainsParameter(double parameter, double tolerance)
        {
            if (!IsBound)
            {
                return true;
            }
            double low = Math.Min(_startParameter, _endParameter);
            double high = Math.Max(_startParameter, _endParameter);
            return parameter >= low - tolerance && parameter <= high + tolerance;
        }

        internal double ClampParameter(double parameter)
        {
            if (!IsBound)
            {
                return parameter;
            }
            double low = Math.Min(_startParameter, _endParameter);
            double high = Math.Max(_startParameter, _endParameter);
            return Math.Max(low, Math.Min(high, parameter));
        }

        /// <summary>Points along the bound curve, from end to end: the ends of a line, an arc in steps of at most one degree.</summary>
        public IList<XYZ> Tessellate()
        {
            // Fixed one-degree steps in this stub; Revit picks tessellation points by its own
            // tolerance, so the point counts differ from the host's.
            int segments = this is Arc ? Math.Max(1, (int)Math.Ceiling(Math.Abs(_endParameter - _startParameter) / (Math.PI / 180))) : 1;
            return Enumerable.Range(0, segments + 1).Select(i => Evaluate((double)i / segments, true)).ToList();
        }

        private void RequireBound()
        {
            if (!IsBound)
            {
                throw new InvalidOperationException("The curve is unbound.");
            }
        }
    }

    /// <summary>A straight line: Origin + t * Direction (Direction a unit vector, t in feet).</summary>
    public class Line : Curve
    {
        private Line(XYZ origin, XYZ direction)
        {
            Origin = origin;
            Direction = direction;
        }

        /// <summary>The start point of a bound line, or the given point of an unbound one.</summary>
        public XYZ Origin { get; }

        public XYZ Direction { get; }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            XYZ vector = endpoint2.Subtract(endpoint1);
            double length = vector.GetLength();
            if (length < XYZ.Tolerance)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The end points are too close to each other.");
            }
            var line = new Line(endpoint1, vector.Divide(length));
            line.MakeBound(0, length);
            return line;
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction) => new Line(origin, direction.Normalize());

        private protected override double ParameterScale => 1.0;

        private protected override XYZ PointAt(double parameter) => Origin.Add(Direction.Multiply(parameter));

        private protected override (XYZ first, XYZ second, XYZ third) DerivativesAt(double parameter) =>
            (Direction, XYZ.Zero, XYZ.Zero);

        private protected override double ClosestParameter(XYZ point) => point.Subtract(Origin).DotProduct(Direction);

        private protected override Curve Copy()
        {
            var line = new Line(Origin, Direction);
            if (IsBound)
            {
                line.MakeBound(_startParameter, _endParameter);
            }
            return line;
        }

        private protected override Curve Reversed() => CreateBound(GetEndPoint(1), GetEndPoint(0));

        public override Curve CreateTransformed(Transform transform)
        {
            if (IsBound)
            {
                return CreateBound(transform.OfPoint(GetEndPoint(0)), transform.OfPoint(GetEndPoint(1)));
            }
            return CreateUnbound(transform.OfPoint(Origin), transform.OfVector(Direction));
        }
    }

    /// <summary>A circular arc: Center + Radius * (cos a * XDirection + sin a * YDirection), a in radians from start to end angle.</summary>
    public class Arc : Curve
    {
        private Arc(XYZ center, double radius, XYZ xDirection, XYZ yDirection, double startAngle, double endAngle)
        {
            Center = center;
            Radius = radius;
            XDirection = xDirection;
            YDirection = yDirection;
            MakeBound(startAngle, endAngle);
        }

        public XYZ Center { get; }
        public double Radius { get; }
        internal XYZ XDirection { get; }
        internal XYZ YDirection { get; }
        public XYZ Normal => XDirection.CrossProduct(YDirection);

        /// <summary>The arc from end0 to end1 that passes through pointOnArc.</summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            // Centre of the circle through three points.
            XYZ a = end0.Subtract(pointOnArc);
            XYZ b = end1.Subtract(pointOnArc);
            XYZ axb = a.CrossProduct(b);
            double denominator = 2 * axb.DotProduct(axb);
            if (denominator < XYZ.Tolerance)
            {
                throw new ArgumentException("The three points lie on one line.");
            }
            XYZ center = pointOnArc.Add(b.Multiply(a.DotProduct(a)).Subtract(a.Multiply(b.DotProduct(b))).CrossProduct(axb).Divide(denominator));
            double radius = end0.DistanceTo(center);
            XYZ xDirection = end0.Subtract(center).Normalize();
            XYZ normal = axb.Normalize().Negate();
            // Turning from end0 about the normal must reach pointOnArc before end1; else turn the other way.
            if (xDirection.AngleOnPlaneTo(pointOnArc.Subtract(center), normal) > xDirection.AngleOnPlaneTo(end1.Subtract(center), normal))
            {
                normal = normal.Negate();
            }
            XYZ yDirection = normal.CrossProduct(xDirection).Normalize();
            double endAngle = xDirection.AngleOnPlaneTo(end1.Subtract(center), normal);
            return new Arc(center, radius, xDirection, yDirection, 0, endAngle);
        }

        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle) =>
            new Arc(plane.Origin, radius, plane.XVec, plane.YVec, startAngle, endAngle);

        /// <summary>
        /// The axes are normalized silently here, and the radius is not checked. Revit instead
        /// throws when xAxis or yAxis is not a unit vector, when the two are not perpendicular, or
        /// when the radius is not positive.
        /// </summary>
        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis) =>
            new Arc(center, radius, xAxis.Normalize(), yAxis.Normalize(), startAngle, endAngle);

        private protected override double ParameterScale => Radius;

        private protected override XYZ PointAt(double parameter) =>
            Center.Add(XDirection.Multiply(Radius * Math.Cos(parameter))).Add(YDirection.Multiply(Radius * Math.Sin(parameter)));

        private protected override (XYZ first, XYZ second, XYZ third) DerivativesAt(double parameter)
        {
            double cos = Math.Cos(parameter) * Radius;
            double sin = Math.Sin(parameter) * Radius;
            XYZ first = XDirection.Multiply(-sin).Add(YDirection.Multiply(cos));
            XYZ second = XDirection.Multiply(-cos).Add(YDirection.Multiply(-sin));
            return (first, second, first.Negate());
        }

        /// <summary>The angle of point about the centre, in [start, start + 2 pi).</summary>
        internal double AngleOf(XYZ point)
        {
            XYZ v = point.Subtract(Center);
            double angle = Math.Atan2(v.DotProduct(YDirection), v.DotProduct(XDirection));
            double start = _startParameter;
            while (angle < start)
            {
                angle += 2 * Math.PI;
            }
            while (angle >= start + 2 * Math.PI)
            {
                angle -= 2 * Math.PI;
            }
            return angle;
        }

        private protected override double ClosestParameter(XYZ point) => AngleOf(point);

        private protected override Curve Copy()
        {
            return new Arc(Center, Radius, XDirection, YDirection, _startParameter, _endParameter);
        }

        /// <summary>The same points from the other end: mirror the angle by turning about the opposite normal.</summary>
        private protected override Curve Reversed() =>
            new Arc(Center, Radius, XDirection, YDirection.Negate(), -_endParameter, -_startParameter);

        public override Curve CreateTransformed(Transform transform) =>
            new Arc(transform.OfPoint(Center), Radius * transform.OfVector(XDirection).GetLength(),
                transform.OfVector(XDirection).Normalize(), transform.OfVector(YDirection).Normalize(), _startParameter, _endParameter);
    }

    /// <summary>Curves joined end to end.</summary>
    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> _curves = new List<Curve>();

        /// <summary>
        /// No contiguity check in this stub; Revit throws when the curves do not join end to end.
        /// </summary>
        public static CurveLoop Create(IList<Curve> curves)
        {
            var loop = new CurveLoop();
            loop._curves.AddRange(curves);
            return loop;
        }

        /// <summary>
        /// Accepts any curve here; Revit's Append throws when the curve is not contiguous with the
        /// loop's last curve.
        /// </summary>
        public void Append(Curve curve) => _curves.Add(curve);

        /// <summary>Moves every curve of the loop by transform.</summary>
        public void Transform(Transform transform)
        {
            for (int i = 0; i < _curves.Count; i++)
            {
                _curves[i] = _curves[i].CreateTransformed(transform);
            }
        }

        public double GetExactLength() => _curves.Sum(c => c.Length);

        public IEnumerator<Curve> GetEnumerator() => _curves.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum SetComparisonResult
    {
        BothEmpty,
        Disjoint,
        Equal,
        Overlap,
        Subset,
        Superset
    }

    public class IntersectionResult
    {
        public XYZ XYZPoint { get; internal set; }
        public double Parameter { get; internal set; }
        public double Distance { get; internal set; }
    }

    public class IntersectionResultArray : IEnumerable
    {
        private readonly List<IntersectionResult> _items = new List<IntersectionResult>();

        public int Size => _items.Count;

        // Named apart so that get_Item can stand as a method of its own.
        [IndexerName("ItemAt")]
        public IntersectionResult this[int index] => _items[index];

        public IntersectionResult get_Item(int index) => _items[index];

        internal void Append(IntersectionResult item) => _items.Add(item);

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class ClosestPointsPairBetweenTwoCurves
    {
        public XYZ XYZPointOnFirstCurve { get; internal set; }
        public XYZ XYZPointOnSecondCurve { get; internal set; }
        internal double ParameterOnFirstCurve { get; set; }
        internal double ParameterOnSecondCurve { get; set; }
        public double Distance { get; internal set; }
    }

    /// <summary>The intersection arithmetic behind Curve.Intersect and Curve.ComputeClosestPoints.</summary>
    internal static class CurveIntersections
    {
        private const double Tolerance = Curve.IntersectionTolerance;

        internal static SetComparisonResult LineLine(Line first, Line second, out IntersectionResultArray results)
        {
            results = null;
            XYZ d1 = first.Direction;
            XYZ d2 = second.Direction;
            XYZ w = second.Origin.Subtract(first.Origin);
            if (d1.CrossProduct(d2).GetLength() < XYZ.Tolerance * 1000)
            {
                // Parallel: either on one common line, or apart.
                if (w.CrossProduct(d1).GetLength() > Tolerance)
                {
                    return SetComparisonResult.Disjoint;
                }
                return Collinear(first, second, out results);
            }

            var pair = ClosestPoints(first, second, false, false);
            if (pair.Distance > Tolerance ||
                !first.ContainsParameter(pair.ParameterOnFirstCurve, Tolerance) ||
                !second.ContainsParameter(pair.ParameterOnSecondCurve, Tolerance))
            {
                return SetComparisonResult.Disjoint;
            }
            results = new IntersectionResultArray();
            results.Append(new IntersectionResult
            {
                XYZPoint = pair.XYZPointOnFirstCurve,
                Parameter = pair.ParameterOnFirstCurve
            });
            return SetComparisonResult.Overlap;
        }

        /// <summary>Two lines on one common line, compared as sets of points.</summary>
        private static SetComparisonResult Collinear(Line first, Line second, out IntersectionResultArray results)
        {
            results = null;
            if (!first.IsBound && !second.IsBound)
            {
                return SetComparisonResult.Equal;
            }
            if (!first.IsBound)
            {
                return SetComparisonResult.Superset;
            }
            if (!second.IsBound)
            {
                return SetComparisonResult.Subset;
            }
            // Both ranges measured along the first line.
            double a0 = 0, a1 = first.Length;
            double b0 = second.GetEndPoint(0).Subtract(first.Origin).DotProduct(first.Direction);
            double b1 = second.GetEndPoint(1).Subtract(first.Origin).DotProduct(first.Direction);
            if (b0 > b1)
            {
                (b0, b1) = (b1, b0);
            }
            if (Math.Abs(a0 - b0) <= Tolerance && Math.Abs(a1 - b1) <= Tolerance)
            {
                return SetComparisonResult.Equal;
            }
            if (a0 >= b0 - Tolerance && a1 <= b1 + Tolerance)
            {
                return SetComparisonResult.Subset;
            }
            if (b0 >= a0 - Tolerance && b1 <= a1 + Tolerance)
            {
                return SetComparisonResult.Superset;
            }
            double low = Math.Max(a0, b0);
            double high = Math.Min(a1, b1);
            if (high < low - Tolerance)
            {
                return SetComparisonResult.Disjoint;
            }
            // Partly shared: the ends of the shared piece (one point when they only touch).
            results = new IntersectionResultArray();
            foreach (double t in high - low > Tolerance ? new[] { low, high } : new[] { (low + high) / 2 })
            {
                XYZ point = first.Evaluate(t, false);
                results.Append(new IntersectionResult
                {
                    XYZPoint = point,
                    Parameter = t
                });
            }
            return SetComparisonResult.Overlap;
        }

        internal static ClosestPointsPairBetweenTwoCurves ClosestPoints(Line first, Line second, bool withinFirstBounds, bool withinSecondBounds)
        {
            XYZ d1 = first.Direction;
            XYZ d2 = second.Direction;
            XYZ w0 = first.Origin.Subtract(second.Origin);
            double b = d1.DotProduct(d2);
            double d = d1.DotProduct(w0);
            double e = d2.DotProduct(w0);
            double denominator = 1 - b * b;
            double s, t;
            if (denominator < XYZ.Tolerance)
            {
                // Parallel: any pair will do; take the first line's origin.
                s = 0;
                t = e;
            }
            else
            {
                s = (b * e - d) / denominator;
                t = (e - b * d) / denominator;
            }
            if (withinFirstBounds || withinSecondBounds)
            {
                // Clamp, project back and clamp again: the nearest pair of the bounded pieces.
                if (withinFirstBounds)
                {
                    s = first.ClampParameter(s);
                }
                t = first.Evaluate(s, false).Subtract(second.Origin).DotProduct(d2);
                if (withinSecondBounds)
                {
                    t = second.ClampParameter(t);
                }
                s = second.Evaluate(t, false).Subtract(first.Origin).DotProduct(d1);
                if (withinFirstBounds)
                {
                    s = first.ClampParameter(s);
                }
            }
            XYZ p = first.Evaluate(s, false);
            XYZ q = second.Evaluate(t, false);
            return new ClosestPointsPairBetweenTwoCurves
            {
                XYZPointOnFirstCurve = p,
                XYZPointOnSecondCurve = q,
                ParameterOnFirstCurve = s,
                ParameterOnSecondCurve = t,
                Distance = p.DistanceTo(q)
            };
        }

        /// <summary>A line against an arc; Parameter is on the curve that asked (the arc when arcFirst).</summary>
        internal static SetComparisonResult LineArc(Line line, Arc arc, bool arcFirst, out IntersectionResultArray results)
        {
            results = null;
            XYZ normal = arc.Normal;
            var candidates = new List<double>();
            double along = line.Direction.DotProduct(normal);
            double offset = arc.Center.Subtract(line.Origin).DotProduct(normal);
            if (Math.Abs(along) < XYZ.Tolerance)
            {
                if (Math.Abs(offset) > Tolerance)
                {
                    return SetComparisonResult.Disjoint;
                }
                // In the arc's plane: |q + s d|^2 = r^2 with q = origin - centre.
                XYZ q = line.Origin.Subtract(arc.Center);
                double half = q.DotProduct(line.Direction);
                double discriminant = half * half - (q.DotProduct(q) - arc.Radius * arc.Radius);
                if (discriminant < -Tolerance)
                {
                    return SetComparisonResult.Disjoint;
                }
                double root = Math.Sqrt(Math.Max(0, discriminant));
                candidates.Add(-half - root);
                if (root > Tolerance)
                {
                    candidates.Add(-half + root);
                }
            }
            else
            {
                candidates.Add(offset / along);
            }

            foreach (double s in candidates)
            {
                XYZ point = line.Evaluate(s, false);
                if (!line.ContainsParameter(s, Tolerance) || Math.Abs(point.DistanceTo(arc.Center) - arc.Radius) > Tolerance)
                {
                    continue;
                }
                double angle = arc.AngleOf(point);
                bool onArc = arc.ContainsParameter(angle, Tolerance / arc.Radius) ||
                    point.DistanceTo(arc.GetEndPoint(0)) <= Tolerance || point.DistanceTo(arc.GetEndPoint(1)) <= Tolerance;
                if (!onArc)
                {
                    continue;
                }
                results ??= new IntersectionResultArray();
                results.Append(new IntersectionResult
                {
                    XYZPoint = point,
                    Parameter = arcFirst ? angle : s
                });
            }
            return results == null ? SetComparisonResult.Disjoint : SetComparisonResult.Overlap;
        }
    }
}
