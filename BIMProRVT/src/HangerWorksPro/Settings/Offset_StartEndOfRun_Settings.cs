/*
 * Start and end offsets of a run, each with an on/off flag and a length. Clone deep-copies both
 * lengths, and HasSameSettings compares the flags and the lengths.
 */
using BradeLia.Maths;
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace HangerWorksPro.Settings
{
	public class Offset_StartEndOfRun_Settings
	{
		public bool HasStartOffset { get; set; } = true;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public Length StartOffset { get; set; } = new Length(2, LengthUnits.FractionalFootInches);

		public bool HasEndOffset { get; set; } = true;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public Length EndOffset { get; set; } = new Length(2, LengthUnits.FractionalFootInches);

		public static Offset_StartEndOfRun_Settings Default => new Offset_StartEndOfRun_Settings();

		public Offset_StartEndOfRun_Settings Clone()
		{
			return new Offset_StartEndOfRun_Settings()
			{
				HasStartOffset = HasStartOffset,
				StartOffset = StartOffset.Clone(),

				HasEndOffset = HasEndOffset,
				EndOffset = EndOffset.Clone(),
			};
		}

		/// <summary>
		/// Flags must match exactly and lengths must be close in decimal feet. The lengths are
		/// compared even when their flag is off, so a disabled offset with a different length still
		/// counts as different.
		/// </summary>
		internal bool HasSameSettings(Offset_StartEndOfRun_Settings other)
		{
			return HasStartOffset == other.HasStartOffset
				&& HasEndOffset == other.HasEndOffset
				&& StartOffset[LengthUnits.DecimalFeet].IsAlmostEqualTo(other.StartOffset[LengthUnits.DecimalFeet])
				&& EndOffset[LengthUnits.DecimalFeet].IsAlmostEqualTo(other.EndOffset[LengthUnits.DecimalFeet]);
		}
	}
}
