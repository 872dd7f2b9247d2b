/*
 * Abstract base for the hanger report dialog that groups a header, a body and a frame view model.
 * CSV output is left to subclasses, which can use CsvField to write each cell.
 */
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.ViewModels;
using DirectShapeManagement.Serializers.Settings;

namespace DirectShapeManagement.ViewModels
{
    public abstract class HangerReportDlg_ViewModel: IViewModel, IHangerReportDlg_ViewModel
    {

        /// <summary>
        /// Each part is stored under its property name, so a subclass's ToCSV reads whichever part
        /// was last assigned.
        /// </summary>
        public HangerReportHeader_ViewModel HeaderViewModel
        {
            get => Get<HangerReportHeader_ViewModel>(nameof(HeaderViewModel));
            set => SetNotify(value, nameof(HeaderViewModel));
        }

        public HangerReportBody_ViewModel BodyViewModel
        {
            get => Get<HangerReportBody_ViewModel>(nameof(BodyViewModel));
            set => SetNotify(value, nameof(BodyViewModel));
        }

        public HangerReportFrame_ViewModel FrameViewModel
        {
            get => Get<HangerReportFrame_ViewModel>(nameof(FrameViewModel));
            set => SetNotify(value, nameof(FrameViewModel));
        }

        /// <summary>
        /// To file.
        /// </summary>
        /// <param name="settings">Settings</param>
        /// <returns></returns>
        public abstract string ToCSV(IHangerReportSerializingSettings settings);

        /// <summary>
        /// Quotes a CSV field that holds a comma, a quote or a line break, doubling its quotes.
        /// </summary>
        protected static string CsvField(object value)
        {
            // A null value becomes an empty field instead of throwing. Any other object goes
            // through ToString before escaping, with a comma as the separator to guard against.
            return DataTableExtensions.escape(value?.ToString() ?? string.Empty, ",");
        }
    }
}
