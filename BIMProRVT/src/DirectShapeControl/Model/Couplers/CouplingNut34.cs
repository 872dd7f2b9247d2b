/*
 * Registers the 3/4" generic coupling nut, number Generic34, as a MEF export of
 * GenericCouplingNutCoupler.
 */
using System.ComponentModel.Composition;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Couplers
{
    [Export(typeof(GenericCouplingNutCoupler))]
    public class CouplingNut34 : GenericCouplingNutCoupler
    {
        public CouplingNut34()
            : base("Generic34", @"3/4"" Generic Coupling Nut", new Length("3/4\"", LengthUnits.FractionalFootInches)) { }
    }
}
