/*
 * Loads a threaded stud catalog entry. Initialize deserializes the JSON into
 * ThreadedStudDimensionJson and throws InvalidOperationException if that yields null. It then
 * takes the SKU as the name and parses five size strings as fractional foot-inch lengths. The
 * threaded stud assembly computes its offsets from HeadHeight and StudLength of a stud looked up
 * by name.
 */
using System;
using DirectShapeModel.CableHangerSystems.JsonModels;
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace DirectShapeModel.CableHangerSystems.Dimensions
{
    internal class ThreadedStudDimensions : DirectShapeModel.Catalogs.ICatalogDimension
    {
        // Properties
        public string Name { get; set; }
        public Length StudLength { get; set; }
        public Length StudDiameter { get; set; }
        public Length HoleDiameter { get; set; }
        public Length HeadHexagonWidth { get; set; }
        public Length HeadHeight { get; set; }
        /// <summary>
        /// Private constructor: instances are not built with new from outside, and the lengths stay
        /// null until Initialize runs.
        /// </summary>
        private ThreadedStudDimensions() { }

        public void Initialize(string jsonRepresentation)
        {

            var dims = JsonConvert.DeserializeObject<ThreadedStudDimensionJson>(jsonRepresentation);
            if (dims == null)
            {
                throw new InvalidOperationException($"Unable to deserialize catalog entry for Threaded Stud. Json representation: {jsonRepresentation}");
            }

            // The name comes from the entry's SKU, unlike L-clips, whose name is fixed in code.
            this.Name = dims.SKU;

            // Every size string is parsed as fractional foot-inches. For example, "1/2\"" becomes
            // a half-inch length.
            this.StudLength = new Length(dims.StudLength, LengthUnits.FractionalFootInches);
            this.StudDiameter = new Length(dims.StudDiameter, LengthUnits.FractionalFootInches);
            this.HoleDiameter = new Length(dims.HoleDiameter, LengthUnits.FractionalFootInches);
            this.HeadHexagonWidth = new Length(dims.HeadHexagonWidth, LengthUnits.FractionalFootInches);
            this.HeadHeight = new Length(dims.HeadHeight, LengthUnits.FractionalFootInches);
        
}
            
    }
}
