/*
 * Shows the update dialog and chooses notification icons, using update settings read from XML that
 * are written back only when the dialog returns true. CheckUpdates always shows the dialog with no
 * product list. CheckNotifications shows it for a supplied list unless a suppression date is still
 * in the future and nothing is critical. The icon methods read the same list, where an empty list
 * means there are no updates.
 */
using BradeLia.Fab.Authentication;
using BradeLia.Revit.Application.RevitRunTime;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using EvteRex.DataModels.BradeLiaUpdates;
using EvteRex.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BradeLia.Revit.Utilities
{
    public static class BradeLiaUpdateUtils
    {
        public static void CheckUpdates(string settingsFolderPath)
        {
            // Settings come from the caller's folder here, whereas CheckNotifications reads
            // BradeLiaApp.SettingsFileLocation.
            SettingsXML<BradeLiaUpdatesSettings> updatesSettingsFile = new SettingsXML<BradeLiaUpdatesSettings>(settingsFolderPath, null, null, true);

            Version currentInstallerVersion = Assembly.GetExecutingAssembly().GetName().Version;
            RunBradeLiaUpdatesDlg form = new RunBradeLiaUpdatesDlg(
                    new BradeLiaUpdates_Model(updatesSettingsFile, currentInstallerVersion, BradeLiaApp.RevitVersionNumber, null));

            // Only a true result saves the settings; any other result leaves the file as it was.
            var result = form.ShowDialog();
            if (result == true)
                updatesSettingsFile.SerializeToXML();
        }

        public static void CheckNotifications(List<ProductVersion> productVersions)
        {
            SettingsXML<BradeLiaUpdatesSettings> updatesSettingsFile = new SettingsXML<BradeLiaUpdatesSettings>(BradeLiaApp.SettingsFileLocation, null, null, true);

            DateTime suppressionDate = updatesSettingsFile.XMLSettings.SuppressionExpirationDate;
            // DateTime.MinValue marks a suppression date that was never set.
            bool suppressionDateSet = (suppressionDate == DateTime.MinValue) ? false : true;
            // IsCritical is nullable; null counts as not critical.
            bool hasCriticalUpdate = productVersions.Any(x => x.IsCritical != null && x.IsCritical.Value == true);
            bool suppressionUnexpired = suppressionDateSet && suppressionDate > DateTime.Now;


            // && binds tighter than ||, so the dialog opens when there are versions and no live
            // suppression, or whenever any version is critical. For example, two non-critical
            // versions with a suppression ending tomorrow show nothing, and once that date passes
            // they show.
            if (productVersions.Count > 0 && !suppressionUnexpired || hasCriticalUpdate)
            {
                Version currentInstallerVersion = Assembly.GetExecutingAssembly().GetName().Version;

                RunBradeLiaUpdatesDlg form = new RunBradeLiaUpdatesDlg(
                    new BradeLiaUpdates_Model(updatesSettingsFile, currentInstallerVersion, BradeLiaApp.RevitVersionNumber, productVersions));

                var result = form.ShowDialog();
                if (result == true)
                    updatesSettingsFile.SerializeToXML();
            }
        }

        /// <summary>
        /// Picks one of four embedded icons: the update variant when the list is non-empty and the
        /// plain one when it is empty, each in the _32 or _16 resource chosen by getLargeIcon.
        /// </summary>
        public static IntPtr GetIconDark( bool getLargeIcon, List<ProductVersion> productVersions )
        {
            if (productVersions.Count == 0)
            {
                if (getLargeIcon)
                    return EmbeddedResource.NotificationBradeLia_32_Dark.IntPtr;

                return EmbeddedResource.NotificationBradeLia_16_Dark.IntPtr;
            }
            else
            {
                if (getLargeIcon)
                    return EmbeddedResource.NotificationUpdateBradeLia_32_Dark.IntPtr;

                return EmbeddedResource.NotificationUpdateBradeLia_16_Dark.IntPtr;
            }
        }

        /// <summary>
        /// Makes the same choice as GetIconDark, from the resources without the _Dark suffix.
        /// </summary>
        public static IntPtr GetIconLight( bool getLargeIcon, List<ProductVersion> productVersions )
        {
            if (productVersions.Count == 0)
            {
                if (getLargeIcon)
                    return EmbeddedResource.NotificationBradeLia_32.IntPtr;

                return EmbeddedResource.NotificationBradeLia_16.IntPtr;
            }
            else
            {
                if (getLargeIcon)
                    return EmbeddedResource.NotificationUpdateBradeLia_32.IntPtr;

                return EmbeddedResource.NotificationUpdateBradeLia_16.IntPtr;
            }
        }
    }
}
