/*
 * Base for generic coupling nut sizes; each exported size supplies its number, description and
 * diameter, and they all share one ProductName.
 */
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Couplers
{
    public abstract class GenericCouplingNutCoupler : Coupler
    {
        public override string ProductName
        {
            get { return "Generic Coupling Nut"; }
        }

        protected GenericCouplingNutCoupler(string number, string description, Length diameter)
            : base(number, description, diameter) { }
    }
}
