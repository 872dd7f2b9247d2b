/*
 * Builds the text and links for an update notice from a list of product versions and keeps the
 * chosen suppression period. The constructor either takes the list it is given or fetches one,
 * treats its first entry as the most recent release, and composes ProductVersionEntry from it. The
 * links fall back to fixed pages when that entry lacks them. Setting SelectedDays writes an
 * expiration date into the shared settings object, and the constructor already does this, so
 * settings and its XMLSettings must not be null.
 */
using BradeLia.Fab.Authentication;
using BradeLia.XMLSettings;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvteRex.DataModels.BradeLiaUpdates
{
    public class BradeLiaUpdates_Model : IViewModel
    {
        private SettingsXML<BradeLiaUpdatesSettings> _notificationSettings;
        private List<ProductVersion> _productVersions = new List<ProductVersion>();
        /// <summary>
        /// Keys are suppression lengths in days and values are their display labels.
        /// </summary>
        public Dictionary<int, string> SuppressionOptions { get; } = new Dictionary<int, string> { { 1, "1 day" }, { 7, "7 day" }, { 30, "30 day" } };
        public string SelectedDuration { get; set; }
        public BradeLiaUpdates_Model(SettingsXML<BradeLiaUpdatesSettings> settings, Version _assembly, string revitVersionNumber,
            List<ProductVersion> productVersions = null)
        {
            this._notificationSettings = settings;


            // A passed list, even an empty one, is used as is. Only null triggers the lookup.
            _productVersions = productVersions == null ? ProductVersion.GetLatestProducts(_assembly, revitVersionNumber) : productVersions;
            _mostRecentVersion = _productVersions?.FirstOrDefault();
            var version = _mostRecentVersion == null || string.IsNullOrWhiteSpace(_mostRecentVersion.Version) ? string.Empty : _mostRecentVersion.Version;
            var date = _mostRecentVersion == null || _mostRecentVersion.ReleaseDate == DateTime.MinValue ? string.Empty : _mostRecentVersion.ReleaseDate.ToString("yyyy-MM-dd");
            // Each part falls back when the entry is missing. Version and date become empty, and
            // the message becomes a fixed hint, so the message is never empty.
            var message = _mostRecentVersion == null || string.IsNullOrWhiteSpace(_mostRecentVersion.Message) ? "Check Downloads page for new version." : _mostRecentVersion.Message;

            ProductVersionEntry = version;
            if (!string.IsNullOrEmpty(date))
            {
                // The result is version, a tab, the yyyy-MM-dd date, then a new line and the
                // message. With no entry it is just a new line and the hint.
                ProductVersionEntry = ProductVersionEntry + "\t" + date;
            }
            if (!string.IsNullOrEmpty(message))
            {
                ProductVersionEntry = ProductVersionEntry + Environment.NewLine + message;
            }
            // Writes an expiration of now plus one day into the settings as a side effect of
            // construction.
            SelectedDays = 1;
        }




        private ProductVersion _mostRecentVersion;
        public ProductVersion MostRecentVersion => _mostRecentVersion;
        public string DownloadUrl => (string.IsNullOrWhiteSpace(_mostRecentVersion?.DownloadUrl)) ? "https://www.vendor.example/downloads/" : _mostRecentVersion.DownloadUrl;

        public string ReleaseNotesUrl => (string.IsNullOrWhiteSpace(_mostRecentVersion?.ReleaseNotesUrl)) ? "https://support.vendor.example/portal/en/community/releases" : _mostRecentVersion.ReleaseNotesUrl;

        /// <summary>
        /// True if any listed version is flagged critical; a null flag counts as false.
        /// </summary>
        public bool IsCriticalUpdate => _productVersions?.Any(p => p.IsCritical.GetValueOrDefault()) ?? false;

        public string ProductVersionEntry { get; set; }

        public string Version { get; set; }

        private int _selectedDays;
        public int SelectedDays
        {
            get { return _selectedDays; }
            set { _selectedDays = value;
                // The expiration is measured from the moment of assignment. Choosing 7 sets it
                // seven days from the current time, not from construction.
                _notificationSettings.XMLSettings.SuppressionExpirationDate = DateTime.Now.AddDays(value);
            }
        }






    }
    public class BradeLiaUpdatesSettings : ISettingsXML
    {
    
        public BRADELIA_Version SettingsVersion { get; set; }
        public DateTime SuppressionExpirationDate { get; set; }


    }
}
