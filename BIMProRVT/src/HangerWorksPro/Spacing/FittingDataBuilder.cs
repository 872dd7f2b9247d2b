/*
 * Turns spaceable fittings into FittingData for one placement line, using the custom offset
 * settings. GetFittingsData maps each fitting through getFittingData and drops the nulls.
 * getFittingData asks getOffsetValue for the category's offset and returns null when that gives no
 * value. It then finds where the fitting's connectors lie on the line.
 */
using HangerWorksPro.Settings;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using System.Collections.Generic;
using System.Linq;

namespace HangerWorksPro.Spacing
{
	internal class FittingDataBuilder
	{
		private Offset_Custom_Settings customOffsetSettings { get; }

		public FittingDataBuilder(Offset_Custom_Settings customOffsetSettings)
		{
			this.customOffsetSettings = customOffsetSettings;
		}

		/// <summary>
		/// A lazy LINQ query: nothing runs until it is enumerated, and each enumeration rebuilds
		/// every fitting.
		/// </summary>
		internal IEnumerable<FittingData> GetFittingsData(IEnumerable<IHangerSpaceable> fittings, InfiniteLine placementLine)
		{
			return fittings.Select(x => getFittingData(x, placementLine)).Where(x => x != null);
		}

		private FittingData getFittingData(IHangerSpaceable fitting, InfiniteLine placementLine)
		{
			double? offsetValue = getOffsetValue(fitting);
			if (!offsetValue.HasValue || !offsetValue.HasValue)
			{
				return null;
			}

			// Connector origins lying on the infinite placement line, sorted along the fitting's
			// direction, so the first and last are the fitting's ends on that line.
			var intersections = fitting.Element_MEP.Connectors
				.Select(y => y.Origin)
				.Where(x => x.IsOnLine_Infinite(placementLine))
				.SortInDirection(fitting.Direction)
				.ToList();

			// Without such connectors, the fitting's own Start and End are used. The location is
			// the element's basis origin projected onto the line.
			return new FittingData(
				fitting.Element_MEP.Id,
				fitting.Element_MEP.VectorBasis.Origin.ProjectOnto(placementLine),
				intersections.Any() ? intersections.FirstOrDefault() : fitting.Start,
				intersections.Any() ? intersections.LastOrDefault() : fitting.End,
				fitting.OffsetFormType,
				offsetValue.Value,
				fitting.IsFormTypeStraightSpacing
			);
		}

		/// <summary>
		/// Maps a form type to its category. Elbow and Bend share the ElbowCap settings,
		/// TeeWyeCross uses CrossJunctionTap, and TransitionReducer uses TransitionUnion. A
		/// disabled category, or a form type with no case, leaves the value null. Lengths are
		/// returned in decimal feet.
		/// </summary>
		private double? getOffsetValue(IHangerSpaceable hangersSpaceable)
		{
			double? offsetValue = null;
			switch (hangersSpaceable.OffsetFormType)
			{

				case OffsetFormType.TeeWyeCross:
					if (customOffsetSettings.Enabled_CrossJunctionTap)
					{
						offsetValue = customOffsetSettings.OffsetLength_CrossJunctionTap[LengthUnits.DecimalFeet];
					}
					break;
				case OffsetFormType.Tap:
					if (customOffsetSettings.Enabled_Tap)
					{
						offsetValue = customOffsetSettings.OffsetLength_Tap[LengthUnits.DecimalFeet];
					}
					break;
				case OffsetFormType.Elbow:
				case OffsetFormType.Bend:
					if (customOffsetSettings.Enabled_ElbowCap)
					{
						offsetValue = customOffsetSettings.OffsetLength_ElbowCap[LengthUnits.DecimalFeet];
					}
					break;
				case OffsetFormType.Cap:
					if (customOffsetSettings.Enabled_Cap)
					{
						offsetValue = customOffsetSettings.OffsetLength_Cap[LengthUnits.DecimalFeet];
					}
					break;
				case OffsetFormType.TransitionReducer:
					if (customOffsetSettings.Enabled_TransitionUnion)
					{
						offsetValue = customOffsetSettings.OffsetLength_TransitionUnion[LengthUnits.DecimalFeet];
					}
					break;
				case OffsetFormType.UnionWeldCoupling:
					if (customOffsetSettings.Enabled_UnionWeldCoupling)
					{
						offsetValue = customOffsetSettings.OffsetLength_UnionWeldCoupling[LengthUnits.DecimalFeet];
					}
					break;
				case OffsetFormType.Equipment:
					if (customOffsetSettings.Enabled_Equipment)
					{
						offsetValue = customOffsetSettings.OffsetLength_Equipment[LengthUnits.DecimalFeet];
					}
					break;
				case OffsetFormType.Other:
					if (customOffsetSettings.Enabled_Other)
					{
						offsetValue = customOffsetSettings.OffsetLength_Other[LengthUnits.DecimalFeet];
					}
					break;
			}
			return offsetValue;
		}
	}
}
