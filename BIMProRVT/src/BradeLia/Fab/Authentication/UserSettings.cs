/*
 * Holds per-user page and menu preferences and terms fields nested in UserData's JSON; nullable
 * numbers stay null when their keys are missing.
 */
using Newtonsoft.Json;

namespace BradeLia.Fab.Authentication
{
	public class UserSettings
	{
		[JsonProperty("expand_menu")]
		public int? ExpandMenu { get; set; }

		[JsonProperty("home_page")]
		public string HomePage { get; set; }

		[JsonProperty("release_page_view")]
		public string ReleasePageView { get; set; }

		[JsonProperty("terms_viewed_on")]
		public int? TermsViewedOn { get; set; }

		[JsonProperty("terms_version")]
        public double? TermsVersion { get; set; }

	}
}
