/*
 * Registers the 1" generic coupling nut, number Generic1, as a MEF export of
 * GenericCouplingNutCoupler.
 */
using System.ComponentModel.Composition;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Couplers
{
    [Export(typeof(GenericCouplingNutCoupler))]
    public class CouplingNut1 : GenericCouplingNutCoupler
    {
        public CouplingNut1()
            : base("Generic1", @"0' 1"" Generic Coupling Nut", new Length("0' 1\"", LengthUnits.FractionalFootInches)) { }
    }
}
