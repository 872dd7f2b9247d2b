using System;
using System.Dynamic;
using System.Security.Cryptography;

namespace BradeLia.Maths.Units
{
    public class Gauge
    {
        /// <summary>
        /// Gets or sets the thickness of the gauge.
        /// </summary>
        public Length Thickness { get; private set; }

        /// <summary>
        /// Constructor that accepts an integer gauge value and material type.
        /// </summary>
        public Gauge(int gaugeValue, GaugeCharts.Material material)
        {
            CalculateThickness(gaugeValue, material);
        }

        /// <summary>
        /// Constructor that accepts a string gauge value and material type.
        /// </summary>
        public Gauge(string gauge, GaugeCharts.Material material)
        {
            // Parse the input string value for the gauge
            var match = System.Text.RegularExpressions.Regex.Match(gauge, @"^(\d+)\s*(Ga\.)?$");
            // Only digits with an optional " Ga." suffix are accepted; for example "16 Ga." gives
            // 16, while "16ga" or " 16" throws.
            if (!match.Success || !int.TryParse(match.Groups[1].Value, out int gaugeValue))
            {
                throw new ArgumentException("Invalid gauge value. Ensure the format is correct (e.g., '16' or '16 Ga.')");
            }

            CalculateThickness(gaugeValue, material);
        }

        /// <summary>
        /// Helper function that calculates the thickness based on the gauge and material type.
        /// </summary>
        private void CalculateThickness(int gaugeNumber, GaugeCharts.Material material)
        {
            // Get the appropriate conversion chart for the material
            var chart = GaugeCharts.Charts[material];

            // Check if the gauge number exists in the chart
            if (!chart.ContainsKey(gaugeNumber))
            {
                throw new ArgumentException($"Gauge number {gaugeNumber} not found for material {material}");
            }

            // Set the thickness based on the gauge number and material type
            Thickness = chart[gaugeNumber];
        }
    }
}
