/*
 * Builders for wire attachment geometry. IWireAttachmentBuilder declares its attachment type and
 * creates geometry at a wire touch point, which can be inverted, and ISecondaryAnchorBuilder adds
 * a connection transform for each bolt connector type and wire.
 */
using Autodesk.Revit.DB;

using DirectShapeControl.Geometry.Base;
using DirectShapeControl.Model;
using DirectShapeModel.Enums;

using System.Collections.Generic;

namespace DirectShapeControl.Geometry.CableHangerSystems
{
    public interface ISecondaryAnchorBuilder : IWireAttachmentBuilder
    {
        #region Methods

        /// <summary>
        /// avaliableInsertDistance is nullable and defaults to null, so callers may omit the
        /// distance entirely.
        /// </summary>
        Transform GetConnectionTransform
        (
            BoltConnectorType connectorType,
            WireModel wire,
            double? avaliableInsertDistance = null
        );

        #endregion
    }

    public interface IWireAttachmentBuilder
    {
        WireSecondaryAnchorTypes WireAttachmentType { get; }

        IList<GeometryObject> CreateGeometry
        (
            Transform transform,
            XYZ wireTouchPoint,
            WireModel wire,
            bool isInverted = false
        );
    }


}
