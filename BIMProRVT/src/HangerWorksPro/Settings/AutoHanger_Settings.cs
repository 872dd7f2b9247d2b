/*
 * Settings model for automatic hanger placement. AutoHangerSettings holds a versioned list of
 * rules, and each rule pairs a search-based filter with a HangerRule_Settings. It also holds a
 * quick selection of hanger and support. The Clone methods build deep copies by calling Clone on
 * each nested object.
 */
using BradeLia.XMLSettings;
using SelectAllLike.Model;
using System.Collections.Generic;

namespace HangerWorksPro.Settings
{
	public class AutoHangerRule_Settings
	{
		public string Name { get; set; }
		public bool FilterBySearch { get; set; }
		public Search SelectAllLikeRule { get; set; } = new Search();
		public HangerRule_Settings HangerRule { get; set; } = new HangerRule_Settings();
		public bool IsSelected { get; set; } = false;

		public AutoHangerRule_Settings Clone()
		{
			return new AutoHangerRule_Settings()
			{
				Name = Name,
				FilterBySearch = FilterBySearch,
				SelectAllLikeRule = SelectAllLikeRule.Clone(),
				HangerRule = HangerRule.Clone(),
			};
		}
	}
	public class AutoHangerSettings : ISettingsXML
	{
		public BRADELIA_Version SettingsVersion { get; set; }

		public List<AutoHangerRule_Settings> Rules { get; set; } = new List<AutoHangerRule_Settings>();

		public AutoHangerSettings()
		{

		}

		/// <summary>
		/// Has no initializer, so it is null until assigned.
		/// </summary>
		public HangerSelectionSettings QuickHangerSelectionRule { get; set; }
	}

	public class HangerSelectionSettings
	{
		public Hanger_Settings Hanger { get; set; }

		public HangerSupport_Settings Support { get; set; } = HangerSupport_Settings.Default;

		public HangerSelectionSettings Clone()
		{
			// A null Hanger or Support stays null in the copy instead of throwing.
			return new HangerSelectionSettings()
			{
				Hanger = Hanger?.Clone(),
				Support = Support?.Clone(),
			};
		}
	}
}
