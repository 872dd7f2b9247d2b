/*
 * Exported hex nut that HangerNutManager picks up as a HangerNut. It offers ten diameters from
 * 1/8" to 1 1/2" in ascending order, with the color code given as the literal "GREEN".
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Hardware.HangerNuts
{
    [Export(typeof(HangerNut))]
    class HexNut : HangerNut
    {
        public HexNut() : this("Hex Nut", "Default Hex Nut", new List<Length>() { new Length("1/8\"", LengthUnits.FractionalFootInches), new Length("1/4\"", LengthUnits.FractionalFootInches), new Length("3/8\"", LengthUnits.FractionalFootInches), new Length("1/2\"", LengthUnits.FractionalFootInches), new Length("5/8\"", LengthUnits.FractionalFootInches), new Length("3/4\"", LengthUnits.FractionalFootInches), new Length("7/8\"", LengthUnits.FractionalFootInches), new Length("1\"", LengthUnits.FractionalFootInches), new Length("1 1/4\"", LengthUnits.FractionalFootInches), new Length("1 1/2\"", LengthUnits.FractionalFootInches) }, "GREEN")
        {
        }

        /// <summary>
        /// Lets a caller build a hex nut with its own name, sizes and color instead of the
        /// defaults.
        /// </summary>
        public HexNut(string name, string description, IEnumerable<Length> diameters, string colorCode) : base(name, description, diameters, colorCode)
        {
        }
    }
}
