/*
 * Carries a user's record as Newtonsoft.Json reads it, nesting the system and user settings
 * objects; the keys mix snake_case and camelCase, so each property names its key explicitly.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BradeLia.Fab.Authentication
{
	public class UserData
	{
		[JsonProperty("bim_user")]        public bool?    IsBIMProUser      { get; set; }
		[JsonProperty("hw_user")]         public bool?    IsHangerWorksUser { get; set; }
		[JsonProperty("id")]              public int?     Id                { get; set; }
		[JsonProperty("roleID")]          public int?     RoleId            { get; set; }
		[JsonProperty("systemSettings")]  public SystemSettings? SystemSettings { get; set; }
		[JsonProperty("username")]        public string?  UserName          { get; set; }
		[JsonProperty("userSettings")]    public UserSettings?   UserSettings { get; set; }
		[JsonProperty("zohoContactId")]   public string?  ZohoContactId   { get; set; }

		/// <summary>
		/// Both ID lists start empty, so a response that lacks these keys yields an empty list
		/// rather than null.
		/// </summary>
		[JsonProperty("features")]    public List<int> FeatureIds    { get; set; } = new List<int>();
		[JsonProperty("permissions")] public List<int> PermissionIds { get; set; } = new List<int>();
	}
}
