/*
 * Chooses how hanger offsets are defined. OffsetSelectionType picks one of three branches, and
 * each branch is kept in its own settings object. Clone copies all three branches, CloneNecessary
 * copies only the selected one, and HasSameOffsets compares only the selected one.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace HangerWorksPro.Settings
{
	public class Offset_Settings
	{
		public OffsetSelectionType OffsetSelectionType { get; set; } = OffsetSelectionType.StartEndOfRun;
		/// <summary>
		/// DefaultValue null together with both ignore handlings keeps a null branch out of the
		/// written JSON.
		/// </summary>
		[DefaultValue(null)]
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
		public Offset_StartEndOfRun_Settings StartEndOfRun_Settings { get; set; } = Offset_StartEndOfRun_Settings.Default;
		[DefaultValue(null)]
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
		public Offset_Joints_Settings Joints_Settings { get; set; } = Offset_Joints_Settings.Default;
		[DefaultValue(null)]
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
		public Offset_Custom_Settings Custom_Settings { get; set; } = Offset_Custom_Settings.Default;

		public static Offset_Settings Default => new Offset_Settings();

		/// <summary>
		/// Deep copy of all three branches; a null branch in the source becomes a new default.
		/// </summary>
		public Offset_Settings Clone()
		{
			return new Offset_Settings()
			{
				OffsetSelectionType = this.OffsetSelectionType,
				StartEndOfRun_Settings = this.StartEndOfRun_Settings?.Clone() ?? Offset_StartEndOfRun_Settings.Default,
				Joints_Settings = this.Joints_Settings?.Clone() ?? Offset_Joints_Settings.Default,
				Custom_Settings = this.Custom_Settings?.Clone() ?? Offset_Custom_Settings.Default,
			};
		}

		/// <summary>
		/// Copies only the branch that OffsetSelectionType selects and sets the other two to null;
		/// the selected branch must be non-null in the source.
		/// </summary>
		public Offset_Settings CloneNecessary()
		{
			return new Offset_Settings()
			{
				OffsetSelectionType = this.OffsetSelectionType,
				StartEndOfRun_Settings = this.OffsetSelectionType == Settings.OffsetSelectionType.StartEndOfRun ? this.StartEndOfRun_Settings.Clone() : null,
				Joints_Settings = this.OffsetSelectionType == Settings.OffsetSelectionType.Joints ? this.Joints_Settings.Clone() : null,
				Custom_Settings = this.OffsetSelectionType == Settings.OffsetSelectionType.Custom ? this.Custom_Settings.Clone() : null,
			};
		}

		/// <summary>
		/// Different selection types, or a type with no case, give false. Otherwise only the
		/// selected branch is compared, so differences in unselected branches are ignored.
		/// </summary>
		internal bool HasSameOffsets(Offset_Settings other)
		{
			if (this.OffsetSelectionType != other.OffsetSelectionType) { return false; }
			switch (this.OffsetSelectionType)
			{
				case Settings.OffsetSelectionType.StartEndOfRun:
					return this.StartEndOfRun_Settings.HasSameSettings(other.StartEndOfRun_Settings);
				case Settings.OffsetSelectionType.Joints:
					return this.Joints_Settings.HasSameSettings(other.Joints_Settings);
				case Settings.OffsetSelectionType.Custom:
					return this.Custom_Settings.HasSameSettings(other.Custom_Settings);
				default:
					return false;
			}
		}
	}
}
