using Autodesk.Revit.DB;

using System.Collections.Generic;

namespace DirectShapeControl.Geometry.Base
{
    /// <summary>
    /// Hanger that can be realigned after its host or position changes.
    /// </summary>
    public interface IAlignable
    {
        #region Methods

        void RefreshAttachmentProperties
        (
            Document doc,
            Transform transform,
            DirectShape directShapeHanger
        );

        /// <summary>
        /// clearOutOfScope also drops snapping to MEP elements that are not in galrinix.
        /// </summary>
        void RefreshSnappingProperties(XYZ origin, IEnumerable<Element> galrinix, bool clearOutOfScope);

        /// <summary>
        /// Returns the transform for the shape when it was previously at oldPosition.
        /// </summary>
        Transform GetNewAlignedDirectShapeTransform(XYZ oldPosition);

        #endregion
    }
}
