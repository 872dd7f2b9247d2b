/*
 * Turns a JSON catalog entry into a wire's name and diameter; both properties stay unset until
 * Initialize runs, which fails rather than leaving them empty when deserialization yields nothing.
 */
using System;
using DirectShapeModel.Catalogs;
using BradeLia.Maths.Units;
using Newtonsoft.Json;
using DirectShapeModel.CableHangerSystems.JsonModels;

namespace DirectShapeModel.CableHangerSystems.Dimensions
{
    internal class WireDimensions : ICatalogDimension
    {
        public string Name { get; set; }
        
        public Length Diameter { get; set; }

        public void Initialize(string jsonRepresentation)
        {
            var json = JsonConvert.DeserializeObject<WireDimensionJson>(jsonRepresentation);
            // A JSON text of "null" deserializes to null, so the raw input is put in the error
            // message.
            if (json == null)
            {
                throw new InvalidOperationException($"Unable to deserialize catalog entry for wire type. Json representation: {jsonRepresentation}");
            }

            this.Name = json.Name;
            // The diameter is read in fractional foot-inch units, with 64 as the fraction
            // denominator.
            this.Diameter = new Length(json.Diameter, LengthUnits.FractionalFootInches) { FractionalInchDenominator = 64 };
        }
    }
}
