/*
 * Settings object stored as XML, holding login user names with the most recent first, plus the
 * custom and last used API URL choices.
 */
using System.Collections.Generic;
using BradeLia.XMLSettings;

namespace BradeLia.UI.Extensions
{
    public class LoginHistory : ISettingsXML
    {
        public BRADELIA_Version SettingsVersion { get; set; }
        public List<string> History { get; set; } = new List<string>();
        public bool UseCustomApiUrl { get; set; }
        public string CustomApiUrl { get; set; } = string.Empty;
        public string LastedUsedApiUrl { get; set; }
    }
}
