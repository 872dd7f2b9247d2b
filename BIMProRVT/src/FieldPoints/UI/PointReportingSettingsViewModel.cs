/*
 * Exposes a point-reporting settings object to the UI. Most properties read straight from Settings
 * and write back through NotifyPropertyChanged, so bindings see each change. The option lists for
 * pickers are rebuilt on every read. The coordinate system is held here as an object but stored in
 * Settings only by name. The constructor resolves that name against the form data, fills a default
 * column order when none is saved, snapshots the built-in column definitions, and finally
 * reassigns SourceMode, which asks the controller to reload field points.
 */
using FieldPoints.UI;
using BradeLia;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Utilities;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FieldPoints.UI
{
    public class PointReportingSettingsViewModel : IViewModel
    {
        /// <summary>
        /// Assigned partway through the constructor and null until then, which is why the
        /// CoordinateSystem setter checks it.
        /// </summary>
        internal PointReportingSettings Settings { get; private set; }
        internal ModelPointsFormData FormData { get; private set; }
        internal IPointReportingController Controller { get; private set; }

        public ViewModelCollection<FieldPointPropertyVM, CustomColumn> CustomColumns { get; set; }
        public List<IPointReportingColDef> BuiltInColumns { get; set; }
        public ViewModelCollection<string> ColumnOrder { get; set; }

        public BuiltInColumn NameColumn
        {
            get { return Settings.NameColumn; }
            set { NotifyPropertyChanged(delegate { Settings.NameColumn = value; }, nameof(NameColumn)); }
        }
        public BuiltInColumn DescriptionColumn
        {
            get { return Settings.DescriptionColumn; }
            set { NotifyPropertyChanged(delegate { Settings.DescriptionColumn = value; }, nameof(DescriptionColumn)); }
        }
        public BuiltInColumn XColumn
        {
            get { return Settings.XColumn; }
            set { NotifyPropertyChanged(delegate { Settings.XColumn = value; }, nameof(XColumn)); }
        }
        public BuiltInColumn YColumn
        {
            get { return Settings.YColumn; }
            set { NotifyPropertyChanged(delegate { Settings.YColumn = value; }, nameof(YColumn)); }
        }
        public BuiltInColumn ZColumn
        {
            get { return Settings.ZColumn; }
            set { NotifyPropertyChanged(delegate { Settings.ZColumn = value; }, nameof(ZColumn)); }
        }
        public BuiltInColumn TypeColumn
        {
            get { return Settings.TypeColumn; }
            set { NotifyPropertyChanged(delegate { Settings.TypeColumn = value; }, nameof(TypeColumn)); }
        }
        public BuiltInColumn StatusColumn
        {
            get { return Settings.StatusColumn; }
            set { NotifyPropertyChanged(delegate { Settings.StatusColumn = value; }, nameof(StatusColumn)); }
        }
        public BuiltInColumn NestedColumn
        {
            get { return Settings.NestedColumn; }
            set { NotifyPropertyChanged(delegate { Settings.NestedColumn = value; }, nameof(NestedColumn)); }
        }
        public BuiltInColumn HostColumn
        {
            get { return Settings.HostColumn; }
            set { NotifyPropertyChanged(delegate { Settings.HostColumn = value; }, nameof(HostColumn)); }
        }

        public string RenumberPrefix
        {
            get { return Settings.RenumberPrefix; }
            set { NotifyPropertyChanged(delegate { Settings.RenumberPrefix = value; }, nameof(RenumberPrefix)); }
        }
        public string RenumberNumber
        {
            get { return Settings.RenumberNumber; }
            set { NotifyPropertyChanged(delegate { Settings.RenumberNumber = value; }, nameof(RenumberNumber)); }
        }

        public PointReportingSettings.PointSource SourceMode
        {
            get { return Settings.SourceMode; }
            // Every assignment, even of the same value, triggers a field-point reload through the
            // controller, so Controller must already be set when this setter runs.
            set { NotifyPropertyChanged(delegate { Settings.SourceMode = value; }, nameof(SourceMode));
                Controller.ReloadFieldPoints();
            }
        }

        private PointReportCoordinateSystem _coordinateSystem;
        public PointReportCoordinateSystem CoordinateSystem
        {
            get { return _coordinateSystem; }
            set { NotifyPropertyChanged(delegate { _coordinateSystem = value; }, nameof(CoordinateSystem));

                // Assigning null leaves the stored name unchanged; otherwise only the Name string
                // is copied into Settings.
                if (Settings != null && _coordinateSystem != null)
                {
                    Settings.CoordinateSystem = value.Name;
                }
            }
        }
        public List<PointReportCoordinateSystem> CoordinateSystems { get { return FormData.CoordinateSystems; } }

        /// <summary>
        /// A new list of 0 through 9 is built on each read.
        /// </summary>
        public List<int> PrecisionOptions { get { return new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }; } }
        public int Precision
        {
            get { return Settings.Precision; }
            set { NotifyPropertyChanged(delegate { Settings.Precision = value; }, nameof(Precision)); }
        }

        /// <summary>
        /// The predicate drops the enum member whose numeric value is zero, and each read builds a
        /// fresh map. The file format, delimiter and additional-export options below use the same
        /// filter.
        /// </summary>
        public Dictionary<Enum, string> UnitsOptions { get { return EnumExtensions.GetEnumDescriptionMap<LengthUnits>(e => (uint)(int)e != 0); } }//omit None
        public LengthUnits Units
        {
            get { return Settings.Units; }
            set { NotifyPropertyChanged(delegate { Settings.Units = value; }, nameof(Units)); }
        }

        public Dictionary<Enum, string> FileFormatOptions { get { return EnumExtensions.GetEnumDescriptionMap<FileExtension>(e => (uint)(int)e != 0); } }//omit None
        public FileExtension FileFormat
        {
            get { return Settings.FileFormat; }
            set { NotifyPropertyChanged(delegate { Settings.FileFormat = value; }, nameof(FileFormat)); }
        }

        public Dictionary<Enum, string> DelimiterOptions { get { return EnumExtensions.GetEnumDescriptionMap<FileExportDelimiter>(e => (uint)(int)e != 0); } }
        public FileExportDelimiter Delimiter
        {
            get { return Settings.Delimiter; }
            set { NotifyPropertyChanged(delegate { Settings.Delimiter = value; }, nameof(Delimiter)); }
        }

        public Dictionary<Enum, string> AdditionalExportOptions { get { return EnumExtensions.GetEnumDescriptionMap<PointReportAdditionalExport>(e => (uint)(int)e != 0); } }
        public List<PointReportAdditionalExport> AdditionalExports
        {
            // The getter hands out the list held by Settings, so edits to its items bypass the
            // setter and raise no notification.
            get { return Settings.AdditionalExports; }
            set { NotifyPropertyChanged(delegate { Settings.AdditionalExports = value; }, nameof(AdditionalExports)); }
        }

        public PointReportingSettingsViewModel(IPointReportingController controller, PointReportingSettings settings, ModelPointsFormData formData)
        {
            // Settings is still null here, so this assignment and those in the loop below only set
            // the backing field and never write settings.CoordinateSystem.
            CoordinateSystem = null;
            FormData = formData;
            Controller = controller;

            // The first system whose Name equals the saved name wins. For example, a saved "B"
            // with systems A, B, B selects the first B. With no match the first system is used, or
            // null if the list is empty.
            foreach (var system in formData.CoordinateSystems)
            {
                if (system.Name == settings.CoordinateSystem)
                {
                    CoordinateSystem = system;
                    break;
                }
            }

            if (CoordinateSystem == null)
            {
                CoordinateSystem = CoordinateSystems.FirstOrDefault();
            }

            Settings = settings;

            // Reassigning the same value goes through the setter, so a Units change notification
            // is raised now that Settings is available.
            Units = Settings.Units;

            CustomColumns = new ViewModelCollection<FieldPointPropertyVM, CustomColumn>(Settings.CustomColumns, x => new FieldPointPropertyVM(x));
            ColumnOrder = new ViewModelCollection<string>(Settings.ColumnOrder);
            // When the saved order is empty the defaults are added, so a new settings object still
            // gets a full column layout.
            if (ColumnOrder.Count == 0)
            {
                ColumnOrder.AddRange(PointReportingSettings.DefaultColumnOrder);
            }
            // Holds the column objects read from Settings at this moment. Replacing one later, say
            // through the NameColumn setter, does not update this list.
            BuiltInColumns = new List<IPointReportingColDef>()
            {
                NameColumn,
                XColumn,
                YColumn,
                ZColumn,
                TypeColumn,
                StatusColumn,
                DescriptionColumn,
                NestedColumn,
                HostColumn,
            };

            // Placed last so the reload triggered by the SourceMode setter runs only once the
            // controller, form data and settings are all assigned.
            SourceMode = Settings.SourceMode;
        }
    }
}
