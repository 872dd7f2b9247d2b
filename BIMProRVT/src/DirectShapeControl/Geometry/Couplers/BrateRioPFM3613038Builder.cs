/*
 * Supplies fixed sizes for the BrateRioPFM3613038 reducing coupler: a 3/4 in body with a 1/2 in
 * wide, 1/4 in tall nut on top, 1 1/8 in long overall. It is exported as a CouplerBuilder so
 * CouplerBuilderManager can find it.
 */
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Couplers;

namespace DirectShapeControl.Geometry.Couplers
{
    [Export(typeof(CouplerBuilder))]
    class BrateRioPFM3613038Builder : ReduceCouplerBuilder<BrateRioPFM3613038>
    {
        public override double HexDiameter => new BradeLia.Maths.Units.Length("3/4\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

        /// <summary>
        /// 1 1/8 in is 0.09375 ft. Minus the 1/4 in NutHeight, this leaves a 7/8 in body cylinder
        /// below the nut.
        /// </summary>
        public override double Length => new BradeLia.Maths.Units.Length("0' 1 1/8\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

        public override double NutHeight => new BradeLia.Maths.Units.Length("1/4\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

        public override double NutWidth => new BradeLia.Maths.Units.Length("1/2\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
    }
}
