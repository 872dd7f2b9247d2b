/*
 * Abstract base for teardrop hanger variants. Each subclass reports its variant type, and
 * dimensions come from the CatalogRegister singleton for the MEP size.
 */
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Model.Enums;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Hangers.Dimensions;

namespace DirectShapeControl.Geometry.Hangers.TearDropHangers
{
    public abstract class TearDropHanger : MonoRodHanger
    {
        public abstract TearDropHangerTypes TearDropHangerType { get; }

        public override void UpdateDimensions()
        {
            HangerDimensions = CatalogRegister.Instance.GetTearDropDimensions(_properties.MepSize);
        }
    }
}
