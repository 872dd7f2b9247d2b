/*
 * Gives CouplingNut1 a plain cylinder 1 3/8 in across, with its length written as 2 2/4 in,
 * centred on the coupler point. It is exported so CouplerBuilderManager can find it.
 */
using System.ComponentModel.Composition;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Couplers;

namespace DirectShapeControl.Geometry.Couplers
{
    [Export(typeof(CouplerBuilder))]
    class CouplingNut1Builder : CouplerBuilder<CouplingNut1>
    {
        /// <summary>
        /// 1 3/8 in is about 0.1146 ft, so the cylinder radius is about 0.0573 ft.
        /// </summary>
        public override double HexDiameter => new BradeLia.Maths.Units.Length("0' 1 3/8\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

        public override double Length => new BradeLia.Maths.Units.Length("0' 2 2/4\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
    }
}
