/*
 * Per-category offset settings for fittings. Each category has an enabled flag and an offset
 * length, and most categories also have a fitting type. Instances come from Default, from
 * GetFromJointsSettings, which spreads one joint setting over every category, or from Clone, and
 * HasSameSettings compares two of them. FittingDataBuilder reads a category's flag and length to
 * set a fitting's minimum offset.
 */
using BradeLia.Maths;
using BradeLia.Maths.Units;
using Newtonsoft.Json;

namespace HangerWorksPro.Settings
{
	public class Offset_Custom_Settings
	{
		/// <summary>
		/// When false, fittings of this category get no offset value and FittingDataBuilder drops
		/// them.
		/// </summary>
		public bool Enabled_CrossJunctionTap { get; set; } = true;
		/// <summary>
		/// A null length is left out when writing JSON, and a null in the JSON leaves the
		/// initializer's length in place when reading.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public Length OffsetLength_CrossJunctionTap { get; set; } = new Length(2, LengthUnits.FractionalFootInches);
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public FittingTypes FittingType_CrossJunctionTap { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public bool Enabled_Tap { get; set; } = true;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public Length OffsetLength_Tap { get; set; } = new Length(2, LengthUnits.FractionalFootInches);
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public FittingTypes FittingType_Tap { get; set; }

		/// <summary>
		/// Both the Elbow and the Bend form types read this flag and OffsetLength_ElbowCap.
		/// </summary>
		public bool Enabled_ElbowCap { get; set; } = true;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public ElbowCapGroupTypes ElbowCap_GroupType { get; set; }
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public Length OffsetLength_ElbowCap { get; set; } = new Length(2, LengthUnits.FractionalFootInches);


		/// <summary>
		/// Cap has no fitting type property; only its flag and its length are kept.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public bool Enabled_Cap { get; set; } = true;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public Length OffsetLength_Cap { get; set; } = new Length(2, LengthUnits.FractionalFootInches);

		public bool Enabled_TransitionUnion { get; set; } = true;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public Length OffsetLength_TransitionUnion { get; set; } = new Length(2, LengthUnits.FractionalFootInches);
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public FittingTypes FittingType_TransitionUnion { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public bool Enabled_UnionWeldCoupling { get; set; } = true;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public Length OffsetLength_UnionWeldCoupling { get; set; } = new Length(2, LengthUnits.FractionalFootInches);
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public FittingTypes FittingType_UnionWeldCoupling { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public bool Enabled_Equipment { get; set; } = true;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public Length OffsetLength_Equipment { get; set; } = new Length(2, LengthUnits.FractionalFootInches);
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public FittingTypes FittingType_Equipment { get; set; }

		public bool Enabled_Other { get; set; } = true;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public Length OffsetLength_Other { get; set; } = new Length(2, LengthUnits.FractionalFootInches);
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public FittingTypes FittingType_Other { get; set; }

		/// <summary>
		/// Expression-bodied, so every read returns a new instance with all flags true and each
		/// length at its initializer, and a caller can change it without affecting others.
		/// </summary>
		public static Offset_Custom_Settings Default => new Offset_Custom_Settings();

		/// <summary>
		/// Turns a single joint offset into a custom set: each category's length, and its fitting
		/// type where it has one, come from jointSettings. The enabled flags stay true and
		/// ElbowCap_GroupType keeps its default. The Length is assigned, not cloned, so all eight
		/// length properties refer to the same object as jointSettings.Offset.
		/// </summary>
		public static Offset_Custom_Settings GetFromJointsSettings(Offset_Joints_Settings jointSettings)
		{
			return new Offset_Custom_Settings()
			{
				OffsetLength_CrossJunctionTap = jointSettings.Offset,
				FittingType_CrossJunctionTap = jointSettings.FittingType,
				OffsetLength_Tap = jointSettings.Offset,
				FittingType_Tap = jointSettings.FittingType,
				OffsetLength_ElbowCap = jointSettings.Offset,
				OffsetLength_Cap = jointSettings.Offset,
				OffsetLength_TransitionUnion = jointSettings.Offset,
				FittingType_TransitionUnion = jointSettings.FittingType,
				OffsetLength_UnionWeldCoupling = jointSettings.Offset,
				FittingType_UnionWeldCoupling = jointSettings.FittingType,
				OffsetLength_Equipment = jointSettings.Offset,
				FittingType_Equipment = jointSettings.FittingType,
				OffsetLength_Other = jointSettings.Offset,
				FittingType_Other = jointSettings.FittingType,
			};
		}

		/// <summary>
		/// Deep copy: flags and enums are copied by value and each Length through its own Clone, so
		/// the copy can be edited without changing the source. All eight lengths must be non-null.
		/// </summary>
		public Offset_Custom_Settings Clone()
		{
			return new Offset_Custom_Settings()
			{
				Enabled_CrossJunctionTap = Enabled_CrossJunctionTap,
				OffsetLength_CrossJunctionTap = OffsetLength_CrossJunctionTap.Clone(),
				FittingType_CrossJunctionTap = FittingType_CrossJunctionTap,

				Enabled_Tap = Enabled_Tap,
				OffsetLength_Tap = OffsetLength_Tap.Clone(),
				FittingType_Tap = FittingType_Tap,

				Enabled_ElbowCap = Enabled_ElbowCap,
				ElbowCap_GroupType = ElbowCap_GroupType,
				OffsetLength_ElbowCap = OffsetLength_ElbowCap.Clone(),

				Enabled_Cap = Enabled_Cap,
				OffsetLength_Cap = OffsetLength_Cap.Clone(),

				Enabled_TransitionUnion = Enabled_TransitionUnion,
				FittingType_TransitionUnion = FittingType_TransitionUnion,
				OffsetLength_TransitionUnion = OffsetLength_TransitionUnion.Clone(),

				Enabled_UnionWeldCoupling = Enabled_UnionWeldCoupling,
				FittingType_UnionWeldCoupling = FittingType_UnionWeldCoupling,
				OffsetLength_UnionWeldCoupling = OffsetLength_UnionWeldCoupling.Clone(),

				Enabled_Equipment = Enabled_Equipment,
				FittingType_Equipment = FittingType_Equipment,
				OffsetLength_Equipment = OffsetLength_Equipment.Clone(),

				Enabled_Other = Enabled_Other,
				FittingType_Other = FittingType_Other,
				OffsetLength_Other = OffsetLength_Other.Clone(),
			};
		}

		/// <summary>
		/// Equality used by Offset_Settings.HasSameOffsets. Every flag and enum must match exactly.
		/// Lengths are converted to decimal feet and compared with IsAlmostEqualTo, so the same
		/// distance stored in different units still matches. other and all of its lengths must be
		/// non-null.
		/// </summary>
		internal bool HasSameSettings(Offset_Custom_Settings other)
		{
			return Enabled_CrossJunctionTap == other.Enabled_CrossJunctionTap
				&& Enabled_Tap == other.Enabled_Tap
				&& Enabled_ElbowCap == other.Enabled_ElbowCap
				&& Enabled_Cap == other.Enabled_Cap
				&& Enabled_TransitionUnion == other.Enabled_TransitionUnion
				&& Enabled_UnionWeldCoupling == other.Enabled_UnionWeldCoupling
				&& Enabled_Equipment == other.Enabled_Equipment
				&& Enabled_Other == other.Enabled_Other
				&& FittingType_CrossJunctionTap == other.FittingType_CrossJunctionTap
				&& FittingType_Tap == other.FittingType_Tap
				&& ElbowCap_GroupType == other.ElbowCap_GroupType
				&& FittingType_TransitionUnion == other.FittingType_TransitionUnion
				&& FittingType_UnionWeldCoupling == other.FittingType_UnionWeldCoupling
				&& FittingType_Equipment == other.FittingType_Equipment
				&& FittingType_Other == other.FittingType_Other

				&& OffsetLength_CrossJunctionTap[LengthUnits.DecimalFeet].IsAlmostEqualTo(other.OffsetLength_CrossJunctionTap[LengthUnits.DecimalFeet])
				&& OffsetLength_Tap[LengthUnits.DecimalFeet].IsAlmostEqualTo(other.OffsetLength_Tap[LengthUnits.DecimalFeet])
				&& OffsetLength_ElbowCap[LengthUnits.DecimalFeet].IsAlmostEqualTo(other.OffsetLength_ElbowCap[LengthUnits.DecimalFeet])
				&& OffsetLength_Cap[LengthUnits.DecimalFeet].IsAlmostEqualTo(other.OffsetLength_Cap[LengthUnits.DecimalFeet])
				&& OffsetLength_TransitionUnion[LengthUnits.DecimalFeet].IsAlmostEqualTo(other.OffsetLength_TransitionUnion[LengthUnits.DecimalFeet])
				&& OffsetLength_UnionWeldCoupling[LengthUnits.DecimalFeet].IsAlmostEqualTo(other.OffsetLength_UnionWeldCoupling[LengthUnits.DecimalFeet])
				&& OffsetLength_Equipment[LengthUnits.DecimalFeet].IsAlmostEqualTo(other.OffsetLength_Equipment[LengthUnits.DecimalFeet])
				&& OffsetLength_Other[LengthUnits.DecimalFeet].IsAlmostEqualTo(other.OffsetLength_Other[LengthUnits.DecimalFeet]);
		}
	}
}
