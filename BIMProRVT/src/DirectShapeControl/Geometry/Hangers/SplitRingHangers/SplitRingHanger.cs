/*
 * Abstract base for split ring hangers hung from a single rod: each subclass reports its split
 * ring type, and dimensions are refreshed from a lookup keyed by the MEP size in the hanger's
 * properties.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Settings;

namespace DirectShapeControl.Geometry.Hangers.SplitRingHangers
{
    public abstract class SplitRingHanger : MonoRodHanger
    {
        public abstract SplitRingHangerTypes SplitRingHangerType { get; }

        public override void UpdateDimensions()
        {
            HangerDimensions = SplitRingHangerDimensions.GetDimensionsBySize(_properties.MepSize);
        }
    }
}
