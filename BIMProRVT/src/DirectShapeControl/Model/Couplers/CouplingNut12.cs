/*
 * Registers the 1/2" generic coupling nut, number Generic12, as a MEF export of
 * GenericCouplingNutCoupler.
 */
using System.ComponentModel.Composition;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Couplers
{
    [Export(typeof(GenericCouplingNutCoupler))]
    public class CouplingNut12 : GenericCouplingNutCoupler
    {
        public CouplingNut12()
            : base("Generic12", @"1/2"" Generic Coupling Nut", new Length("1/2\"", LengthUnits.FractionalFootInches)) { }
    }
}
