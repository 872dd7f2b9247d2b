/*
 * Exported flat washer of the Round washer type, so HangerWasherManager can return it for Round
 * lookups. It lists the same ten diameters as the hex nut, 1/8" to 1 1/2", with the literal color
 * "GREEN".
 */
using System.ComponentModel.Composition;
using System.Collections.Generic;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Hardware.HangerWashers
{
    [Export(typeof(HangerWasher))]
    class FlatWasher : HangerWasher
    {
        public FlatWasher() : this("Flat Washer", "Default FlatWasher", WasherTypes.Round, new List<Length>() { new Length("1/8\"", LengthUnits.FractionalFootInches), new Length("1/4\"", LengthUnits.FractionalFootInches), new Length("3/8\"", LengthUnits.FractionalFootInches), new Length("1/2\"", LengthUnits.FractionalFootInches), new Length("5/8\"", LengthUnits.FractionalFootInches), new Length("3/4\"", LengthUnits.FractionalFootInches), new Length("7/8\"", LengthUnits.FractionalFootInches), new Length("1\"", LengthUnits.FractionalFootInches), new Length("1 1/4\"", LengthUnits.FractionalFootInches), new Length("1 1/2\"", LengthUnits.FractionalFootInches) }, "GREEN")
        {
        }

        /// <summary>
        /// Passes the washer type through, so this constructor can also build a flat washer tagged
        /// with a type other than Round.
        /// </summary>
        public FlatWasher(string name, string description, WasherTypes type, IEnumerable<Length> diameters, string colorCode) : base(name, description, type, diameters, colorCode)
        {
        }
    }
}
