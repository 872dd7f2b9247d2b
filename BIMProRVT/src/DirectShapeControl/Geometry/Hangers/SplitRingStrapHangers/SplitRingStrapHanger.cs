/*
 * Abstract base for split ring strap hangers carried by two rods around one pipe: subclasses
 * report their strap type, and dimensions are fetched from the shared catalog register by MEP
 * size.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Hangers.Dimensions;
using DirectShapeModel.Hangers.Settings;

namespace DirectShapeControl.Geometry.Hangers.SplitRingStrapHangers
{
    public abstract class SplitRingStrapHanger : TwoRodsSinglePipeHanger
    {
        public abstract SplitRingStrapHangerTypes SplitRingStrapHangerType { get; }

        public override void UpdateDimensions()
        {
            HangerDimensions = DirectShapeModel.Catalogs.CatalogRegister.Instance.GetSplitRingStrapDimensions(_properties.MepSize);
        }
    }
}
