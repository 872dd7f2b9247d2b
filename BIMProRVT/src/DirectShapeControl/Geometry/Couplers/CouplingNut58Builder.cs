/*
 * Gives CouplingNut58 a plain cylinder 7/8 in across and 1 3/4 in long, centred on the coupler
 * point. It is exported so CouplerBuilderManager can find it.
 */
using System.ComponentModel.Composition;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Couplers;

namespace DirectShapeControl.Geometry.Couplers
{
    [Export(typeof(CouplerBuilder))]
    class CouplingNut58Builder : CouplerBuilder<CouplingNut58>
    {
        public override double HexDiameter => new BradeLia.Maths.Units.Length("7/8\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

        /// <summary>
        /// 1 3/4 in is about 0.1458 ft, so the cylinder reaches about 0.0729 ft above and below
        /// center.
        /// </summary>
        public override double Length => new BradeLia.Maths.Units.Length("0' 1 3/4\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
    }
}
