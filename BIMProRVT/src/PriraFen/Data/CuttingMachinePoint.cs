/*
 * A point record with an end type, a size and x, y, z coordinates, all optional. ToString prints
 * each field as name:value and shows nulls as empty, for example "EndType:A | Size: | X:1 | Y:2 |
 * Z:3".
 */
using Newtonsoft.Json;

namespace PriraFen.Data
{
	public class CuttingMachinePoint
	{
		[JsonProperty(PropertyName = "end_type")]
		public string EndType { get; set; }

		[JsonProperty(PropertyName = "size")]
		public double? Size { get; set; }

		[JsonProperty(PropertyName = "x")]
		public double? X { get; set; }

		[JsonProperty(PropertyName = "y")]
		public double? Y { get; set; }

		[JsonProperty(PropertyName = "z")]
		public double? Z { get; set; }

        public CuttingMachinePoint()
        { }

		public override string ToString()
		{
			return $"{nameof(EndType)}:{EndType} | {nameof(Size)}:{Size} | {nameof(X)}:{X} | {nameof(Y)}:{Y} | {nameof(Z)}:{Z}";
		}
	}
}
