/*
 * Abstract base for cable strap hanger shapes. It holds the CableStrapHangerSettings they read and
 * requires each shape to report its Type and build its body geometry around a centre point under a
 * given transform.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions;
using static DirectShapeControl.Static.Constants;
using DirectShapeControl.Utils;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using System;
using System.Collections.Generic;
using DirectShapeModel.Catalogs;
using Galrinix.Revit;
using DirectShapeControl.Model.CableHangerSystems;
using DirectShapeControl.Model.Hangers.Settings;

namespace DirectShapeControl.Geometry.Hangers.CableStrapHangers
{
    public abstract class CableStrapHanger : CableHanger
    {
        public abstract CableStrapHangerTypes Type { get; }
        /// <summary>
        /// Must be assigned before geometry or length is requested, since implementations read
        /// MepSize and the wire data from it.
        /// </summary>
        public CableStrapHangerSettings Properties { get; set; }
        public abstract IList<GeometryObject> CreateHangerBodyGeometry(XYZ center, Transform transform);
    }
}
