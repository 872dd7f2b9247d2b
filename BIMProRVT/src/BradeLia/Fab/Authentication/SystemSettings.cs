/*
 * Holds the display and rounding settings nested in UserData's JSON; the nullable members stay
 * null when their keys are missing.
 */
using Newtonsoft.Json;

namespace BradeLia.Fab.Authentication
{
	public class SystemSettings
	{
		[JsonProperty("fractional_display")]
		public bool? FractionalDisplay { get; set; }

		[JsonProperty("date_display")]
		public string DateDisplay { get; set; }

		[JsonProperty("time_display")]
		public string TimeDisplay { get; set; }

		[JsonProperty("default_round")]
		public int? DefaultRounding { get; set; }

		[JsonProperty("zoho_account_id")]
        public string ZohoAccountId { get; set; }

    }
}
