/*
 * Exposes job and package details and two export options for data binding. The two option
 * properties read and write straight through to the ExportMAJSettings instance and raise
 * PropertyChanged, so Settings must be set before they are used. The job and package text
 * properties fall back to empty strings when Job or Package is null. FabricationNotes assembles
 * them into one multi-line block.
 */
using PriraFen.Controllers_2_5;
using System.ComponentModel;

namespace EvteRex.DataModels.DrawingAndProductivity
{
    public class ExportMAJDataModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool WriteToFabricationNotes
        {
            get => Settings.WriteToFabricationNotes;
            set
            {
                Settings.WriteToFabricationNotes = value;
                OnPropertyChanged(nameof(WriteToFabricationNotes));
            }
        }

        public bool IncludeDynamicHoles
        {
            get => Settings.IncludeDynamicHoles;
            set
            {
                Settings.IncludeDynamicHoles = value;
                OnPropertyChanged(nameof(IncludeDynamicHoles));
            }
        }

		/// <summary>
		/// Setting Job or Package raises no PropertyChanged, neither for the property itself nor
		/// for the strings derived from it.
		/// </summary>
		public Job Job { get; set; }
        public string JobName => Job?.JobName ?? string.Empty;
        public string JobNumber => Job?.JobNumber ?? string.Empty;

        public Package Package { get; set; }
        public string PackageName => Package?.PackageName ?? string.Empty;
        public string PackageDescription => Package?.Description ?? string.Empty;

        public string PackageJobSiteAddress => Package?.JobSiteAddress ?? string.Empty;
        public string PackageJobSiteCity => Package?.JobSiteCity ?? string.Empty;
        public string PackageJobSiteState => Package?.JobSiteState ?? string.Empty;
        public string PackageJobSiteZip => Package?.JobSiteZip ?? string.Empty;
        public string PackageJobSiteCountry => Package?.JobSiteCountry ?? string.Empty;

        /// <summary>
        /// A null, empty or whitespace-only due date becomes an empty string.
        /// </summary>
        public string FormattedDueDate => string.IsNullOrWhiteSpace(Package?.DueDate) ? string.Empty : Package.DueDate;

        /// <summary>
        /// Lines are separated by "\n". With Package null, the address line reads "Package Address:
        /// , ,  , " because every part is empty.
        /// </summary>
        public string FabricationNotes => $"Job Name: {JobName},\n" +
            $"Job Number: {JobNumber},\n" +
            $"Package Name: {PackageName},\n" +
            $"Package Description: {PackageDescription},\n" +
            $"Package Address: {PackageJobSiteAddress}, {PackageJobSiteCity}, {PackageJobSiteState} {PackageJobSiteZip}, {PackageJobSiteCountry}\n" +
            $"Package Due Date: {FormattedDueDate}";

        public ExportMAJSettings Settings { get; set; }

        public ExportMAJDataModel(ExportMAJSettings settings)
        {
            this.Settings = settings;
        }
    }
}
