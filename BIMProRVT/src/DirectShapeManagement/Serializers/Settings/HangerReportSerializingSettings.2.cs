/*
 * Splits a mixed list of hanger report view models into groups by concrete type: mono, multiple,
 * and two-rod single-pipe. For each non-empty group it creates the matching serializing settings
 * object and maps it to that group's list. A view model of any other type falls into no group and
 * is left out.
 */
using System.Collections.Generic;
using System.Linq;
using DirectShapeManagement.ViewModels;
using DirectShapeManagement.Serializers.Settings.TwoRodsSinglePipeSettings;

namespace DirectShapeManagement.Serializers.Settings
{
    public static class HangerReportSerializingSettings
    {
        public static Dictionary<IHangerReportSerializingSettings, List<IHangerReportDlg_ViewModel>> GetSerializingSettings(
            List<IHangerReportDlg_ViewModel> reportViewModels)
        {
            var serializingSettings = new Dictionary<IHangerReportSerializingSettings, List<IHangerReportDlg_ViewModel>>();

            // OfType filters by the concrete view-model type. Cast then widens the items back to
            // the interface so the list matches the dictionary's value type.
            var monoReports = reportViewModels.OfType<MonoHangerReportDlg_ViewModel>().Cast<IHangerReportDlg_ViewModel>().ToList();

            if (monoReports.Count > 0)
            {
                var settings = new MonoHangerReportSerializingSettings(monoReports);
                serializingSettings.Add(settings, monoReports);
            }

            var multipleReports = reportViewModels.OfType<MultipleHangerReportDlg_ViewModel>().Cast<IHangerReportDlg_ViewModel>().ToList();

            if (multipleReports.Count > 0)
            {
                var settings = new MultipleHangerReportSerializingSettings(multipleReports);
                serializingSettings.Add(settings, multipleReports);
            }

            var TRSPReports = reportViewModels.OfType<TwoRodsSinglePipeHangerReportDlg_ViewModel>().Cast<IHangerReportDlg_ViewModel>().ToList();

            if (TRSPReports.Count > 0)
            {
                var settings = new TRSPReportSerializingSettings(TRSPReports);
                serializingSettings.Add(settings, TRSPReports);
            }

            // Contains at most three entries. The result is empty when the input list holds none
            // of the three types.
            return serializingSettings;
        }
    }
}
