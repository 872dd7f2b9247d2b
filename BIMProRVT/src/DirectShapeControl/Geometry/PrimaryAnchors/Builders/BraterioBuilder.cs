/*
 * Base classes for the primary anchor builders. Setters store a rod diameter, an anchor
 * description and an optional explicit dimension on the builder. The generic subclass turns these
 * into one catalog entry of type T, which the geometry and offset methods read. The non-generic
 * base returns zero for every offset, so each builder overrides only the offsets it needs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders
{
    public abstract class BraterioBuilder : IPrimaryAnchorBuilder
    {
        /// <summary>
        /// Set by SetDimension. When it is of the builder's dimension type, it overrides any lookup
        /// by description or rod diameter.
        /// </summary>
        protected PrimaryAnchorDimensionsBase _dimension;

        protected double _rodDiameter;

        protected string _anchorDescription;

        public abstract RodTopHardware RodTopHardware { get; }

        public abstract IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, Document document = null);

        public virtual double GetOffset() => 0.0;

        public virtual double GetRodOffset() => 0.0;

        public virtual double GetRodLengthExtensionOffset() => 0.0;

        public virtual void SetRodDiameter(double rodDiameter)
        {
            _rodDiameter = rodDiameter;
        }

        public virtual void SetAnchorDescription(string anchorDescription)
        {
            _anchorDescription = anchorDescription;
        }

        public void SetDimension(PrimaryAnchorDimensionsBase dimension)
        {
            _dimension = dimension;
        }
    }

    public abstract class BraterioBuilder<T> : BraterioBuilder where T : PrimaryAnchorDimensionsBase
    {
        /// <summary>
        /// The entry is resolved again on every read and is never cached. It is null when nothing
        /// matches, and GetOffset or GetRodOffset then throws NullReferenceException.
        /// </summary>
        protected T Dimension
        {
            get
            {
                // Obtenemos la dimensión según el objeto encontrado en Dimensions o el especificado
                if (_dimension is T dimension)
                {
                    return dimension;
                }

                // Obtenemos la descripción
                dimension = _dimensions?.FirstOrDefault(d => _anchorDescription != null && string.Equals(_anchorDescription, d.Description));

                // Buscamos el diámetro de la barra
                if (dimension?.RodDiameters != null && dimension.RodDiameters.Contains(_rodDiameter))
                {
                    // Example: the description matches an entry with rod diameters {0.5, 0.625}
                    // and the rod diameter is 0.625, so that entry is returned. With 0.75, the
                    // search falls through to the first entry of any description that lists 0.75.
                    return dimension;
                }

                // Buscamos la descripción primero y luego en todas 
                // para obtener el diámetro de la barra único
                return _dimensions?.FirstOrDefault(d => d.RodDiameters != null && d.RodDiameters.Contains(_rodDiameter));
            }
        }

        public override double GetOffset() => Dimension.ZOffset;

        public override double GetRodOffset() => -Dimension.ZOffset;

        /// <summary>
        /// Filled from the catalog register when each builder instance is constructed.
        /// </summary>
        protected ReadOnlyCollection<T> _dimensions = CatalogRegister.Instance.GetCatalog<T>().TypeSizes;
    }
}
