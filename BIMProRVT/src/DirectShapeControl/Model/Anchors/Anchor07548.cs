/*
 * Defines an exported anchor with fixed values. Unlike the smaller sizes, its offset is given as
 * zero inches.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using static DirectShapeControl.Static.Constants.Anchors;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Anchors
{
    [Export(typeof(Anchor))]
    internal class Anchor07548 : Anchor
    {
        /// <summary>
        /// The offset string is zero. The diameter list still holds one entry, so validation
        /// accepts only that size.
        /// </summary>
        public Anchor07548() : this("07548-PWR", "Bang-It+ 3/4\"",      new List<Length> { new Length("3/4\"", LengthUnits.FractionalFootInches) }, new Length("0\"", LengthUnits.FractionalFootInches), ColorCodes.PURPLE)
        {
        }

        private Anchor07548(string number, string description, IEnumerable<Length> diameters, Length offset, string colorCode) : base(number, description, diameters, offset, colorCode)
        {
        }
    }
}
