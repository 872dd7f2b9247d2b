/*
 * Holds an editable copy of five export options for the point export dialog. The constructor reads
 * each option from PointManagerSettings into a notifying property, and the dialog binds to those
 * properties. ApplySettings copies all five back onto the same settings instance in one step.
 */
using FieldPoints.PointManager;
using BradeLia.ViewModels;

namespace ObroLix.FieldPoints.PointManager.ViewModels
{
    /// <summary>
    /// The export dialog's choices. They start from the saved settings and are written back only
    /// by ApplySettings, so cancelling the dialog leaves the settings as they were.
    /// </summary>
    public class PointManagerExportViewModel : IViewModel
    {
        /// <summary>
        /// The settings object given to the constructor; ApplySettings writes into it.
        /// </summary>
        public PointManagerSettings Settings { get; }

        public FieldPointExportFileFormat SelectedFileFormat
        {
            get => Get<FieldPointExportFileFormat>();
            set => SetNotify(value);
        }

        public FieldPointExportDelimiter SelectedDelimiter
        {
            get => Get<FieldPointExportDelimiter>();
            set => SetNotify(value);
        }

        public bool IncludeCadFile
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public FieldPointExportCadFormat SelectedCadFormat
        {
            get => Get<FieldPointExportCadFormat>();
            set => SetNotify(value);
        }

        public bool ZeroZExport
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public PointManagerExportViewModel(PointManagerSettings settings)
        {
            Settings = settings;
            SelectedFileFormat = settings.ExportFileFormat;
            SelectedDelimiter = settings.ExportDelimiter;
            // The settings call this option IsExportCadFile, and ApplySettings maps it back under
            // that name.
            IncludeCadFile = settings.IsExportCadFile;
            SelectedCadFormat = settings.ExportCadFormat;
            ZeroZExport = settings.ZeroZExport;
        }

        /// <summary>
        /// Writes every option, changed or not; nothing here saves the settings to storage.
        /// </summary>
        public void ApplySettings()
        {
            Settings.ExportFileFormat = SelectedFileFormat;
            Settings.ExportDelimiter = SelectedDelimiter;
            Settings.IsExportCadFile = IncludeCadFile;
            Settings.ExportCadFormat = SelectedCadFormat;
            Settings.ZeroZExport = ZeroZExport;
        }
    }
}
