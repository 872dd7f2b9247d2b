/*
 * Gives CouplingNut38 a plain cylinder 1/2 in across and 1 1/8 in long, centred on the coupler
 * point. It is exported so CouplerBuilderManager can find it.
 */
using System.ComponentModel.Composition;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Couplers;

namespace DirectShapeControl.Geometry.Couplers
{
    [Export(typeof(CouplerBuilder))]
    class CouplingNut38Builder : CouplerBuilder<CouplingNut38>
    {
        public override double HexDiameter => new BradeLia.Maths.Units.Length("1/2\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

        /// <summary>
        /// 1 1/8 in is 0.09375 ft, so the cylinder reaches about 0.0469 ft above and below center.
        /// </summary>
        public override double Length => new BradeLia.Maths.Units.Length("0' 1 1/8\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
    }
}
