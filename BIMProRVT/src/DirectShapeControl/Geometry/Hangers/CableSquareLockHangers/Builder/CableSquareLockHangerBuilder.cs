/*
 * Builds cable square-lock hanger geometry by picking, from the hanger implementations exported
 * through the composition container, the one that matches the assigned settings, and passing the
 * work to it. Settings must be assigned first: the setter picks the hanger, gives it the settings
 * and document, and clears the snapped MEP, and every other member reads that hanger.
 * RefreshSnappingProperties sizes the hanger from the snapped elements and writes the wire shift
 * and duct size into the same settings object that the hanger later builds from.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;
using BradeLia.Revit.ElementDistillation;
using Galrinix.Revit;
using Galrinix.Revit.Filters;

namespace DirectShapeControl.Geometry.Hangers.CableSquareLockHangers.Builder
{
	[Export(typeof (HangerBuilder))]
	class CableSquareLockHangerBuilder : CableHangerBuilder
	{
		/// <summary>
		/// Filled once in the static constructor and shared by all builder instances; ToList
		/// queries the container once instead of on every lookup.
		/// </summary>
		private static readonly IEnumerable<CableSquareLockHanger> _hangers;

		protected CableSquareLockHanger _hanger;

		public override HangerTypes HangerShape
		{
			get { return HangerTypes.SQUARELOCK; }
		}

		public override HangerSettings Settings
		{
			get { return _hanger.Properties; }
			set
			{
				var props = value as CableSquareLockHangerSettings;
				// Matching is by square-lock type, and the instance is shared, so each assignment
				// overwrites its Properties and Document.
				_hanger = _hangers.FirstOrDefault ((h) => h.Type == props.SquareLockHangerType);
				_hanger.Properties = props;
				_hanger.Document = Document;
				snappedMep = null;
			}
		}

		public override CableHangerSettings Properties
		{
			get { return _hanger.Properties; }
		}

		public override CableHanger Hanger
		{
			get { return _hanger as CableHanger; }
		}

		static CableSquareLockHangerBuilder()
		{
			_hangers = Composition.CompositionContainer.GetExportedValues <CableSquareLockHanger>().ToList();
		}

		public override IList<GeometryObject> BuildGeometry(Transform transform, XYZ center)
		{
			XYZ geometryCenter = GetGeometryCenterByCenter (center);
			return _hanger.BuildGeometry (transform, geometryCenter, GetDirectShapeWires(geometryCenter));
		}

		public override void RefreshSnappingProperties(XYZ origin, IEnumerable<Element> galrinix, bool clearOutOfScope)
		{
			base.RefreshSnappingProperties(origin, galrinix, clearOutOfScope);

			var revitLinkTransform = HangerAlignUtils.GetRevitLinkTransform (Settings, Document);
            // Sizes are taken lazily and enumerated twice, in GetMaxWidth and in the Max below; an
            // empty galrinix list makes Max throw.
            var mepSizes = galrinix.Select (mep => MepUtils.GetOuterMepSize(mep, Properties.IncludeInsulation ?? false, true));
			var maxWidth = GetMaxWidth (origin, revitLinkTransform, galrinix, mepSizes);
			var maxHeight = mepSizes.Max (s => s.Height);

			// Example: maxWidth 1.0, left diameter 0.03 and struts of 0.05 each give a Shift of
			// 1.13, and the duct width below becomes 1.13 - 0.03 = 1.10.
			Properties.RightWire.Shift = maxWidth + Properties.LeftWire.Diameter + Properties.LeftWire.Strut + Properties.RightWire.Strut;

			_hanger.Properties.DuctWidth = Properties.RightWire.Shift - Properties.LeftWire.Diameter;
			_hanger.Properties.DuctHeight = maxHeight;
		}

		private double GetMaxWidth (XYZ origin, Transform revitLinkTransform, IEnumerable<Element> galrinix, IEnumerable<Galrinix.MepSize> mepSizes)
		{
			var mep = galrinix.FirstOrDefault ();
			if (
				galrinix.Count () == 1 &&
				!Settings.IsDistributed &&
				mep.IsElbow () &&
				MepFilter.IsRectMepSystem (mep, true)
				) {
				XYZ center;
				var centerLine = HangerAlignUtils.GetSquareDuctElbowCenterLine
					(mep, Settings.Rotation, Settings.IncludeInsulation == true, revitLinkTransform, out center);
				var width = centerLine.Length;
				if (Settings.Rotation == HangerFittingRotation.DEFAULT) {
					var projected = centerLine.Project(origin)?.XYZPoint;
					XYZ centerProjectionLine = centerLine.GetEndPoint (0);
					// With the default rotation, the width is twice the part of the center line
					// beyond the origin's projection: a length of 2 with the projection 0.5 from
					// the start gives (2 - 0.5) * 2 = 3, then 3.166 after the fixed addition.
					width = (width - centerProjectionLine.DistanceTo (projected)) * 2;
				}
				return width + 0.166;
			}
			else {
				return mepSizes.Max(s => s.Width);
			}
		}
	}
}
