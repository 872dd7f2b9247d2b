/*
 * Creates the direct-shape hanger placer: GetHangerPlacementFactory returns a
 * HangerPlacer_DirectShapeHanger bound to the base class's Doc only when given HangerSettings, and
 * null for any other object.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;

namespace HangerWorksPro_Revit.HangerPlacement
{
    internal class HangerPlacerFactory_DirectShape : HangerPlacerFactory
    {
        internal HangerPlacerFactory_DirectShape(Document doc) : base(doc)
        {
        }

        internal override HangerPlacer_Base GetHangerPlacementFactory(object hangerType)
        {
            if (hangerType is HangerSettings directShapeSettings)
            {
                return new HangerPlacer_DirectShapeHanger(directShapeSettings, Doc);
            }
            return null;
        }
    }
}
