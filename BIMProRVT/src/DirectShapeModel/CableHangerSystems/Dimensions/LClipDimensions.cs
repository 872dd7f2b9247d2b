/*
 * Turns one L-clip catalog JSON entry into typed lengths. Initialize deserializes the text into
 * LClipDimensionJson and rejects a null result. It then parses each string field as a fractional
 * foot-inch Length. Properties hold no values until Initialize has run.
 */
using System;
using DirectShapeModel.CableHangerSystems.JsonModels;
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace DirectShapeModel.CableHangerSystems.Dimensions
{
    public class LClipDimensions : DirectShapeModel.Catalogs.ICatalogDimension
    {
        public Length Height { get; set; }
        public Length TopExtension { get; set; }
        public Length TopHoleDiameter { get; set; }
        public Length SideHoleDiameter { get; set; }
        public Length MaterialWidth { get; set; }
        public Length MaterialThickness { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Private, so other types cannot create instances with new. All properties stay null until
        /// Initialize fills them.
        /// </summary>
        private LClipDimensions() { }

        public void Initialize(string jsonRepresentation)
        {
            var dims = JsonConvert.DeserializeObject<LClipDimensionJson>(jsonRepresentation);
            // Newtonsoft returns null for the JSON literal null. Throwing here stops a half-built
            // object from reaching callers.
            if (dims == null)
            {
                throw new InvalidOperationException($"Unable to deserialize catalog entry for Threaded Stud. Json representation: {jsonRepresentation}");
            }

            // The name is fixed rather than read from the entry, so every L-clip reports the same
            // name.
            this.Name = "LClip";
            // Each string, such as "3/8\"", is parsed in fractional foot-inch units.
            this.Height = new Length(dims.Height, LengthUnits.FractionalFootInches);
            this.TopExtension = new Length(dims.TopExtension, LengthUnits.FractionalFootInches);
            this.TopHoleDiameter = new Length(dims.TopHoleDiameter, LengthUnits.FractionalFootInches);
            this.SideHoleDiameter = new Length(dims.SideHoleDiameter, LengthUnits.FractionalFootInches);
            this.MaterialWidth = new Length(dims.MaterialWidth, LengthUnits.FractionalFootInches);

            // need to convert this to the Revit internal 64ths
            // Material is NOT rounded, so just set denominator
            this.MaterialThickness = new Length(dims.MaterialThickness, LengthUnits.FractionalFootInches)
            {
                FractionalInchDenominator = 64
            };
        }
    }

}
