/*
 * Builds split ring hangers on the mono-rod builder base, picking from the exported split ring
 * implementations the one whose type matches the assigned settings; the base reaches that instance
 * through monoRodHanger.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Settings;

namespace DirectShapeControl.Geometry.Hangers.SplitRingHangers.Builder
{
	[Export(typeof (HangerBuilder))]
	public class SplitRingBuilder : MonoRodHangerBuilder
	{
		private static readonly IEnumerable<SplitRingHanger> _hangers;

		private SplitRingHanger hanger;

		public override HangerTypes HangerShape
		{
			get { return HangerTypes.SPLIT_RING; }
		}

		public override Model.Hangers.HangerSettings Settings
		{
			get { return hanger.Properties; }
			set
			{
				var props = value as SplitRingHangerSettings;
				// Assigning settings replaces the active hanger and clears the snapped MEP, so
				// Settings must be set before any other member is read.
				hanger = _hangers.FirstOrDefault ((h) => h.SplitRingHangerType == props.SplitRingHangerType);
				hanger.Properties = props;
				snappedMep = null;
			}
		}

		protected override MonoRodHanger monoRodHanger
		{
			get { return hanger; }
		}

		static SplitRingBuilder()
		{
			_hangers = Composition.CompositionContainer.GetExportedValues<SplitRingHanger>().ToList();
		}

		protected override XYZ getRodCenter(XYZ center)
		{
			// The rod center sits RodTakeOut above the given center along Z.
			var takeOut = hanger.HangerDimensions.RodTakeOut.Value;
			return center + XYZ.BasisZ.Multiply(takeOut);
		}
	}
}
