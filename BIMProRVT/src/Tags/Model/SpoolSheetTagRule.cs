/*
 * Describes spool sheet tag rules, the built-in rule and tag names that go with them, and small
 * option types for placing a tag. A spool sheet rule always reports AvoidOverlaps placement with
 * no position, whatever is assigned. An extension splits a rule's tag name into family and type
 * parts.
 */
using System;
using System.Collections.Generic;
using ObroLix.HELPERS.Annotations;
using BradeLia.Common.Enumerations;
using Newtonsoft.Json;
using ViewFrames;

namespace Tags.Model
{
	public class SpoolSheetTagRule : ITagPlacementSettings, ITagValueSettings
	{
		public string RuleName { get; set; }
		public List<AnnotationGroup> AnnotationGroups { get; set; } = new List<AnnotationGroup>();
		public Guid ID { get; set; } = Guid.NewGuid();

		[JsonIgnore]
		[System.Xml.Serialization.XmlIgnore]
		public bool IsValidRule { get; set; }

		public string TagName { get; set; }
		public bool AddLeader { get; set; }
		public bool AddLeaderElbow { get; set; }
		public bool AddLeaderGap { get; set; }
		/// <summary>
		/// Placement is fixed to AvoidOverlaps and assignments are ignored. AnnotationPositionType
		/// below is likewise fixed at None.
		/// </summary>
		public AnnotationPlacementType AnnotationPlacementType
		{
			get => AnnotationPlacementType.AvoidOverlaps;
			set
			{
			}
		}
		public AnnotationPositionType AnnotationPositionType => AnnotationPositionType.None;
		public bool AlphabeticalJointTags { get; set; }
		public bool UniqueJointTags { get; set; }
		public string TextNoteTypeName { get; set; }
		public string Suffix { get; set; }
		public string Prefix { get; set; } = "Continued On";

		/// <summary>
		/// Equality and the hash use only ID, matching how quick tag rules compare.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj is SpoolSheetTagRule rhs)
			{
				return this.ID.Equals(rhs.ID);
			}
			return false;
		}

		public override int GetHashCode() {
			return 1213502048 + ID.GetHashCode();
		}

		#region BuiltIn Tag Rules

		/// <summary>
		/// Built-in rule names, paired with tag names in the "family: type" form that
		/// GetTagFamilyInfo splits.
		/// </summary>
		internal const string CutRuleName = "Cut Tag";
		internal const string BradeLiaCutTagName = "FabPro_MepTag_StraightMark: FabPro_MepTag_StraightMark";
		internal const string MaterialRuleName = "Material Tag";
		internal const string BradeLiaMaterialTagName = "FabPro_MepTag_FittingMark: FabPro_MepTag_FittingMark";
		internal const string JointRuleName = "Joint Tag";
		internal const string BradeLiaJointTagName = "FabPro_MepTag_JointMark: FabPro_MepTag_JointMark";
		internal const string SizeRuleName = "Size Tag";
		internal const string BradeLiaSizeTagName = "FabPro_MepTag_Size: FabPro_MepTag_Size";
		internal const string ContinuationRuleName = "Continuation Tag";
		#endregion
	}

	static class SpoolSheetTagRuleExtensions
	{
		internal static (string familyName, string tagName) GetTagFamilyInfo(this SpoolSheetTagRule rule)
		{
			string elementFamily = string.Empty;
			string elementType = string.Empty;
			// A null or blank TagName yields two empty strings.
			if (string.IsNullOrWhiteSpace(rule.TagName)) { return (elementFamily, elementType); }
			// Splits at the first ": ". For "Pipe Tag: Standard" the index is 8, giving family
			// "Pipe Tag". The type is the 8 characters (18 minus 10) starting at index 10, which
			// is "Standard".
			var split = rule.TagName.IndexOf(": ");
			elementFamily = rule.TagName.Substring(0, split);
			elementType = rule.TagName.Substring(split + 2, rule.TagName.Length - (split + 2));
			return (elementFamily, elementType);
		}
	}

	/// <summary>
	/// Options that will dictate how to place a tag
	/// </summary>
	public class TagPlacementOptions
	{
		/// <summary>
		/// Defaults to a one-inch offset given in decimal inches.
		/// </summary>
		public BradeLia.Maths.Units.Length OffsetDistance { get; set; } = new BradeLia.Maths.Units.Length("1''", BradeLia.Maths.Units.LengthUnits.DecimalInches);
		public AnnotationPositionType AnnotationPositionType { get; set; }
		public AnnotationPlacementType AnnotationPlacementType { get; set; }
	}
	public class TagDefinition
	{
		public string TagName { get; set; }
		public bool AddLeader { get; set; }
		public bool AddLeaderElbow { get; set; }
		public bool TrimLeaders { get; set; }
	}
}
