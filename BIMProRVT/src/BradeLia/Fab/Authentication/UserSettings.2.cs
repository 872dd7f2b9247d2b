/*
 * Holds a user's interface preferences and terms acceptance, which Newtonsoft.Json fills from
 * snake_case keys; every property is nullable, so a missing key stays null.
 */
using Newtonsoft.Json;

namespace BradeLia.Fab.Authentication
{
    public class UserSettings
    {
        [JsonProperty("expand_menu")]       public int?    ExpandMenu     { get; set; }
        [JsonProperty("home_page")]         public string? HomePage       { get; set; }
        [JsonProperty("release_page_view")] public string? ReleasePageView{ get; set; }
        [JsonProperty("terms_viewed_on")]   public int?    TermsViewedOn  { get; set; }
        [JsonProperty("terms_version")]     public double? TermsVersion   { get; set; }
    }
}
