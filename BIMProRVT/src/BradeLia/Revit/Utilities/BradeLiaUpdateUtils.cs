/*
 * Shows the updates dialog and decides when it may appear. CheckUpdates opens it on demand with no
 * version list. CheckNotifications opens it only when versions are passed in and the stored
 * suppression date does not hide them. Both save the settings file only when the dialog returns
 * true. The icon methods choose a plain or update image, large or small, by whether the version
 * list is empty.
 */
using BradeLia.Fab.Authentication;
using static BradeLia.Revit.Application.RevitRunTime;
using BradeLia.UI;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using EvteRex.DataModels.BradeLiaUpdates;
using EvteRex.UI;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BradeLia.Revit.Utilities
{
    public static class BradeLiaUpdateUtils
    {
        public static void CheckUpdates(string settingsFolderPath)
        {
            var settings = new SettingsXML<BradeLiaUpdatesSettings>(settingsFolderPath, null, null, true);
            var appVersion = Assembly.GetExecutingAssembly().GetName().Version;
            // A null version list is passed here, unlike CheckNotifications, which forwards the
            // caller's list.
            var model = new BradeLiaUpdates_Model(settings, appVersion, BradeLiaApp.RevitVersionNumber, null);
            var updatesDlg = new RunBradeLiaUpdatesDlg(model);
            // ShowDialog returns a nullable bool, and null is treated as false, so only an
            // explicit true result saves the settings.
            var result = updatesDlg.ShowDialog() ?? false;
            if(result)
            {
                settings.SerializeToXML();
            }
        }

        /// <summary>
        /// This method loads up the Revit add-in settings and checks them against the suppression date for critical
        /// and non-critical versions.
        /// </summary>
        public static void CheckNotifications(List<ProductVersion> productVersions)
        {
            var settings = new SettingsXML<BradeLiaUpdatesSettings>(BradeLia.Revit.Application.RevitRunTime.SettingsFileLocation, null, null, true);
            var expirationDate = settings.XMLSettings.SuppressionExpirationDate;
            // A default DateTime is treated as having no suppression date.
            var expirationDateValid = expirationDate != default;
            var anyCritical = productVersions.Any(x => x.IsCritical.HasValue && x.IsCritical.Value);
            var suppressed = expirationDateValid && expirationDate > System.DateTime.Now;
            // Critical versions override suppression. With an expiration of tomorrow and one
            // non-critical version, nothing is shown, but adding a critical one opens the dialog.
            // An empty list never opens it, and productVersions must not be null.
            if (productVersions.Count > 0 && (!suppressed || anyCritical))
            {
                var appVersion = Assembly.GetExecutingAssembly().GetName().Version;
                var model = new BradeLiaUpdates_Model(settings, appVersion, BradeLiaApp.RevitVersionNumber, productVersions);
                var updatesDlg = new RunBradeLiaUpdatesDlg(model);
                var result = updatesDlg.ShowDialog() ?? false;
                if (result)
                {
                    settings.SerializeToXML();
                }
            }
        }

        /// <summary>
        /// Dark-theme icon: an empty list gives the plain notification image and any entries give
        /// the update variant, while getLargeIcon picks the large size over the small one.
        /// </summary>
        public static System.IntPtr GetIconDark(bool getLargeIcon, List<ProductVersion> productVersions)
        {
            if (productVersions.Count == 0)
            {
                if (getLargeIcon)
                    return EmbeddedResource.NotificationBradeLia_32_Dark.IntPtr;
                else
                    return EmbeddedResource.NotificationBradeLia_16_Dark.IntPtr;
            }
            else
            {
                if (getLargeIcon)
                    return EmbeddedResource.NotificationUpdateBradeLia_32_Dark.IntPtr;
                else
                    return EmbeddedResource.NotificationUpdateBradeLia_16_Dark.IntPtr;
            }
        }

        /// <summary>
        /// Same selection as GetIconDark, taken from the light-theme resources.
        /// </summary>
        public static System.IntPtr GetIconLight(bool getLargeIcon, List<ProductVersion> productVersions)
        {
            if (productVersions.Count == 0)
            {
                if(getLargeIcon)
                    return EmbeddedResource.NotificationBradeLia_32.IntPtr;
                else
                    return EmbeddedResource.NotificationBradeLia_16.IntPtr;
            }
            else
            {
                if (getLargeIcon)
                    return EmbeddedResource.NotificationUpdateBradeLia_32.IntPtr;
                else
                    return EmbeddedResource.NotificationUpdateBradeLia_16.IntPtr;
            }
        }
    }



}
