/*
 * Converts one JSON catalog entry for a universal pipe clamp into typed measurements. Initialize
 * deserializes into UniversalClampDimensionsJson and throws if the result is null. It sets
 * FigureNumber before formatting Name from it and the raw pipe size text, then wraps the sizes,
 * gauge and loads. The overrides report PipeSize as the connection size, the larger of ODSizeMax
 * and PipeSize as the maximum diameter, and the gauge thickness as the material thickness.
 */
using System;
using DirectShapeModel.Catalogs;
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace DirectShapeModel.Clamps
{
    internal class UniversalClampDimensions : PipeClampDimensionsBase
    {
        public Length PipeSize { get; set; }

        public Length ODSizeMin { get; set; }

        public Length ODSizeMax { get; set; }

        public Gauge Material { get; set; }

        public Weight MaxRecLoadsX { get; set; }

        public Weight MaxRecLoadsY { get; set; }

        public Weight MaxRecLoadsZ { get; set; }

        public Weight WeightEach { get; set; }

        public override Length ConnectionSize => this.PipeSize;

        /// <summary>
        /// Both sides are read through the same FractionalFootInches indexer, although ODSizeMax
        /// was built with FractionalInches and PipeSize with FractionalFootInches. On a tie,
        /// PipeSize is returned.
        /// </summary>
        public override Length MaxDiameter => this.ODSizeMax[LengthUnits.FractionalFootInches] > this.PipeSize[LengthUnits.FractionalFootInches] ? this.ODSizeMax : this.PipeSize;

        public override Length MaterialThickness => this.Material.Thickness;

        private UniversalClampDimensions() { }

        public override void Initialize(string jsonRepresentation)
        {
            if (JsonConvert.DeserializeObject<UniversalClampDimensionsJson>(jsonRepresentation) is not { } jsonModel)
            {
                throw new InvalidOperationException($"Unable to deserialize catalog entry for Universal pipe clamp type. Json representation: {jsonRepresentation}");
            }

            FigureNumber = jsonModel.FigNo;
            // FigNo "12" with PipeSize "3/4" yields "Fig. 12 - 3/4".
            Name = string.Format(NameFormat, FigureNumber, jsonModel.PipeSize);
            PipeSize = new Length(jsonModel.PipeSize, LengthUnits.FractionalFootInches);
            // The outside diameters come from JSON numbers and use FractionalInches, whereas
            // PipeSize comes from text and uses FractionalFootInches.
            ODSizeMin = new Length(jsonModel.ODSizeMin, LengthUnits.FractionalInches);
            ODSizeMax = new Length(jsonModel.ODSizeMax, LengthUnits.FractionalInches);
            // The Material text is looked up against the carbon steel gauge chart, and
            // MaterialThickness returns the thickness of that gauge.
            Material = new Gauge(jsonModel.Material, GaugeCharts.Material.CarbonSteel);
            MaxRecLoadsX = new Weight(jsonModel.MaxRecLoadsX, BRADELIA_WeightUnits.PoundsMass);
            MaxRecLoadsY = new Weight(jsonModel.MaxRecLoadsY, BRADELIA_WeightUnits.PoundsMass);
            MaxRecLoadsZ = new Weight(jsonModel.MaxRecLoadsZ, BRADELIA_WeightUnits.PoundsMass);
            WeightEach = new Weight(jsonModel.WeightEach, BRADELIA_WeightUnits.PoundsMass);
        }
    }

    internal class UniversalClampDimensionsJson
    {
        [JsonProperty("FigNo")]
        public string FigNo { get; set; }

        [JsonProperty("PipeSize")]
        public string PipeSize { get; set; }

        [JsonProperty("ODSizeMin")]
        public double ODSizeMin { get; set; }

        [JsonProperty("ODSizeMax")]
        public double ODSizeMax { get; set; }

        [JsonProperty("Material")]
        public string Material { get; set; }

        [JsonProperty("MaxRecLoadsX")]
        public double MaxRecLoadsX { get; set; }

        [JsonProperty("MaxRecLoadsY")]
        public double MaxRecLoadsY { get; set; }

        [JsonProperty("MaxRecLoadsZ")]
        public double MaxRecLoadsZ { get; set; }

        [JsonProperty("WeightEach")]
        public double WeightEach { get; set; }
    }
}
