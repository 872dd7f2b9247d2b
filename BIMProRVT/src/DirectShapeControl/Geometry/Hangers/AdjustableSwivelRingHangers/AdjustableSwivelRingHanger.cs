/*
 * Abstract base for the adjustable swivel ring hanger variants. Each subclass reports the variant
 * type that builders match against the settings and supplies its own swivel nut geometry.
 * Dimensions are looked up from the MEP size in the settings.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Dimensions;

namespace DirectShapeControl.Geometry.Hangers.AdjustableSwivelRingHangers
{
    public abstract class AdjustableSwivelRingHanger : MonoRodHanger
    {
        public abstract AdjustableSwivelRingHangerTypes AdjustableSwivelRingHangerType { get; }

        protected abstract IList<GeometryObject> GetSwivelNutGeometry(XYZ center, Transform transform);


        public override void UpdateDimensions()
        {
            HangerDimensions = AdjustableSwivelRingHangerDimensions.GetDimensionsBySize(_properties.MepSize);
        }
    }
}
