/*
 * Bundles the inputs for a clamp calculation: the host Revit document, a position, the beam
 * element, whether the top of the beam is used, a transform, a pipe line, an optional selection
 * point and panel flag, and the side or top clamp attachment.
 */
using Autodesk.Revit.DB;
using DirectShapeModel.Enums;

namespace DirectShapeModel
{
    public class ClampCalculationInputData
    {
        #region Public properties

        public Document HostDoc { get; set; }

        public XYZ Position { get; set; }

        public Element BeamElement { get; set; }

        public bool TopOfBeam { get; set; }

        public Transform Transform { get; set; }

        public bool IgnoreSouthEastDirection { get; set; }

        public Line PipeLine { get; set; }

        public XYZ SelectionPoint { get; set; }

        public bool DockablePanelFlag { get; set; }

        public SideTopClampAttachment SideTopClampAttachment { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Only the last three parameters are optional. They default to no selection point, a false
        /// panel flag and SideTopClampAttachment.None, and every property stays settable
        /// afterwards.
        /// </summary>
        public ClampCalculationInputData(Document hostDoc, XYZ position, Element beamElement, bool topOfBeam, Transform transform, bool ignoreSouthEastDirection, Line pipeLine, XYZ selectionPoint = null, bool dockablePanelFlag = false, SideTopClampAttachment sideTopClampAttachment = SideTopClampAttachment.None)
        {
            HostDoc = hostDoc;
            Position = position;
            BeamElement = beamElement;
            TopOfBeam = topOfBeam;
            Transform = transform;
            IgnoreSouthEastDirection = ignoreSouthEastDirection;
            PipeLine = pipeLine;
            SelectionPoint = selectionPoint;
            DockablePanelFlag = dockablePanelFlag;
            SideTopClampAttachment = sideTopClampAttachment;
        }

        #endregion
    }
}
