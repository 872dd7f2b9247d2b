using BradeLia.Net.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.FieldPoints
{
    /// <summary>
    /// One row of the comparison between the model's points and imported points, matched by name.
    /// For a point added in the import the delta columns hold the imported point's coordinates;
    /// for a point in both they hold imported minus model; a point missing from the import has
    /// none. The type and status are those to give the model point: the imported ones, or the
    /// model's where the import has none.
    /// </summary>
    internal class FieldPointComparisonView
    {
        public string Name { get; private set; } = string.Empty;
        public string ChangeTypeDisplay { get; private set; } = string.Empty;
        public string PointType { get; private set; } = string.Empty;
        public string PointStatus { get; private set; } = string.Empty;
        public string XDelta { get; private set; } = string.Empty;
        public string YDelta { get; private set; } = string.Empty;
        public string ZDelta { get; private set; } = string.Empty;

        /// <summary>
        /// The imported description where it differs from the model's (or the point is new).
        /// </summary>
        public string DescriptionDelta { get; private set; } = string.Empty;

        internal FieldPointChangeType ChangeType { get; private set; }

        /// <summary>
        /// Coordinate differences that round to zero at the given precision count as no move.
        /// </summary>
        internal FieldPointComparisonView(FieldPoint modelPoint, FieldPoint importedPoint, int precision)
        {
            FieldPoint point = importedPoint ?? modelPoint;
            Name = point.Name;
            PointType = (importedPoint != null && importedPoint.PointType != global::FieldPoints.FieldPointType.None ? importedPoint : modelPoint ?? point).PointType.GetDescription();
            PointStatus = importedPoint != null && !string.IsNullOrEmpty(importedPoint.Status) ? importedPoint.Status : modelPoint?.Status ?? string.Empty;

            if (modelPoint == null)
            {
                ChangeType = FieldPointChangeType.AddedInImport;
                setDeltas(importedPoint.X, importedPoint.Y, importedPoint.Z);
                DescriptionDelta = importedPoint.Description;
            }
            else if (importedPoint == null)
            {
                ChangeType = FieldPointChangeType.NotInImport;
            }
            else
            {
                double dx = Math.Round(importedPoint.X - modelPoint.X, precision);
                double dy = Math.Round(importedPoint.Y - modelPoint.Y, precision);
                double dz = Math.Round(importedPoint.Z - modelPoint.Z, precision);
                setDeltas(dx, dy, dz);

                bool sameDescription = string.Equals(importedPoint.Description ?? string.Empty, modelPoint.Description ?? string.Empty);
                DescriptionDelta = sameDescription ? string.Empty : importedPoint.Description;

                ChangeType = dx == 0 && dy == 0 && dz == 0 && sameDescription && PointType == modelPoint.PointType.GetDescription() && PointStatus == modelPoint.Status
                    ? FieldPointChangeType.NoChange
                    : FieldPointChangeType.Update;
            }

            ChangeTypeDisplay = ChangeType.GetDescription();
        }

        /// <summary>
        /// Deltas are shown in the current culture, the way the caller reads them back.
        /// </summary>
        private void setDeltas(double x, double y, double z)
        {
            XDelta = x.ToString();
            YDelta = y.ToString();
            ZDelta = z.ToString();
        }

        /// <summary>
        /// One row per name found in either list, model points first in their order, then the
        /// points only the import has; of two points with the same name only the first counts.
        /// </summary>
        internal static List<FieldPointComparisonView> Compare(IEnumerable<FieldPoint> modelPoints, IEnumerable<FieldPoint> importedPoints, int precision)
        {
            var model = new Dictionary<string, FieldPoint>();
            foreach (FieldPoint point in modelPoints)
            {
                if (!model.ContainsKey(point.Name)) model.Add(point.Name, point);
            }

            var imported = new Dictionary<string, FieldPoint>();
            foreach (FieldPoint point in importedPoints)
            {
                if (!imported.ContainsKey(point.Name)) imported.Add(point.Name, point);
            }

            var comparisons = model.Values.Select(p => new FieldPointComparisonView(p, imported.TryGetValue(p.Name, out FieldPoint i) ? i : null, precision)).ToList();
            comparisons.AddRange(imported.Values.Where(p => !model.ContainsKey(p.Name)).Select(p => new FieldPointComparisonView(null, p, precision)));

            return comparisons;
        }
    }
}
