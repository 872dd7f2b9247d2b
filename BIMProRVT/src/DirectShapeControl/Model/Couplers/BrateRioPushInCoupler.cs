/*
 * Base for push-in coupler sizes; each exported size supplies its number, description and
 * diameter, and they all share one ProductName.
 */
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Couplers
{
    public abstract class BrateRioPushInCoupler : Coupler
    {
        public override string ProductName
        {
            get { return "BrateRio - Push-In Coupler"; }
        }

        protected BrateRioPushInCoupler(string number, string description, Length diameter)
            : base(number, description, diameter) { }
    }
}
