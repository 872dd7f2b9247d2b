/*
 * Gives CouplingNut1_14 a plain cylinder 1 3/4 in across and 3 1/2 in long, centred on the coupler
 * point. It is exported so CouplerBuilderManager can find it.
 */
using System.ComponentModel.Composition;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Couplers;


namespace DirectShapeControl.Geometry.Couplers
{
    [Export(typeof(CouplerBuilder))]
    class CouplingNut1_14Builder : CouplerBuilder<CouplingNut1_14>
    {
        public override double HexDiameter => new BradeLia.Maths.Units.Length("0' 1 3/4\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

        /// <summary>
        /// 3 1/2 in is about 0.2917 ft, so the cylinder reaches about 0.1458 ft above and below
        /// center.
        /// </summary>
        public override double Length => new BradeLia.Maths.Units.Length("0' 3 1/2\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
    }
}
