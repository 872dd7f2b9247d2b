using ObroLix.Hangers.UI;
using ObroLix.Hangers.Views;
using ObroLix.HELPERS;
using BradeLia.Maths.Units;
using BradeLia.UI.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace ObroLix.Hangers.OldSettings._3_7_2
{
    public class HangerPlacementRule : BradeLia.ViewModels.IViewModel, IBIMProSettingsRuleExpandable, global::FieldPoints.IPointPlacementSetting, ISeismicBracingPlacementSetting
	{
		#region IBIMProBindableModel members

		/// <summary>
		/// Indicates whether an instance of <see cref="HangerPlacementRule"/> is selected.
		/// </summary>
		public bool IsSelected
		{
			get => Get<bool>();
			set => SetNotifyValidate(value);
		}

		#endregion

		#region Visible Controls

		public string RuleName
		{
			get => Get<string>();
			set => SetNotifyValidate(value);
		}

		public HangerServicesView Hanger
		{
			get => Get<HangerServicesView>(() => new HangerServicesView());
			// Setting a hanger that is not a bearer hanger forces IsRack off. A rack flag
			// therefore survives only with a bearer hanger. The check reads the getter, which may
			// have just stored the new value, so a null assignment here throws.
			set
			{
				SetNotifyValidate(value);
				if (!Hanger.IsBearerHanger)
				{
					IsRack = false;
				}
			}
		}

		public string HangerRod
		{
			get => Get<string>();
			set => SetNotifyValidate(value);
		}

		public int HangerRodId
		{
			get => Get<int>();
			set => SetNotifyValidate(value);
		}

		public bool IsRack
		{
			get => Get<bool>();
			// IsRack also raises a change for RackHangersYesNo, since that text is computed and
			// raises nothing of its own.
			set => SetNotifyValidate(value, new List<string> { "RackHangersYesNo" });
		}

		public bool FiltersByService
		{
			get => Get<bool>();
			set => SetNotifyValidate(value);
		}

		public ObservableCollection<string> Services
		{
			get => Get(() => InitializeCollection<string>(ServicesPicked_CollectionChanged));
			// Replacing the whole collection raises SelectedServicesString. The new collection may
			// not carry ServicesPicked_CollectionChanged, so later item edits might not
			// revalidate.
			set => SetNotify(value, "SelectedServicesString");
		}
		/// <summary>
		/// ObservableCollection raises no property change on the owner when items are added or
		/// removed, so this handler re-raises one and reruns validation. Without it, picking or
		/// clearing services in the list would leave Status stale.
		/// </summary>
		private void ServicesPicked_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// With no argument this reports the caller's name, this handler, rather than Services
			// itself, so anything bound to Services is not told of the change here.
			NotifyPropertyChanged(); // Fixes bug where changes made in the listbox don't trigger validation
			ComputeIsValidRule();
		}

		public bool FiltersByMaterial
		{
			get => Get<bool>();
			set => SetNotifyValidate(value);
		}

		public bool FilterByInsulation
		{
			get => Get<bool>();
			set => SetNotifyValidate(value);
		}

		public bool FilterByLengthOfStraight
		{
			get => Get<bool>();
			set => SetNotifyValidate(value);
		}

		public bool FilterBySize_Round
		{
			get => Get<bool>();
			set => SetNotifyValidate(value);
		}

		public bool FilterBySize_Rect
		{
			get => Get<bool>();
			set => SetNotifyValidate(value);
		}

		public ObservableCollection<string> Materials
		{
			get => Get(() => InitializeCollection<string>(MaterialsPicked_CollectionChanged));
			set => SetNotify(value, "SelectedMaterialsString");
		}
		/// <summary>
		/// This does the same for materials, so emptying the list while FiltersByMaterial is on
		/// raises the "1 or more Materials" error at once.
		/// </summary>
		private void MaterialsPicked_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			NotifyPropertyChanged(); // Fixes bug where changes made in the listbox don't trigger validation
			ComputeIsValidRule();
		}

		public InsulationOptions ElementInsulation
		{
			get => Get<InsulationOptions>();
			set => SetNotifyValidate(value);
		}

		public Length MinStraightLength
		{
			get => Get(() => new Length(1, LengthUnits.FractionalFootInches));
			set => SetNotifyValidate(value);
		}

		public Length MaxStraightLength
		{
			get => Get(() => new Length(8, LengthUnits.FractionalFootInches));
			set => SetNotifyValidate(value);
		}

		public Length MinRoundSize
		{
			get => Get(() => new Length(0.25, LengthUnits.FractionalInches));
			set => SetNotifyValidate(value);
		}
		public Length MaxRoundSize
		{
			get => Get(() => new Length(48, LengthUnits.FractionalInches));
			set => SetNotifyValidate(value);
		}

		public Length MinRectWidth
		{
			get => Get(() => new Length(0.25, LengthUnits.FractionalInches));
			set => SetNotifyValidate(value);
		}

		public Length MinRectHeight
		{
			get => Get(() => new Length(0.25, LengthUnits.FractionalInches));
			set => SetNotifyValidate(value);
		}

		public Length MaxRectWidth
		{
			get => Get(() => new Length(48, LengthUnits.FractionalInches));
			set => SetNotifyValidate(value);
		}

		public Length MaxRectHeight
		{
			get => Get(() => new Length(48, LengthUnits.FractionalInches));
			set => SetNotifyValidate(value);
		}

		public HangerOffsetOptions HangerOffsetOption
		{
			get => Get(() => HangerOffsetOptions.Run);
			set => SetNotifyValidate(value);
		}

		public Length OffsetFromEndLength
		{
			get => Get(() => new Length(1, LengthUnits.FractionalFootInches));
			set => SetNotifyValidate(value);
		}

		public HangerSpacingOptions HangerSpacingOption
		{
			get => Get(() => HangerSpacingOptions.Spacing);
			set => SetNotifyValidate(value);
		}

		public Length HangerSpacing
		{
			get => Get(() => new Length(8, LengthUnits.FractionalFootInches));
			set => SetNotifyValidate(value);
		}

		public int NumberOfHangers
		{
			get => Get(() => 3);
			set => SetNotifyValidate(value);
		}

		public bool AttachRodsToStructure
		{
			get => Get<bool>();
			set => SetNotifyValidate(value);
		}

		public Length RodEdgeToElementEdge
		{
			get => Get(() => new Length(1, LengthUnits.FractionalInches));
			set => SetNotifyValidate(value);
		}

		public Length RodCenterToBearerEnd
		{
			get => Get(() => new Length(1, LengthUnits.FractionalInches));
			set => SetNotifyValidate(value);
		}

		public Length RodLengthRounding
		{
			get => Get(() => new Length(1, LengthUnits.FractionalInches));
			set => SetNotifyValidate(value);
		}

		public bool RoundRodLength
		{
			get => Get<bool>();
			set => SetNotifyValidate(value);
		}

		public bool RoundBearerLength
		{
			get => Get<bool>();
			set => SetNotifyValidate(value);
		}

		public Length BearerLengthRounding
		{
			get => Get(() => new Length(1, LengthUnits.FractionalInches));
			set => SetNotifyValidate(value);
		}

		public ObservableCollection<HangerNamePart> HangerNameParts
		{
			get => Get(() => InitializeCollection<HangerNamePart>(HangerNameParts_CollectionChanged));
			set => SetNotify(value);
		}
		internal HangerSource HangerSource { get; set; } = HangerSource.FabricationPart;

		public string SuffixNumber
		{
			get => Get(() => "1");
			// Changing the suffix also raises HangerNamePreview, because the preview is the name
			// format followed by this suffix. For example, parts showing "H-" with suffix "1"
			// preview as "H-1".
			set => SetNotifyValidate(value, "HangerNamePreview");
		}

		public bool AddAttachment
		{
			get => Get(() => true);
			set => SetNotifyValidate(value);
		}

		public string AttachmentDescription
		{
			get => Get<string>();
			set => SetNotifyValidate(value);
		}

		public Length RodExtensionLength
		{
			get => Get(() => new Length(1, LengthUnits.FractionalInches));
			set => SetNotifyValidate(value);
		}

		public Length AreaOfInfluenceDiameter
		{
			get => Get(() => new Length(3, LengthUnits.FractionalInches));
			set => SetNotifyValidate(value);
		}

		public bool ShowAreaOfInfluence
		{
			get => Get<bool>();
			set => SetNotifyValidate(value);
		}

		/// <summary>
		/// This is controlled by settings on the seismic bracing expanded card 
		/// </summary>
		public MelleVik.Commands.BraceType SelectedBraceType
		{
			get => Get(() => MelleVik.Commands.BraceType.Cable);
			set => SetNotify(value);
		}

		public bool AddLateralBracing
		{
			get => Get<bool>();
			set => SetNotify(value);
		}

		public Length LateralBracingSpacing
		{
			get => Get(() => new Length(1, LengthUnits.FractionalInches));
			set => SetNotify(value);
		}

		public bool AddLongitudinalSplayedBracing
		{
			get => Get<bool>();
			set => SetNotify(value);
		}

		public Length LongitudinalSplayedBracingSpacing
		{
			get => Get(() => new Length(1, LengthUnits.FractionalInches));
			set => SetNotify(value);
		}

		#region Add Fieldpoint

		public bool AddFieldPoint
		{
			get => Get<bool>();
			set => SetNotifyValidate(value);
		}

		public global::FieldPoints.FieldPointStatus FieldPoint_Status
		{
			get => Get(() => global::FieldPoints.FieldPointStatus.None);
			set => SetNotifyValidate(value);
		}

		public string FieldPoint_NamingPrefix
		{
			get => Get(() => "");
			set => SetNotifyValidate(value);
		}

		public int FieldPoint_StartNumber
		{
			get => Get(() => 1);
			set => SetNotifyValidate(value);
		}

		public string FieldPoint_Description
		{
			get => Get(() => "");
			set => SetNotifyValidate(value);
		}

		public bool FieldPoint_AppendData
		{
			get => Get<bool>();
			set => SetNotifyValidate(value);
		}

		public ParallelRunGroupingRule ParallelRunGroupingRule
		{
			get => Get(()=> new ParallelRunGroupingRule());
			set => SetNotifyValidate(value);
		}
		#endregion

		/// <summary>
		/// In place of the prefix, we are now storing the full hanger name format.
		/// This is built out by our HangerNameParts
		/// </summary>
		[Obsolete("Replaced By HangerNameFormat which is built out by our HangerNameParts")]
		public string Prefix
		{
			get => Get(() => "H-");
			set => SetNotifyValidate(value);
		}

		#endregion

		#region Enumerables, Lists & Dictionarys

		#region Serialization Exceptions
		/// <summary>
		/// Selected services that were not found in the model.
		/// </summary>
		[XmlIgnore]
		public List<string> UnfoundServices { get; set; } = new List<string>();

		/// <summary>
		/// Compares the currently selected services against the services in the element selection.
		/// End user will have to alter the element selection in the model in order to make this work.
		/// </summary>
		[XmlIgnore]
		public List<string> ServicesFromElementSelection { get; set; } = new List<string>();

		/// <summary>
		/// Selected materials that were not found in the model.
		/// </summary>
		[XmlIgnore]
		public List<string> UnfoundMaterials { get; set; } = new List<string>();

		/// <summary>
		/// Compares the currently selected materials against the materials in the element selection.
		/// End user will have to alter the element selection in the model in order to make this work.
		/// </summary>
		[XmlIgnore]
		public List<string> MaterialsFromElementSelection { get; set; } = new List<string>();

		/// <summary>
		/// Hanger rods that were not found in the model.
		/// </summary>
		[XmlIgnore]
		public List<string> UnfoundHangerRods { get; set; } = new List<string>();

		/// <summary>
		/// Compares the currently selected hanger against the hangers in the model.
		/// </summary>
		[XmlIgnore]
		public List<string> UnfoundHangers { get; set; } = new List<string>();

		/// <summary>
		/// Hangers that can be placed on the current element selection.
		/// </summary>
		[XmlIgnore]
		public List<HangerServicesView> ValidHangersForElementSelection { get; set; } = new List<HangerServicesView>();

		/// <summary>
		/// Conditions under which the rule will not place hangers, checked in order.
		/// </summary>
		[XmlIgnore]
		internal List<HangerWontPlaceCondition> NonPlacementConditions { get; set; } = new List<HangerWontPlaceCondition>()
		{
			new WontPlace_Error { IsInvalid = rule => rule.Hanger?.HangerName == null, Message = "Please select a hanger." },
			new WontPlace_Error { IsInvalid = rule => string.IsNullOrEmpty(rule.HangerRod), Message = "Invalid Hanger Rod." },
			new WontPlace_Error { IsInvalid = rule => rule.FiltersByService && rule.Services.Count == 0, Message = "1 or more Services required for per rule." },
			new WontPlace_Error { IsInvalid = rule => rule.FiltersByMaterial && rule.Materials.Count == 0, Message = "1 or more Materials required for per rule." },
			new WontPlace_Error { IsInvalid = rule => rule.FilterByInsulation && rule.ElementInsulation == InsulationOptions.None, Message = "Invalid Insulation selected." },

			new WontPlace_Warn { IsInvalid = rule => !rule.ValidHangersForElementSelection.Contains(rule.Hanger), Message = "The selected hanger is not valid for the current element selection." },
			new WontPlace_Warn { IsInvalid = rule => rule.UnfoundHangers.Contains(rule.Hanger.HangerName), Message = "The selected hanger does not exist in this model." },
			new WontPlace_Warn { IsInvalid = rule => rule.FiltersByService && rule.Services.All(y => !rule.Hanger.AvailableServices.Contains(y)), Message = "The selected hanger can not be placed on any of the selected services." },
			new WontPlace_Warn { IsInvalid = rule => rule.FiltersByService && rule.Services.All(x => rule.UnfoundServices.Contains(x)), Message = "Selected services do not exist in this model." },
			new WontPlace_Warn { IsInvalid = rule => rule.FiltersByService && rule.Services.All(x => !rule.ServicesFromElementSelection.Contains(x)) , Message = "Selected services do not exist in the current element selection." },
			new WontPlace_Warn { IsInvalid = rule => rule.FiltersByMaterial && rule.Materials.All(x => rule.UnfoundMaterials.Contains(x)), Message = "Selected materials do not exist in this model." },
			new WontPlace_Warn { IsInvalid = rule => rule.FiltersByMaterial && rule.Materials.All(x => !rule.MaterialsFromElementSelection.Contains(x)), Message = "Selected materials do not exist in the current element selection." },
			new WontPlace_Warn { IsInvalid = rule => rule.UnfoundHangerRods.Contains(rule.HangerRod), Message = "The selected hanger rod does not exist in this model." },
		};
		#endregion
		#endregion

		public HangerPlacementRule()
		{
			
		}

		#region Helpers

		/// <summary>
		/// Fires when the collection changes in <see cref="HangerNameParts"/>.
		/// </summary>
		/// <remarks>
		/// Needed to sub out PropertyChanged events for items in the collection.
		/// </remarks>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void HangerNameParts_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Item handlers are attached to new parts and detached from removed ones, so edits
			// inside a part refresh the preview and a removed part holds no reference back to this
			// rule.
			if (e.NewItems != null)
			{
				foreach (HangerNamePart item in e.NewItems)
				{
					item.PropertyChanged += Item_PropertyChanged;
				}
			}
			if (e.OldItems != null)
			{
				foreach (HangerNamePart item in e.OldItems)
				{
					item.PropertyChanged -= Item_PropertyChanged;
				}
			}
			// Clear() raises Reset with OldItems null, so parts dropped by SortHangerNameParts
			// keep their handlers. They are the same parts that get re-added, so each ends up with
			// two subscriptions and raises the preview change twice.
			NotifyPropertyChanged(nameof(HangerNameParts));
			NotifyPropertyChanged(nameof(HangerNamePreview)); // This is used to update the naming preview
		}

		/// <summary>
		/// Fires when the properties in the <see cref="HangerNameParts"/> is changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			NotifyPropertyChanged(nameof(HangerNamePreview));
		}

		/// <summary>
		/// Allows for sorting of NamingParts since <see cref="ObservableCollection{T}"/> cannot be sorted.
		/// </summary>
		public void SortHangerNameParts()
		{ 
			// The parts are sorted as a copy because ObservableCollection has no Sort. This relies
			// on HangerNamePart's own comparison, and Sort throws if the parts cannot be compared.
			var sortedParts = HangerNameParts?.ToList();

			if (sortedParts == null)
				return;

			sortedParts.Sort();

			// Clear the observable collection and add the sorted items back
			HangerNameParts.Clear();
			foreach (var part in sortedParts)
			{
				HangerNameParts.Add(part);
			}

		}

		/// <summary>
		/// Returns a clone of <see cref="HangerPlacementRule"/>.
		/// </summary>
		/// <returns></returns>
		public HangerPlacementRule CloneHangerPlacementRule()
		{
			// List snapshots are copied with ToList so the clone's lookup lists stay separate from
			// this rule's lists. ValidHangersForElementSelection still shares the same hanger
			// objects.
			var clone = new HangerPlacementRule()
			{
				UnfoundServices = UnfoundServices.ToList(),
				UnfoundMaterials = UnfoundMaterials.ToList(),
				UnfoundHangerRods = UnfoundHangerRods.ToList(),
				UnfoundHangers = UnfoundHangers.ToList(),
				ServicesFromElementSelection = ServicesFromElementSelection.ToList(),
				MaterialsFromElementSelection = MaterialsFromElementSelection.ToList(),
				ValidHangersForElementSelection = ValidHangersForElementSelection.ToList(),

				RuleName = RuleName,
				Hanger = Hanger.Clone(),
				IsRack = IsRack,
				FiltersByService = FiltersByService,
				FiltersByMaterial = FiltersByMaterial,
				FilterByInsulation = FilterByInsulation,
				FilterByLengthOfStraight = FilterByLengthOfStraight,
				FilterBySize_Round = FilterBySize_Round,
				FilterBySize_Rect = FilterBySize_Rect,
				ElementInsulation = ElementInsulation,

				MinStraightLength = MinStraightLength.Clone(),
				MaxStraightLength = MaxStraightLength.Clone(),
				MinRoundSize = MinRoundSize.Clone(),
				MaxRoundSize = MaxRoundSize.Clone(),
				MinRectHeight = MinRectHeight.Clone(),
				MaxRectHeight = MaxRectHeight.Clone(),
				MinRectWidth = MinRectWidth.Clone(),
				MaxRectWidth = MaxRectWidth.Clone(),

				HangerRod = HangerRod,
				HangerRodId = HangerRodId,
				Prefix = Prefix,
				SuffixNumber = SuffixNumber,

				AttachRodsToStructure = AttachRodsToStructure,
				RodEdgeToElementEdge = RodEdgeToElementEdge.Clone(),
				RodCenterToBearerEnd = RodCenterToBearerEnd.Clone(),

				RoundBearerLength = RoundBearerLength,
				BearerLengthRounding = BearerLengthRounding,
				RoundRodLength = RoundRodLength,
				RodLengthRounding = RodLengthRounding,

				HangerOffsetOption = HangerOffsetOption,
				HangerSpacingOption = HangerSpacingOption,
				OffsetFromEndLength = OffsetFromEndLength.Clone(),
				NumberOfHangers = NumberOfHangers,
				HangerSpacing = HangerSpacing.Clone(),

				AddAttachment = AddAttachment,
				AttachmentDescription = AttachmentDescription,
				RodExtensionLength = RodExtensionLength.Clone(),
				AreaOfInfluenceDiameter = AreaOfInfluenceDiameter.Clone(),
				ShowAreaOfInfluence = ShowAreaOfInfluence,

				SelectedBraceType = SelectedBraceType,
				AddLateralBracing = AddLateralBracing,
				LateralBracingSpacing = LateralBracingSpacing.Clone(),
				AddLongitudinalSplayedBracing = AddLongitudinalSplayedBracing,
				LongitudinalSplayedBracingSpacing = LongitudinalSplayedBracingSpacing.Clone(),
				HangerSource = HangerSource,

				AddFieldPoint = AddFieldPoint,
				FieldPoint_Status = FieldPoint_Status,
				FieldPoint_NamingPrefix = FieldPoint_NamingPrefix,
				FieldPoint_StartNumber = FieldPoint_StartNumber,
				FieldPoint_Description = FieldPoint_Description,
				FieldPoint_AppendData = FieldPoint_AppendData,

				ParallelRunGroupingRule = ParallelRunGroupingRule?.Clone() ?? new ParallelRunGroupingRule()
			};

			// Collection items are added after construction so that the clone's own getter creates
			// each collection with its change handler attached. The name parts are cloned one by
			// one so preview handlers attach to the clone's own parts.
			foreach (var item in Services)
				clone.Services.Add(item);

			foreach (var item in Materials)
				clone.Materials.Add(item);

			foreach (var item in HangerNameParts)
				clone.HangerNameParts.Add(item.Clone());

			return clone;
		}

		#endregion

		#region Baubles & Lights

		/// <summary>
		/// Builds out the HangerNameParts collection into the HangerNameFormat that's used later.
		/// </summary>
		/// <returns></returns>
		[XmlIgnore]
		public string HangerNameFormat { get => string.Join("", HangerNameParts.Select(x => x.DisplayValue)); }

		/// <summary>
		/// Fancy up the UI a little bit
		/// </summary>
		[XmlIgnore]
		public string HangerNamePreview { get => HangerNameFormat + SuffixNumber; }

		/// <summary>
		/// Gets or sets whether this specific <see cref="HangerPlacementRule"/> is being edited (selected) in a UI context.
		/// </summary>
		[XmlIgnore]
		public bool IsBeingEdited
		{
			get => Get<bool>();
			set => SetNotify(value);
		}

		/// <summary>
		/// Yes/No display text for <see cref="IsRack"/>.
		/// </summary>
		[XmlIgnore]
		public string RackHangersYesNo
		{
			get
			{
				if (IsRack == false)
					return "No";
				else 
					return "Yes";
			}
		}

		/// <summary>
		/// Get a string representation of the selected services.
		/// </summary>
		[XmlIgnore]
		public string SelectedServicesString
		{
			get
			{
				if (!FiltersByService)
					return "Any";

				// Services are joined with a comma and a newline so each one takes its own line on
				// the card. "Any" is shown whenever filtering is off, whatever the list holds.
				return string.Join(",\n", Services == null ? new ObservableCollection<string>() : Services);
			}
		}

		/// <summary>
		/// Get a string representation of the selected materials.
		/// </summary>
		[XmlIgnore]
		public string SelectedMaterialsString
		{
			get
			{
				if (!FiltersByMaterial)
					return "Any";

				return string.Join(",\n", Materials == null ? new ObservableCollection<string>() : Materials);
			}
		}
		#endregion

		#region Health Status
		/// <summary>
		/// Whether none of the non-placement conditions apply to this rule.
		/// </summary>
		[JsonIgnore]
		[XmlIgnore]
		public bool IsValidRule
		{
			get => Get<bool>();
			set => SetNotify(value);
		}

		/// <summary>
		/// The message of the first non-placement condition that applies, or empty when the rule is valid.
		/// </summary>
		[JsonIgnore]
		[XmlIgnore]
		public string Status
		{
			get => Get<string>();
			set => SetNotify(value);
		}

		/// <summary>
		/// We use this for showing or hiding the warning area in our collapsed card
		/// </summary>
		[JsonIgnore]
		[XmlIgnore]
		public double WarningBoxHeight
		{
			get => Get<double>();
			set => SetNotify(value);
		}

		[JsonIgnore]
		[XmlIgnore]
		public System.Windows.Media.Brush StatusBrush
		{
			get => Get<System.Windows.Media.Brush>();
			set => SetNotify(value);
		}
		#endregion

		#region IBIMProSettingsRule<TModel>
		public IBIMProSettingsRuleBase Clone()
		{
			return CloneHangerPlacementRule();
		}
		#endregion

		#region IBIMProSettingsRuleExpandable : IBIMProSettingsRule<HangerPlacementRule>
		public UserControl GetCollapsedCard()
		{
			return new HangerPlacementSettings_CollapsedCard() { };
		}

		public bool HasExpandedCard => true;

		public UserControl GetExpandedCard()
		{
			return new HangerPlacementSettings_ExpandedCard() { };
		}

		#endregion

		#region INotifyPropertyChanged

		/// <summary>
		/// Every SetNotifyValidate setter ends up here, so each edit reruns all conditions. Setters
		/// that use plain SetNotify, such as the bracing ones, change nothing in the status.
		/// </summary>
		protected override void Validate()
		{
			ComputeIsValidRule();
		}

		#region Bound IsValid

		/// <summary>
		/// <para>
		/// Loops through the two Error and Warning types that we have, checks thier IsInvalid funcs and shows the first.
		/// If no invalids are found, then our rule must be good to go :D
		/// </para>
		/// </summary>
		public void ComputeIsValidRule()
		{
			// Every condition runs in list order, so the first WontPlace_Error in the list wins
			// the Status message over any later warning. The warning checks read
			// rule.Hanger.HangerName without a null guard, so they depend on Hanger never being
			// null, which the Hanger getter's default supplies.
			IsValidRule = NonPlacementConditions.All(x => !x.IsInvalid(this));
			// The value 22 opens the warning strip on the collapsed card for one line of status
			// text, and 0 hides it when the rule is valid.
			WarningBoxHeight = IsValidRule ? 0 : 22;
			// Status shows only the first condition that applies, so reordering
			// NonPlacementConditions changes which message the user sees. The "Unknown Error"
			// fallback is reached only if a condition's result changes between this pass and the
			// All check above.
			Status = IsValidRule ? "" : (NonPlacementConditions.Where(x => x.IsInvalid(this)).Select(x => x.Message).FirstOrDefault() ?? "Unknown Error");
			// The brush follows the worst kind present rather than the message shown: an error
			// turns it red, otherwise a warning turns it goldenrod. With no condition applying it
			// falls to black.
			StatusBrush =
				NonPlacementConditions.OfType<WontPlace_Error>().Any(x => x.IsInvalid(this)) ? System.Windows.Media.Brushes.Red :
				NonPlacementConditions.OfType<WontPlace_Warn>().Any(x => x.IsInvalid(this)) ? System.Windows.Media.Brushes.Goldenrod :
				System.Windows.Media.Brushes.Black;
		}
		#endregion

		#region Non-placement conditions nested classes


		internal class HangerWontPlaceCondition
		{
			public Func<HangerPlacementRule, bool> IsInvalid;
			public string Message;
		}
		internal class WontPlace_Error : HangerWontPlaceCondition { }

		internal class WontPlace_Warn : HangerWontPlaceCondition { }

		#endregion

		#endregion

		#region Field Point 

		string global::FieldPoints.IPointPlacementSetting.Prefix => FieldPoint_NamingPrefix;
		/// <summary>
		/// The start number becomes the field point suffix in its decimal text form, for example 1
		/// becomes "1".
		/// </summary>
		string global::FieldPoints.IPointPlacementSetting.Suffix => FieldPoint_StartNumber.ToString();
		bool global::FieldPoints.IPointPlacementSetting.SupplementPointDescription => FieldPoint_AppendData;
		string global::FieldPoints.IPointPlacementSetting.Description => FieldPoint_Description;
		/// <summary>
		/// The status is passed on as the enum member name, for example "None".
		/// </summary>
		string global::FieldPoints.IPointPlacementSetting.Status => FieldPoint_Status.ToString();
		/// <summary>
		/// Points placed by this rule are always of the Hanger type.
		/// </summary>
		global::FieldPoints.FieldPointType global::FieldPoints.IPointPlacementSetting.Type => global::FieldPoints.FieldPointType.Hanger;

		#endregion
	}
}
