using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ObroLix.FieldPoints
{
    /// <summary>
    /// What the legacy point report dialog works on: its settings, the model's points, the points
    /// read from a file and their comparison. A report line holds the name, the three coordinates
    /// in the settings' column order, the description, the type and the status; the header names
    /// the coordinates X/Y/Z or E/N/H.
    /// </summary>
    internal class PointReportingSettingsView
    {
        internal PointReportingSettings Settings { get; private set; }

        internal PointReportCoordinateSystem CoordinateSystem { get; private set; }

        public List<string> CoordinateSystems { get; private set; }

        public string CoordinateSystemDisplay
        {
            get => Settings.CoordinateSystem;
            set => Settings.CoordinateSystem = value;
        }

        public List<FieldPointView> ModelFieldPointViews { get; private set; }

        public List<FieldPointView> ImportedFieldPointViews { get; private set; } = new List<FieldPointView>();

        public List<FieldPointComparisonView> ComparisonViews { get; private set; } = new List<FieldPointComparisonView>();

        internal PointReportingSettingsView(PointReportingSettings settings, PointReportCoordinateSystem coordinateSystem, List<FieldPoint> modelPoints)
        {
            Settings = settings;
            CoordinateSystem = coordinateSystem;
            CoordinateSystems = coordinateSystem?.GetCoordinateSystems() ?? new List<string>();
            ModelFieldPointViews = modelPoints.Select(p => new FieldPointView(p)).ToList();
        }

        /// <summary>
        /// Applies the coordinate system, units and precision of the settings to the model's
        /// points, and compares again.
        /// </summary>
        internal void RefreshModelPoints()
        {
            FieldPoint.CoordinateSystem = Settings.CoordinateSystem;
            FieldPoint.SetConversionFactor(Settings.Units);
            FieldPoint.SetPrecision(Settings.Precision);

            foreach (FieldPointView view in ModelFieldPointViews)
            {
                view.GetFieldPoint().UpdateCoordinates();
            }

            Compare();
        }

        internal void Compare()
        {
            ComparisonViews = ImportedFieldPointViews.Count == 0
                ? new List<FieldPointComparisonView>()
                : FieldPointComparisonView.Compare(ModelFieldPointViews.Select(p => p.GetFieldPoint()), ImportedFieldPointViews.Select(p => p.GetFieldPoint()), Settings.Precision);
        }

        /// <summary>
        /// The report of the model's points, one line each, after the header when the settings
        /// ask for one.
        /// </summary>
        internal string GetReport()
        {
            string delimiter = Settings.Delimiter.GetStringLiteral();
            var report = new StringBuilder();

            if (Settings.HeaderText != PointReportHeaderText.None)
            {
                bool enh = Settings.HeaderText == PointReportHeaderText.ENH;
                report.AppendLine(string.Join(delimiter, new[] { "Name" }
                    .Concat(orderCoordinates(enh ? "E" : "X", enh ? "N" : "Y", enh ? "H" : "Z"))
                    .Concat(new[] { "Description", "Type", "Status" })));
            }

            string format = "F" + Math.Max(0, Settings.Precision);
            foreach (FieldPoint point in ModelFieldPointViews.Select(p => p.GetFieldPoint()))
            {
                report.AppendLine(string.Join(delimiter, new[] { point.Name }
                    .Concat(orderCoordinates(point.X.ToString(format, CultureInfo.InvariantCulture), point.Y.ToString(format, CultureInfo.InvariantCulture), point.Z.ToString(format, CultureInfo.InvariantCulture)))
                    .Concat(new[] { point.Description, point.PointType.GetDescription(), point.Status })));
            }

            return report.ToString();
        }

        /// <summary>
        /// Reads report lines back into points and compares them with the model's. Lines whose
        /// coordinates are not numbers (the header among them) are skipped; the type and status
        /// columns may be missing.
        /// </summary>
        internal void Import(IEnumerable<string> lines)
        {
            string delimiter = Settings.Delimiter.GetStringLiteral();
            var points = new List<FieldPoint>();

            foreach (string line in lines.Where(p => !string.IsNullOrWhiteSpace(p)))
            {
                string[] values = line.Split(new[] { delimiter }, StringSplitOptions.None).Select(p => p.Trim().Replace("\"", string.Empty)).ToArray();
                if (values.Length < 4) continue;

                string[] coordinates = orderCoordinates(values[1], values[2], values[3]);
                if (!double.TryParse(coordinates[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double x)
                    || !double.TryParse(coordinates[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double y)
                    || !double.TryParse(coordinates[2], NumberStyles.Float, CultureInfo.InvariantCulture, out double z))
                    continue;

                points.Add(new FieldPoint()
                {
                    Name = values[0],
                    X = x,
                    Y = y,
                    Z = z,
                    Description = values.Length > 4 ? values[4] : string.Empty,
                    PointType = (values.Length > 5 ? values[5].GetEnum<global::FieldPoints.FieldPointType>() : null) ?? global::FieldPoints.FieldPointType.None,
                    Status = values.Length > 6 ? values[6] : string.Empty
                });
            }

            ImportedFieldPointViews = points.Select(p => new FieldPointView(p)).ToList();
            Compare();
        }

        /// <summary>
        /// Puts X, Y and Z in the settings' column order; read back, the same call gives X, Y and
        /// Z from the columns, as YXZ only swaps the first two.
        /// </summary>
        private string[] orderCoordinates(string x, string y, string z)
        {
            return Settings.ColumnOrder == PointReportColumnOrder.YXZ
                ? new[] { y, x, z }
                : new[] { x, y, z };
        }
    }
}
