/*
 * Registers the 5/8" generic coupling nut, number Generic58, as a MEF export of
 * GenericCouplingNutCoupler.
 */
using System.ComponentModel.Composition;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Couplers
{
    [Export(typeof(GenericCouplingNutCoupler))]
    public class CouplingNut58 : GenericCouplingNutCoupler
    {
        public CouplingNut58()
            : base("Generic58", @"5/8"" Generic Coupling Nut", new Length("5/8\"", LengthUnits.FractionalFootInches)) { }
    }
}
