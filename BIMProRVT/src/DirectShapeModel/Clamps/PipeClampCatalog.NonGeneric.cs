/*
 * Wraps any part catalog as a clamp catalog, keeping only the entries that are clamp dimensions,
 * and picks the tightest size that fits a given diameter. The element overload measures the MEP
 * element's outer size without insulation and passes its width to the numeric overload, which does
 * the search.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel.Catalogs;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Galrinix.Revit;

namespace DirectShapeModel.Clamps {
    internal class PipeClampCatalog : IPipeClampCatalog {
        protected ReadOnlyCollection<IPipeClampDimensions> parts;
        public ReadOnlyCollection<IPipeClampDimensions> Parts => parts;
        public string CatalogFileName { get; }
        IEnumerable<ICatalogDimension> IPartCatalog.TypeSizes => Parts.OfType<ICatalogDimension>();

        public PipeClampCatalog(IPartCatalog baseCatalog) {
            // Non-clamp entries are dropped without error, and ToList copies the sizes once.
            parts = new ReadOnlyCollection<IPipeClampDimensions>(baseCatalog.TypeSizes.OfType<IPipeClampDimensions>().ToList());
            CatalogFileName = baseCatalog.CatalogFileName;
        }

        public bool TryGetForPipeDiameter(Autodesk.Revit.DB.Element mep, out IPipeClampDimensions accommodatingTypeSize) {
            mep.ThrowIfNull(nameof(mep));
            var mepWidth = MepUtils.GetOuterMepSize(mep, includeInsulation: false).Width;

            return TryGetForPipeDiameter(mepWidth, out accommodatingTypeSize);
        }

        public bool TryGetForPipeDiameter(double diameter, out IPipeClampDimensions accommodatingTypeSize) {
            accommodatingTypeSize = null;
            double last = double.MaxValue;

            foreach (var typeSize in parts) {
                var delta = typeSize.MaxDiameter[LengthUnits.FractionalFootInches] - diameter;
                // Keeps the smallest non-negative gap. For sizes 2, 3 and 4 and diameter 2.5, the
                // gaps -0.5, 0.5 and 1.5 select 3. An exact fit (gap 0) counts and ties keep the
                // first size. An empty catalog, or one with no size large enough, returns false.
                if (!(delta >= 0 && delta < last))
                    continue;
                last = delta;
                accommodatingTypeSize = typeSize;
            }

            return accommodatingTypeSize != null;
        }
    }
}
