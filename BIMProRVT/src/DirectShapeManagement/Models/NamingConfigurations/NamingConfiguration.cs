/*
 * Generic base for naming configurations whose tokens are `DraggableSetting` objects or a subtype.
 * It carries the naming-mode flags, the increment start value and the settings version. Subclasses
 * decide when the configuration counts as empty.
 */
using DirectShapeManagement.Models.SettingsConfiguration;

using BradeLia.XMLSettings;

using Newtonsoft.Json;

namespace DirectShapeManagement.Models.NamingConfigurations
{
    public abstract class NamingConfiguration<T> : ISettingsXML where T : DraggableSetting
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual bool UseCustomNaming { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ConfigurationItem<int> NumberIncrementStarting { get; set; }
        
        public BRADELIA_Version SettingsVersion { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual bool UseDefaultNaming { get; set; } = true;

        /// <summary>
        /// Each subclass defines emptiness from its own token collections.
        /// </summary>
        public abstract bool IsEmpty();
    }
}
