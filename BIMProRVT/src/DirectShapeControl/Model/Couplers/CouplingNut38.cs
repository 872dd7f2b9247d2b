/*
 * Registers the 3/8" generic coupling nut, number Generic38, as a MEF export of
 * GenericCouplingNutCoupler.
 */
using System.ComponentModel.Composition;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Couplers
{
    [Export(typeof(GenericCouplingNutCoupler))]
    public class CouplingNut38 : GenericCouplingNutCoupler
    {
        public CouplingNut38()
            : base("Generic38", @"3/8"" Generic Coupling Nut", new Length("3/8\"", LengthUnits.FractionalFootInches)) { }
    }
}
