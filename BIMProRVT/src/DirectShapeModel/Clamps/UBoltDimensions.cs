/*
 * Turns one JSON catalog entry for a U-bolt into typed lengths and weights. Initialize
 * deserializes into UBoltDimensionsJson and throws when the result is null. It builds Name from
 * the fixed figure number and the raw pipe size text, then converts each size and load. The
 * overrides report PipeSize as the connection size, B as the maximum diameter and RodSize as the
 * material thickness.
 */
using System;
using DirectShapeModel.Catalogs;
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace DirectShapeModel.Clamps
{
    internal class UBoltDimensions : PipeClampDimensionsBase
    {
        /// <summary>
        /// Only the getter is overridden, so reads always return "90-94" even if something writes
        /// through the inherited setter. The JSON carries no figure number.
        /// </summary>
        public override string FigureNumber => "90-94";

        public Length PipeSize { get; set; }

        public Length RodSize { get; set; }

        public Length B { get; set; }

        public Length C { get; set; }

        public Length D { get; set; }

        public Length TangentE { get; set; }

        public Weight MaxRecLoad650F { get; set; }

        public Weight MaxRecLoad750F { get; set; }

        public Weight WeightEach { get; set; }

        public override Length ConnectionSize => this.PipeSize;

        public override Length MaxDiameter => this.B;

        public override Length MaterialThickness => this.RodSize;

        private UBoltDimensions() { }

        public override void Initialize(string jsonRepresentation)
        {
            if (JsonConvert.DeserializeObject<UBoltDimensionsJson>(jsonRepresentation) is not { } jsonModel)
            {
                throw new InvalidOperationException($"Unable to deserialize catalog entry for U-Bolt dimensions. Json representation: {jsonRepresentation}");
            }

            // A PipeSize of "2" makes the name "Fig. 90-94 - 2".
            Name = string.Format(NameFormat, FigureNumber, jsonModel.PipeSize);
            PipeSize = new Length(jsonModel.PipeSize, LengthUnits.FractionalFootInches);
            RodSize = new Length(jsonModel.RodSize, LengthUnits.FractionalFootInches);
            B = new Length(jsonModel.B, LengthUnits.FractionalFootInches);
            C = new Length(jsonModel.C, LengthUnits.FractionalFootInches);
            D = new Length(jsonModel.D, LengthUnits.FractionalFootInches);
            TangentE = new Length(jsonModel.TangentE, LengthUnits.FractionalFootInches);
            // The two load ratings are kept in separate properties, and neither is chosen over the
            // other here.
            MaxRecLoad650F = new Weight(jsonModel.MaxRecLoad650F, BRADELIA_WeightUnits.PoundsMass);
            MaxRecLoad750F = new Weight(jsonModel.MaxRecLoad750F, BRADELIA_WeightUnits.PoundsMass);
            WeightEach = new Weight(jsonModel.WeightEach, BRADELIA_WeightUnits.PoundsMass);
        }
    }


    /// <summary>
    /// All six dimensions arrive as text, while the loads are int and the weight is a double.
    /// </summary>
    internal class UBoltDimensionsJson
    {
        [JsonProperty("PipeSize")]
        public string PipeSize { get; set; }

        [JsonProperty("RodSize")]
        public string RodSize { get; set; }

        [JsonProperty("B")]
        public string B { get; set; }

        [JsonProperty("C")]
        public string C { get; set; }

        [JsonProperty("D")]
        public string D { get; set; }

        [JsonProperty("TangentE")]
        public string TangentE { get; set; }

        [JsonProperty("MaxRecLoad650F")]
        public int MaxRecLoad650F { get; set; }

        [JsonProperty("MaxRecLoad750F")]
        public int MaxRecLoad750F { get; set; }

        [JsonProperty("WeightEach")]
        public double WeightEach { get; set; }
    }
}
