using System.ComponentModel.Composition;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Couplers
{
    /// <summary>
    /// Exported under BrateRioPushInCoupler, so MEF imports of that type collect the push-in sizes.
    /// </summary>
    [Export(typeof(BrateRioPushInCoupler))]
    public class BrateRioPFM3613038 : BrateRioPushInCoupler
    {
        /// <summary>
        /// Diameter 3/8". The description carries the thread as size-TPI.
        /// </summary>
        public BrateRioPFM3613038()
            : base("PFM3613038", @"3/8""-16 Coupler Push-In", new Length("3/8\"", LengthUnits.FractionalFootInches)) { }
    }
}
