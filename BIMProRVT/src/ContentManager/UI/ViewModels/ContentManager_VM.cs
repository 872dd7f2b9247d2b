using ContentManager.Settings;
using ContentManager.UI.FormData;
using ContentManager.UI.ViewModels;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using System.Collections.Generic;
using System.Linq;

namespace ContentManager.UI.ViewModels
{
    /// <summary>
    /// View model behind the content manager window. It loads saved settings and the model's
    /// content into the grid, and writes overrides and parameter sets back to the settings when
    /// saving.
    /// </summary>
    public class ContentManager_VM : IViewModel, System.IDisposable
    {
        #region ContentManager_VM
        SettingsXML<ContentManagerSettings> XmlSettings { get; set; }
        public ContentManagerSettings Settings { get; }
        public ContentManagerData ContentManagerData { get; private set; }
        public ContentGrid_VM ContentGrid { get => Get<ContentGrid_VM>(nameof(ContentGrid)); set => SetNotify(value); }
        List<ParameterSet> oldCustomParamSets { get; set; }
        #endregion

        #region Constructor

        public ContentManager_VM(SettingsXML<ContentManagerSettings> xmlSettings, IModelContentData modelContentData,
            ISyncContentController syncController)
        {
            XmlSettings = xmlSettings;

            // When no settings source is passed in, editing starts from an empty settings object.
            Settings = XmlSettings?.XMLSettings ?? new ContentManagerSettings();
            ContentManagerData = new ContentManagerData(modelContentData, syncController, Settings.ParameterSets);
            // The grid is built from ContentManagerData, so that data has to be created first.
            ContentGrid = new ContentGrid_VM(ContentManagerData, Settings.ContentOverrides, ContentManagerData);

            // Snapshot, taken at open, of the "Custom" parameter sets used by grid items. Keys
            // that match no saved set give null and are dropped.
            oldCustomParamSets = ContentGrid.ContentItems.Select(x => Settings.ParameterSets.FirstOrDefault(y => y.Key == x.ParameterSetKey)).Where(x => x != null && x.Name == "Custom").ToList();
        }
        #endregion
        /// <summary>
        /// Saved overrides are every grid item not on the Default set, plus earlier overrides
        /// except those now on Default. Example: old overrides {A, B}, grid has A on Default and C
        /// on a custom set, so the result is {C, B}.
        /// </summary>
        public void PrepareSettingsForSave()
        {
            var allContentItems = ContentGrid.ContentItems.Select(x => x.Model).ToList();

            //Get all of the content that uses the Default parameter set
            var parameterOverrideContent = allContentItems.Where(x => x.ParameterSetKey == ParameterSet.Default.Key).ToList();

            //Get all of the content that uses any other parameter set
            var allOtherContent = allContentItems.Except(parameterOverrideContent);

            //Get all of the content that was in the original settings and uses the Default parameter set
            var permenantContentOverride = Settings.ContentOverrides.Intersect(parameterOverrideContent);

            //Get all of the original content that is not part of that set.
            var oldContentOverride = Settings.ContentOverrides.Except(permenantContentOverride);

            //Combine all of that old content so to not accidentally not include any of it.
            var newContentOverride = allOtherContent.Union(oldContentOverride);

            // Gives an empty list rather than null, so the saved settings always hold a list.
            Settings.ContentOverrides = newContentOverride?.ToList() ?? new List<ContentItem>();

            //We are separating out the Default parameter set because we are going to update the one the grid comes with.
            Settings.ParameterSets = ContentManagerData.ParameterSets.Where(x => x.Key != ParameterSet.Default.Key && !x.Delete)
                                                                     .Select(x => x.Model).ToList();

            // Hands the updated settings back to the XML wrapper for saving.
            if (XmlSettings != null)
                XmlSettings.XMLSettings = Settings;
        }

        void getParameterSets()
        {
            Settings.ParameterSets = ContentManagerData.ParameterSets.Where(x => x.Key != ParameterSet.Default.Key)
                                                                     .Select(x => x.Model).ToList();
        }

        public void Dispose()
        {
            ContentGrid.Dispose();
        }
    }
}
