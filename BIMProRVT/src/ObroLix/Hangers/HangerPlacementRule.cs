/*
 * Holds one hanger placement rule as a bindable settings object and reports whether the rule can
 * be placed. Each property's default comes from its getter, and most setters notify and then
 * re-run ComputeIsValidRule through Validate, so the status shown for a rule follows every edit.
 * That check evaluates NonPlacementConditions against the rule's own settings and against the
 * non-serialized lookup lists, which are filled from outside this class, and writes IsValidRule,
 * Status, StatusBrush and WarningBoxHeight. CloneHangerPlacementRule builds an independent copy.
 * The explicit interface members pass field point and attachment settings to their consumers under
 * the names those interfaces use.
 */
using ObroLix.Hangers.Views;
using ObroLix.HELPERS;
using FieldPoints;
using BradeLia.UI.Extensions;
using BradeLia.Maths.Units;
using BradeLia.Maths;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;
using Newtonsoft.Json;
using MelleVik.Commands;
using BradeLia.ViewModels;

namespace ObroLix.Hangers {
    /// <summary>
    /// One object serves the settings card UI, point placement, seismic bracing and hanger
    /// attachment, so a change made in the card is what those consumers read next.
    /// </summary>
    public class HangerPlacementRule : IViewModel, IBIMProSettingsRuleExpandable, IPointPlacementSetting, ISeismicBracingPlacementSetting, IHangerAttachmentRule {

        public bool IsSelected {
            get => Get(false);
            set => SetNotifyValidate(value);
        }

        /// <summary>
        /// Besides naming the rule, the name is echoed in the duplicate-name status message.
        /// </summary>
        public string RuleName {
            get => Get<string>();
            set => SetNotifyValidate(value);
        }
        /// <summary>
        /// The setter compares the incoming hanger with the one still stored, so the IsRack rules
        /// below see the old value; the default is a new HangerServicesView, whose HangerName is
        /// what the first error condition checks.
        /// </summary>
        public HangerServicesView Hanger {
            get => Get(() => new HangerServicesView());
            set {
                // IsRack is turned on only when switching from a non-bearer hanger to a bearer
                // hanger, so a user who cleared IsRack on a bearer hanger keeps that choice when
                // another bearer hanger is picked.
                if (value.IsBearerHanger && !Hanger.IsBearerHanger) {
                    IsRack = true;
                }
                // Any non-bearer hanger forces IsRack off, whatever it was before.
                if (!value.IsBearerHanger) {
                    IsRack = false;
                }
                // HangerImage is computed from Hanger, so it is notified here as well.
                SetNotifyValidate(value, "HangerImage");
            }
        }

        /// <summary>
        /// Not serialized and not stored: it reads Hanger.Image on each access, which is why the
        /// Hanger setter raises its change.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public ImageSource HangerImage {
            get => Hanger.Image;
        }
        public string HangerRod {
            get => Get<string>();
            set => SetNotifyValidate(value);
        }
        /// <summary>
        /// Stored beside HangerRod and copied by the clone; only HangerRod is checked by the status
        /// conditions.
        /// </summary>
        public int HangerRodId {
            get => Get<int>();
            set => SetNotifyValidate(value);
        }

        /// <summary>
        /// A plain auto-property: it raises no change, is not re-validated, and starts as
        /// FabricationPart unless set; the clone copies it.
        /// </summary>
        internal HangerSource HangerSource { get; set; } = HangerSource.FabricationPart;

        /// <summary>
        /// Defaults to true; the setter also notifies RackHangersYesNo, which is derived from it.
        /// </summary>
        public bool IsRack {
            get => Get(true);
            set => SetNotifyValidate(value, "RackHangersYesNo");
        }

        /// <summary>
        /// When false, Services is ignored by every condition and the services summary reads "Any".
        /// </summary>
        public bool FiltersByService {
            get => Get(false);
            set => SetNotifyValidate(value);
        }
        public ObservableCollection<string> Services {
            // The collection is created on first read with its change handler attached, so adding
            // or removing a service re-validates the rule.
            get => Get(() => InitializeCollection<string>(ServicesPicked_CollectionChanged));
            // Assigning a new collection notifies SelectedServicesString but does not re-validate
            // the rule.
            set => SetNotify(value, "SelectedServicesString");
        }
        /// <summary>
        /// Raises a change for the handler's own name rather than Services, so bindings to Services
        /// or SelectedServicesString are not refreshed by item changes.
        /// </summary>
        private void ServicesPicked_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            NotifyPropertyChanged(nameof(ServicesPicked_CollectionChanged));
            ComputeIsValidRule();
        }

        /// <summary>
        /// When false, Materials is ignored by every condition and the materials summary reads
        /// "Any".
        /// </summary>
        public bool FiltersByMaterial {
            get => Get(false);
            set => SetNotifyValidate(value);
        }

        /// <summary>
        /// Turning this on while ElementInsulation is still None fires the "Invalid Insulation
        /// selected." error.
        /// </summary>
        public bool FilterByInsulation {
            get => Get(false);
            set => SetNotifyValidate(value);
        }
        public bool FilterByLengthOfStraight {
            get => Get(false);
            set => SetNotifyValidate(value);
        }
        public bool FilterBySize_Round {
            get => Get(false);
            set => SetNotifyValidate(value);
        }
        public bool FilterBySize_Rect {
            get => Get(false);
            set => SetNotifyValidate(value);
        }
        public ObservableCollection<string> Materials {
            get => Get(() => {
                return InitializeCollection<string>(MaterialsPicked_CollectionChanged);
            });
            set => SetNotify(value, "SelectedMaterialsString");
        }
        /// <summary>
        /// Mirrors the Services handler: raises its own name and re-runs the status check on every
        /// add, remove or clear.
        /// </summary>
        private void MaterialsPicked_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            NotifyPropertyChanged(nameof(MaterialsPicked_CollectionChanged));
            ComputeIsValidRule();
        }
        /// <summary>
        /// Defaults to None, which the insulation error treats as no selection.
        /// </summary>
        public InsulationOptions ElementInsulation {
            get => Get(InsulationOptions.None);
            set => SetNotifyValidate(value);
        }

        /// <summary>
        /// Defaults to 1 and MaxStraightLength to 8, both in FractionalFootInches; no status
        /// condition reads the length or size bounds, so any pair of values passes the check.
        /// </summary>
        public Length MinStraightLength {
            get {
                return Get(() => new Length(1, LengthUnits.FractionalFootInches));
            }
            set => SetNotifyValidate(value);
        }
        public Length MaxStraightLength {
            get {
                return Get(() => new Length(8, LengthUnits.FractionalFootInches));
            }
            set => SetNotifyValidate(value);
        }
        /// <summary>
        /// Round size bounds default to 0.25 and 48 in FractionalInches.
        /// </summary>
        public Length MinRoundSize {
            get {
                return Get(() => new Length(0.25, LengthUnits.FractionalInches));
            }
            set => SetNotifyValidate(value);
        }
        public Length MaxRoundSize {
            get {
                return Get(() => new Length(48, LengthUnits.FractionalInches));
            }
            set => SetNotifyValidate(value);
        }
        /// <summary>
        /// Rectangular width and height bounds default to the same 0.25 to 48 FractionalInches
        /// range as round sizes.
        /// </summary>
        public Length MinRectWidth {
            get {
                return Get(() => new Length(0.25, LengthUnits.FractionalInches));
            }
            set => SetNotifyValidate(value);
        }
        public Length MinRectHeight {
            get {
                return Get(() => new Length(0.25, LengthUnits.FractionalInches));
            }
            set => SetNotifyValidate(value);
        }
        public Length MaxRectWidth {
            get {
                return Get(() => new Length(48, LengthUnits.FractionalInches));
            }
            set => SetNotifyValidate(value);
        }
        public Length MaxRectHeight {
            get {
                return Get(() => new Length(48, LengthUnits.FractionalInches));
            }
            set => SetNotifyValidate(value);
        }

        /// <summary>
        /// Defaults to Run, with OffsetFromEndLength defaulting to 1 in FractionalFootInches.
        /// </summary>
        public HangerOffsetOptions HangerOffsetOption {
            get => Get(HangerOffsetOptions.Run);
            set => SetNotifyValidate(value);
        }
        public Length OffsetFromEndLength {
            get => Get(() => new Length(1, LengthUnits.FractionalFootInches));
            set => SetNotifyValidate(value);
        }

        /// <summary>
        /// Defaults to Spacing; HangerSpacing (8 FractionalFootInches) and NumberOfHangers (3) each
        /// keep their own stored value whichever option is chosen.
        /// </summary>
        public HangerSpacingOptions HangerSpacingOption {
            get => Get(HangerSpacingOptions.Spacing);
            set => SetNotifyValidate(value);
        }
        public Length HangerSpacing {
            get => Get(() => new Length(8, LengthUnits.FractionalFootInches));
            set => SetNotifyValidate(value);
        }
        public int NumberOfHangers {
            get => Get(3);
            set => SetNotifyValidate(value);
        }

        /// <summary>
        /// This flag and the rod, bearer and rounding lengths that follow re-validate on change,
        /// though no status condition reads them.
        /// </summary>
        public bool AttachRodsToStructure {
            get => Get(false);
            set => SetNotifyValidate(value);
        }
        public Length RodEdgeToElementEdge {
            get => Get(() => new Length(1, LengthUnits.FractionalInches));
            set => SetNotifyValidate(value);
        }
        public Length RodCenterToBearerEnd {
            get => Get(() => new Length(1, LengthUnits.FractionalInches));
            set => SetNotifyValidate(value);
        }
        public bool RoundBearerLength {
            get => Get(false);
            set => SetNotifyValidate(value);
        }
        public Length BearerLengthRounding {
            get => Get(() => new Length(1, LengthUnits.FractionalInches));
            set => SetNotifyValidate(value);
        }
        /// <summary>
        /// Created on first read with the handler that wires each part, so parts added through this
        /// getter are tracked; the setter only notifies.
        /// </summary>
        public ObservableCollection<HangerNamePart> HangerNameParts {
            get => Get(() => InitializeCollection<HangerNamePart>(HangerNameParts_CollectionChanged));
            set => SetNotify(value);
        }
        /// <summary>
        /// Subscribes to each added part and unsubscribes from each removed one, so edits inside a
        /// part refresh the name preview without keeping removed parts attached.
        /// </summary>
        private void HangerNameParts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.NewItems != null) {
                foreach (var newItem in e.NewItems) {
                    ((HangerNamePart)newItem).PropertyChanged += Item_PropertyChanged;
                }
            }

            if (e.OldItems != null) {
                foreach (var oldItem in e.OldItems) {
                    ((HangerNamePart)oldItem).PropertyChanged -= Item_PropertyChanged;
                }
            }

            // The collection's own name and the preview are both raised, since adding, removing or
            // reordering parts changes the joined name.
            NotifyPropertyChanged(nameof(HangerNameParts));
            NotifyPropertyChanged(nameof(HangerNamePreview));
        }
        /// <summary>
        /// Raised for any property of any tracked part, IsSelected included, so the preview
        /// refreshes even when its text is unchanged.
        /// </summary>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            NotifyPropertyChanged(nameof(HangerNamePreview));
        }
        /// <summary>
        /// Defaults to "1"; with no name parts the preview is just "1".
        /// </summary>
        public string SuffixNumber {
            get => Get("1");
            // The preview is the joined name parts followed by this suffix, so it is notified too.
            set => SetNotifyValidate(value, "HangerNamePreview");
        }

        /// <summary>
        /// Defaults to true; turning it off makes EnableAreaOfInfluence and EnableRodLengthRound
        /// false whatever their own flags hold.
        /// </summary>
        public bool AddAttachment {
            get => Get(true);
            // The two Enable flags depend on AddAttachment, so they are notified with it.
            set => SetNotifyValidate(value, new List<string> { "EnableAreaOfInfluence", "EnableRodLengthRound" });
        }
        public string AttachmentDescription {
            get => Get<string>();
            set => SetNotifyValidate(value);
        }
        public Length RodExtensionLength {
            get => Get(() => new Length(1, LengthUnits.FractionalInches));
            set => SetNotifyValidate(value);
        }
        /// <summary>
        /// Defaults to 3 in FractionalInches; the rod extension and rod rounding lengths default to
        /// 1.
        /// </summary>
        public Length AreaOfInfluenceDiameter {
            get => Get(() => new Length(3, LengthUnits.FractionalInches));
            set => SetNotifyValidate(value);
        }
        public bool ShowAreaOfInfluence {
            get => Get(false);
            // Unlike most setters, this one notifies without re-validating.
            set => SetNotify(value, "EnableAreaOfInfluence");
        }
        /// <summary>
        /// Re-validates on change even though its own flag, RoundRodLength, does not.
        /// </summary>
        public Length RodLengthRounding {
            get => Get(() => new Length(1, LengthUnits.FractionalInches));
            set => SetNotifyValidate(value);
        }
        public bool RoundRodLength {
            get => Get(false);
            set => SetNotify(value, "EnableRodLengthRound");
        }
        /// <summary>
        /// True only when attachments are added and rod rounding is on.
        /// </summary>
        public bool EnableRodLengthRound {
            get {
                return AddAttachment && RoundRodLength;
            }
        }
        /// <summary>
        /// True only when attachments are added and the area of influence is shown; with
        /// AddAttachment false it stays false even if ShowAreaOfInfluence is true.
        /// </summary>
        public bool EnableAreaOfInfluence {
            get {
                return AddAttachment && ShowAreaOfInfluence;
            }
        }

        /// <summary>
        /// Bracing settings notify but do not re-validate, since no condition reads them.
        /// </summary>
        public BraceType SelectedBraceType {
            get => Get(BraceType.Cable);
            set => SetNotify(value);
        }
        public bool AddLateralBracing {
            get => Get(false);
            set => SetNotify(value);
        }
        public Length LateralBracingSpacing {
            get => Get(() => new Length(1, LengthUnits.FractionalInches));
            set => SetNotify(value);
        }
        public bool AddLongitudinalSplayedBracing {
            get => Get(false);
            set => SetNotify(value);
        }
        public Length LongitudinalSplayedBracingSpacing {
            get => Get(() => new Length(1, LengthUnits.FractionalInches));
            set => SetNotify(value);
        }

        /// <summary>
        /// Field point settings re-validate on change; they reach point placement through the
        /// IPointPlacementSetting members at the end of the class.
        /// </summary>
        public bool AddFieldPoint {
            get => Get(false);
            set => SetNotifyValidate(value);
        }
        public FieldPointStatus FieldPoint_Status {
            get => Get(FieldPointStatus.None);
            set => SetNotifyValidate(value);
        }

        /// <summary>
        /// Defaults to an empty string and is passed on unchanged as the point prefix.
        /// </summary>
        public string FieldPoint_NamingPrefix {
            get => Get("");
            set => SetNotifyValidate(value);
        }

        /// <summary>
        /// Defaults to 1, which point placement receives as the suffix "1".
        /// </summary>
        public int FieldPoint_StartNumber {
            get => Get(1);
            set => SetNotifyValidate(value);
        }
        public string FieldPoint_Description {
            get => Get("");
            set => SetNotifyValidate(value);
        }
        public bool FieldPoint_AppendData {
            get => Get(false);
            set => SetNotifyValidate(value);
        }

        /// <summary>
        /// Defaults to a new grouping rule; the clone copies it through its own Clone, or creates a
        /// new one if it is null.
        /// </summary>
        public ParallelRunGroupingRule ParallelRunGroupingRule {
            get => Get(() => new ParallelRunGroupingRule());
            set => SetNotifyValidate(value);
        }

        /// <summary>
        /// Defaults to "H-" and is still copied by the clone, but HangerNameFormat and
        /// HangerNamePreview never read it.
        /// </summary>
        [Obsolete("Replaced By HangerNameFormat which is built out by our HangerNameParts")]
        public string Prefix {
            get => Get("H-");
            set => SetNotifyValidate(value);
        }
        #region XmlIgnore
        /// <summary>
        /// Starts empty; the "do not exist in this model" warning for services fires only when
        /// every selected service is listed here, so with this list empty it never fires.
        /// </summary>
        [XmlIgnore] public List<string> UnfoundServices { get; set; } = new List<string>();

        /// <summary>
        /// Starts empty; with FiltersByService on and this list empty, the "current element
        /// selection" services warning fires for any selection, since no service can be found here.
        /// </summary>
        [XmlIgnore] public List<string> ServicesFromElementSelection { get; set; } = new List<string>();

        [XmlIgnore] public List<string> UnfoundMaterials { get; set; } = new List<string>();

        [XmlIgnore] public List<string> MaterialsFromElementSelection { get; set; } = new List<string>();

        /// <summary>
        /// The lookup lists are not serialized, so after a load they are empty until filled again
        /// and the warnings that read them reflect that state.
        /// </summary>
        [XmlIgnore] public List<string> UnfoundHangerRods { get; set; } = new List<string>();

        [XmlIgnore] public List<string> UnfoundHangers { get; set; } = new List<string>();

        /// <summary>
        /// With this list empty, the "not valid for the current element selection" warning fires
        /// for any chosen hanger.
        /// </summary>
        [XmlIgnore] public List<HangerServicesView> ValidHangersForElementSelection { get; set; } = new List<HangerServicesView>();

        /// <summary>
        /// A condition is a predicate over a rule plus the message to show when it returns true;
        /// the predicate takes the rule as its argument instead of capturing one.
        /// </summary>
        internal class HangerWontPlaceCondition {
            public Func<HangerPlacementRule, bool> IsInvalid;
            public string Message;
        }
        /// <summary>
        /// The two subclasses add no members; their type alone marks severity, which
        /// ComputeIsValidRule reads with OfType.
        /// </summary>
        internal class WontPlace_Error : HangerWontPlaceCondition { }
        internal class WontPlace_Warn : HangerWontPlaceCondition { }

        /// <summary>
        /// Each rule gets its own list from this initializer, clones included; the first five
        /// entries are errors and the rest warnings, and list order sets which message is shown.
        /// </summary>
        [XmlIgnore()]
        internal List<HangerWontPlaceCondition> NonPlacementConditions { get; set; } = new List<HangerWontPlaceCondition> {
            new WontPlace_Error {
                // Errors block placement outright; the conditions below are warnings about the
                // current model or element selection.
                IsInvalid = rule => rule.Hanger?.HangerName == null,
                Message = "Please select a hanger."
            },
            new WontPlace_Error {
                IsInvalid = rule => string.IsNullOrEmpty( rule.HangerRod ),
                Message = "Invalid Hanger Rod."
            },
            new WontPlace_Error {
                IsInvalid = rule => rule.FiltersByService && rule.Services.Count == 0,
                Message = "1 or more Services required for per rule."
            },
            new WontPlace_Error {
                IsInvalid = rule => rule.FiltersByMaterial && rule.Materials.Count == 0,
                Message = "1 or more Materials required for per rule."
            },
            new WontPlace_Error {
                IsInvalid = rule => rule.FilterByInsulation && rule.ElementInsulation == InsulationOptions.None,
                Message = "Invalid Insulation selected."
            },
            new WontPlace_Warn {
                IsInvalid = rule => !rule.ValidHangersForElementSelection.Contains(rule.Hanger),
                Message = "The selected hanger is not valid for the current element selection."
            },
            new WontPlace_Warn {
                IsInvalid = rule => rule.UnfoundHangers.Contains(rule.Hanger.HangerName),
                Message = "The selected hanger does not exist in this model."
            },
            new WontPlace_Warn {
                IsInvalid = rule => rule.FiltersByService && rule.Services.All(y => !rule.Hanger.AvailableServices.Contains( y )),
                Message = "The selected hanger can not be placed on any of the selected services."
            },
            new WontPlace_Warn {
                IsInvalid = rule => rule.FiltersByService && rule.Services.All(x => rule.UnfoundServices.Contains( x )),
                Message = "Selected services do not exist in this model."
            },
            new WontPlace_Warn {
                IsInvalid = rule => rule.FiltersByService && rule.Services.All(x => !rule.ServicesFromElementSelection.Contains( x )),
                Message = "Selected services do not exist in the current element selection."
            },
            new WontPlace_Warn {
                IsInvalid = rule => rule.FiltersByMaterial && rule.Materials.All(x => rule.UnfoundMaterials.Contains( x )),
                Message = "Selected materials do not exist in this model."
            },
            new WontPlace_Warn {
                IsInvalid = rule => rule.FiltersByMaterial && rule.Materials.All(x => !rule.MaterialsFromElementSelection.Contains( x )),
                Message = "Selected materials do not exist in the current element selection."
            },
            new WontPlace_Warn {
                IsInvalid = rule => rule.UnfoundHangerRods.Contains( rule.HangerRod ),
                Message = "The selected hanger rod does not exist in this model."
            },
        };
        #endregion

        #region Additional UI Methods
        /// <summary>
        /// Sets IsValidRule before WarningBoxHeight because the height is derived from it; here it
        /// always comes out as 22.
        /// </summary>
        private void markAsDuplicateNameRule() {
            IsValidRule = false;
            WarningBoxHeight = IsValidRule ? 0 : 22;
            // For a rule named "Rule A" the status reads "Duplicate name exists (Rule A).".
            Status = $"Duplicate name exists ({this.RuleName}).";
            StatusBrush = Brushes.Red;
        }

        /// <summary>
        /// Runs from Validate, from both collection handlers and from direct calls; the conditions
        /// are re-evaluated on each pass, so the results always reflect current state.
        /// </summary>
        public void ComputeIsValidRule() {
            // A duplicate name overrides every other check: the rule is marked invalid and the
            // condition list is not evaluated at all.
            if (this.HasDuplicateName) {
                markAsDuplicateNameRule();
                return;
            }
            // The rule counts as valid only when no condition fires, warnings included, so a
            // warning alone also shows the status box; the colour separates the two.
            IsValidRule = NonPlacementConditions.All(x => !x.IsInvalid(this));
            // The warning box is 22 tall when any condition fires, error or warning, and collapses
            // to 0 otherwise.
            WarningBoxHeight = IsValidRule ? 0 : 22;
            // Status shows the first firing condition in list order, so the order of
            // NonPlacementConditions sets which message wins; errors are listed first so they take
            // priority over warnings.
            var headlineMessage = IsValidRule ? "" : NonPlacementConditions.Where(x => x.IsInvalid(this)).Select(x => x.Message).FirstOrDefault() ?? "Unknown Error";
            Status = headlineMessage;
            // Example: with FiltersByService on and Services empty, the services error fires, and
            // because All over an empty list is true, the services warnings fire too; Status shows
            // the error's message and the brush is red.
            var shouldShowError = NonPlacementConditions.OfType<WontPlace_Error>().Any(x => x.IsInvalid(this));
            var shouldShowWarn = NonPlacementConditions.OfType<WontPlace_Warn>().Any(x => x.IsInvalid(this));
            // Red when any error fires, goldenrod when only warnings fire, black when nothing
            // fires.
            StatusBrush = shouldShowError ? Brushes.Red : shouldShowWarn ? Brushes.Goldenrod : Brushes.Black;
        }
        /// <summary>
        /// A plain property with no notification; this class only reads it, so setting it alone
        /// does not update Status until ComputeIsValidRule runs again.
        /// </summary>
        internal bool HasDuplicateName { get; set; }
        #endregion
        #region Model Methods
        /// <summary>
        /// Copies the non-serialized lookup lists as new lists so the clone can be checked on its
        /// own; Length values are cloned, but BearerLengthRounding and RodLengthRounding are
        /// assigned directly.
        /// </summary>
        public HangerPlacementRule CloneHangerPlacementRule() {
            // The initializer runs each setter in order, and most of them re-run the status check
            // on the new rule; the lookup lists come first so those checks see them, and IsRack
            // comes after Hanger so the copied value replaces whatever the Hanger setter chose.
            // HasDuplicateName is not copied and starts false.
            var newRule = new HangerPlacementRule {
                UnfoundServices = UnfoundServices.ToList(),
                UnfoundMaterials = UnfoundMaterials.ToList(),
                UnfoundHangerRods = UnfoundHangerRods.ToList(),
                UnfoundHangers = UnfoundHangers.ToList(),
                ServicesFromElementSelection = ServicesFromElementSelection.ToList(),
                MaterialsFromElementSelection = MaterialsFromElementSelection.ToList(),
                ValidHangersForElementSelection = ValidHangersForElementSelection.ToList(),

                RuleName = this.RuleName,
                Hanger = Hanger.Clone(),
                IsRack = IsRack,
                FiltersByService = this.FiltersByService,
                FiltersByMaterial = this.FiltersByMaterial,
                FilterByInsulation = this.FilterByInsulation,
                FilterByLengthOfStraight = this.FilterByLengthOfStraight,
                FilterBySize_Round = this.FilterBySize_Round,
                FilterBySize_Rect = this.FilterBySize_Rect,
                ElementInsulation = this.ElementInsulation,
                MinStraightLength = this.MinStraightLength.Clone(),
                MaxStraightLength = this.MaxStraightLength.Clone(),
                MinRoundSize = this.MinRoundSize.Clone(),
                MaxRoundSize = this.MaxRoundSize.Clone(),
                MinRectHeight = this.MinRectHeight.Clone(),
                MaxRectHeight = MaxRectHeight.Clone(),
                MinRectWidth = this.MinRectWidth.Clone(),
                MaxRectWidth = MaxRectWidth.Clone(),
                HangerRod = this.HangerRod,
                HangerRodId = this.HangerRodId,
                Prefix = Prefix,
                SuffixNumber = this.SuffixNumber,
                AttachRodsToStructure = this.AttachRodsToStructure,
                RodEdgeToElementEdge = this.RodEdgeToElementEdge.Clone(),
                RodCenterToBearerEnd = this.RodCenterToBearerEnd.Clone(),
                RoundBearerLength = this.RoundBearerLength,
                BearerLengthRounding = this.BearerLengthRounding,
                RoundRodLength = this.RoundRodLength,
                RodLengthRounding = this.RodLengthRounding,
                HangerOffsetOption = this.HangerOffsetOption,
                HangerSpacingOption = this.HangerSpacingOption,
                OffsetFromEndLength = this.OffsetFromEndLength.Clone(),
                NumberOfHangers = this.NumberOfHangers,
                HangerSpacing = this.HangerSpacing.Clone(),

                AddAttachment = AddAttachment,
                AttachmentDescription = this.AttachmentDescription,
                RodExtensionLength = RodExtensionLength.Clone(),
                AreaOfInfluenceDiameter = AreaOfInfluenceDiameter.Clone(),
                ShowAreaOfInfluence = ShowAreaOfInfluence,

                AddFieldPoint = AddFieldPoint,
                FieldPoint_Status = FieldPoint_Status,
                FieldPoint_NamingPrefix = FieldPoint_NamingPrefix,
                FieldPoint_StartNumber = this.FieldPoint_StartNumber,
                FieldPoint_Description = this.FieldPoint_Description,
                FieldPoint_AppendData = this.FieldPoint_AppendData,
                SelectedBraceType = this.SelectedBraceType,
                AddLateralBracing = this.AddLateralBracing,
                LateralBracingSpacing = this.LateralBracingSpacing.Clone(),
                AddLongitudinalSplayedBracing = this.AddLongitudinalSplayedBracing,
                LongitudinalSplayedBracingSpacing = this.LongitudinalSplayedBracingSpacing.Clone(),
                HangerSource = this.HangerSource,
                ParallelRunGroupingRule = this.ParallelRunGroupingRule?.Clone() ?? new ParallelRunGroupingRule(),
                // mutable collections
            };
            // Services, Materials and HangerNameParts are filled after construction so the clone's
            // own CollectionChanged handlers, created by the getters, see every item; name parts
            // are cloned so edits don't reach the source rule.
            foreach (var service in this.Services) {
                // Each Add raises the clone's collection handler, so the status check runs once
                // per copied service and once per copied material.
                newRule.Services.Add(service);
            }
            foreach (var material in this.Materials) {
                newRule.Materials.Add(material);
            }
            foreach (var part in this.HangerNameParts) {
                newRule.HangerNameParts.Add(part.Clone());
            }
            return newRule;
        }

        /// <summary>
        /// Example: a text part "H" with delimiter "-" followed by a property part "H2" with
        /// delimiter "-" gives "H-H2-"; with suffix "1" the preview is "H-H2-1".
        /// </summary>
        [XmlIgnore]
        public string HangerNameFormat {
            // Joins each part's DisplayValue with no separator, in collection order;
            // SortHangerNameParts sets that order.
            get => string.Join("", HangerNameParts.Select(x => x.DisplayValue));
        }
        [XmlIgnore]
        public string HangerNamePreview {
            get => HangerNameFormat + SuffixNumber;
        }
        /// <summary>
        /// Not serialized and not re-validated; it only notifies bindings.
        /// </summary>
        [XmlIgnore]
        public bool IsBeingEdited {
            get => Get(() => false);
            set => SetNotify(value);
        }

        [XmlIgnore]
        public string RackHangersYesNo {
            get {
                return IsRack ? "Yes" : "No";
            }
        }
        /// <summary>
        /// Joins the selected services with a comma and line break, so "A" and "B" give "A,\nB";
        /// with the filter on and nothing selected it is an empty string.
        /// </summary>
        [XmlIgnore]
        public string SelectedServicesString {
            get =>
                FiltersByService ? $"{string.Join(",\n", this.Services ?? new ObservableCollection<string>())}"
                : "Any";
        }
        [XmlIgnore]
        public string SelectedMaterialsString {
            get =>
                FiltersByMaterial ? $"{string.Join(",\n", this.Materials ?? new ObservableCollection<string>())}"
                : "Any";
        }
        /// <summary>
        /// Starts false and stays false until a status check has run on this instance.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool IsValidRule {
            get => Get(() => false);
            set => SetNotify(value);
        }
        [JsonIgnore]
        [XmlIgnore]
        public string Status {
            get => Get<string>();
            set => SetNotify(value);
        }
        [JsonIgnore]
        [XmlIgnore]
        public double WarningBoxHeight {
            get => Get(() => 0d);
            set => SetNotify(value);
        }
        /// <summary>
        /// Null until a status check assigns red, goldenrod or black.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public Brush StatusBrush {
            get => Get<Brush>();
            set => SetNotify(value);
        }

        /// <summary>
        /// Sorts a copy and rebuilds the collection so the change handlers unsubscribe and
        /// resubscribe each part; relies on HangerNamePart being comparable, since List.Sort throws
        /// otherwise.
        /// </summary>
        public void SortHangerNameParts() {

            var list = HangerNameParts?.ToList();
            if (list == null) {
                return;
            }
            // List.Sort is not stable, so parts with equal Order may come out in either order
            // relative to each other.
            list.Sort();
            HangerNameParts.Clear();

            foreach (var item in list) {
                HangerNameParts.Add(item);
            }

        }

        /// <summary>
        /// Runs the full status check whenever a SetNotifyValidate setter fires.
        /// </summary>
        protected override void Validate() {
            ComputeIsValidRule();
        }
        #endregion

        #region IBIMProSettingsRu

        /// <summary>
        /// Returns the full CloneHangerPlacementRule copy typed as the settings base interface.
        /// </summary>
        public IBIMProSettingsRuleBase Clone() {
            return CloneHangerPlacementRule();
        }


        /// <summary>
        /// A new control is created on each call; the expanded card is built the same way.
        /// </summary>
        public System.Windows.Controls.UserControl GetCollapsedCard() {
            return new Hangers.UI.HangerPlacementSettings_CollapsedCard();
        }
        public bool HasExpandedCard => true;
        public UserControl GetExpandedCard() {
            return new Hangers.UI.HangerPlacementSettings_ExpandedCard();
        }
        #endregion

        #region IPointPlacementSetting

        /// <summary>
        /// The point placement members are explicit, so they are reached only through
        /// IPointPlacementSetting and do not clash with the rule's own Prefix and Status.
        /// </summary>
        string IPointPlacementSetting.Prefix {
            get => FieldPoint_NamingPrefix;
        }

        string IPointPlacementSetting.Suffix {
            // The start number is passed as the suffix, e.g. 1 becomes "1".
            get => FieldPoint_StartNumber.ToString();
        }

        bool IPointPlacementSetting.SupplementPointDescription {
            get => FieldPoint_AppendData;
        }
        string IPointPlacementSetting.Description {
            get => FieldPoint_Description;
        }
        string IPointPlacementSetting.Status {
            // The status is passed as the enum member name.
            get => FieldPoint_Status.ToString();
        }
        /// <summary>
        /// Always Hanger, whatever the rule's settings.
        /// </summary>
        FieldPointType IPointPlacementSetting.Type {
            get => FieldPointType.Hanger;
        }
        /// <summary>
        /// The attachment members read the rule's current values on each access, so a later edit is
        /// seen by the next read.
        /// </summary>
        string IHangerAttachmentRule.AttachmentDescription => AttachmentDescription;

        Length IHangerAttachmentRule.AreaOfInfluenceDiameter => AreaOfInfluenceDiameter;

        bool IHangerAttachmentRule.RoundRodLength => RoundRodLength;

        Length IHangerAttachmentRule.RodLengthRounding => RodLengthRounding;

        Length IHangerAttachmentRule.RodExtensionLength => RodExtensionLength;

        #endregion
    }
}
