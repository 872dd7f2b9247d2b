/*
 * Beam kind used in clamp calculations. Flags say whether a location curve or a swept profile is
 * needed, GetBeamType classifies an element against a line, GetBeamGeometry maps input data to a
 * clamp result, and GetAdditionalStrut derives an extra strut value.
 */
using Autodesk.Revit.DB;
using DirectShapeModel;
using DirectShapeModel.Enums;

namespace DirectShapeControl.Geometry.BeamsLogic
{
    public interface IBeam
    {
        #region Properties

        bool LocationCurveRequired { get; }
        bool SweptProfileRequired { get; }
        BeamTypes BeamType { get; }

        #endregion

        #region Methods

        ClampCalculationResult GetBeamGeometry(ClampCalculationInputData inputData);

        BeamTypes GetBeamType(Document doc, Element element, Line locationLine);

        double GetAdditionalStrut(ClampCalculationResult clampAttachInfo, double delta, bool areDirectionsAligned);

        #endregion
    }
}
