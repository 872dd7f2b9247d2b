/*
 * Holds TierPoint and MepPoint exactly as given. No distance is computed here, and nothing checks
 * that they are the closest pair.
 */
using DirectShapeControl.Model.Hangers;
using Autodesk.Revit.DB;

namespace DirectShapeControl.Model.TrapezeHanger
{
    internal class ClosestPointsPairBetweenTierAndMep
    {
        internal XYZ TierPoint { get; private set; }
        internal XYZ MepPoint { get; private set; }

        public ClosestPointsPairBetweenTierAndMep(XYZ tierPoint, XYZ mepPoint)
        {
            TierPoint = tierPoint;
            MepPoint = mepPoint;
        }
    }
}
