/*
 * Holds one copper tubing clamp size read from a JSON catalog entry. Initialize parses the entry,
 * builds the lookup Name from the figure number and the raw pipe size text, and converts size,
 * gauge and loads into unit-aware values. Pipe size serves as both connection size and maximum
 * diameter, and thickness comes from the carbon-steel gauge.
 */
using System;
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace DirectShapeModel.Clamps {
    class CopperTubingClampDimensions : PipeClampDimensionsBase {
        public Length PipeSize { get; set; }
        public Gauge Material { get; set; }
        public Weight MaxRecLoadsX { get; set; }
        public Weight MaxRecLoadsY { get; set; }
        public Weight MaxRecLoadsZ { get; set; }
        public Weight WeightEach { get; set; }

        public override Length ConnectionSize => PipeSize;
        public override Length MaxDiameter => PipeSize;
        public override Length MaterialThickness => Material.Thickness;

        /// <summary>
        /// Private, so code outside the class can't construct one; its state comes only from
        /// Initialize.
        /// </summary>
        CopperTubingClampDimensions() { }

        public override void Initialize(string jsonRepresentation) {
            var asDe = JsonConvert.DeserializeObject<CopperTubeClampDimensionJson>(jsonRepresentation);
            if (asDe == null)
                throw new InvalidOperationException(
                    "Unable to deserialize catalog entry for EMT Pipe Clamp type. " +
                    $"Json representation: {jsonRepresentation}");

            FigureNumber = asDe.FigNo;
            // Uses the raw size string, not the parsed Length, so Name keeps the catalog entry's
            // own text.
            Name = string.Format(NameFormat, FigureNumber, asDe.PipeSize);
            PipeSize = new Length(asDe.PipeSize, LengthUnits.FractionalFootInches);
            Material = new Gauge(asDe.Material, GaugeCharts.Material.CarbonSteel);
            MaxRecLoadsX = new Weight(asDe.MaxRecLoadsX, BRADELIA_WeightUnits.PoundsMass);
            MaxRecLoadsY = new Weight(asDe.MaxRecLoadsY, BRADELIA_WeightUnits.PoundsMass);
            MaxRecLoadsZ = new Weight(asDe.MaxRecLoadsZ, BRADELIA_WeightUnits.PoundsMass);
            WeightEach = new Weight(asDe.WeightEach, BRADELIA_WeightUnits.PoundsMass);
        }
    }
}
