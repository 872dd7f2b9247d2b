/*
 * Turns one JSON catalog entry for a one-piece strap clamp into typed measurements for
 * PipeClampDimensionsBase. Initialize deserializes into OnePieceStrapClampDimensionsJson and
 * throws if the result is null. It then sets the figure number and display name before it converts
 * the sizes, gauge and weights. The overrides expose EMTSize as the connection size, the larger
 * conduit size as the maximum diameter, and the gauge thickness as the material thickness.
 */
using System;
using DirectShapeModel.Catalogs;
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace DirectShapeModel.Clamps
{
    internal class OnePieceStrapClampDimensions : PipeClampDimensionsBase
    {
        public Length EMTSize { get; set; }

        public Length RigidConduitSize { get; set; }

        public Gauge MaterialSize { get; set; }

        public Weight MaxRecLoads { get; set; }

        public Weight WeightEach { get; set; }

        public override Length ConnectionSize => this.EMTSize;

        /// <summary>
        /// A tie goes to RigidConduitSize: an EMT size of 0.5 against a rigid size of 0.5 returns
        /// the rigid size.
        /// </summary>
        public override Length MaxDiameter => this.EMTSize.Value > this.RigidConduitSize.Value ? this.EMTSize : this.RigidConduitSize;

        public override Length MaterialThickness => this.MaterialSize.Thickness;

        private OnePieceStrapClampDimensions() { }

        public override void Initialize(string jsonRepresentation)
        {
            // JSON text of null deserializes to null, and this pattern turns that result into an
            // exception.
            if (JsonConvert.DeserializeObject<OnePieceStrapClampDimensionsJson>(jsonRepresentation) is not { } jsonModel)
            {
                throw new InvalidOperationException($"Unable to deserialize catalog entry for conduit fitting. Json representation: {jsonRepresentation}");
            }

            FigureNumber = jsonModel.FigNo;
            // Uses the raw EMTSize text, so FigNo "10" and EMTSize "1/2" give "Fig. 10 - 1/2".
            // FigureNumber must be set first.
            Name = string.Format(NameFormat, FigureNumber, jsonModel.EMTSize);
            EMTSize = new Length(jsonModel.EMTSize, LengthUnits.FractionalFootInches);
            RigidConduitSize = new Length(jsonModel.RigidConduitSize, LengthUnits.FractionalFootInches);
            MaterialSize = new Gauge(jsonModel.MaterialSize, GaugeCharts.Material.CarbonSteel);
            MaxRecLoads = new Weight(jsonModel.MaxRecLoads, BRADELIA_WeightUnits.PoundsMass);
            WeightEach = new Weight(jsonModel.WeightEach, BRADELIA_WeightUnits.PoundsMass);
        }
    }

    public class OnePieceStrapClampDimensionsJson
    {
        [JsonProperty("FigNo")]
        public string FigNo { get; set; }

        [JsonProperty("EMTSize")]
        public string EMTSize { get; set; }

        [JsonProperty("RigidConduitSize")]
        public string RigidConduitSize { get; set; }

        [JsonProperty("MaterialSize")]
        public string MaterialSize { get; set; }

        [JsonProperty("MaxRecLoads")]
        public int MaxRecLoads { get; set; }

        [JsonProperty("WeightEach")]
        public double WeightEach { get; set; }
    }
}
