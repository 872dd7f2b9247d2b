/*
 * Holds one named dimension value with its type, unit type and a modifiable flag as a
 * Newtonsoft.Json record. The flag is kept as a bool but read and written as an integer.
 */
using Newtonsoft.Json;
using System;

namespace Elements
{
    public class DimensionModel
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Typed as object, so deserialization stores whatever runtime type Newtonsoft.Json picks
        /// for the JSON value; callers must check it before use.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public object Value { get; set; }

        [JsonProperty(PropertyName = "is_modifiable")]
        public int? IsModifiable_Int
        {
            // Always yields 0 or 1, never null.
            get
            {
                return Convert.ToInt32(IsModifiable);
            }
            set
            {
                // Null becomes false and any nonzero integer becomes true.
                this.IsModifiable = value.HasValue ? Convert.ToBoolean(value.Value) : false;
                
            }
        }

        [JsonIgnore]
        public bool IsModifiable { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "unit_type")]
        public string UnitType { get; set; }

        public DimensionModel() { }
        /// <summary>
        /// Sets the bool flag directly; is_modifiable then serializes it as 0 or 1.
        /// </summary>
        public DimensionModel(string name, object value, bool isModifiable, string type, string unitType)
        {
            this.Name = name;
            this.Value = value;
            this.IsModifiable = isModifiable;
            this.Type = type;
            this.UnitType = unitType;
        }

    }
}
