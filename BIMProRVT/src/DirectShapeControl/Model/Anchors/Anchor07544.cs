/*
 * Defines another exported anchor type. Its values are hard-coded and reach the base class through
 * the private constructor.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using static DirectShapeControl.Static.Constants.Anchors;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Anchors
{
    [Export(typeof(Anchor))]
    internal class Anchor07544 : Anchor
    {
        /// <summary>
        /// The offset here is larger than the diameter, and the color comes from the shared
        /// constants.
        /// </summary>
        public Anchor07544() : this("07544-PWR", "Bang-It+ 1/2\"", new List<Length> { new Length("1/2\"", LengthUnits.FractionalFootInches) }, new Length("11/16\"", LengthUnits.FractionalFootInches), ColorCodes.YELLOW)
        {
        }

        private Anchor07544(string number, string description, IEnumerable<Length> diameters, Length offset, string colorCode) : base(number, description, diameters, offset, colorCode)
        {
        }
    }
}
