/*
 * Holds a name/value pair read from an item attribute line of a PCF file, serialized to JSON as
 * name and value.
 */
using Newtonsoft.Json;

namespace ObroLix.HELPERS.PCF
{
    public class PcfAttribute
    {
        #region PROPERTIES

        [JsonProperty("name")]
        public string Name { get; private set; }
        [JsonProperty("value")]
        public string Value { get; private set;}

        #endregion

        #region CONSTRUCTORS
        public PcfAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }


        #endregion
    }
}
