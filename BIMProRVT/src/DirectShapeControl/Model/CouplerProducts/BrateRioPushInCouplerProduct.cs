/*
 * Exposes every exported BrateRioPushInCoupler as one coupler product. The static constructor
 * loads them once from the shared container, sorted by Number, and each instance passes their
 * diameters, in ascending order, to the base class.
 */
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Couplers;
using BradeLia.Maths.Units;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeControl.Model.CouplerProducts
{
    [Export(typeof(CouplerProduct))]
    public class BrateRioPushInCouplerProduct : CouplerProduct
    {
        public const string NAME = "BrateRio - Push-In Coupler";

        private static IEnumerable<BrateRioPushInCoupler> _couplers;

        public override IEnumerable<Coupler> Couplers => _couplers.ToList();

        static BrateRioPushInCouplerProduct()
        {
            _couplers = Composition.Composition.CompositionContainer.GetExportedValues<BrateRioPushInCoupler>().OrderBy(a => a.Number).ToList();
        }

        public BrateRioPushInCouplerProduct() : base(NAME, _couplers.Select(c => c.Diameter).OrderBy(c => c).ToList())
        {
        }

        public override Coupler GetCouplerByDiameter(Length diameter)
        {
            // Returns null when no diameter matches. If two couplers share a diameter, the one
            // with the lower Number is returned, because the list is sorted by Number.
            return _couplers.FirstOrDefault(c => c.Diameter == diameter);
        }
    }
}
