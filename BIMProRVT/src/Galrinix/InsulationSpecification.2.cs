/*
 * Holds an insulation name, thickness and overall size for one element or a merged group of
 * elements, plus a display string for the thickness. A negative thickness shows the
 * DIFFERENT_VALUES text.
 */
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace Galrinix
{
    public class InsulationSpecification
    {
        public string Name { get; set; } = string.Empty;

        public double Thickness { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string OveralSize { get; set; } = string.Empty;

        [JsonIgnore]
        public string Thickness_DisplayValue
        {
            get
            {
                // A positive thickness is read as feet and formatted as fractional inches, and
                // zero gives an empty string.
                return Thickness > 0 ? new Length(Thickness, LengthUnits.FractionalFootInches).Format(LengthUnits.FractionalInches) :
                       Thickness < 0 ? Static.Constants.DIFFERENT_VALUES :
                       string.Empty;
            }
        }

        public InsulationSpecification() { }

        public InsulationSpecification(string name, double thickness, string overalSize)
        {
            Name = name;
            Thickness = thickness;
            OveralSize = overalSize;
        }

        public InsulationSpecification Clone()
        {
            return new InsulationSpecification(Name, Thickness, OveralSize);
        }
    }
}
