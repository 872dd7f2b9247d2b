/*
 * Abstract base for band hanger variants. Each subclass reports its variant type, and dimensions
 * come from the band catalog by MEP size.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Dimensions;

namespace DirectShapeControl.Geometry.Hangers.BandHangers
{
    public abstract class BandHanger: WasherStyledMonoRodHanger
    {
        public abstract BandHangerTypes BandHangerType { get; }

        public override void UpdateDimensions()
        {
            HangerDimensions = BandHangerDimensions.GetDimensionsBySize(_properties.MepSize);
        }
    }
}
