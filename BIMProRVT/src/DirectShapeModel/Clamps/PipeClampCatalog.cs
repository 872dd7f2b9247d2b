/*
 * The typed counterpart of the non-generic clamp catalog: it wraps a typed part catalog's sizes
 * without filtering and runs the same smallest-fitting-size search. Both search overloads are
 * virtual, so a subclass can replace the fit rule. The element overload reduces the MEP element to
 * its outer width without insulation.
 */
using Autodesk.Revit.DB;
using DirectShapeModel.Catalogs;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Galrinix.Revit;

namespace DirectShapeModel.Clamps {
    internal class PipeClampCatalog<T> : IPipeClampCatalog<T> where T : class, IPipeClampDimensions {

        protected ReadOnlyCollection<T> parts;
        public ReadOnlyCollection<T> TypeSizes => parts;
        public string CatalogFileName { get; }
        IEnumerable<ICatalogDimension> IPartCatalog.TypeSizes => TypeSizes.OfType<ICatalogDimension>();


        public PipeClampCatalog(IPartCatalog<T> baseCatalog) {
            // Wraps the base catalog's list without copying it, so changes to that list show
            // through this read-only view.
            parts = new ReadOnlyCollection<T>(baseCatalog.TypeSizes);
            CatalogFileName = baseCatalog.CatalogFileName;
        }

        public virtual bool TryGetForPipeDiameter(Autodesk.Revit.DB.Element mep, out T accommodatingTypeSize) {
            mep.ThrowIfNull(nameof(mep));
            return TryGetForPipeDiameter(MepUtils.GetOuterMepSize(mep, includeInsulation: false).Width, out accommodatingTypeSize);
        }
        
        public virtual bool TryGetForPipeDiameter(double diameter, out T accommodatingTypeSize) {
            accommodatingTypeSize = null;
            double last = double.MaxValue;

            foreach (var typeSize in parts) {
                var delta = typeSize.MaxDiameter[LengthUnits.FractionalFootInches] - diameter;
                // Uses the same smallest non-negative gap rule as the non-generic catalog. A NaN
                // diameter fails every comparison, so nothing is selected and the result is false.
                if (!(delta >= 0 && delta < last))
                    continue;
                last = delta;
                accommodatingTypeSize = typeSize;
            }
            return accommodatingTypeSize != null;
        }

    }
}
