/*
 * Builds pipe clamp geometry from a document, the clamps owner, a transform, a center and a link
 * transform.
 */
using Autodesk.Revit.DB;

using DirectShapeControl.Model.Enums;

using DirectShapeModel.Hangers.Clamps;

using System.Collections.Generic;

namespace DirectShapeControl.Geometry.Clamps.PipeClamps
{
    internal interface IPipeClampBuilder
    {
        #region Properties

        /// <summary>
        /// Because this is an array of PipeClampTypes, one builder can serve several clamp types.
        /// </summary>
        PipeClampTypes[] CompatibleClampsTypes { get; }

        #endregion

        #region Methods

        IEnumerable<GeometryObject> BuildGeometry(Document doc, IClampsOwner clampsOwner, Transform transform, XYZ center, Transform linkTransform);

        #endregion
    }
}
