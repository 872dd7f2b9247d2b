/*
 * Holds one cushioned clamp size read from a JSON catalog entry and derives the cushion geometry
 * from its measured dimensions. Initialize parses the entry, flags metric type sizes from the raw
 * nominal text, and converts the rest into unit-aware lengths and loads. The derived properties
 * build on each other: first the width inside the walls, then the cushion thickness, then the
 * standoff height. All three come from D, C and ODSize, which are all parsed in inches.
 */
using System;
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace DirectShapeModel.Clamps {
    class CushionedClampDimensions : PipeClampDimensionsBase {
        const string MetricPipeIdentifier = "Metric Pipe";
        public Length ODSize { get; set; }
        public Length NomTubeSize { get; set; }
        public Length NomPipeSize { get; set; }
        public Length B { get; set; }
        public Length C { get; set; }
        public Length D { get; set; }
        public Weight MaxRecLoadsX { get; set; }
        public Weight MaxRecLoadsY { get; set; }
        public Weight MaxRecLoadsZ { get; set; }
        public Weight WeightEach { get; set; }

        public override Length ConnectionSize => ODSize;
        public override Length MaxDiameter => ODSize;
        public override Length MaterialThickness => C;
        /// <summary>
        /// D minus a wall thickness C on each side; for D 3 and C 0.25 this gives 2.5.
        /// </summary>
        public Length WidthWithCushion => D - C * 2;

        /// <summary>
        /// Half the gap between the inner width and the outer diameter. With width 2.5 and OD 2
        /// this is 0.25, and StandoffHeight below is then 0.125.
        /// </summary>
        public Length CushionThickness => (WidthWithCushion - ODSize)/2;
        public Length StandoffHeight => CushionThickness/2;
        public bool IsMetricPipeTypeSize { get; private set; }

        CushionedClampDimensions() { }

        public override void Initialize(string jsonRepresentation) {
            var asDe = JsonConvert.DeserializeObject<CushionedClampDimensionsJson>(jsonRepresentation);
            if (asDe == null)
                throw new InvalidOperationException(
                    "Unable to deserialize catalog entry for Cushioned pipe clamp type. " +
                    $"Json representation: {jsonRepresentation}");

            FigureNumber = asDe.FigNo;
            Name = string.Format(NameFormat, FigureNumber, asDe.ODSize);
            ODSize = new Length(asDe.ODSize, LengthUnits.FractionalInches);

            // Either raw nominal field equal to the marker, ignoring case, sets the flag. The test
            // runs on the strings because the parsed Length values can't carry the marker.
            IsMetricPipeTypeSize =
                string.Equals(asDe.NomTubeSize, MetricPipeIdentifier, StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(asDe.NomPipeSize, MetricPipeIdentifier, StringComparison.InvariantCultureIgnoreCase);
            NomTubeSize = new Length(asDe.NomTubeSize, LengthUnits.FractionalFootInches);
            NomPipeSize = new Length(asDe.NomPipeSize, LengthUnits.FractionalFootInches);
            B = new Length(asDe.B, LengthUnits.FractionalInches);
            C = new Length(asDe.C, LengthUnits.FractionalInches);
            D = new Length(asDe.D, LengthUnits.FractionalInches);
            MaxRecLoadsX = new Weight(asDe.MaxRecLoadsX, BRADELIA_WeightUnits.PoundsMass);
            MaxRecLoadsY = new Weight(asDe.MaxRecLoadsY, BRADELIA_WeightUnits.PoundsMass);
            MaxRecLoadsZ = new Weight(asDe.MaxRecLoadsZ, BRADELIA_WeightUnits.PoundsMass);
            WeightEach = new Weight(asDe.WeightEach, BRADELIA_WeightUnits.PoundsMass);
        }
    }
}
