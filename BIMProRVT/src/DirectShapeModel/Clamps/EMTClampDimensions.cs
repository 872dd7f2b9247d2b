/*
 * Holds one EMT conduit clamp size read from a JSON catalog entry. Initialize parses the entry,
 * names the size by figure number and raw EMT size text, and converts size, gauge and loads into
 * unit-aware values. The EMT size stands for both connection size and maximum diameter, and the
 * catalogs use the maximum diameter to fit a clamp to a conduit.
 */
using System;
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace DirectShapeModel.Clamps {
    class EMTClampDimensions : PipeClampDimensionsBase {
        public Length EMTSize { get; set; }
        public Gauge Material { get; set; }
        public Weight MaxRecLoadsX { get; set; }
        public Weight MaxRecLoadsY { get; set; }
        public Weight MaxRecLoadsZ { get; set; }
        public Weight WeightEach { get; set; }

        public override Length ConnectionSize => EMTSize;
        public override Length MaxDiameter => EMTSize;
        public override Length MaterialThickness => Material.Thickness;

        EMTClampDimensions() { }

        public override void Initialize(string jsonRepresentation) {
            var asDe = JsonConvert.DeserializeObject<EMTClampDimensionsJson>(jsonRepresentation);
            if (asDe == null)
                throw new InvalidOperationException(
                    "Unable to deserialize catalog entry for EMT Clamp type. " +
                    $"Json representation: {jsonRepresentation}");

            FigureNumber = asDe.FigNo;
            // GetByName and stored TypeSize strings match on this Name, so changing its format
            // breaks lookups of saved clamps.
            Name = string.Format(NameFormat, FigureNumber, asDe.EMTSize);
            EMTSize = new Length(asDe.EMTSize, LengthUnits.FractionalFootInches);
            Material = new Gauge(asDe.Material, GaugeCharts.Material.CarbonSteel);
            MaxRecLoadsX = new Weight(asDe.MaxRecLoadsX, BRADELIA_WeightUnits.PoundsMass);
            MaxRecLoadsY = new Weight(asDe.MaxRecLoadsY, BRADELIA_WeightUnits.PoundsMass);
            MaxRecLoadsZ = new Weight(asDe.MaxRecLoadsZ, BRADELIA_WeightUnits.PoundsMass);
            WeightEach = new Weight(asDe.WeightEach, BRADELIA_WeightUnits.PoundsMass);
        }
    }
}
