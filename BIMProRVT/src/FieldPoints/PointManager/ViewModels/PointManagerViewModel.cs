using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using FieldPoints.PointManager;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;

namespace ObroLix.FieldPoints.PointManager.ViewModels
{
    /// <summary>
    /// The Point Manager: the field points of the chosen source, shown in the chosen coordinate
    /// system, with the edits, exports and view controls the host implementation carries out.
    /// </summary>
    public abstract class PointManagerViewModel : IViewModel, IGhostVisibilityController, IScopeBoxController, ITemporaryIsolateController, IZoomController
    {
        protected const string FieldPointsExportFileName = "Field Points";
        protected const string BrateRioRoboticsExportFileName = "BrateRio Robotics Points.csv";

        /// <summary>
        /// Written into the points' exported date; invariant so it reads the same on every machine.
        /// </summary>
        protected const string DefaultDateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        protected FieldPointSource _pointSource = FieldPointSource.None;

        protected RenumberFieldPointsViewModel _renumberFieldPointsViewModel;

        #region Properties

        public PointManagerSettings Settings { get; }

        public PointManagerCustomColumnsViewModel CustomColumnsViewModel { get; }

        public Dispatcher Dispatcher { get; }

        public ObservableCollection<FieldPointViewModel> Points { get; } = new ObservableCollection<FieldPointViewModel>();

        public ICollectionView PointsView { get; }

        public IEnumerable<FieldPointViewModel> SelectedPoints => Points.Where(p => p.IsSelected);

        /// <summary>
        /// The names of every field point in the model, whatever the source shown, kept to check
        /// that names are unique.
        /// </summary>
        public List<PointValidationInfo> AllFieldPointNames { get; } = new List<PointValidationInfo>();

        public ObservableCollection<PointManagerCoordinateSystem> CoordinateSystems { get; } = new ObservableCollection<PointManagerCoordinateSystem>();

        /// <summary>
        /// The distinct values of each filterable column, keyed by column.
        /// </summary>
        public IDictionary<string, List<string>> PointsFilterCollections { get; } = new Dictionary<string, List<string>>();

        /// <summary>
        /// Setting it saves its name and shows every point in it.
        /// </summary>
        public PointManagerCoordinateSystem CurrentCoordinateSystem
        {
            get => Get<PointManagerCoordinateSystem>();
            set
            {
                SetNotify(value);
                Settings.CoordinateSystem = value?.Name;
                updatePointsCoordinates();
            }
        }

        /// <summary>
        /// The number of decimals shown; saved in the settings.
        /// </summary>
        public int CurrentPrecision
        {
            get => Settings.Precision;
            set
            {
                Settings.Precision = value;
                NotifyPropertyChanged(nameof(CurrentPrecision));
                updatePointsCoordinates();
            }
        }

        /// <summary>
        /// Groups the grid by the points' group; saved in the settings.
        /// </summary>
        public bool IsGroupingToggled
        {
            get => Settings.IsGroupingToggled;
            set
            {
                Settings.IsGroupingToggled = value;
                NotifyPropertyChanged(nameof(IsGroupingToggled));
                applyGrouping();
            }
        }

        public bool IsDataAlreadyLoaded
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public abstract FieldPointSource PointSource { get; set; }

        public abstract event EventHandler<EventArgs> OnDataLoaded;

        #endregion

        #region View Control

        public bool IsIsolated { get => Get<bool>(); set => SetNotify(value); }

        public bool IsGhosted { get => Get<bool>(); set => SetNotify(value); }

        public bool IsScopeBoxed { get => Get<bool>(); set => SetNotify(value); }

        public bool IsZoomTo { get => Get<bool>(); set => SetNotify(value); }

        public bool IsHighlighted { get => Get<bool>(); set => SetNotify(value); }

        public abstract bool IsScopeBoxable { get; }

        public bool IsSelectToggleable => true;

        public Visibility SelectButtonVisibility => Visibility.Visible;

        public abstract void Reset();
        public abstract void ClearSelection();
        public abstract void SelectInView();
        public abstract void GhostReset();
        public abstract void GhostSelection();
        public abstract void ScopeBoxReset();
        public abstract void ScopeBoxSelection();
        public abstract void IsolateReset();
        public abstract void IsolateSelection();
        public abstract void ZoomExtents();
        public abstract void ZoomSelection();

        #endregion

        protected PointManagerViewModel(PointManagerSettings settings, PointManagerCustomColumnsViewModel customColumnsViewModel)
        {
            Settings = settings;
            CustomColumnsViewModel = customColumnsViewModel;
            Dispatcher = Dispatcher.CurrentDispatcher;
            PointsView = CollectionViewSource.GetDefaultView(Points);
            applyGrouping();

            // The custom columns are read again whenever a new set of points has been loaded.
            OnDataLoaded += (s, e) => readCustomProperties();
        }

        #region Point Operations

        public virtual void SelectionChanged()
        {
            NotifyPropertyChanged(nameof(SelectedPoints));
        }

        public abstract void UpdateFieldPoints();
        public abstract void DeleteFieldPoints();
        public abstract void SelectPointsInModel();
        public abstract void RenumberFieldPoints();
        public abstract bool ShowRenumberFieldPointsDialog(out FieldPointRenumberOption renumberOption);
        public abstract void ExportFieldPoints();
        public abstract void ExportTFLXFile();
        public abstract void ImportFieldPoints();
        public abstract void ImportFieldPoints(IEnumerable<FieldPointImportedViewModel> importedPoints);

        /// <summary>
        /// Records the new name for the uniqueness check; the host implementation renames the
        /// point itself first.
        /// </summary>
        public virtual void ChangeFieldPointName(FieldPointViewModel fieldPoint, string newName)
        {
            UpdatePointValidationName(fieldPoint.UniqueId, newName);
            ValidateFieldPointNames();
        }

        /// <summary>
        /// Moves the points to their edited coordinates. coordinateType is the edited axis
        /// (0 for X, 1 for Y, 2 for Z).
        /// </summary>
        public abstract void ChangedFieldPointCoordinates(IEnumerable<FieldPointViewModel> fieldPoints, int coordinateType, string newCoordinate);
        public abstract void ChangedFieldPointDescriptions(IEnumerable<FieldPointViewModel> fieldPoints, string newDescription);
        public abstract void ChangedFieldPointTypes(IEnumerable<FieldPointViewModel> fieldPoints, FieldPointCategory category, bool isNewVersion, string newType);
        public abstract void ChangedFieldPointStatuses(IEnumerable<FieldPointViewModel> fieldPoints, FieldPointStatus newStatus);
        public abstract void ChangeFieldPointExportedDates(IEnumerable<FieldPointViewModel> fieldPoints, string newExportedDate);
        public abstract void ChangeFieldPointLayers(IEnumerable<FieldPointViewModel> fieldPoints, string newLayer);
        public abstract void ChangeFieldPointCustomParams1(IEnumerable<FieldPointViewModel> fieldPoints, string newCustomParam1);
        public abstract void ChangeFieldPointCustomParams2(IEnumerable<FieldPointViewModel> fieldPoints, string newCustomParam2);
        public abstract void ChangeFieldPointCustomParams3(IEnumerable<FieldPointViewModel> fieldPoints, string newCustomParam3);
        public abstract void ChangedFieldPointCustomProperties(IEnumerable<FieldPointViewModel> fieldPoints, string customPropertyName, string newCustomPropertyValue);

        /// <summary>
        /// The value of a custom column for a point.
        /// </summary>
        protected abstract string GetCustomPropertyValue(FieldPointViewModel fieldPoint, PointManagerCustomColumnViewModel customColumnInfo);

        /// <summary>
        /// Fills Points from the current source.
        /// </summary>
        protected abstract void ReloadFieldPoints();

        #endregion

        #region Names

        /// <summary>
        /// A point's name is unique when no other field point in the model has it, ignoring case.
        /// </summary>
        public void ValidateFieldPointNames()
        {
            var nameCounts = AllFieldPointNames
                .Where(p => !string.IsNullOrEmpty(p.Name))
                .GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.Count(), StringComparer.OrdinalIgnoreCase);

            foreach (var point in Points)
            {
                point.IsUniqueName = string.IsNullOrEmpty(point.Name)
                    || !nameCounts.TryGetValue(point.Name, out int count)
                    || count <= 1;
            }
        }

        /// <summary>
        /// Records the point's new name; a point not yet recorded is added.
        /// </summary>
        public void UpdatePointValidationName(string uniqueId, string newName)
        {
            var pointValidation = AllFieldPointNames.FirstOrDefault(p => string.Equals(p.UniqueId, uniqueId));
            if (pointValidation != null)
            {
                pointValidation.Name = newName;
            }
            else
            {
                AllFieldPointNames.Add(new PointValidationInfo(uniqueId, newName));
            }
        }

        #endregion

        #region Filters

        /// <summary>
        /// Rebuilds the values offered in each column filter from the current points.
        /// </summary>
        public void UpdateFilterCollections()
        {
            PointsFilterCollections[nameof(FieldPointViewModel.Type)] = distinctValues(p => p.Type);
            PointsFilterCollections[nameof(FieldPointViewModel.Status)] = distinctValues(p => p.Status.GetDescription());
            PointsFilterCollections[nameof(FieldPointViewModel.Layer)] = distinctValues(p => p.Layer);
            PointsFilterCollections[nameof(FieldPointViewModel.Host)] = distinctValues(p => p.Host);
            PointsFilterCollections[nameof(FieldPointViewModel.Category)] = distinctValues(p => p.Category.GetDescription());
            UpdateExportedDateFilterCollection();
        }

        public void UpdateExportedDateFilterCollection()
        {
            PointsFilterCollections[nameof(FieldPointViewModel.ExportedDate)] = distinctValues(p => p.ExportedDate);
            NotifyPropertyChanged(nameof(PointsFilterCollections));
        }

        private List<string> distinctValues(Func<FieldPointViewModel, string> getValue)
        {
            return Points.Select(p => getValue(p) ?? string.Empty).Distinct().OrderBy(v => v).ToList();
        }

        #endregion

        #region Private Methods

        private void updatePointsCoordinates()
        {
            if (CurrentCoordinateSystem == null)
            {
                return;
            }

            foreach (var point in Points)
            {
                point.UpdateCoordinates(CurrentCoordinateSystem, CurrentPrecision);
            }

            PointsView?.Refresh();
        }

        private void applyGrouping()
        {
            PointsView.GroupDescriptions.Clear();
            if (IsGroupingToggled)
            {
                PointsView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(FieldPointViewModel.GroupProperty)));
            }
        }

        /// <summary>
        /// Adds the columns of the loaded points' parameters and gives each point its values.
        /// </summary>
        private void readCustomProperties()
        {
            if (CustomColumnsViewModel == null)
            {
                return;
            }

            CustomColumnsViewModel.ReadAdditionalProperties(Points);
            foreach (var point in Points)
            {
                foreach (var column in CustomColumnsViewModel.Columns.Where(c => c.VersionType.HasFlag(point.VersionType)))
                {
                    point.CustomProperties[column.Name] = new FieldPointCustomPropertyViewModel(column.Name, GetCustomPropertyValue(point, column), column.IsReadOnly);
                }
            }
        }

        #endregion
    }
}
