/*
 * Defines the current quick tag rule model and the settings container that saves and loads a list
 * of these rules. When older settings are loaded, the container rebuilds its rules from the old
 * shape. It skips rules with the built-in IDs, matches each old rule's search by ID against the
 * searches stored in the same folder, and copies the remaining fields across. A helper extension
 * reports whether a rule watches a parameter from one of two parameter sources.
 */
using ObroLix.HELPERS.Annotations;
using ObroLix.HELPERS.Views;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using Newtonsoft.Json;
using SelectAllLike.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ViewFrames;

namespace Tags.Model
{
	/// <summary>
	/// Defines the Quick Tag Rules
	/// </summary>
	public class QuickTagRule : ITagPlacementSettings
	{
		public string RuleName { get; set; }
		public bool IsSelected { get; set; }
		/// <summary>
		/// Excluded from both JSON and XML, so validity is not stored. QuickTagValidator recomputes
		/// it and sets it.
		/// </summary>
		[JsonIgnore]
		[XmlIgnore]
		public bool IsValidRule { get; set; }
		public List<AnnotationGroup> AnnotationGroups { get; set; } = new List<AnnotationGroup>();
		public bool IsBySearch { get; set; } = true;
		/// <summary>
		/// Each new rule starts with its own Search. Migration replaces it with a looked-up search
		/// or null.
		/// </summary>
		public Search SALRule { get; set; } = new Search { SearchName = "Quick Tag Filter" };
		public bool TagOnValueChange { get; set; }
		public PropertyView ParameterToWatchForChanges { get; set; }
		public string TagName { get; set; }
		public bool AddLeader { get; set; }
		public bool AddLeaderElbow { get; set; }
		public bool AddLeaderGap { get; set; }
		public AnnotationPlacementType AnnotationPlacementType { get; set; }
		public AnnotationPositionType AnnotationPositionType { get; set; }
		public Guid ID { get; set; } = Guid.NewGuid();

		/// <summary>
		/// Compare this Quick Tag Rule to the incoming Quick Tag Rule.
		/// </summary>
		/// <param name="obj">Incoming Quick Tag Rule.</param>
		/// <returns><c>True</c> if they compare, <c>False</c> if they don't.</returns>
		public override bool Equals(object obj)
		{
			if (obj is QuickTagRule rhs) { return ID.Equals(rhs.ID); }
			return false;
		}

		/// <summary>
		/// Calculate a Hash Code based off of the ID of this Quick Tag Rule.
		/// </summary>
		/// <returns>A Hash Code ID based off of this rule's ID.</returns>
		public override int GetHashCode() { return 1213502048 + ID.GetHashCode(); }
	}


	internal static class QuickTagRuleExtensions
	{
		internal static bool IsDefinedByBradeLiaParameter(this QuickTagRule rule)
		{
			// A null ParameterToWatchForChanges makes both comparisons false, so the result is
			// false.
			return rule.ParameterToWatchForChanges?.PropertySource == PropertySource.BIMProFamilyParameter || rule.ParameterToWatchForChanges?.PropertySource == PropertySource.BIMProSharedParameter;
		}
	}

	/// <summary>
	/// Backing class for when Quick Tag settings are saved/loaded
	/// </summary>
	public class QuickTagSettings : BradeLia.XMLSettings.ISettingsXML, BradeLia.XMLSettings.IClassForwardsCompatible
	{
		public BradeLia.XMLSettings.BRADELIA_Version SettingsVersion { get; set; }
		public BradeLia.XMLSettings.BRADELIA_Version MiniumCompatibleVersion { get => new BradeLia.XMLSettings.BRADELIA_Version(6, 4, 0, 0); }
		public List<QuickTagRule> QuickTagRules { get; set; } = new List<QuickTagRule>();

		/// <summary>
		/// IDs of built-in rules. BuildFromOldVersion drops old rules with these IDs instead of
		/// converting them.
		/// </summary>
		internal static Guid BuiltInBottomElevationRuleId = new Guid("79323252-8B93-4773-911D-3FB872D3647E");
		internal static Guid BuiltInSizeRuleId = new Guid("23F2D667-5A73-4186-9DC7-446053851BF6");
		internal static Guid BuiltInSlopeRuleId = new Guid("767CA65A-7ED2-49DF-8BB3-6EAB29CD0FE7");

		/// <inheritdoc />
		public Type GetPreviousType(BradeLia.XMLSettings.BRADELIA_Version version)
		{
			// Returns the old settings type whatever version is passed in.
			return typeof(OldSettings.QuickTagSettings);
		}
		/// <inheritdoc />
		public void BuildFromOldVersion<T>(T oldClass, string folderPath)
		{
			// Any other type leaves QuickTagRules unchanged.
			if (oldClass is OldSettings.QuickTagSettings oldSettings)
			{
				List<QuickTagRule> newRules = new List<QuickTagRule>();
				// Searches are loaded once from the SelectAllLikeSettings in folderPath, so each
				// old rule's search can be matched by ID.
				List<Search> searches = new BradeLia.XMLSettings.SettingsXML<SelectAllLikeSettings>(folderPath, null, null, true).XMLSettings.Searches;
				foreach (OldSettings.QuickTagRule rule in oldSettings.QuickTagRules)
				{
					if (rule.ID.Equals(BuiltInBottomElevationRuleId)) { continue; }
					if (rule.ID.Equals(BuiltInSizeRuleId)) { continue; }
					if (rule.ID.Equals(BuiltInSlopeRuleId)) { continue; }
					// A rule that throws during conversion is logged and left out, and the other
					// rules still migrate.
					try
					{
						QuickTagRule newRule = getNewRuleFromOldQuickTagRule(rule, searches);
						if (newRule != null) newRules.Add(newRule);
					}
					catch (Exception ex)
					{
						BradeLia.Logging.Log.Instance.Error(ex, "Failed to create a new rule from old rule");
					}
				}
				// The converted list replaces the existing rules entirely.
				QuickTagRules = newRules;
			}
		}

		private QuickTagRule getNewRuleFromOldQuickTagRule(OldSettings.QuickTagRule oldRule, List<Search> searches)
		{
			// An old rule with no Search is treated as not search-driven and gets a null SALRule.
			bool isBySearch = oldRule.Search != null;
			// SALRule is the first loaded search whose ID equals the old search's SearchID, or
			// null if none matches. AnnotationGroups starts empty and AddLeaderGap starts false,
			// since the old shape has neither.
			QuickTagRule newRule = new QuickTagRule
			{
				ID = oldRule.ID,
				RuleName = oldRule.QuickTagRuleName,
				IsSelected = oldRule.IsSelected,
				AnnotationGroups = new List<AnnotationGroup>(),
				IsBySearch = isBySearch,
				SALRule = isBySearch ? searches.FirstOrDefault(x => x.ID == oldRule.Search.SearchID) : null,
				TagName = oldRule.TagName,
				AddLeader = oldRule.AddLeader,
				AddLeaderElbow = oldRule.AddLeaderElbow,
				AddLeaderGap = false,
				AnnotationPlacementType = oldRule.AnnotationPlacementType,
				AnnotationPositionType = oldRule.AnnotationPositionType,
				TagOnValueChange = oldRule.TagOnValueChange,
			};

			// Only PropertyName and Source are copied. QuickTag_ViewModel later swaps a watched
			// parameter whose Key is blank for the model parameter with the same PropertyName.
			if (oldRule.ParameterToWatchForChanges != null)
			{
				newRule.ParameterToWatchForChanges = new PropertyView
				{
					PropertyName = oldRule.ParameterToWatchForChanges.PropertyName,
					Source = oldRule.ParameterToWatchForChanges.Source
				};
			}

			return newRule;
		}
	}
}
