/*
 * Gives CouplingNut34 a plain cylinder 1 in across and 2 in long, centred on the coupler point. It
 * is exported so CouplerBuilderManager can find it.
 */
using System.ComponentModel.Composition;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Couplers;

namespace DirectShapeControl.Geometry.Couplers
{
    [Export(typeof(CouplerBuilder))]
    class CouplingNut34Builder : CouplerBuilder<CouplingNut34>
    {
        public override double HexDiameter => new BradeLia.Maths.Units.Length("0' 1\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

        /// <summary>
        /// 2 in is about 0.1667 ft, so the cylinder reaches about 0.0833 ft above and below center.
        /// </summary>
        public override double Length => new BradeLia.Maths.Units.Length("0' 2\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
    }
}
