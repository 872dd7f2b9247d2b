/*
 * Holds system-wide display and rounding preferences, which Newtonsoft.Json fills from snake_case
 * keys; every property is nullable, so an absent key stays null.
 */
using Newtonsoft.Json;

namespace BradeLia.Fab.Authentication
{
	public class SystemSettings
	{
		[JsonProperty("fractional_display")] public bool? FractionalDisplay { get; set; }
		[JsonProperty("date_display")]       public string? DateDisplay      { get; set; }
		[JsonProperty("time_display")]       public string? TimeDisplay      { get; set; }
		[JsonProperty("default_round")]      public int?    DefaultRounding  { get; set; }
		[JsonProperty("zoho_account_id")]    public string? ZohoAccountId    { get; set; }
	}
}
