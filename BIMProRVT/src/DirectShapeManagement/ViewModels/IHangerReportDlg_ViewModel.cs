/*
 * Renders the hanger report dialog's data as CSV text under the given serializing settings.
 */
using DirectShapeManagement.Serializers.Settings;

namespace DirectShapeManagement.ViewModels;

public interface IHangerReportDlg_ViewModel
{
    string ToCSV(IHangerReportSerializingSettings settings);
}
