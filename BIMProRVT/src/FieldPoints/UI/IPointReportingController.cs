using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;

namespace FieldPoints.UI
{
    /// <summary>
    /// The host side of the point report: reads and writes the points and drives the view
    /// controls for the points selected in the report.
    /// </summary>
    public abstract class IPointReportingController : IViewModel, IGhostVisibilityController, IRetainVisibilityGraphicsController, IScopeBoxController, ITemporaryIsolateController, IZoomController
    {
        /// <summary>
        /// The coordinate systems the host offers, filled by the implementation.
        /// </summary>
        protected List<PointReportCoordinateSystem> coordinateSystems = new List<PointReportCoordinateSystem>();

        public PointReportingSettings Settings { get; protected set; }

        public List<PointReportCoordinateSystem> CoordinateSystems => coordinateSystems;

        /// <summary>
        /// The element ids of the points selected in the report.
        /// </summary>
        public List<int> SelectedIds { get; set; } = new List<int>();

        public abstract Dictionary<int, IFieldPoint> FieldPoints { get; protected set; }

        protected IPointReportingController(PointReportingSettings settings)
        {
            Settings = settings;
        }

        public IEnumerable<int> GetSelectedIds() => SelectedIds;

        #region View Control

        public abstract bool IsIsolated { get; set; }
        public abstract bool IsGhosted { get; set; }
        public abstract bool IsScopeBoxed { get; set; }
        public abstract bool IsScopeBoxable { get; }
        public abstract bool RetainVisibilityGraphics { get; set; }
        public abstract bool IsZoomTo { get; set; }
        public abstract Visibility SelectButtonVisibility { get; }
        public abstract Visibility RetainButtonVisibility { get; }

        public bool IsSelectToggleable => false;

        public bool IsHighlighted { get => Get<bool>(); set => SetNotify(value); }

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

        #region Points

        /// <summary>
        /// Reads the points again from the source chosen in the settings.
        /// </summary>
        public abstract void ReloadFieldPoints();

        /// <summary>
        /// Writes the additional exports chosen in the settings beside the report.
        /// </summary>
        public abstract void ExportOther(DataGrid dataGrid);

        /// <summary>
        /// Moves and edits the points that are in the model and places the others.
        /// </summary>
        public abstract void UpdatePoints(List<IFieldPoint> fieldPoints);

        public abstract string GetPropertyValue(PropertyKey key, IFieldPoint fieldPoint);

        /// <summary>
        /// Names the selected points prefix + number, counting up from number.
        /// </summary>
        public abstract void Rename(string prefix, int number);

        /// <summary>
        /// The given points that are in the model, with the values given.
        /// </summary>
        public abstract Dictionary<int, IFieldPoint> GetInstancePoints(Dictionary<int, IFieldPoint> points);

        #endregion
    }
}
