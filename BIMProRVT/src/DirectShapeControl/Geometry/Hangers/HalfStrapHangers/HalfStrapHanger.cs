/*
 * Abstract base for half-strap hanger geometry: each subclass reports its HalfStrapHangerTypes
 * value and builds Revit geometry from a transform and center, with its settings held in
 * Properties.
 */
using System.Collections.Generic;
using DirectShapeControl.Model.Enums;
using Autodesk.Revit.DB;
using DirectShapeModel.Hangers.Settings;

namespace DirectShapeControl.Geometry.Hangers.HalfStrapHangers {
    public abstract class HalfStrapHanger {

        public HalfStrapHangerSettings Properties { get; set; }

        public abstract HalfStrapHangerTypes Type { get; }

        public abstract IList<GeometryObject> CreateGeometry(Transform transform, XYZ center);
    }
}
