/*
 * Holds one O.D. tubing clamp size read from a JSON catalog entry. Initialize parses the entry,
 * names the size by figure number and raw outside-diameter text, and converts size, carbon-steel
 * gauge and loads into unit-aware values. The outside diameter serves as both the connection size
 * and the maximum diameter used to fit a clamp to tubing.
 */
using System;
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace DirectShapeModel.Clamps {
    class ODTubingClampDimensions : PipeClampDimensionsBase {
        public Length ODSize { get; set; }
        public Gauge Material { get; set; }
        public Weight MaxRecLoadsX { get; set; }
        public Weight MaxRecLoadsY { get; set; }
        public Weight MaxRecLoadsZ { get; set; }
        public Weight WeightEach { get; set; }

        public override Length ConnectionSize => ODSize;
        public override Length MaxDiameter => ODSize;
        public override Length MaterialThickness => Material.Thickness;
        
        ODTubingClampDimensions() { }

        public override void Initialize(string jsonRepresentation) {
            var asDe = JsonConvert.DeserializeObject<ODTubingClampDimensionsJson>(jsonRepresentation);
            // A null result, for example from the JSON literal null, becomes an exception carrying
            // the text, so no partly filled size is left behind.
            if (asDe == null)
                throw new InvalidOperationException(
                    "Unable to deserialize catalog entry for O.D. Tubing Clamp type. " +
                    $"Json representation: {jsonRepresentation}");


            FigureNumber = asDe.FigNo;
            Name = string.Format(NameFormat, FigureNumber, asDe.ODSize);
            ODSize = new Length(asDe.ODSize, LengthUnits.FractionalFootInches);
            Material = new Gauge(asDe.Material, GaugeCharts.Material.CarbonSteel);
            MaxRecLoadsX = new Weight(asDe.MaxRecLoadsX, BRADELIA_WeightUnits.PoundsMass);
            MaxRecLoadsY = new Weight(asDe.MaxRecLoadsY, BRADELIA_WeightUnits.PoundsMass);
            MaxRecLoadsZ = new Weight(asDe.MaxRecLoadsZ, BRADELIA_WeightUnits.PoundsMass);
            WeightEach = new Weight(asDe.WeightEach, BRADELIA_WeightUnits.PoundsMass);
        }
    }
}
