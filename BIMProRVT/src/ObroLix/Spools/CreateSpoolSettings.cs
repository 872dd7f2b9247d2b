using BradeLia.XMLSettings;
using DirectShapeManagement.Models.NamingConfigurations;
using DirectShapeManagement.Models.SettingsConfiguration;
using DirectShapeManagement.ViewModels;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace ObroLix.Spools
{
    /// <summary>
    /// The Create Spool settings: how a new spool is named, what is written and coloured when it is
    /// made, and which elements the spool takes in. A new file names spools the Revit way.
    /// </summary>
    public class CreateSpoolSettings : ISettingsXML
    {
        private SpoolNamingDraggableSettings_ViewModel _spoolDraggableSettings;

        public BRADELIA_Version SettingsVersion { get; set; }

        public SpoolNameGenerationOption SpoolNameGenerationOption { get; set; } = SpoolNameGenerationOption.RevitDefault;

        /// <summary>
        /// The text spool names start with when naming ByPrefix.
        /// </summary>
        public string Prefix { get; set; } = string.Empty;

        /// <summary>
        /// Asks for a name for every new spool, even when the generated name needs no suffix.
        /// </summary>
        public bool NameSpoolsIndividually { get; set; }

        public bool SetFabProParameters { get; set; }

        public bool ColorSpools { get; set; }

        /// <summary>
        /// Selects a spool in the spool manager as soon as it is created.
        /// </summary>
        public bool SelectSpoolOnCreation { get; set; }

        public NestedFamilyOption NestedFamilyOption { get; set; }

        /// <summary>
        /// Takes in the elements on the shortest path between the picked ones instead of the picked
        /// ones alone.
        /// </summary>
        public bool UsePointToPointSpooling { get; set; }

        public bool IncludeTapsAndOlets { get; set; }

        /// <summary>
        /// The tokens of a user defined spool name.
        /// </summary>
        public SpoolNamingConfiguration<DraggableSetting> SpoolNamingSettings { get; set; } = newSpoolNamingSettings();

        [XmlIgnore]
        public bool IsUserDefinedNaming => SpoolNameGenerationOption == SpoolNameGenerationOption.UserDefinedNaming;

        /// <summary>
        /// The token editor over SpoolNamingSettings, so edits in it change the saved tokens.
        /// </summary>
        [XmlIgnore]
        public SpoolNamingDraggableSettings_ViewModel SpoolDraggableSettings =>
            _spoolDraggableSettings ??= new SpoolNamingDraggableSettings_ViewModel(SpoolNamingSettings.SpoolSettings);

        /// <summary>
        /// Drops the user defined tokens, in the list the token editor shows.
        /// </summary>
        public void ResetSpoolSettings()
        {
            SpoolNamingSettings.SpoolSettings.Clear();
        }

        private static SpoolNamingConfiguration<DraggableSetting> newSpoolNamingSettings() =>
            new SpoolNamingConfiguration<DraggableSetting> { SpoolSettings = new ObservableCollection<DraggableSetting>() };
    }
}
