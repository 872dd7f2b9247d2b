/*
 * Wraps all exported GenericCouplingNutCoupler parts as one coupler product. The static
 * constructor loads them once, sorted by Number, and the instance passes their diameters, in
 * ascending order, to the base constructor.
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
    public class GenericCouplingNutProduct : CouplerProduct
    {
        public const string NAME = "Generic Coupling Nut";

        private static IEnumerable<GenericCouplingNutCoupler> _couplers;

        /// <summary>
        /// Returns a new list on each read, so adding or removing items in it leaves the shared
        /// static list untouched.
        /// </summary>
        public override IEnumerable<Coupler> Couplers => _couplers.ToList();

        static GenericCouplingNutProduct()
        {
            _couplers = Composition.Composition.CompositionContainer.GetExportedValues<GenericCouplingNutCoupler>().OrderBy(a => a.Number).ToList();
        }

        public GenericCouplingNutProduct() : base(NAME, _couplers.Select(c => c.Diameter).OrderBy(c => c).ToList())
        {
        }

        public override Coupler GetCouplerByDiameter(Length diameter)
        {
            return _couplers.FirstOrDefault(c => c.Diameter == diameter);
        }
    }
}
