/*
 * A named integer value read from JSON. Value is 0 when the key is missing and null when the key
 * is explicitly null, and ToString prints, for example, "Name:Cut | Value:0".
 */
using Newtonsoft.Json;

namespace PriraFen.Data
{
	public class CuttingMachineAttribute
	{
		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "value")]
		public int? Value { get; set; } = 0;

        public CuttingMachineAttribute()
        { }
        public override string ToString()
		{
			return $"{nameof(Name)}:{Name} | {nameof(Value)}:{Value}";
		}
	}
}
