/*
 * Registers the 1/4" generic coupling nut, number Generic14, as a MEF export of
 * GenericCouplingNutCoupler.
 */
using System.ComponentModel.Composition;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Couplers
{
    [Export(typeof(GenericCouplingNutCoupler))]
    public class CouplingNut14 : GenericCouplingNutCoupler
    {
        public CouplingNut14()
            : base("Generic14", @"1/4"" Generic Coupling Nut", new Length("1/4\"", LengthUnits.FractionalFootInches)) { }
    }
}
