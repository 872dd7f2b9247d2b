/*
 * Naming configuration for spools that keeps a single token sequence in `SpoolSettings`.
 * `CopyFrom` takes over another configuration's state, and `IsEmpty` reports whether any tokens
 * are configured.
 */
using System.Collections.ObjectModel;

using DirectShapeManagement.Models.SettingsConfiguration;

using Newtonsoft.Json;

namespace DirectShapeManagement.Models.NamingConfigurations
{
    public class SpoolNamingConfiguration<T> : NamingConfiguration<T> where T : DraggableSetting
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ObservableCollection<T> SpoolSettings { get; set; }

        /// <summary>
        /// Assigns references, so `SpoolSettings` and `NumberIncrementStarting` end up as the same
        /// objects the source holds. Later edits through either configuration show in both.
        /// </summary>
        public void CopyFrom(SpoolNamingConfiguration<T> settings)
        {
            UseDefaultNaming = settings.UseDefaultNaming;
            UseCustomNaming = settings.UseCustomNaming;
            SpoolSettings = settings.SpoolSettings;
            NumberIncrementStarting = settings.NumberIncrementStarting;
        }

        /// <summary>
        /// True for a null collection as well as an empty one, so callers need no separate null
        /// check.
        /// </summary>
        public override bool IsEmpty() => SpoolSettings == null || SpoolSettings.Count == 0;
    }
}
