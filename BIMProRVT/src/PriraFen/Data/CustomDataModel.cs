/*
 * CustomDataModel holds one named custom value with its id and data type under snake_case JSON
 * keys. Value is always kept as a string, whatever DataType says.
 */
using Newtonsoft.Json;

namespace PriraFen.Data
{
	public class CustomDataModel
	{
		[JsonProperty(PropertyName = "id")]
		public int Id { get; set; }

		[JsonProperty(PropertyName = "data_type")]
		public string DataType { get; set; }

		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "value")]
		public string Value { get; set; }

        public CustomDataModel()
        { }
    }
}
