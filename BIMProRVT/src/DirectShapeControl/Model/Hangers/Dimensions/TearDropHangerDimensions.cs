/*
 * Builds the dimensions of a tear drop hanger on a single rod from one JSON catalog entry. The
 * parameterless constructor zeroes every base value, and Initialize then fills them from the JSON.
 * It reads the pipe and rod sizes as fractional foot-inches and the side part and full size as
 * decimal inches. The rod take-out is then derived from the strap length. The result is the
 * straight leg left after the pipe wrap and the side parts are taken off.
 */
using System;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Hangers.Dimensions.HangerDimensions.JsonModels;
using DirectShapeControl.Model.Hangers.Dimensions.Base;
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace DirectShapeControl.Model.Hangers.Dimensions
{
    public class TearDropHangerDimensions : MonoRodHangerDimensions, ICatalogDimension
    {
        public string Name { get; set; }
        public Length SidePart { get; private set; }
        public Length FullSize { get; private set; }
        public Length TopPartSize { get; private set; }

        public TearDropHangerDimensions() : base(Length.Zero, Length.Zero, Length.Zero, 
                                                 Length.Zero, Length.Zero, Length.Zero, Length.Zero, Length.Zero) { }

        public void Initialize(string jsonRepresentation)
        {
            var deserialized = JsonConvert.DeserializeObject<TearDropHangerDimensionsJson>(jsonRepresentation);
            if (deserialized == null)
                throw new InvalidOperationException(
                    "Unable to deserialize catalog entry for Threaded Stud. Json representation: " +
                    jsonRepresentation);
            Name = "Tear Drop";
            MepSize = new Length(deserialized.MepSize, LengthUnits.FractionalFootInches);
            RodSize = new Length(deserialized.RodSize, LengthUnits.FractionalFootInches);
            MaterialThickness = new Length("0' 0 1/16\"");
            MaterialWidth = new Length("0' 3\"");
            TopPartSize = new Length("0' 2\"");
            SidePart = new Length(deserialized.SidePart, LengthUnits.DecimalInches);
            FullSize = new Length(deserialized.FullSize, LengthUnits.DecimalInches);
            // The literal 2" matches TopPartSize.
            RodTakeOut = ComputeTopRodTakeOut(MepSize, new Length("0' 2\""), FullSize, SidePart);
        }

        /// <summary>
        /// All inputs are converted to decimal feet before the formula. Since the formula only
        /// combines lengths, the result is unit-consistent.
        /// </summary>
        private static Length ComputeTopRodTakeOut(Length mepSize, Length topPart, Length fullPart, Length sidePart)
        {
            var r = mepSize[LengthUnits.DecimalFeet]/2;
            var l = sidePart[LengthUnits.DecimalFeet];
            var w = topPart[LengthUnits.DecimalFeet];
            // Hypotenuse (full − πr − 2l)/2 + (l − w), other leg r − w/2. With r = 1", l = 1", w =
            // 2", full = 12": (12 − 3.1416 − 2)/2 − 1 = 2.4292, the leg is 0, so the take-out is
            // 2.4292". If the hypotenuse is shorter than the other leg, Math.Sqrt gets a negative
            // and returns NaN.
            return new Length(Math.Sqrt(Math.Pow(((fullPart[LengthUnits.DecimalFeet] - Math.PI * r - 2 * l) / 2 ) + (l - w), 2) - Math.Pow(r - (w / 2), 2)),
                              LengthUnits.FractionalFootInches);
        }
    }
}
