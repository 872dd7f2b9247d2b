/*
 * Settings types for hanger rules. GlobalSettings holds rounding and content-loading options, and
 * Hanger_Settings identifies a hanger by name and type. HangerRule_Settings gathers what one rule
 * uses: hanger selection, naming, rack hanger options, distribution, spacing and the
 * Offset_Settings offsets. ServiceMapping_Settings pairs a name with a Guid.
 */
using BradeLia.Maths.Sequences;
using BradeLia.Maths.Units;
using BradeLia.XMLSettings;
using Newtonsoft.Json;
using SelectAllLike.Model;
using System;
using System.Collections.Generic;

namespace HangerWorksPro.Settings
{
	public class GlobalSettings : ISettingsXML
	{
		public static GlobalSettings Default => new GlobalSettings();
		public BRADELIA_Version SettingsVersion { get; set; }

		public bool RoundRodLength { get; set; } = true;
		public Length RodRoundingLength { get; set; } = new Length(1, LengthUnits.FractionalInches);


		public bool RoundAttachmentLength { get; set; } = true;
		public Length AttachmentRoundingLength { get; set; } = new Length(2, LengthUnits.FractionalInches);

		public bool LoadBradeLiaContent { get; set; } = true;
		public bool LoadITMContent { get; set; } = true;
	}

	public class ServiceMapping_Settings
	{
		public string Name { get; set; }

		public Guid ServiceOverrideId { get; set; }
	}

	public class Hanger_Settings
	{
		public string Name { get; set; }
		public HangerType HangerType { get; set; }
		public string ImageBase64 { get; set; }

		/// <summary>
		/// Equality uses only Name and HangerType and ignores ImageBase64, so two settings that
		/// differ only in their image are equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			var settings = obj as Hanger_Settings;
			return settings != null &&
				   Name == settings.Name &&
				   EqualityComparer<HangerType>.Default.Equals(this.HangerType, settings.HangerType);
		}

		/// <summary>
		/// Combines the same two fields as Equals with a multiply-add, so equal objects get equal
		/// hashes; a null Name or HangerType hashes as 0 through EqualityComparer.Default.
		/// </summary>
		public override int GetHashCode()
		{
			var hashCode = 1981731544;
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
			hashCode = hashCode * -1521134295 + EqualityComparer<HangerType>.Default.GetHashCode(this.HangerType);
			return hashCode;
		}

		/// <summary>
		/// HangerType is copied through its own Clone, and a null stays null. The name and image
		/// strings are reused as they are.
		/// </summary>
		public Hanger_Settings Clone()
		{
			return new Hanger_Settings()
			{
				Name = Name,
				HangerType = HangerType?.Clone(),
				ImageBase64 = ImageBase64,
			};
		}
	}

	public class HangerRule_Settings : IHangerRule_Settings
	{
		public string RuleName { get; set; }
		public bool IsSingleHanger { get; set; }
		public HangerSelectionSettings HangerSelection { get; set; } = new HangerSelectionSettings();


		public CydeVio.UserControls.Settings.NameGenerator_Settings NameGenerator { get; set; } = CydeVio.UserControls.Settings.NameGenerator_Settings.Default;

		public RackHanger_Settings RackHanger { get; set; } = RackHanger_Settings.Default;
		public RackHangerCuts_Settings RackHangerCuts { get; set; } = new RackHangerCuts_Settings();
		public SequenceType DistributionType { get; set; } = SequenceType.LastEqual;
		public bool HasSpacing { get; set; } = true;
		public bool ShowMultiHangerSections { get; set; } = true;
		/// <summary>
		/// DefaultSpacing and DefaultMaxLength build a new Length on every read, so no two rules
		/// share a default instance.
		/// </summary>
		public Length Spacing { get; set; } = DefaultSpacing;
		public Length MaxLength { get; set; } = DefaultMaxLength;
		public Offset_Settings Offsets { get; set; } = Offset_Settings.Default;
		public bool SizeToInsulation { get; set; } = true;

		public static Length DefaultSpacing => new Length(8d, LengthUnits.FractionalFootInches);
		public static Length DefaultMaxLength => new Length(1d, LengthUnits.FractionalFootInches);

		/// <summary>
		/// Nested objects are copied with null-conditional Clone calls, so a null member stays null
		/// in the copy; enum and flag values are copied directly.
		/// </summary>
		public HangerRule_Settings Clone()
		{
			return new HangerRule_Settings()
			{
				HangerSelection = this.HangerSelection?.Clone(),
				NameGenerator = this.NameGenerator?.Clone(),
				RackHanger = this.RackHanger?.Clone(),
				RackHangerCuts = this.RackHangerCuts?.Clone(),
				DistributionType = this.DistributionType,
				HasSpacing = HasSpacing,
				Spacing = this.Spacing?.Clone(),
				Offsets = this.Offsets?.Clone(),
				SizeToInsulation = this.SizeToInsulation,
			};
		}
	}
}
