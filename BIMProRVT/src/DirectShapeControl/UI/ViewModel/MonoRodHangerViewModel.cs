/*
 * Wraps a mono-rod hanger settings object of type T for a bound UI, exposing its rotation, elbow
 * position, rod length, diameter, anchor, top hardware, beam clamps, washer and insulation values
 * as properties that raise change notifications. Most setters write straight into Model or
 * Model.Rod and then notify the property together with the flags derived from it. UpdateBySettings
 * merges several selected hangers into Model, where differing values become a varies marker, and
 * then ProcessMonoRodProperties and ProcessWasherStyledProperties rebuild the rod values and the
 * option lists. Setting Diameter cascades into RodDiameterUnit, which refreshes the anchor,
 * hanger-to-hanger and coupler lists. Many members read Model.Rod directly, so they need a rod to
 * be present.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using DirectShapeControl.UI.ViewModel.Dialogs;
using DirectShapeControl.UI.ViewModel.SelectLists;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeControl.Model.Utils;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;
using BradeLia.ViewModels;
using EvteRex.Commands;
using BradeLia.Maths;
using BradeLia.Net.Extensions.Primitives;
using DirectShapeControl.Model.Hardware.HangerWashers.Management;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Anchors;
using DirectShapeModel.PrimaryAnchors;

namespace DirectShapeControl.UI.ViewModel
{
    /// <summary>
    /// Generic over the settings type, so derived settings such as WasherStyledMonoHangerSettings
    /// can be wrapped; the new() constraint lets the parameterless constructor build a fresh T.
    /// </summary>
    public class MonoRodHangerViewModel<T> : IViewModel, ViewModel<T>, IHangerViewModel, ISizeableViewModel where T : MonoHangerSettings, new()
    {
        /// <summary>
        /// Backing list for AnchorsList; the getter hands out a new list built with ToList, so
        /// callers cannot change this one.
        /// </summary>
        private List<string> anchorsList;
        private List<string> hangerToHangerAttachmentList;
        private List<string> couplersList;
        /// <summary>
        /// Holds the Length last chosen for the rod diameter, while Model.Rod.Diameter keeps only
        /// its numeric Value.
        /// </summary>
        private Length rodDiameterUnit;
        private Length pipeSizeUnit;
        /// <summary>
        /// Held only in the view model and never written to Model; HasRule reports whether it is
        /// set.
        /// </summary>
        private DirectHangerPlacementRuleModel rule;

        public T Model { get; }
        public ICommand OpenAttachmentCommand { get; private set; }
        public HangerTypes ViewModelType => Model.HangerShape;

        public virtual bool IsMonoRodType => true;
        public virtual bool IsDuctStrapType => false;

        public HangerSettings AllProperties => Model.Clone();

        /// <summary>
        /// Kept through the base class Get and SetNotify store rather than on Model.
        /// </summary>
        public string HangerSizeDisplayValue
        {
            get { return Get<string>(); }
            set { SetNotify(value); }
        }

        /// <summary>
        /// Both IsRotationInverted and IsRotationVisible are computed from Rotation, so the setter
        /// raises their notifications as well.
        /// </summary>
        public HangerFittingRotation Rotation
        {
            get { return Model.Rotation; }
            set
            {
                Model.Rotation = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged("IsRotationInverted");
                NotifyPropertyChanged("IsRotationVisible");
            }
        }

        /// <summary>
        /// Hidden whenever IsRadius is true, and also when Rotation is anything other than DEFAULT
        /// or INVERTED; a null IsRadius still counts as not radius.
        /// </summary>
        public bool IsRotationVisible => IsRadius != true && (Rotation == HangerFittingRotation.DEFAULT || Rotation == HangerFittingRotation.INVERTED);

        /// <summary>
        /// Checkbox form of Rotation: true maps to INVERTED and false to DEFAULT, and writing
        /// through the Rotation setter keeps its dependent notifications firing.
        /// </summary>
        public bool IsRotationInverted
        {
            get { return Rotation == HangerFittingRotation.INVERTED; }
            set { Rotation = value ? HangerFittingRotation.INVERTED : HangerFittingRotation.DEFAULT; }
        }

        public double ElbowEvaluation
        {
            get { return Model.ElbowEvaluation; }
            set
            {
                // Values outside the 0 to 1 range, compared with a tolerance of 0.000001, are
                // dropped without any notification, so 1.01 or -0.5 leaves the stored value
                // unchanged.
                if (ScalarMath.IsLessThan(value, 0.0, 0.000001) || ScalarMath.IsGreaterThan(value, 1.0, 0.000001))
                {
                    return;
                }
                Model.ElbowEvaluation = value;
                NotifyPropertyChanged();
            }
        }

        public bool? IsRadius => Model.IsRadius;

        /// <summary>
        /// Disabled when the merged elbow position equals the varies marker, so a mixed selection
        /// cannot be edited as a single value.
        /// </summary>
        public bool IsElbowEvaluationEnabled => Model.ElbowEvaluation != Constants.VARIES_VALUE;

        public bool? IsPositionEvaluated
        {
            get { return Model.IsPositionEvaluated; }
            set
            {
                Model.IsPositionEvaluated = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// When Model.Rod is null, the getter returns null and the setter does nothing and raises
        /// no notification; the other rod override flags below follow the same rule.
        /// </summary>
        public bool? IsRodLengthOverridden
        {
            get { return Model.Rod?.IsLengthOverridden; }
            set
            {
                if (Model.Rod != null)
                {
                    Model.Rod.IsLengthOverridden = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public Length MonoRodLength
        {
            // Reads a missing rod as a length of 0 and always reports the value in fractional
            // foot-inches.
            get { return new Length(Model.Rod?.Length ?? 0, LengthUnits.FractionalFootInches); }
            set
            {
                if (Model.Rod != null)
                {
                    // A NaN length is stored as 0, and the notifications fire even when there is
                    // no rod.
                    Model.Rod.Length = Double.IsNaN(value.Value) ? 0 : value.Value;
                }
                NotifyPropertyChanged();
                NotifyPropertyChanged("IsRodLengthVaries");
            }
        }

        /// <summary>
        /// False when there is no rod, because a null length never equals the marker.
        /// </summary>
        public bool IsRodLengthVaries => Model.Rod?.Length == Constants.VARIES_VALUE;

        public List<DefaultItem> RodDiameters { get; private set; }

        /// <summary>
        /// After the list is replaced, the current anchor is reset to the first entry if it is not
        /// in the new list or holds the different-values marker; an empty list sets it to null. The
        /// setter needs a non-null list and a rod.
        /// </summary>
        public List<string> AnchorsList
        {
            get { return anchorsList?.ToList(); }
            set
            {
                anchorsList = value;
                NotifyPropertyChanged();
                if (!anchorsList.Contains(Model.Rod.Anchor) || Model.Rod.Anchor == Constants.DIFFERENT_VALUES)
                {
                    RodAnchor = anchorsList.FirstOrDefault();
                }
            }
        }

        public string Level
        {
            get { return Model.Level; }
            set
            {
                Model.Level = value;
                NotifyPropertyChanged();
            }
        }

        public bool? IsRodAnchorOverridden
        {
            get { return Model.Rod?.IsAnchorOverridden; }
            set
            {
                if (Model.Rod != null)
                {
                    Model.Rod.IsAnchorOverridden = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// If the rod diameter, rounded to E_DIGIT decimals, equals the varies marker, the anchor
        /// becomes DIFFERENT_VALUES whatever value was passed. When the helper check on the rod
        /// passes, RodTopHardware is then recomputed from the stored anchor name.
        /// </summary>
        public string RodAnchor
        {
            get { return Model.Rod.Anchor; }
            set
            {
                Model.Rod.Anchor = Math.Round(Model.Rod.Diameter, Constants.Geometry.E_DIGIT)
                    == Constants.VARIES_VALUE ? Constants.DIFFERENT_VALUES: value;
                if (HangerViewModelUtils.IsDifferentValuesAnchor(Model.Rod))
                {
                    Model.Rod.RodTopHardware = PrimaryAnchorManager.GetHardwareType(Model.Rod.Anchor);
                }
                NotifyPropertyChanged();
            }
        }

        public bool? IsRodDiameterOverridden
        {
            get { return Model.Rod?.IsDiameterOverridden; }
            set
            {
                if (Model.Rod != null)
                {
                    Model.Rod.IsDiameterOverridden = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Changing the diameter changes which anchors and couplers fit, so the setter rebuilds all
        /// three lists and then notifies every flag computed from the rod.
        /// </summary>
        public Length RodDiameterUnit
        {
            get { return rodDiameterUnit; }
            set
            {
                rodDiameterUnit = value;
                // Written before the lists are rebuilt, because GetCouplerProductsNames reads
                // Model.Rod.Diameter and the AnchorsList setter may reset the anchor.
                Model.Rod.Diameter = value.Value;
                AnchorsList = HangerViewModelUtils.GetAnchorsList(value);
                HangerToHangerAttachmentList = HangerViewModelUtils.GetHangerToHangerAttachments();
                CouplersList = HangerViewModelUtils.GetCouplerProductsNames(Model.Rod.Diameter);
                NotifyPropertyChanged();
                NotifyPropertyChanged("IsRodDiameterVaries");
                NotifyPropertyChanged("IsRodClamp");
                NotifyPropertyChanged("ClampTopOfBeam");
                NotifyPropertyChanged("ClampSide");
                NotifyPropertyChanged("IsTopConnectionVisible");
                NotifyPropertyChanged("BeamAttachmentSideMode");
                NotifyPropertyChanged("IsEnableTopConnection");
                NotifyPropertyChanged("IsHangerToHangerAttachment");
                NotifyPropertyChanged("IsRodToRodAttachment");
                NotifyPropertyChanged("IsAnchorAttachment");
            }
        }

        public bool IsRodDiameterVaries => Model.Rod.Diameter == Constants.VARIES_VALUE;

        /// <summary>
        /// Mirror of MepSize as a Length; the MepSize setter keeps the two in step.
        /// </summary>
        public Length PipeSizeUnit
        {
            get { return pipeSizeUnit; }
            set
            {
                pipeSizeUnit = value;
                Model.MepSize = value.Value;
                NotifyPropertyChanged();
                NotifyPropertyChanged("IsPipeSizeVaries");
            }
        }

        public bool IsPipeSizeVaries => Model.MepSize == Constants.VARIES_VALUE;

        /// <summary>
        /// Takes a value in decimal feet and looks up the anchor for the current anchor name at
        /// that diameter. If that anchor lists an equal diameter, that Length instance is used;
        /// otherwise a new decimal-feet Length is used. The anchor is then set to the found
        /// anchor's Number, or DIFFERENT_VALUES when none is found, which overwrites whatever the
        /// AnchorsList reset chose during the RodDiameterUnit cascade.
        /// </summary>
        public double Diameter
        {
            get { return Model.Rod.Diameter; }
            set
            {
                Model.Rod.Diameter = value;
                Length diameterLength = new Length(Model.Rod.Diameter, LengthUnits.DecimalFeet);
                Anchor anAcr = HangerViewModelUtils.GetNewAnchor(Model.Rod.Anchor, diameterLength);
                Length unit = anAcr?.Diameters.FirstOrDefault(d => d == diameterLength);

                RodDiameterUnit = unit ?? diameterLength;
                Model.Rod.Anchor = anAcr?.Number ?? Constants.DIFFERENT_VALUES;
            }
        }

        /// <summary>
        /// Stores the size and then pushes it into PipeSizeUnit as fractional foot-inches, so both
        /// properties report the same value.
        /// </summary>
        public double MepSize
        {
            get { return Model.MepSize; }
            set
            {
                Model.MepSize = value;
                Length pipeSizeUnit = new Length(value, LengthUnits.FractionalFootInches);
                PipeSizeUnit = pipeSizeUnit;
                NotifyPropertyChanged();
            }
        }

        public bool? IncludeInsulation
        {
            get { return Model.IncludeInsulation; }
            set
            {
                Model.IncludeInsulation = value;
                NotifyPropertyChanged();
            }
        }

        public bool? IsHangerTypeOverriden
        {
            get { return Model.IsHangerTypeOverriden; }
            set
            {
                Model.IsHangerTypeOverriden = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Falls back to ClassHangerType when no override text is set, so the UI still shows a
        /// type.
        /// </summary>
        public string OverridenHangerType
        {
            get
            {
                return !string.IsNullOrEmpty(Model.OverridenHangerType) ? Model.OverridenHangerType : Model.ClassHangerType;
            }
            set
            {
                Model.OverridenHangerType = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// DIFFERENT_VALUES is appended so that a merged selection holding that marker can be
        /// displayed; the collection is rebuilt on every read.
        /// </summary>
        public ObservableCollection<string> PossibleOverridenHangerTypes
        {
            get
            {
                var hangerTypes = Model.PossibleOverridens;
                hangerTypes.Add(Constants.DIFFERENT_VALUES);
                return new ObservableCollection<string>(hangerTypes);
            }
        }

        public DirectHangerPlacementRuleModel Rule
        {
            get { return rule; }
            set
            {
                rule = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged("HasRule");
            }
        }

        public bool HasRule => rule != null;

        public RodAttachmentSettings RodAttachmentSettings
        {
            get { return Model.RodAttachmentSettings; }
            set
            {
                Model.RodAttachmentSettings = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged("AttachmentName");
            }
        }

        /// <summary>
        /// Looks up the display name by the attached-to id, and uses INVALID_GUID when there are no
        /// attachment settings.
        /// </summary>
        public string AttachmentName => RodAttachmentSettingsController.GetInstance()
            .GetNameByAttachedTo(Model.RodAttachmentSettings?.AttachedToUniqueId ?? Constants.INVALID_GUID);

        public bool IsRodClamp => HangerViewModelUtils.IsBeamAttachment(Model.Rod);

        public bool ClampTopOfBeam
        {
            get { return Model.Rod.ClampTopOfBeam ?? false; }
            set
            {
                Model.Rod.ClampTopOfBeam = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Choosing Center also forces ClampTopOfBeam to false, which matches IsEnableTopConnection
        /// disabling the top connection for center clamps.
        /// </summary>
        public SideTopClampAttachment ClampSide
        {
            get { return Model.Rod.CloseClampAttachment; }
            set
            {
                Model.Rod.CloseClampAttachment = value;
                if (Model.Rod.CloseClampAttachment == SideTopClampAttachment.Center)
                {
                    Model.Rod.ClampTopOfBeam = false;
                    NotifyPropertyChanged("ClampTopOfBeam");
                }
                NotifyPropertyChanged("IsEnableTopConnection");
                NotifyPropertyChanged("ClampSide");
            }
        }

        public BeamAttachmentSideModes BeamAttachmentSideMode
        {
            get { return HangerViewModelUtils.GetBeamAttachmentSideMode(Model.Rod); }
        }

        /// <summary>
        /// Requires the top connection to be visible and the clamp to be anything other than
        /// Center; with no rod, the null comparison counts as not Center.
        /// </summary>
        public bool IsEnableTopConnection => IsTopConnectionVisible && Model.Rod?.CloseClampAttachment != SideTopClampAttachment.Center;

        public bool IsTopConnectionVisible => HangerViewModelUtils.IsTopConnectionVisible(Model.Rod);

        /// <summary>
        /// True only for Bolt or StrutNut top hardware; the cast cannot fail under the T
        /// constraint, so a null result comes only from a missing rod.
        /// </summary>
        public bool IsHangerToHangerAttachment
        {
            get
            {
                var model = Model as MonoHangerSettings;
                return model?.Rod?.RodTopHardware == RodTopHardware.Bolt || model?.Rod?.RodTopHardware == RodTopHardware.StrutNut;
            }
        }

        public List<string> HangerToHangerAttachmentList
        {
            get { return hangerToHangerAttachmentList; }
            set
            {
                hangerToHangerAttachmentList = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged("HangerToHangerAttachment");
            }
        }

        /// <summary>
        /// Reads as empty text unless the top hardware is a hanger-to-hanger type; written names
        /// that map to RodTopHardware.None are ignored, but the notification still fires.
        /// </summary>
        public string HangerToHangerAttachment
        {
            get
            {
                return IsHangerToHangerAttachment == false ? string.Empty : Model.Rod.RodTopHardware.GetDescription();
            }
            set
            {
                RodTopHardware topHardware = HangerViewModelUtils.GetHangerToHangerAttachment(value);
                if (topHardware != RodTopHardware.None)
                {
                    Model.Rod.RodTopHardware = topHardware;
                }

                NotifyPropertyChanged();
            }
        }

        public bool IsRodToRodAttachment => (Model as MonoHangerSettings)?.Rod?.RodTopHardware == RodTopHardware.Coupling;

        public bool IsAnchorAttachment => (Model as MonoHangerSettings)?.Rod?.RodTopHardware == RodTopHardware.Anchor;

        /// <summary>
        /// Reads as empty text unless the top hardware is Coupling, while the setter writes the
        /// coupling name whatever the hardware is.
        /// </summary>
        public string CouplerName
        {
            get { return IsRodToRodAttachment == false ? string.Empty : Model.Rod.CouplingRodToRodAttachment; }
            set
            {
                Model.Rod.CouplingRodToRodAttachment = value;
                NotifyPropertyChanged();
            }
        }

        public List<string> CouplersList
        {
            get { return couplersList; }
            set
            {
                couplersList = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged("CouplerName");
            }
        }

        /// <summary>
        /// Only washer-styled models carry this flag: other models read false, never null, and
        /// writes to them are ignored.
        /// </summary>
        public bool? IsHangerWasherOverriden
        {
            get
            {
                bool? methodLet = (Model as WasherStyledMonoHangerSettings)?.IsHangerWasherOverriden;
                return new bool?(methodLet ?? false);
            }
            set
            {
                WasherStyledMonoHangerSettings model = Model as WasherStyledMonoHangerSettings;
                if (model != null)
                {
                    model.IsHangerWasherOverriden = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string HangerWasher
        {
            get { return (Model as WasherStyledMonoHangerSettings)?.HangerWasher ?? string.Empty; }
            set
            {
                WasherStyledMonoHangerSettings model = Model as WasherStyledMonoHangerSettings;
                if (model != null)
                {
                    model.HangerWasher = value;
                    NotifyPropertyChanged();
                }
            }
        }
        /// <summary>
        /// The style is kept in the view-model store with Round as its default. Setting it writes
        /// the matching washer's name into HangerWasher, or DIFFERENT_VALUES when it is VARIES.
        /// </summary>
        public WasherTypes WasherStyle
        {
            get { return Get<WasherTypes>(nameof(WasherStyle), null, WasherTypes.Round); }
            set
            {
                HangerWasher = value != WasherTypes.VARIES ? HangerWasherManager.GetInstance().GetHangerWasherByType(value).Name : Constants.DIFFERENT_VALUES;
                SetNotify(value, "HangerWasher");
            }
        }

        public ObservableCollection<WasherTypes> PossibleWasherStyles
        {
            get { return Get<ObservableCollection<WasherTypes>>(); }
            set { SetNotify(value, "HasPossibleWasherStyles"); }
        }

        /// <summary>
        /// VARIES is always appended to the list, so a model that is not washer-styled gets only
        /// [VARIES], a count of 1, and this reads false.
        /// </summary>
        public bool HasPossibleWasherStyles => (PossibleWasherStyles?.Count ?? 0) > 1;

        public InsulationInsertsTypes InsulationInsert
        {
            get { return Model.InsulationInsert; }
            set 
            { 
                Model.InsulationInsert = value;
                NotifyPropertyChanged();
            }
        }

        public bool? IsInsulationInsertOverriden
        {
            get { return Model.IsInsulationInsertOverriden; }
            set 
            {
                Model.IsInsulationInsertOverriden = value;
                NotifyPropertyChanged();
            }
        }

        public ObservableCollection<InsulationInsertsTypes> PossibleInsulationInserts
        {
            get { return Get<ObservableCollection<InsulationInsertsTypes>>(); }
            set { SetNotify(value); }
        }

        public RodTopHardware SideBeamClamp
        {
            get { return Model.Rod.SideBeamAttachment; }
            set 
            {
                Model.Rod.SideBeamAttachment = value;
                NotifyPropertyChanged();
            }
        }

        public RodTopHardware CenterBeamClamp
        {
            get { return Model.Rod.CenterBeamAttachment; }
            set 
            {
                Model.Rod.CenterBeamAttachment = value;
                NotifyPropertyChanged();
            }
        }

        public bool? IsSideBeamClampOverriden
        {
            get { return Model.Rod.IsSideBeamClampOverriden; }
            set 
            {
                Model.Rod.IsSideBeamClampOverriden = value;
                NotifyPropertyChanged();
            }
        }

        public bool? IsCenterBeamClampOverriden
        {
            get { return Model.Rod.IsCenterBeamClampOverriden; }
            set 
            {
                Model.Rod.IsCenterBeamClampOverriden = value;
                NotifyPropertyChanged();
            }
        }

        public ObservableCollection<RodTopHardware> PossibleSideBeamClamp
        {
            get { return Get<ObservableCollection<RodTopHardware>>(); }
            set { SetNotify(value, "HasSideBeamClamp"); }
        }

        public ObservableCollection<RodTopHardware> PossibleCenterBeamClamp
        {
            get { return Get<ObservableCollection<RodTopHardware>>(); }
            set { SetNotify(value, "HasCenterBeamClamp"); }
        }

        /// <summary>
        /// Like HasPossibleWasherStyles, both clamp lists always include VARIES, so a choice exists
        /// only when there is more than one entry.
        /// </summary>
        public bool HasSideBeamClamp => (PossibleSideBeamClamp?.Count ?? 0) > 1;
        public bool HasCenterBeamClamp => (PossibleCenterBeamClamp?.Count ?? 0) > 1;

        /// <summary>
        /// Builds a new T, so the view model starts from that type's default settings.
        /// </summary>
        public MonoRodHangerViewModel() : this(new T())
        {
        }

        public MonoRodHangerViewModel(T model)
        {
            // A null model throws at once, so later members can use Model without checking it;
            // RodDiameters is loaded once here.
            Model = model ?? throw new ArgumentNullException(nameof(model));
            RodDiameters = HangerViewModelUtils.GetDiametersList();

            // Opens the attachment dialog with the current settings, and the callback assigns the
            // result through the property so AttachmentName refreshes.
            OpenAttachmentCommand = new Command(obj =>
            {
                RodAttachmentSettingsController.GetInstance().OpenAttachmentSettings(settings =>
                {
                    RodAttachmentSettings = settings;
                }, Model.RodAttachmentSettings);
            });

        }

        /// <summary>
        /// Resets the hanger to an empty state. MepSize goes through its property so PipeSizeUnit
        /// follows, but the rod fields are written directly and raise no notifications.
        /// </summary>
        public virtual void SetToUknown()
        {
            MepSize = 0;
            Model.Rod.Length = 0;
            Model.Rod.Diameter = 0;
            Model.Rod.Anchor = string.Empty;
            RodAttachmentSettings = new RodAttachmentSettings(RodAttachment.NONE, Constants.INVALID_GUID);
            Model.Rod.ClampTopOfBeam = false;
            Model.Rod.CloseClampAttachment = SideTopClampAttachment.None;
            Model.Rod.RodTopHardware = RodTopHardware.Anchor;
            Model.Rod.BeamType = BeamTypes.None;
            Model.Rod.CouplingRodToRodAttachment = string.Empty;
        }

        /// <summary>
        /// Each element must be a MonoHangerSettings, or the Cast throws when it is enumerated. The
        /// sequence is enumerated several times, so it should be a materialised collection.
        /// </summary>
        public virtual void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            var monoHangerSettings = hangerSettings.Cast<MonoHangerSettings>();

            Rotation = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(properties => properties.Rotation));
            // Copies the merged simple parameters onto Model using T's type; this has to run
            // before ProcessMonoRodProperties, which reads the merged MepSize.
            DirectShapeVariesParameterUtils.SetSimpleParametersToViewModel(hangerSettings, Model, typeof(T));
            RodAttachmentSettings = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(properties => properties.RodAttachmentSettings));
            ProcessMonoRodProperties(monoHangerSettings);

            ProcessWasherStyledProperties();

            NotifyPropertyChanged("ElbowEvaluation");
            NotifyPropertyChanged("IsRadius");
            NotifyPropertyChanged("IsRotationVisible");
            NotifyPropertyChanged("IsElbowEvaluationEnabled");
            NotifyPropertyChanged("IsPositionEvaluated");
        }

        /// <summary>
        /// Merges every rod into a fresh RodModel and copies its fields onto Model.Rod. Diameter is
        /// assigned before Anchor because the Diameter setter rewrites the anchor, and assigning
        /// the merged anchor afterwards restores it; RodAnchor is then notified by hand because the
        /// field was written directly.
        /// </summary>
        protected void ProcessMonoRodProperties(IEnumerable<MonoHangerSettings> monoHangerSettings)
        {
            // Rebuilds the pipe size Length from the MepSize that the earlier merge step stored in
            // Model.
            PipeSizeUnit = new Length(MepSize, LengthUnits.FractionalFootInches);

            var rodModels = monoHangerSettings.Select(properties => properties.Rod);
            var rod = new RodModel();
            DirectShapeVariesParameterUtils.SetSimpleParametersToRodModel(rodModels, rod);
            Model.Rod.RodTopHardware = rod.RodTopHardware;
            Model.Rod.CloseClampAttachment = rod.CloseClampAttachment;
            Model.Rod.ClampTopOfBeam = rod.ClampTopOfBeam;
            Model.Rod.BeamType = rod.BeamType;
            Model.Rod.CenterBeamAttachment = rod.CenterBeamAttachment;
            Model.Rod.SideBeamAttachment = rod.SideBeamAttachment;
            Model.Rod.IsCenterBeamClampOverriden = rod.IsCenterBeamClampOverriden;
            Model.Rod.IsSideBeamClampOverriden = rod.IsSideBeamClampOverriden;
            Diameter = rod.Diameter;
            Model.Rod.Anchor = rod.Anchor;
            NotifyPropertyChanged("RodAnchor");
            MonoRodLength = new Length(rod.Length, LengthUnits.FractionalFootInches);
            IsRodLengthOverridden = rod.IsLengthOverridden;
            IsRodDiameterOverridden = rod.IsDiameterOverridden;
            IsRodAnchorOverridden = rod.IsAnchorOverridden;
            CouplerName = rod.CouplingRodToRodAttachment;

            // VARIES is added to each option list so that a merged varies value has an entry the
            // combo box can show.
            List<InsulationInsertsTypes> possibleInsulationInserts = HangerSettings.GetPossibleInsulationInserts(Model.ClassHangerType);
            possibleInsulationInserts.Add(InsulationInsertsTypes.VARIES);
            PossibleInsulationInserts = new ObservableCollection<InsulationInsertsTypes>(possibleInsulationInserts);
            // A mixed insulation insert across the selection becomes the varies value, which is
            // why VARIES was added to the list just above.
            InsulationInsert = DirectShapeVariesParameterUtils.GetVariesValue(monoHangerSettings.Select(properties => properties.InsulationInsert));
            
            List<RodTopHardware> possibleSideClamps = DirectShapeConstants.BeamClampConstants.SideBeamClamps.ToList();
            possibleSideClamps.Add(RodTopHardware.VARIES);
            PossibleSideBeamClamp = new ObservableCollection<RodTopHardware>(possibleSideClamps);
            NotifyPropertyChanged("IsSideBeamClampOverriden");
            NotifyPropertyChanged("SideBeamClamp");

            List<RodTopHardware> possibleCenterClamps = DirectShapeConstants.BeamClampConstants.CenterBeamClamps.ToList();
            possibleCenterClamps.Add(RodTopHardware.VARIES);
            PossibleCenterBeamClamp = new ObservableCollection<RodTopHardware>(possibleCenterClamps);
            NotifyPropertyChanged("IsCenterBeamClampOverriden");
            NotifyPropertyChanged("CenterBeamClamp");
            NotifyPropertyChanged("PossibleOverridenHangerTypes");
            NotifyPropertyChanged("IsHangerTypeOverriden");
            NotifyPropertyChanged("IsInsulationInsertOverriden");
            NotifyPropertyChanged("IncludeInsulation");
        }

        /// <summary>
        /// Models that are not washer-styled get a list holding only VARIES, so
        /// HasPossibleWasherStyles reads false for them.
        /// </summary>
        void ProcessWasherStyledProperties()
        {
            List<WasherTypes> possibleWasherStyles = new List<WasherTypes>();

            if (Model is WasherStyledMonoHangerSettings model)
            {
                // The different-values marker maps to VARIES; otherwise the washer name is looked
                // up to recover its type. Setting WasherStyle writes a name back into
                // HangerWasher.
                WasherStyle = HangerWasher == Constants.DIFFERENT_VALUES ? WasherTypes.VARIES : HangerWasherManager.GetInstance().GetHangerWasherByName(model.HangerWasher).Type;
                possibleWasherStyles = HangerSettings.GetPossibleWasherStyles(Model.ClassHangerType).ToList();
            }

            possibleWasherStyles.Add(WasherTypes.VARIES);
            PossibleWasherStyles = new ObservableCollection<WasherTypes>(possibleWasherStyles);
            NotifyPropertyChanged("IsHangerWasherOverriden");
        }
    }

}
