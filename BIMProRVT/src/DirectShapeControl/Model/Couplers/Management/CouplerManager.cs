/*
 * Uses the same cached-singleton pattern for coupler products. The first GetInstance call gathers
 * every exported CouplerProduct, orders them by Name and stores them statically. Lookups pick a
 * coupler by diameter, either within one named product or from the first product that has one.
 */
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Model.Composition;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Couplers.Management
{
    public class CouplerManager
    {
        private static CouplerManager _instance;

        public IEnumerable<CouplerProduct> CouplerProducts { get; }

        protected CouplerManager(IEnumerable<CouplerProduct> couplerProducts)
        {
            CouplerProducts = couplerProducts;
        }

        public static CouplerManager GetInstance()
        {
            return _instance ?? (_instance = new CouplerManager(Composition.Composition.CompositionContainer.GetExportedValues<CouplerProduct>().OrderBy(a => a.Name).ToList()));
        }

        public Coupler GetCouplerByDiameter(string productName, Length diameter)
        {
            Coupler rodTopHardware = null;
            var couplerProduct = CouplerProducts.FirstOrDefault(cp => cp.Name.Equals(productName));
            // The product name must match exactly and the product must report compatibility.
            // Otherwise null is returned without asking the product.
            if (couplerProduct != null && couplerProduct.IsCompatibleWith(diameter))
                rodTopHardware = couplerProduct.GetCouplerByDiameter(diameter);

            return rodTopHardware;
        }

        public Coupler GetCouplerByDiameter(Length diameter)
        {
            // Products are tried in name order, and the lazy query stops at the first non-null
            // coupler. Returns null when no product has one.
            return CouplerProducts.Select(couplerProduct => couplerProduct.GetCouplerByDiameter(diameter)).FirstOrDefault(r => r != null);
        }

        public List<string> GetCouplerProductsNames()
        {
            return CouplerProducts.Select(cp => cp.Name).ToList();
        }


        public List<CouplerProduct> GetCouplerProducts()
        {
            // Drops null entries and builds a new list on each call.
            return CouplerProducts.Where(cp => cp != null).ToList();
        }

        public List<string> GetCouplerProductsNamesByDiameter(Length diameter)
        {
            return CouplerProducts.Where(cp => cp != null && cp.IsCompatibleWith(diameter)).Select(c => c.Name).ToList();
        }
    }
}
