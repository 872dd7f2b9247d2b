using System.ComponentModel.Composition;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Couplers
{
    /// <summary>
    /// Exported under BrateRioPushInCoupler, so MEF imports of that type collect the push-in sizes.
    /// </summary>
    [Export(typeof(BrateRioPushInCoupler))]
    public class BrateRioPFM3613012 : BrateRioPushInCoupler
    {
        /// <summary>
        /// Diameter 1/2". The description carries the thread as size-TPI.
        /// </summary>
        public BrateRioPFM3613012()
            : base("PFM3613012", @"1/2""-13 Coupler Push-In",new Length("1/2\"", LengthUnits.FractionalFootInches)) { }
    }
}
