/*
 * Prepares the choices behind the point report's filters. The constructor keeps the coordinate
 * systems and puts the custom columns in a new ObservableCollection behind its default collection
 * view. UpdateCollections takes the current points and settings and replaces the distinct X, Y, Z
 * and description lists each time it runs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Numerics;
using System.Windows.Data;
using BradeLia.Maths.Units;
using BradeLia.ViewModels;

namespace FieldPoints.UI
{
    /// <summary>
    /// What the point report offers to choose from: the coordinate systems, the custom columns,
    /// and the distinct values of the filterable columns.
    /// </summary>
    public class ModelPointsFormData : IViewModel
    {
        public List<PointReportCoordinateSystem> CoordinateSystems { get; }

        public ICollectionView AvailableCustomColumns { get; }

        public List<string> XUnique { get; private set; } = new List<string>();
        public List<string> YUnique { get; private set; } = new List<string>();
        public List<string> ZUnique { get; private set; } = new List<string>();
        public List<string> DescriptionsUnique { get; private set; } = new List<string>();

        public ModelPointsFormData(List<PointReportCoordinateSystem> coordinateSystems, IEnumerable<FieldPointPropertyVM> availableCustomColumns)
        {
            CoordinateSystems = coordinateSystems;
            // The view sits over a copy of the given sequence, so later changes to that sequence
            // are not reflected.
            AvailableCustomColumns = CollectionViewSource.GetDefaultView(new ObservableCollection<FieldPointPropertyVM>(availableCustomColumns));
        }

        /// <summary>
        /// Rebuilds the distinct values as the grid shows them: in the chosen coordinate system,
        /// units and precision.
        /// </summary>
        public void UpdateCollections(Dictionary<int, IFieldPoint> points, PointReportingSettingsViewModel settings)
        {
            // Without a chosen coordinate system, each point's own location is used unchanged.
            var transformed = points.Values
                .Select(p => settings.CoordinateSystem?.GetTransformedPoint(p.Location) ?? p.Location)
                .ToList();

            // Values are compared after formatting, so coordinates that differ only past the
            // chosen precision give one entry; unlike the descriptions, these lists are not
            // sorted.
            XUnique = distinctLengths(transformed.Select(v => v.X), settings);
            YUnique = distinctLengths(transformed.Select(v => v.Y), settings);
            ZUnique = distinctLengths(transformed.Select(v => v.Z), settings);
            // Null descriptions count as the empty string, so together they form one entry, which
            // sorts first.
            DescriptionsUnique = points.Values.Select(p => p.Description ?? string.Empty).Distinct().OrderBy(d => d).ToList();
        }

        private static List<string> distinctLengths(IEnumerable<float> values, PointReportingSettingsViewModel settings)
        {
            // Each float is taken as decimal feet at the chosen precision and given the chosen
            // units before DisplayValue is read.
            return values
                .Select(v => new Length((double)v, LengthUnits.DecimalFeet, false, settings.Precision) { Units = settings.Units }.DisplayValue)
                .Distinct()
                .ToList();
        }
    }
}
