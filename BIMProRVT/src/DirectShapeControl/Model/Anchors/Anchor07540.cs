/*
 * Fixes one concrete anchor's data in a parameterless constructor, which the composition container
 * can call when it gathers exported Anchor types.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using static DirectShapeControl.Static.Constants.Anchors;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Anchors
{
    [Export(typeof(Anchor))]
    internal class Anchor07540 : Anchor
    {
        /// <summary>
        /// Holds a single diameter, so ThrowIfDiameterIsNotValid accepts only that size. The first
        /// string becomes both Number and NameCatalog.
        /// </summary>
        public Anchor07540() : this("07540-PWR", "Bang-It+ 1/4\"",      new List<Length> { new Length("1/4\"", LengthUnits.FractionalFootInches) }, new Length("3/8\"", LengthUnits.FractionalFootInches), ColorCodes.BROWN)
        {
        }

        private Anchor07540(string number, string description, IEnumerable<Length> diameters, Length offset, string colorCode) : base(number, description, diameters, offset, colorCode)
        {
        }
    }
}
