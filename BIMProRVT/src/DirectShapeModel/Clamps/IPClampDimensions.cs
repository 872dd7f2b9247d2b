/*
 * Holds one I.P. pipe clamp size read from a JSON catalog entry, with both a nominal pipe size and
 * an outside diameter. Initialize parses the entry and converts sizes, gauge and loads into
 * unit-aware values. The nominal size is the connection size, and the larger of the two sizes is
 * the maximum diameter that catalog fitting compares against.
 */
using System;
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace DirectShapeModel.Clamps {
    class IPClampDimensions : PipeClampDimensionsBase {
        public Length PipeSize { get; set; }
        public Length ODSize { get; set; }
        public Gauge Material { get; set; }
        public Weight MaxRecLoadsX { get; set; }
        public Weight MaxRecLoadsY { get; set; }
        public Weight MaxRecLoadsZ { get; set; }
        public Weight WeightEach { get; set; }

        public override Length ConnectionSize => PipeSize;

        /// <summary>
        /// Compares raw Values, which share units because both are parsed the same way. For
        /// example, PipeSize 1 and ODSize 1.3 give ODSize, and a tie gives PipeSize.
        /// </summary>
        public override Length MaxDiameter => (ODSize.Value > PipeSize.Value) ? ODSize : PipeSize;

        public override Length MaterialThickness => Material.Thickness;

        IPClampDimensions() { }
        
        public override void Initialize(string jsonRepresentation) {
            var asDe = JsonConvert.DeserializeObject<IPClampDimensionsJson>(jsonRepresentation);
            if (asDe == null)
                throw new InvalidOperationException(
                    "Unable to deserialize catalog entry for I.P. Pipe Clamp type. " +
                    $"Json representation: {jsonRepresentation}");

            FigureNumber = asDe.FigNo;
            Name = string.Format(NameFormat, FigureNumber, asDe.PipeSize);
            PipeSize = new Length(asDe.PipeSize, LengthUnits.FractionalFootInches);
            ODSize = new Length(asDe.ODSize, LengthUnits.FractionalFootInches);
            Material = new Gauge(asDe.Material, GaugeCharts.Material.CarbonSteel);
            MaxRecLoadsX = new Weight(asDe.MaxRecLoadsX, BRADELIA_WeightUnits.PoundsMass);
            MaxRecLoadsY = new Weight(asDe.MaxRecLoadsY, BRADELIA_WeightUnits.PoundsMass);
            MaxRecLoadsZ = new Weight(asDe.MaxRecLoadsZ, BRADELIA_WeightUnits.PoundsMass);
            WeightEach = new Weight(asDe.WeightEach, BRADELIA_WeightUnits.PoundsMass);
        }
    }
}
