/*
 * Holds one light-duty strap size read from a JSON catalog entry and serves both the with-nut and
 * without-nut strap types. The figure number and the carbon-steel gauge are fixed in code instead
 * of read from JSON, so Initialize only parses pipe size, loads and outer dimensions. Overall
 * height, not pipe size, is the maximum diameter used when fitting a strap to a pipe.
 */
using System;
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace DirectShapeModel.Clamps {
    class LightDutyStrapDimensions : PipeClampDimensionsBase {
        public override string FigureNumber => "026G";
        public Length PipeSize { get; set; }
        public Weight MaxLoadLagScrews { get; set; }
        public Weight MaxLoadBoltSteel { get; set; }
        public Length OverallHeight { get; set; }
        public Length Length { get; set; }
        
        public override Length ConnectionSize => PipeSize;
        public override Length MaxDiameter => OverallHeight;
        public override Length MaterialThickness => Material.Thickness;
        /// <summary>
        /// Set once per instance and read-only; MaterialThickness reads it, so thickness never
        /// depends on Initialize having run.
        /// </summary>
        public Gauge Material { get; } = new Gauge(14, GaugeCharts.Material.CarbonSteel);

        LightDutyStrapDimensions() { }

        public override void Initialize(string jsonRepresentation) {
            var asDe = JsonConvert.DeserializeObject<LightDutyStrapDimensionsJson>(jsonRepresentation)
                ?? throw new InvalidOperationException(
                    "Unable to deserialize catalog entry for Light Duty Strap type. " +
                    $"Json representation: {jsonRepresentation}");

            Name = string.Format(NameFormat, FigureNumber, asDe.PipeSize);
            PipeSize = new Length(asDe.PipeSize, LengthUnits.FractionalFootInches);
            MaxLoadLagScrews = new Weight(asDe.MaxLoadLagScrews, BRADELIA_WeightUnits.PoundsMass);
            MaxLoadBoltSteel = new Weight(asDe.MaxLoadBoltSteel, BRADELIA_WeightUnits.PoundsMass);
            OverallHeight = new Length(asDe.OverallHeight, LengthUnits.FractionalFootInches);
            Length = new Length(asDe.Length, LengthUnits.FractionalFootInches);
        }
    }
}
