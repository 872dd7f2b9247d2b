/*
 * Builds the default round strap hanger as four solids: a ring around the MEP element, a middle
 * strap and a bottom piece above it, and a top extension at the strap's top. The extension's
 * length and direction change when the upper attachment uses a clamp.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Enums;
using static DirectShapeControl.Static.Constants.Geometry;
using DirectShapeModel;
using DirectShapeControl.Geometry.HangerClamps;
using DirectShapeControl.Geometry.HangerClamps.Management;

namespace DirectShapeControl.Geometry.Hangers.RoundStrapHangers.Hangers
{
	public class DefaultRoundStrapHanger : RoundStrapHanger
	{
		public override RoundStrapHangerTypes Type => RoundStrapHangerTypes.DEFAULT;

		public override IList<GeometryObject> CreateGeometry(Transform transform, XYZ center)
		{
			var upperAttachmentSettings = Properties.UpperAttachmentSettings;
			var mepSize = Properties.MepSize;
			var tm = Properties.MetalGaugeThickness;
			var bottomLength = Properties.BottomExtension - tm;
			var height = Properties.Depth;
			var width = 0.125;
			var d = 0.5 * mepSize;
			var r = d + tm;
			var topExtensionLength = GetTopExtension(upperAttachmentSettings);
			var extrudeDir = GetExtrudeDir(upperAttachmentSettings);
			// With MepSize 1, thickness 0.1 and Depth 2, r is 0.6, so this centre lies 2.6 above
			// center and half the extension length along extrudeDir.
			var topExtensionCenter = center + XYZ.BasisZ * (r + height) + extrudeDir * (0.5 * topExtensionLength);
			if (IsInvertedExtensionPart)
				topExtensionCenter += new XYZ(tm, 0, -tm);
			var topExtension = GeometryUtils.CreateRectangularExtrude(topExtensionCenter, XYZ.BasisY, extrudeDir,
				width, topExtensionLength, tm, transform);

			// The middle strap runs from the ring's outer radius up to one thickness short of
			// Depth.
			var middleHeight = height - tm;
			var middlePartCenter = center + XYZ.BasisZ * (r + 0.5 * middleHeight);
			var middlePart = GeometryUtils.CreateRectangularExtrude(middlePartCenter, XYZ.BasisY, XYZ.BasisZ, width,
				middleHeight, tm, transform);

			var bottomCenter = center + XYZ.BasisZ * (r + 0.5 * bottomLength);
			var bottom =
				GeometryUtils.CreateRectangularExtrude(bottomCenter, XYZ.BasisZ, XYZ.BasisY, bottomLength, width, tm,
					transform);

			var ring = GeometryUtils.CreateRing(center - XYZ.BasisY * (0.5 * width), XYZ.BasisY, d, tm, width,
				transform);

			return new List<GeometryObject> { topExtension, middlePart, bottom, ring };
		}

		private double GetTopExtension(StrapUpperAttachmentSettings upperAttachmentSettings)
		{
			if (upperAttachmentSettings.RodTopHardware == DirectShapeModel.Enums.RodTopHardware.Clamp)
			{
				// For a clamp, the extension covers the side clamp's width shift plus one gauge
				// thickness; for example, 0.1 + 0.01 gives 0.11.
				var w = (BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(upperAttachmentSettings.SideHangerClamp)as IHangerClampBuilder).GetWidthShift();
				return w + Properties.MetalGaugeThickness;
			}
			return Properties.TopExtension;
		}

		private XYZ GetExtrudeDir(StrapUpperAttachmentSettings upperAttachmentSettings)
		{
			var dir = XYZ.BasisX;
			// The extension points toward −X only for a clamp with a nonzero clamp angle; in every
			// other case it points toward +X.
			if (upperAttachmentSettings.RodTopHardware == DirectShapeModel.Enums.RodTopHardware.Clamp &&
			    IsInvertedExtensionPart)
				dir = -XYZ.BasisX;
			return dir;
		}

		/// <summary>
		/// Any nonzero ClampAngle also moves the top extension one thickness along X and down along
		/// Z.
		/// </summary>
		private bool IsInvertedExtensionPart => Properties.UpperAttachmentSettings.ClampAngle != 0;
	}
}
