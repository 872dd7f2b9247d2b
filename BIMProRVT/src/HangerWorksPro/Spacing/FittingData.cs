/*
 * Immutable record of one fitting, filled by FittingDataBuilder. It holds the id, the origin
 * projected onto the placement line, the first and last connector points on that line, the form
 * type, the minimum offset in decimal feet and a straight-shift flag.
 */
using System.Numerics;

namespace HangerWorksPro.Spacing
{
	internal class FittingData
	{
		public FittingData(string fittingId, Vector3 fittingLocation, Vector3 fittingStart, Vector3 fittingEnd, OffsetFormType offsetFormType, double minimumAllowableOffset, bool isStraightShift)
		{
			FittingId = fittingId;
			FittingLocation = fittingLocation;
			FittingStart = fittingStart;
			FittingEnd = fittingEnd;
			OffsetFormType = offsetFormType;
			MinimumAllowableOffset = minimumAllowableOffset;
			IsStraightShift = isStraightShift;
		}

		internal string FittingId { get; }
		internal Vector3 FittingLocation { get; }
		internal Vector3 FittingStart { get; }
		internal Vector3 FittingEnd { get; }
		internal OffsetFormType OffsetFormType { get; }
		internal double MinimumAllowableOffset { get; }
		internal bool IsStraightShift { get; }
	}
}
