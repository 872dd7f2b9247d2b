/*
 * Abstract base for anchor builders. Callers store a dimension record, rod diameter and anchor
 * description on the builder, then ask it for geometry and offsets. Each subclass reports the
 * hardware kind it handles and builds Revit geometry at a point, placed by a transform. Both
 * offsets are zero unless a subclass overrides them.
 */
using Autodesk.Revit.DB;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;
using System.Collections.Generic;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders
{
    public abstract class BraterioBuilder : IPrimaryAnchorBuilder
    {
        #region Fields

        /// <summary>
        /// Explicit dimension record. When it is set, it comes before the description and
        /// rod-diameter lookup in the generic subclass; null means fall back to that lookup.
        /// </summary>
        protected PrimaryAnchorDimensionsBase _dimension;
        /// <summary>
        /// Compared by exact double equality against catalog rod diameters in the generic subclass,
        /// so the value must match a catalog entry exactly.
        /// </summary>
        protected double _rodDiameter;
        protected string _anchorDescription;

        #endregion Fields

        #region Properties

        public abstract RodTopHardware RodTopHardware { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The transform maps the local frame, where Z is the anchor axis and center is its base,
        /// into model coordinates.
        /// </summary>
        public abstract IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, Document document = null);

        public virtual double GetOffset()
        {
            return 0;
        }

        public virtual double GetRodOffset()
        {
            return 0;
        }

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

        #endregion Methods
    }
}
