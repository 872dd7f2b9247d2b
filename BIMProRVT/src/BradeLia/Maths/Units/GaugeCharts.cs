/*
 * Holds a lookup from material to a table of sheet thickness by gauge number, built once as Length
 * values in decimal inches by the inches helper. Only carbon steel, gauges 3 to 30, is listed.
 * Indexing a gauge that is not in the table throws KeyNotFoundException.
 */
using System.Collections.Generic;


namespace BradeLia.Maths.Units
{
	/// <summary>
	/// Sheet thickness by gauge number, per material (Manufacturers' Standard Gauge for sheet steel).
	/// </summary>
	public static class GaugeCharts
	{
		public enum Material
		{
			CarbonSteel
		}

		public static Dictionary<Material, Dictionary<int, Length>> Charts { get; } = new Dictionary<Material, Dictionary<int, Length>>()
		{
			{ Material.CarbonSteel, inches(new Dictionary<int, double>()
				{
					{ 3, 0.2391 }, { 4, 0.2242 }, { 5, 0.2092 }, { 6, 0.1943 }, { 7, 0.1793 }, { 8, 0.1644 },
					{ 9, 0.1495 }, { 10, 0.1345 }, { 11, 0.1196 }, { 12, 0.1046 }, { 13, 0.0897 }, { 14, 0.0747 },
					{ 15, 0.0673 }, { 16, 0.0598 }, { 17, 0.0538 }, { 18, 0.0478 }, { 19, 0.0418 }, { 20, 0.0359 },
					{ 21, 0.0329 }, { 22, 0.0299 }, { 23, 0.0269 }, { 24, 0.0239 }, { 25, 0.0209 }, { 26, 0.0179 },
					{ 27, 0.0164 }, { 28, 0.0149 }, { 29, 0.0135 }, { 30, 0.0120 }
				})
			}
		};

		private static Dictionary<int, Length> inches(Dictionary<int, double> thicknesses)
		{
			var chart = new Dictionary<int, Length>();
			foreach (var item in thicknesses)
			{
				// Gauge 16 becomes a Length of 0.0598 in DecimalInches. In this table a larger
				// gauge number always means a thinner sheet.
				chart.Add(item.Key, new Length(item.Value, LengthUnits.DecimalInches));
			}
			return chart;
		}
	}
}
