/*
 * Holds one shared, lazily created list of all CouplerBuilder exports, sorted by their coupler's
 * Number. It finds a builder by that number or by rod diameter. BuildCoupler chains a diameter
 * lookup with CreateGeometry to turn a rod size straight into geometry.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Composition;
using BradeLia.Maths.Units;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Geometry.Couplers.Management
{
    public class CouplerBuilderManager
    {
        /// <summary>
        /// Created on the first GetInstance call and reused for every later call.
        /// </summary>
        private static CouplerBuilderManager _instance;
        private IEnumerable<CouplerBuilder> _couplerBuilders { get; }

        private CouplerBuilderManager(IEnumerable<CouplerBuilder> couplerBuilders)
        {
            _couplerBuilders = couplerBuilders;
        }

        public static CouplerBuilderManager GetInstance()
        {
            if (_instance == null)
            {
                // Ordering by CouplerModel.Number reads each builder's model, and ToList fixes
                // that order for every later lookup.
                _instance = new CouplerBuilderManager(Composition.CompositionContainer.GetExportedValues<CouplerBuilder>().OrderBy(ab => ab.CouplerModel.Number).ToList());
            }
            return _instance;
        }

        /// <summary>
        /// Returns the first builder whose coupler Number equals name, or null when none matches.
        /// </summary>
        public CouplerBuilder GetCouplerGeometryByName(string name)
        {
            return _couplerBuilders.FirstOrDefault(ab => ab.CouplerModel.Number.Equals(name));
        }

        /// <summary>
        /// Compares Length values with Equals; the first match in Number order wins, and null comes
        /// back when none matches.
        /// </summary>
        public CouplerBuilder GetCouplerGeometryByDiameter(Length diameter)
        {
            return _couplerBuilders.FirstOrDefault(ab => ab.CouplerModel.Diameter.Equals(diameter));
        }

        /// <summary>
        /// A rod size with no matching builder gives null from the lookup, so the CreateGeometry
        /// call then throws instead of returning an empty list.
        /// </summary>
        public static IList<GeometryObject> BuildCoupler(Length rodSize, XYZ center, Transform transform)
        {
            return GetInstance().GetCouplerGeometryByDiameter(rodSize).CreateGeometry(transform, center);
        }
    }
}
