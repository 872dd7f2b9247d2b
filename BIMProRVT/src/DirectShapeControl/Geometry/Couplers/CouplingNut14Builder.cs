/*
 * Gives CouplingNut14 a plain cylinder 3/8 in across and 7/8 in long, centred on the coupler
 * point. It is exported so CouplerBuilderManager can find it.
 */
using System.ComponentModel.Composition;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Couplers;

namespace DirectShapeControl.Geometry.Couplers
{
    [Export(typeof(CouplerBuilder))]
    class CouplingNut14Builder : CouplerBuilder<CouplingNut14>
    {
        public override double HexDiameter => new BradeLia.Maths.Units.Length("3/8\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

        /// <summary>
        /// 7/8 in is about 0.0729 ft, so the cylinder reaches about 0.0365 ft above and below
        /// center.
        /// </summary>
        public override double Length => new BradeLia.Maths.Units.Length("7/8\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
    }
}
