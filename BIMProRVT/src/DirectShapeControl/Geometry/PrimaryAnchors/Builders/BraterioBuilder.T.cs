/*
 * Ties a builder to one dimension type and that type's catalog of sizes. From the stored state it
 * resolves the record that supplies every size used for geometry and offsets.
 */
using DirectShapeModel.Catalogs;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using System.Collections.ObjectModel;
using System.Linq;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders
{
    public abstract class BraterioBuilder<T> : BraterioBuilder
        where T : PrimaryAnchorDimensionsBase
    {
        #region Fields

        /// <summary>
        /// The field initializer runs once per builder instance, so the catalog is fetched when the
        /// builder is constructed.
        /// </summary>
        protected ReadOnlyCollection<T> _dimensions = CatalogRegister.Instance.GetCatalog<T>().TypeSizes;

        #endregion Fields

        #region Properties

        /// <summary>
        /// The lookup first uses an explicit dimension of type T. It then tries the first catalog
        /// entry whose Description equals the anchor description, a step skipped when the
        /// description is null. Last, it tries the first entry whose RodDiameters contain the rod
        /// diameter. The result can be null.
        /// </summary>
        protected T Dimension
        {
            get
            {
                var dimension = _dimension as T ??
                                _dimensions?.FirstOrDefault(d =>
                                    _anchorDescription != null && string.Equals(_anchorDescription, d.Description));

                return dimension ?? _dimensions?.FirstOrDefault(d => d.RodDiameters != null
                              && d.RodDiameters.Contains(_rodDiameter));
            }
        }

        #endregion Properties

        #region Methods

        public override double GetOffset()
        {
            return Dimension.ZOffset;
        }

        /// <summary>
        /// Always the negation of GetOffset, for example ZOffset 0.5 gives -0.5.
        /// </summary>
        public override double GetRodOffset()
        {
            return -Dimension.ZOffset;
        }

        #endregion Methods
    }
}
