/*
 * Supplies fixed sizes for the BrateRioPFM3613012 reducing coupler, which ReduceCouplerBuilder
 * draws as a 7/8 in body with a 5/8 in wide, 1/4 in tall nut on top. The whole piece is 1 1/4 in
 * long, and it is exported as a CouplerBuilder for CouplerBuilderManager.
 */
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Couplers;

namespace DirectShapeControl.Geometry.Couplers
{
    [Export(typeof(CouplerBuilder))]
    class BrateRioPFM3613012Builder : ReduceCouplerBuilder<BrateRioPFM3613012>
    {
        /// <summary>
        /// Each property parses its fractional-inch string again on every read; 7/8 in is about
        /// 0.0729 ft.
        /// </summary>
        public override double HexDiameter => new BradeLia.Maths.Units.Length("7/8\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

        /// <summary>
        /// With Length 1 1/4 in and NutHeight 1/4 in, the body cylinder is 1 in tall and the nut
        /// cylinder fills the last 1/4 in.
        /// </summary>
        public override double Length => new BradeLia.Maths.Units.Length("0' 1 1/4\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

        public override double NutHeight => new BradeLia.Maths.Units.Length("1/4\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

        public override double NutWidth => new BradeLia.Maths.Units.Length("5/8\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
    }
}
