/*
 * Supplies one concrete anchor whose number, description, single diameter, offset and color are
 * all set by the public parameterless constructor for composition.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using static DirectShapeControl.Static.Constants.Anchors;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Anchors
{
    [Export(typeof(Anchor))]
    internal class Anchor07542 : Anchor
    {
        /// <summary>
        /// With only one diameter in the list, diameter lookups in AnchorManager return this anchor
        /// for that size alone.
        /// </summary>
        public Anchor07542() : this("07542-PWR", "Bang-It+ 3/8\"",      new List<Length> { new Length("3/8\"", LengthUnits.FractionalFootInches) }, new Length("5/8\"", LengthUnits.FractionalFootInches), ColorCodes.GREEN)
        {
        }

        private Anchor07542(string number, string description, IEnumerable<Length> diameters, Length offset, string colorCode) : base(number, description, diameters, offset, colorCode)
        {
        }
    }
}
