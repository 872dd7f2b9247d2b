/*
 * Registers the 7/8" generic coupling nut, number Generic78, as a MEF export of
 * GenericCouplingNutCoupler.
 */
using System.ComponentModel.Composition;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Couplers
{
    [Export(typeof(GenericCouplingNutCoupler))]
    public class CouplingNut78 : GenericCouplingNutCoupler
    {
        public CouplingNut78()
            : base("Generic78", @"7/8"" Generic Coupling Nut", new Length("7/8\"", LengthUnits.FractionalFootInches)) { }
    }
}
