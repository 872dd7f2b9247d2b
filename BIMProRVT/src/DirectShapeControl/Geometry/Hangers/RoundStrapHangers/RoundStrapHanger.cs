/*
 * Base for round strap hanger variants: each variant reports its Type and builds its geometry from
 * the shared Properties settings.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using DirectShapeModel.Hangers.Settings;
using System;
using System.Collections.Generic;

namespace DirectShapeControl.Geometry.Hangers.RoundStrapHangers
{
	public abstract class RoundStrapHanger
	{
		public abstract RoundStrapHangerTypes Type { get; }

		public RoundStrapHangerSettings Properties { get; set; }

		public abstract IList<GeometryObject> CreateGeometry(Transform transform, XYZ center);
	}
}
