/*
 * Builds strut nut geometry, either as a single object from a side size and height, or as a
 * trapeze attachment set that also uses a rod diameter and a shift.
 */
using Autodesk.Revit.DB;

using DirectShapeControl.Geometry.Base;

using System.Collections.Generic;

namespace DirectShapeControl.Geometry.Hardware.StrutNuts
{
    public interface IStrutNutBuilder
    {
        #region Methods

        GeometryObject CreateGeometry(Transform transform, XYZ center, double sideSize, double height);

        /// <summary>
        /// Unlike CreateGeometry, this method takes an optional height that defaults to 0.0195.
        /// </summary>
        IEnumerable<GeometryObject> CreateTrapezeAttachmentGeometry
        (
            Transform transform,
            XYZ center,
            double sideSize,
            double rodDiameter,
            double shift,
            double height = 0.0195
        );

        /// <summary>
        /// Takes no size argument, so its result depends only on the builder.
        /// </summary>
        double GetHeightWithOffset();

        #endregion
    }
}
