/*
 * The rod diameter and anchor description are set on the builder rather than passed to
 * CreateGeometry or the offset getters. CreateGeometry takes an optional document.
 */
using Autodesk.Revit.DB;

using DirectShapeControl.Geometry.Base;

using System.Collections.Generic;

namespace DirectShapeControl.Geometry.PrimaryAnchors
{
    public interface IPrimaryAnchorBuilder
    {
        #region Methods

        void SetRodDiameter(double rodDiameter);

        void SetAnchorDescription(string anchorDescription);

        double GetOffset();

        double GetRodOffset();

        IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, Document document = null);

        #endregion
    }
}
