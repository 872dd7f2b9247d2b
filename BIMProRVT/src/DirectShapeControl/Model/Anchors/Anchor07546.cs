/*
 * Defines an exported anchor. Composition creates it through the public constructor, which passes
 * fixed catalog values to the private one.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using static DirectShapeControl.Static.Constants.Anchors;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Anchors
{
    [Export(typeof(Anchor))]
    internal class Anchor07546 : Anchor
    {
        /// <summary>
        /// The single-item diameter list means GetAnchorsByDiameter matches this anchor only for
        /// that exact Length.
        /// </summary>
        public Anchor07546() : this("07546-PWR", "Bang-It+ 5/8\"",      new List<Length> { new Length("5/8\"", LengthUnits.FractionalFootInches) }, new Length("15/16\"", LengthUnits.FractionalFootInches), ColorCodes.RED)
        {
        }

        private Anchor07546(string number, string description, IEnumerable<Length> diameters, Length offset, string colorCode) : base(number, description, diameters, offset, colorCode)
        {
        }
    }
}
