using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Threading;
using FieldPoints.PointManager;
using BradeLia.ViewModels;

namespace ObroLix.FieldPoints.PointManager.ViewModels
{
    /// <summary>
    /// The import dialog: the points read from a file, each beside the model point of the same
    /// name, of which the user picks those to import.
    /// </summary>
    public abstract class PointManagerImportViewModel : IViewModel
    {
        /// <summary>
        /// Delimiters tried on the header line, in this order.
        /// </summary>
        private static readonly char[] _delimiters = { ',', '\t', ';', ' ' };

        /// <summary>
        /// File columns read into the point itself; any other column becomes a custom property.
        /// </summary>
        protected static readonly IEnumerable<string> _pointMainPropertiesToImport = new[] { "Name", "VersionType", "X", "Y", "Z", "Description", "Type", "Status" };

        protected readonly IEnumerable<FieldPointViewModel> _modelPoints;

        public Dispatcher Dispatcher { get; }

        public string FilePath { get; }

        public IEnumerable<PointManagerCoordinateSystem> CoordinateSystems { get; }

        public IEnumerable<string> MainPropertiesToImport => _pointMainPropertiesToImport;

        public ObservableCollection<FieldPointImportedViewModel> Points { get; } = new ObservableCollection<FieldPointImportedViewModel>();

        public ICollectionView PointsView { get; }

        public IEnumerable<FieldPointImportedViewModel> SelectedPoints => Points.Where(p => p.IsSelected);

        /// <summary>
        /// The types offered in the type column: those of every imported point.
        /// </summary>
        public IList<string> PointTypes => Points.SelectMany(p => p.AvailablePointTypes).Distinct().ToList();

        public bool IsGroupingToggled
        {
            get => Get<bool>();
            set
            {
                SetNotify(value);
                PointsView.GroupDescriptions.Clear();
                if (value)
                {
                    PointsView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(FieldPointViewModel.Name)));
                }
            }
        }

        public bool IsDataAlreadyLoaded
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        protected PointManagerImportViewModel(Dispatcher dispatcher, string filePath, IEnumerable<FieldPointViewModel> modelPoints, IEnumerable<PointManagerCoordinateSystem> coordinateSystems)
        {
            Dispatcher = dispatcher;
            FilePath = filePath;
            _modelPoints = modelPoints;
            CoordinateSystems = coordinateSystems;
            PointsView = CollectionViewSource.GetDefaultView(Points);
            Points.CollectionChanged += (s, e) => NotifyPropertyChanged(nameof(PointTypes));
        }

        /// <summary>
        /// Reads the points of the file into Points.
        /// </summary>
        public abstract Task ReadData();

        /// <summary>
        /// Picks the delimiter the header line uses: the first of comma, tab, semicolon and space
        /// found in it. False when the line has none of them.
        /// </summary>
        public bool DefineDelimiter(string headerLine, ref char delimiter)
        {
            if (string.IsNullOrEmpty(headerLine))
            {
                return false;
            }

            foreach (var candidate in _delimiters)
            {
                if (headerLine.IndexOf(candidate) >= 0)
                {
                    delimiter = candidate;
                    return true;
                }
            }

            return false;
        }

        public void SelectionChanged()
        {
            NotifyPropertyChanged(nameof(SelectedPoints));
        }

        public void ChangeFieldPointName(FieldPointViewModel fieldPoint, string newName)
        {
            fieldPoint.ChangeName(newName);
        }

        public void ChangedFieldPointDescriptions(IEnumerable<FieldPointViewModel> fieldPoints, string newDescription)
        {
            foreach (var point in fieldPoints.OfType<FieldPointImportedViewModel>())
            {
                point.ImportedDescription = newDescription;
            }
        }

        public void ChangedFieldPointStatuses(IEnumerable<FieldPointViewModel> fieldPoints, FieldPointStatus newStatus)
        {
            foreach (var point in fieldPoints.OfType<FieldPointImportedViewModel>())
            {
                point.ImportedStatus = newStatus;
            }
        }

        /// <summary>
        /// Points without the custom property are left unchanged.
        /// </summary>
        public void ChangedFieldPointCustomProperties(IEnumerable<FieldPointViewModel> fieldPoints, string customPropertyName, string newCustomPropertyValue)
        {
            foreach (var point in fieldPoints.OfType<FieldPointImportedViewModel>())
            {
                if (point.ImportedCustomProperties.TryGetValue(customPropertyName, out var customProperty))
                {
                    customProperty.Value = newCustomPropertyValue;
                }
            }
        }
    }
}
