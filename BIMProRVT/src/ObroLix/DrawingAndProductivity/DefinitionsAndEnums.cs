/*
 * Supplies the fixed option catalogs and settings that form-type mapping and data-mapper
 * automation draw on. FormTypeMapOptions offers ready-made static entries that each pair a
 * FormType with display text, gathered into one list for selection, and compares entries by
 * FormType alone. FormTypeMapperSettings holds saved overrides for fabrication parts and for
 * families, and picks which list to search from the element type. DataMapperAutomationRule is an
 * observable rule holding before and after command lists, with deep cloning and identity by ID.
 * DataMapperMapTypes lists map kinds that compare by their text, and an extension method finds the
 * component definitions for a map type.
 */
using Autodesk.Revit.DB.Plumbing;
using ObroLix.DrawingAndProductivity.UI;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using BradeLia;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Logging.Analytics;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ObroLix.DrawingAndProductivity
{
	/// <summary>
	/// Because equality rests only on FormType, an instance read back from settings matches the
	/// static entry with the same FormType in list lookups such as Contains or IndexOf, even when
	/// its text differs.
	/// </summary>
	public class FormTypeMapOptions : IEquatable<FormTypeMapOptions>
	{
		/// <summary>
		/// Uses the UserSpecified_None form type and is shown as "&lt;Calculated&gt;", so choosing
		/// it sets no user override.
		/// </summary>
		public static FormTypeMapOptions None = new FormTypeMapOptions { ShortDescription = "<Calculated>", ToolTip = string.Empty, FormType = FormType.UserSpecified_None };
		public static FormTypeMapOptions Ignorable = new FormTypeMapOptions { ShortDescription = "Ignorable", ToolTip = "Will not be pushed to FabPro, will not be in any schedule, will not get Dimensions, will not get Tags.", FormType = FormType.UserSpecified_Ignorable };
		public static FormTypeMapOptions Accessory = new FormTypeMapOptions { ShortDescription = "Accessory", ToolTip = "Will be pushed to FabPro, will be in Bill of Materials schedule only, Dimensions will be drawn to Ends, will get Fitting Tags.", FormType = FormType.UserSpecified_Accessory };
		public static FormTypeMapOptions AngledTap = new FormTypeMapOptions { ShortDescription = "Angled Tap", ToolTip = "Will be pushed to FabPro, will be in Bill of Materials schedule only, Dimensions will be drawn to Centers, will get Cut and/or Fitting and/or Joint Tags.", FormType = FormType.UserSpecified_AngledTap };
		public static FormTypeMapOptions Cap = new FormTypeMapOptions { ShortDescription = "Cap", ToolTip = "Will be pushed to FabPro, will be in Bill of Materials schedule only, Dimensions will be drawn to Ends, will get Fitting Tags.", FormType = FormType.UserSpecified_Cap };
		public static FormTypeMapOptions Coupling = new FormTypeMapOptions { ShortDescription = "Coupling", ToolTip = "Will be pushed to FabPro, will be in Bill of Materials and Joint Tracking schedules, Dimensions will be drawn to Ends or pass through couplings to Fitting Centers, will get Fitting and/or Joint Tags.", FormType = FormType.UserSpecified_Coupling };
		public static FormTypeMapOptions Cross = new FormTypeMapOptions { ShortDescription = "Cross", ToolTip = "Will be pushed to FabPro, will be in Bill of Materials schedule only, Dimensions will be drawn to Centers, will get Fitting Tags.", FormType = FormType.UserSpecified_Cross };
		public static FormTypeMapOptions Elbow = new FormTypeMapOptions { ShortDescription = "Elbow", ToolTip = "Will be pushed to FabPro, will be in Bill of Materials schedule only, Dimensions will be drawn to Centers, will get Fitting Tags.", FormType = FormType.UserSpecified_Elbow };
		public static FormTypeMapOptions Equipment = new FormTypeMapOptions { ShortDescription = "Equipment", ToolTip = "Will be pushed to FabPro, will be in Bill of Materials schedule only, will not get Dimensions, will get Fitting Tags.", FormType = FormType.UserSpecified_Equipment };
		public static FormTypeMapOptions Flange = new FormTypeMapOptions { ShortDescription = "Flange", ToolTip = "Will be pushed to FabPro, will be in Bill of Materials and Joint Tracking schedules, Dimensions will be drawn to Faces, will get Fitting and/or Joint Tags.", FormType = FormType.UserSpecified_Flange };
		public static FormTypeMapOptions Hanger = new FormTypeMapOptions { ShortDescription = "Hanger", ToolTip = "Will be pushed to FabPro, will be in Hangers Bill of Materials schedule only, Dimensions will be drawn to Centers, will get Fitting Tags.", FormType = FormType.UserSpecified_Hanger };
		public static FormTypeMapOptions Joint = new FormTypeMapOptions { ShortDescription = "Joint", ToolTip = "Will be pushed to FabPro, will be in Joint Tracking schedule only, will not get Dimensions, will get Joint Tags.", FormType = FormType.UserSpecified_Joint };
		public static FormTypeMapOptions Offset = new FormTypeMapOptions { ShortDescription = "Offset", ToolTip = "Will be pushed to FabPro, will be in Bill of Materials schedule only, Dimensions will be drawn to Ends, will get Fitting Tags.", FormType = FormType.UserSpecified_Offset };
		public static FormTypeMapOptions OLet = new FormTypeMapOptions { ShortDescription = "O Let", ToolTip = "Will be pushed to FabPro, will be in Bill of Materials schedule only, Dimensions will be drawn to Centers, will get Cut and/or Fitting and/or Joint Tags.", FormType = FormType.UserSpecified_OLet };
		public static FormTypeMapOptions Point = new FormTypeMapOptions { ShortDescription = "Point", ToolTip = "Will not be pushed to FabPro, will not be in any schedule, will not get Dimensions, will not get Tags.", FormType = FormType.UserSpecified_Point };
		public static FormTypeMapOptions ReducerConcentric = new FormTypeMapOptions { ShortDescription = "Reducer Concentric", ToolTip = "Will be pushed to FabPro, will be in Bill of Materials schedule only, Dimensions will be drawn to Ends, will get Fitting Tags.", FormType = FormType.UserSpecified_ReducerConcentric };
		public static FormTypeMapOptions ReducerEccentric = new FormTypeMapOptions { ShortDescription = "Reducer Eccentric", ToolTip = "Will be pushed to FabPro, will be in Bill of Materials schedule only, Dimensions will be drawn to Ends, will get Fitting Tags.", FormType = FormType.UserSpecified_ReducerEccentric };
		public static FormTypeMapOptions Straight = new FormTypeMapOptions { ShortDescription = "Straight", ToolTip = "Will be pushed to FabPro, will be in Cut Lists schedule only, Dimensions will be drawn to Ends, will get Cut Tags.", FormType = FormType.UserSpecified_Straight };
		public static FormTypeMapOptions Support = new FormTypeMapOptions { ShortDescription = "Support", ToolTip = "Will be pushed to FabPro, will be in Bill of Materials schedule only, will not get Dimensions, will get Fitting Tags.", FormType = FormType.UserSpecified_Support };
		public static FormTypeMapOptions Tap = new FormTypeMapOptions { ShortDescription = "Tap", ToolTip = "Will be pushed to FabPro, will be in Bill of Materials schedule only, Dimensions will be drawn to Centers, will get Cut and/or Fitting and/or Joint Tags.", FormType = FormType.UserSpecified_Tap };
		public static FormTypeMapOptions TeeOrWye = new FormTypeMapOptions { ShortDescription = "Tee Or Wye", ToolTip = "Will be pushed to FabPro, will be in Bill of Materials schedule only, Dimensions will be drawn to Centers, will get Fitting Tags.", FormType = FormType.UserSpecified_TeeOrWye };
		public static FormTypeMapOptions Weld = new FormTypeMapOptions { ShortDescription = "Weld", ToolTip = "Will be pushed to FabPro, will be in Joint Tracking schedule only, will not get Dimensions, will get Joint Tags.", FormType = FormType.UserSpecified_Weld };

		/// <summary>
		/// Must stay below the static entries it lists: static field initializers run in textual
		/// order, so moving it above them would fill the list with nulls. After None, entries
		/// follow alphabetical order of ShortDescription.
		/// </summary>
		public static List<FormTypeMapOptions> AllFormTypeMapOptions = new List<FormTypeMapOptions>
		{
			None,
			Accessory,
			AngledTap,
			Cap,
			Coupling,
			Cross,
			Elbow,
			Equipment,
			Flange,
			Hanger,
			Ignorable,
			Joint,
			Offset,
			OLet,
			Point,
			ReducerConcentric,
			ReducerEccentric,
			Straight,
			Support,
			Tap,
			TeeOrWye,
			Weld
		};

		/// <summary>
		/// Get-only and derived from FormType on every read, so it always follows the current
		/// FormType.
		/// </summary>
		public string Name => FormType.GetDescription();
		public string ShortDescription { get; set; }
		/// <summary>
		/// Left out of XML output, so an instance read back from XML has no tooltip; matching it to
		/// the static entry by FormType recovers the text.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string ToolTip { get; set; }
		public FormType FormType { get; set; }

		public override bool Equals(object obj) => Equals(obj as FormTypeMapOptions);
		/// <summary>
		/// Ignores ShortDescription and ToolTip, so two entries with the same FormType but
		/// different text are equal.
		/// </summary>
		public bool Equals(FormTypeMapOptions other) => other != null && FormType == other.FormType;
		/// <summary>
		/// Hashes only FormType, which keeps it consistent with Equals.
		/// </summary>
		public override int GetHashCode() => 747895799 + FormType.GetHashCode();
		/// <summary>
		/// EqualityComparer.Default treats two nulls as equal and a single null as unequal before
		/// calling Equals, so == never throws on null operands.
		/// </summary>
		public static bool operator ==(FormTypeMapOptions left, FormTypeMapOptions right) => EqualityComparer<FormTypeMapOptions>.Default.Equals(left, right);
		public static bool operator !=(FormTypeMapOptions left, FormTypeMapOptions right) => !(left == right);
	}

	public class FormTypeMapperSettings : ISettingsXML
	{
		public BRADELIA_Version SettingsVersion { get; set; }
		public List<DataModel.FabPartView> FabParts { get; set; } = new List<DataModel.FabPartView>();

		public List<DataModel.FamilyView> Families { get; set; } = new List<DataModel.FamilyView>();

		/// <summary>
		/// Returns null when no saved override matches, because both lookups end in FirstOrDefault.
		/// Fabrication parts are matched on item custom ID plus family name; every other element
		/// type is matched on category, family and type name.
		/// </summary>
		internal DataModel.IFormTypeOverride GetFormType(FormTypeMapperDefinition definition, RevitElementType elementType)
		{
			if (elementType == RevitElementType.FabricationPart)
			{
				// The ID is turned into a string because saved fab-part entries store it as text,
				// so an ID of 42 must match an entry whose ItemCustomID is "42".
				return GetFabPartOverride(definition.ItemCustomId.ToString(), definition.FamilyName);
			}
			else
			{
				return GetFamilyOverride(definition.Category, definition.FamilyName, definition.TypeName);
			}
		}

		/// <summary>
		/// If several entries match, the first in list order wins; string == is ordinal and
		/// case-sensitive.
		/// </summary>
		private DataModel.IFormTypeOverride GetFabPartOverride(string itemCustomId, string familyName) => FabParts.FirstOrDefault(x => x.ItemCustomID == itemCustomId && x.FamilyName == familyName);

		/// <summary>
		/// The category is compared against the display name passed in, so an entry saved under a
		/// different category name will not match.
		/// </summary>
		private DataModel.IFormTypeOverride GetFamilyOverride(string categoryDispalName, string familyName, string typeName) => Families.FirstOrDefault(x => x.Category == categoryDispalName && x.FamilyName == familyName && x.Type == typeName);
	}

	public class DataMapperAutomationRule : IViewModel, IBIMProSettingsRule, IEquatable<DataMapperAutomationRule>
	{
		/// <summary>
		/// A plain property given a new Guid for each instance, and the only input to equality; a
		/// clone therefore gets its own ID and never equals its source.
		/// </summary>
		public Guid ID { get; set; } = Guid.NewGuid();
		public Guid DataMapperRuleID { get => Get<Guid>(); set => SetNotify(value); }
		/// <summary>
		/// The collection is created on first read with a change handler attached, so adding items
		/// through this getter needs no earlier setup.
		/// </summary>
		public ObservableCollection<ObroLix.HELPERS.Views.EnumViewer<DataMapperCommands>> RunsBeforeSelection { get => Get(() => InitializeCollection<ObroLix.HELPERS.Views.EnumViewer<DataMapperCommands>>(RunsBeforeSelection_CollectionChanged)); set => SetNotify(value); }
		void RunsBeforeSelection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => NotifyPropertyChanged(nameof(RunsBeforeSelection_CollectionChanged));
		/// <summary>
		/// Replacing the whole collection also raises a change for SourceDataGridRowHeight, which
		/// depends on its count.
		/// </summary>
		public ObservableCollection<ObroLix.HELPERS.Views.EnumViewer<DataMapperCommands>> RunsAfterSelection { get => Get(() => InitializeCollection<ObroLix.HELPERS.Views.EnumViewer<DataMapperCommands>>(RunsAfterSelection_CollectionChanged)); set => SetNotify(value, nameof(SourceDataGridRowHeight)); }
		void RunsAfterSelection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			this.NotifyPropertyChanged(nameof(RunsAfterSelection_CollectionChanged));
			// Adding or removing items changes the count that SourceDataGridRowHeight reads, so it
			// is re-raised here as well as when the collection is replaced.
			this.NotifyPropertyChanged(nameof(this.SourceDataGridRowHeight));
		}
		public double SourceDataGridRowHeight
		{
			get
			{
				// For example, with one after-selection command the row height is 35; with none it
				// is 0, which hides the row.
				return RunsAfterSelection.Count > 0 ? 35 : 0;
			}
		}
		/// <summary>
		/// Reads true until a value is set.
		/// </summary>
		public bool SourceDataUsesPostCommandValues { get => Get(true); set => SetNotify(value); }

		public IBIMProSettingsRuleBase Clone() => CloneDataMapperAutomationRule();
		/// <summary>
		/// Copies the name, mapper rule ID and post-command flag, and clones each command entry so
		/// the copy shares no collection items with the source. IsSelected is not copied and the ID
		/// is new. A rule with two before-commands and one after-command yields a clone holding
		/// three newly cloned entries.
		/// </summary>
		public DataMapperAutomationRule CloneDataMapperAutomationRule()
		{
			var clone = new DataMapperAutomationRule() { RuleName = RuleName, DataMapperRuleID = DataMapperRuleID, SourceDataUsesPostCommandValues = SourceDataUsesPostCommandValues };
			foreach (var b in RunsBeforeSelection)
			{
				// Adding through the clone's getter creates its collection on first use.
				clone.RunsBeforeSelection.Add(b.CloneEnumViewer());
			}
			foreach (var a in RunsAfterSelection)
			{
				clone.RunsAfterSelection.Add(a.CloneEnumViewer());
			}
			return clone;
		}

		/// <summary>
		/// The setter goes through SetNotifyValidate rather than SetNotify, so a name change also
		/// passes through its validation.
		/// </summary>
		public string RuleName { get => Get<string>(); set => SetNotifyValidate(value); }
		public bool IsSelected { get => Get(false); set => SetNotify(value); }

		#region IEquatable

		public override bool Equals(object obj) => Equals(obj as DataMapperAutomationRule);
		/// <summary>
		/// Two rules with identical content but different IDs are unequal; only the ID decides.
		/// </summary>
		public bool Equals(DataMapperAutomationRule other) => other != null && ID.Equals(other.ID);
		public override int GetHashCode() => 1213502048 + ID.GetHashCode();

		#endregion IEquatable

		/// <summary>
		/// Builds a new card control on each call instead of reusing one.
		/// </summary>
		public UserControl GetCollapsedCard() => new DataMapperAutomationCollapsedCard();
	}

	/// <summary>
	/// Equality uses Name, ShortDescription and ToolTip, not Component, which is why SelfUpdating
	/// and Spatial stay distinct even though both carry DataComponent.None.
	/// </summary>
	public class DataMapperMapTypes : IEquatable<DataMapperMapTypes>
	{
		public static DataMapperMapTypes SelfUpdating = new DataMapperMapTypes { Component = DataComponent.None, Name = "Self", ShortDescription = "Element to self", ToolTip = $"Updates properties within the same element." };
		public static DataMapperMapTypes Assemblies = new DataMapperMapTypes { Component = DataComponent.Assembly, Name = "Assembly", ShortDescription = "Assembly to/from member elements", ToolTip = "Assembly to/from member elements" };
		public static DataMapperMapTypes FieldPoints = new DataMapperMapTypes { Component = DataComponent.FieldPoints, Name = "Field Point", ShortDescription = "Field point and related elements", ToolTip = "Field point and related elements" };
		public static DataMapperMapTypes Hanger = new DataMapperMapTypes { Component = DataComponent.Hanger, Name = "Hanger", ShortDescription = "Hanger to/from associated attachments,field points or supported straights", ToolTip = "Hanger to/from associated attachments,field points or supported straights" };
		/// <summary>
		/// Shares DataComponent.None with SelfUpdating, so code that branches on Component alone
		/// cannot tell these two apart.
		/// </summary>
		public static DataMapperMapTypes Spatial = new DataMapperMapTypes { Component = DataComponent.None, Name = "Spatial Data", ShortDescription = "Spatial elements and assosciated elements", ToolTip = "Levels, spaces, rooms, scope boxes, etc. and their associated element instances" };

		public static List<DataMapperMapTypes> AllDataMapperMapTypes = new List<DataMapperMapTypes>
		{
			SelfUpdating,
			Assemblies,
			FieldPoints,
			Hanger,
			Spatial
		};
		public DataComponent Component { get; set; }
		public string Name { get; set; }
		public string ShortDescription { get; set; }
		public string ToolTip { get; set; }
		/// <summary>
		/// For example, Hanger gives "Hanger  (Hanger to/from associated attachments,field points
		/// or supported straights)", with two spaces before the bracket.
		/// </summary>
		public string NameAndToolTipDisplay => Name + "  (" + ToolTip + ")";

		public override bool Equals(object obj) => Equals(obj as DataMapperMapTypes);
		public bool Equals(DataMapperMapTypes other) => other != null && Name == other.Name && ShortDescription == other.ShortDescription && ToolTip == other.ToolTip;
		/// <summary>
		/// Combines the hashes of the same three strings Equals compares, so equal instances hash
		/// alike; a null string contributes 0 through EqualityComparer, and any overflow wraps
		/// because arithmetic is unchecked by default.
		/// </summary>
		public override int GetHashCode() => ((unchecked(650251927 * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Name)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ShortDescription)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ToolTip);
		public static bool operator ==(DataMapperMapTypes left, DataMapperMapTypes right) => EqualityComparer<DataMapperMapTypes>.Default.Equals(left, right);
		public static bool operator !=(DataMapperMapTypes left, DataMapperMapTypes right) => !(left == right);
	}

	public static class DataMapperMapTypeExtensions
	{
		/// <summary>
		/// Returns null, not an exception, when the map type has no entry. The dictionary's default
		/// comparer uses the overridden Equals and GetHashCode, so a separate instance with the
		/// same text finds the same entry. A null map type makes ContainsKey throw
		/// ArgumentNullException.
		/// </summary>
		public static List<DataMapper.DataComponentDefinition> GetMapTypeComponents(this DataMapperMapTypes mapType, Dictionary<DataMapperMapTypes, List<DataMapper.DataComponentDefinition>> mapTypeToComponentMapping)
		{
			if (!mapTypeToComponentMapping.ContainsKey(mapType))
			{
				return null;
			}
			else
			{
				return mapTypeToComponentMapping[mapType];
			}
		}
	}
}
