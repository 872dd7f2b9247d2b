using System.Collections.Generic;
using System.ComponentModel;

namespace BradeLia.XMLSettings
{
	//This is what your settings serialize to (leave as public is fine). MUST Inherit from ISettingsXML.
	public class ExampleSettingsToBeSerialized : ISettingsXML
	{
        public int NumericSetting { get; set; }
        public string StringSetting { get; set; }
        public List<string> ListSettings { get; set; }
		/// <summary>
		/// SettingsXML stamps this on every save and reads it on load to decide on a backup and an
		/// upgrade.
		/// </summary>
		public BRADELIA_Version SettingsVersion { get; set; }
	}

	//You can optionally bind the settings to UI elements using a model
	class ExampleDataModel : INotifyPropertyChanged
	{
		internal SettingsXML<ExampleSettingsToBeSerialized> Settings;

		/// <summary>
		/// Reads through to the current XMLSettings, so a reload shows without rebinding the model.
		/// </summary>
		public int NumericAccessor { get => Settings.XMLSettings.NumericSetting; }
		public string StringAccessor { get => Settings.XMLSettings.StringSetting; }

		public ExampleDataModel(SettingsXML<ExampleSettingsToBeSerialized> settings)
		{
			Settings = settings;
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
