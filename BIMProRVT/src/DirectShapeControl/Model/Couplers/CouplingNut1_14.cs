/*
 * Registers the 1 1/4" generic coupling nut as a MEF export of GenericCouplingNutCoupler; its
 * diameter is written as 0' 1 1/4".
 */
using System.ComponentModel.Composition;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Couplers
{
    [Export(typeof(GenericCouplingNutCoupler))]
    public class CouplingNut1_14 : GenericCouplingNutCoupler
    {
        public CouplingNut1_14()
            : base("Generic1 1/4\"", @"1 1/4"" Generic Coupling Nut", new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches)) { }
    }
}
