/*
 * Supplies the default through-bolt hanger top as an MEF export of HangerTopBolt. It passes a
 * fixed name, description, five fractional-inch sizes and the GREEN color code to the
 * HangerTopBolt base.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using static DirectShapeControl.Static.Constants.Anchors;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.HangetTopBolts
{
    /// <summary>
    /// MEF builds this part through the parameterless constructor, because no constructor is marked
    /// ImportingConstructor.
    /// </summary>
    [Export(typeof(HangerTopBolt))]
    class DefaultHangerTopBolt : HangerTopBolt
    {
        /// <summary>
        /// Five through-bolt sizes from 1/4" to 3/4". The list is not in ascending order, and
        /// lookups match by equality.
        /// </summary>
        public DefaultHangerTopBolt() : this("Bolt connection", "Through Bolt", new List<Length>() { new Length("5/8\"", LengthUnits.FractionalFootInches), new Length("3/8\"", LengthUnits.FractionalFootInches), new Length("1/4\"", LengthUnits.FractionalFootInches), new Length("1/2\"", LengthUnits.FractionalFootInches), new Length("3/4\"", LengthUnits.FractionalFootInches) }, ColorCodes.GREEN)
        {
        }

        /// <summary>
        /// Forwards every argument unchanged to HangerTopBolt, and the parameterless constructor
        /// routes its defaults through here.
        /// </summary>
        public DefaultHangerTopBolt(string name, string description, IEnumerable<Length> diameters, string colorCode) : base(name, description, diameters, colorCode)
        {
        }
    }
}
