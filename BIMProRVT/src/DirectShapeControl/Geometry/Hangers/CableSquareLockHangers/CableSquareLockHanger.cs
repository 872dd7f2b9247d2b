/*
 * Base for square-lock cable hanger variants: each reports its type, gets the document and
 * settings from the builder, and builds geometry from a center and the wire centers.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;

namespace DirectShapeControl.Geometry.Hangers.CableSquareLockHangers
{
	public abstract class CableSquareLockHanger : CableHanger
	{
		public abstract CableSquareLockHangerTypes Type { get; }

		public Document Document { get; internal set; }

		public CableSquareLockHangerSettings Properties { get; set; }

		public abstract IList<GeometryObject> BuildGeometry (Transform transform, XYZ geometryCenter,
		                                                     List <XYZ> wiresCenters);

		protected bool IsInverted (XYZ mepCenter, XYZ wirePoint)
		{
			// Y decides unless the values are equal, then X decides: with center (0,0), a wire at
			// (0,1) or (2,0) is inverted and one at (-1,0) is not.
			return mepCenter.Y != wirePoint.Y ? wirePoint.Y - mepCenter.Y > 0 : wirePoint.X - mepCenter.X > 0;
		}

		protected int GetInvertionCoefficient (bool isInverted)
		{
			return isInverted ? -1 : 1;
		}
	}
}
