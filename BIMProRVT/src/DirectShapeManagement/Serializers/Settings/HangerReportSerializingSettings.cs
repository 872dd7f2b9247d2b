/*
 * Groups hanger report view models by their concrete type and pairs each group with a new settings
 * object built from that group. GetSerializingSettings runs AddSettings once per known pairing of
 * view model type and settings type. Each call filters the same input list and creates the
 * settings through reflection, passing the filtered list to the constructor. FormHeaders is the
 * shared helper that the settings classes use to repeat and number header groups. The two constant
 * classes hold those groups as arrays of column names.
 */
using DirectShapeManagement.Serializers.Settings.StrapHangerSettings;
using DirectShapeManagement.Serializers.Settings.TwoRodsSinglePipeSettings;
using DirectShapeManagement.ViewModels;
using DirectShapeManagement.ViewModels.HangerManagerBody;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeManagement.Serializers.Settings
{
    public static class HangerReportSerializingSettings
    {
        /// <summary>
        /// Returns at most four entries, one per report kind found in the input, so an empty list
        /// gives an empty dictionary. Each key is a fresh settings instance, and its value is the
        /// same filtered list the instance was built from.
        /// </summary>
        public static Dictionary<IHangerReportSerializingSettings, List<IHangerReportDlg_ViewModel>> GetSerializingSettings(List<IHangerReportDlg_ViewModel> reportViewModels)
        {
            var settings = new Dictionary<IHangerReportSerializingSettings, List<IHangerReportDlg_ViewModel>>();

            AddSettings<TwoRodsSinglePipeHangerReportDlg_ViewModel, TRSPReportSerializingSettings>(settings, reportViewModels);
            AddSettings<MonoHangerReportDlg_ViewModel, MonoHangerReportSerializingSettings>(settings, reportViewModels);
            AddSettings<MultipleHangerReportDlg_ViewModel, MultipleHangerReportSerializingSettings>(settings, reportViewModels);
            AddSettings<StrapHangerReportDlg_ViewModel, StrapReportSerializingSettings>(settings, reportViewModels);

            return settings;
        }

        private static void AddSettings<T, V>(Dictionary<IHangerReportSerializingSettings, List<IHangerReportDlg_ViewModel>> settings, List<IHangerReportDlg_ViewModel> reportViewModels) where T : IHangerReportDlg_ViewModel where V : IHangerReportSerializingSettings
        {
            // OfType keeps items whose runtime type is T or derives from it and drops nulls. Cast
            // only widens them back to the interface, so the list fits the dictionary's value
            // type.
            List<IHangerReportDlg_ViewModel> hangerReportDialogs = reportViewModels.OfType<T>().Cast<IHangerReportDlg_ViewModel>().ToList();

            // An empty group is skipped, so no settings object is built for a report kind that is
            // absent.
            if (hangerReportDialogs.Count > 0)
            {
                // CreateInstance picks the constructor of V that accepts the filtered list. If V
                // has no such public constructor it throws MissingMethodException rather than
                // returning null. An exception thrown inside the constructor arrives wrapped in
                // TargetInvocationException.
                IHangerReportSerializingSettings handerSettings = Activator.CreateInstance(typeof(V), hangerReportDialogs) as IHangerReportSerializingSettings;
                if (handerSettings != null)
                {
                    settings.Add(handerSettings, hangerReportDialogs);
                }
            }
        }

        /// <summary>
        /// Repeats the header group once per index from 1 to the count, numbering every name. With
        /// headers {"A","B"} and a count of 2 the result is "A 1,B 1,A 2,B 2". A count of zero or
        /// less gives "".
        /// </summary>
        internal static string FormHeaders(int estimatedHeadersNum, params string[] headers)
        {
            string output = "";
            // With an empty header array each pass still adds the bare number, so a count of 2
            // gives " 1, 2".
            for (int i = 1; i <= estimatedHeadersNum; i++)
            {
                // Join puts the number between names, and the last name in each group gets its
                // number appended.
                string headersToAdd = string.Join($" {i},", headers) + $" {i}";
                // The first group is taken alone, so the result gets no leading comma; each later
                // group follows a single comma.
                output = string.IsNullOrEmpty(output) ? headersToAdd : string.Join(",", output, headersToAdd);
            }

            return output;
        }
    }

    /// <summary>
    /// Column names for mono hanger reports, one array per report section. Within each numbered
    /// group, the columns keep the order of their array.
    /// </summary>
    internal static class MonoHangerReportHeadersConstants
    {
        internal static readonly string[] BaseHeaders = new string[] { "Name", "Quantity", "Type", "Support Span", "Description", "Area" };

        internal static readonly string[] BillOfMaterialRodsHeaders = new string[] { "Rod Size", "Total Rod Length", "Rod Extension" };
        internal static readonly string[] BillOfMaterialHangerHeaders = new string[] { "Hanger Type", "Hanger Size" };
        internal static readonly string[] BillOfMaterialHardwareHeaders = new string[] { "Quantity", "Hardware Description" };
        internal static readonly string[] BillOfMaterialUpperAttachmentHeaders = new string[] { "Quantity", "Upper Attachment" };
        internal static readonly string[] BillOfMaterialWireLockingDeviceHeaders = new string[] { "Wire Locking Device" };
        internal static readonly string[] BillOfMaterialWireComponentHeaders = new string[] { "Wire Component" };

        internal static readonly string[] ConstructionHeaders = new string[] { "Associated Elements" };
    }

    /// <summary>
    /// Column names for the multiple hanger report.
    /// MultipleHangerReportSerializingSettings.GetHeader joins BaseHeaders once and repeats each
    /// other array as many times as its matching count.
    /// </summary>
    internal static class MultipleHangerReportHeadersConstants
    {
        internal static readonly string[] BaseHeaders = new string[] { "Name", "Quantity", "Type", "Support Span", "Description", "Area" };

        internal static readonly string[] BodyChannelHeaders = new string[] { "Tier", "Name", "Description", "Length", "Offset", "Extension 1", "Extension 2", "Associated elements", "Detached Rod" };
        internal static readonly string[] BodyRodsHeaders = new string[] { "Rod", "Size", "Upper attachment", "Length", "Extension", "Center rod span" };

        internal static readonly string[] BillOfMaterialRodsHeaders = new string[] { "Rod size", "Total rod size length" };
        internal static readonly string[] BillOfMaterialChannelsHeaders = new string[] { "Support name", "Support description", "Total support length" };
        internal static readonly string[] BillOfMaterialHardwaresHeaders = new string[] { "Quantity", "Description" };
        internal static readonly string[] BillOfMaterialUpperAttachmentsHeaders = new string[] { "Quantity", "Rod upper attachment" };
    }

}
