/*
 * Holds an insulation name, thickness and overall size as a JSON-serializable value that can be
 * copied with Clone. The display form of the thickness is derived rather than stored: a positive
 * thickness is read in FractionalFootInches and formatted as FractionalInches, a negative one
 * shows the different-values marker, and zero shows an empty string.
 */
using Galrinix.Static;
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace Galrinix
{
    public class InsulationSpecification
    {
        /// <summary>
        /// Derived from Thickness on every read, so JsonIgnore keeps it out of the serialized data.
        /// </summary>
        [JsonIgnore]
        public string Thickness_DisplayValue => Thickness > 0.0 ? new Length(Thickness, LengthUnits.FractionalFootInches).Format(LengthUnits.FractionalInches) : Thickness < 0.0 ? Constants.DIFFERENT_VALUES : string.Empty;

        public string Name { get; set; } = string.Empty;

        public double Thickness { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string OveralSize { get; set; } = string.Empty;

        public InsulationSpecification() { }

        public InsulationSpecification(string name, double thickness, string overalSize)
        {
            Name = name;
            Thickness = thickness;
            OveralSize = overalSize;
        }

        public InsulationSpecification Clone() => new InsulationSpecification(Name, Thickness, OveralSize);
    }
}
