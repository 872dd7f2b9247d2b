/*
 * The offset used when offsets are chosen by joint: one length and one fitting type, which
 * Offset_Custom_Settings.GetFromJointsSettings can copy into every fitting category.
 */
using BradeLia.Maths;
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace HangerWorksPro.Settings
{
	public class Offset_Joints_Settings
	{
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public Length Offset { get; set; } = new Length(2, LengthUnits.FractionalFootInches);
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public FittingTypes FittingType { get; set; }

		public static Offset_Joints_Settings Default => new Offset_Joints_Settings();

		public Offset_Joints_Settings Clone()
		{
			return new Offset_Joints_Settings()
			{
				Offset = Offset.Clone(),
				FittingType = FittingType,
			};
		}

		/// <summary>
		/// The fitting type must match exactly, while the offsets are compared in decimal feet with
		/// a tolerance.
		/// </summary>
		internal bool HasSameSettings(Offset_Joints_Settings other)
		{
			return FittingType == other.FittingType
				&& Offset[LengthUnits.DecimalFeet].IsAlmostEqualTo(other.Offset[LengthUnits.DecimalFeet]);
		}
	}
}
