/*
 * Exported square washer of the Square washer type, so HangerWasherManager can find it by that
 * type. It offers twelve diameters from 3/64" to 1 1/2", two smaller sizes than the flat washer,
 * with the literal color "GREEN".
 */
using System.ComponentModel.Composition;
using System.Collections.Generic;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Hardware.HangerWashers
{
    [Export(typeof(HangerWasher))]
    class SquareWasher : HangerWasher
    {
        public SquareWasher() : this("Square Washer", "Default Square Washer", WasherTypes.Square, new List<Length>() { new Length("3/64\"", LengthUnits.FractionalFootInches), new Length("5/64\"", LengthUnits.FractionalFootInches), new Length("1/8\"", LengthUnits.FractionalFootInches), new Length("1/4\"", LengthUnits.FractionalFootInches), new Length("3/8\"", LengthUnits.FractionalFootInches), new Length("1/2\"", LengthUnits.FractionalFootInches), new Length("5/8\"", LengthUnits.FractionalFootInches), new Length("3/4\"", LengthUnits.FractionalFootInches), new Length("7/8\"", LengthUnits.FractionalFootInches), new Length("1\"", LengthUnits.FractionalFootInches), new Length("1 1/4\"", LengthUnits.FractionalFootInches), new Length("1 1/2\"", LengthUnits.FractionalFootInches) }, "GREEN")
        {
        }

        /// <summary>
        /// Lets a caller pick the name, type, sizes and color. The defaults above are what the
        /// container gets, because it builds the part through the parameterless constructor.
        /// </summary>
        public SquareWasher(string name, string description, WasherTypes type, IEnumerable<Length> diameters, string colorCode) : base(name, description, type, diameters, colorCode)
        {
        }
    }
}
