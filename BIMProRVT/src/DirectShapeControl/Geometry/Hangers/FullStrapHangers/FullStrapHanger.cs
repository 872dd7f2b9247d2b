/*
 * Base for full strap hanger shapes: each subclass names its variant through Type and turns the
 * shared Properties into geometry placed by a transform and center.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using DirectShapeModel.Hangers.Settings;

namespace DirectShapeControl.Geometry.Hangers.FullStrapHangers
{
    public abstract class FullStrapHanger
    {
        public abstract FullStrapHangerTypes Type { get; }
        
        public FullStrapHangerSettings Properties { get; set; }

        public abstract IList<GeometryObject> CreateGeometry(Transform transform, XYZ center);
    }
}
