/*
 * Presents one mono-rod hanger settings object (Model) to a data-bound UI: most properties read
 * and write straight through to Model or Model.Rod and then raise change notifications for every
 * property derived from the same data. UpdateBySettings merges many selected hangers into this
 * single Model, where a field that differs between them holds the VARIES_VALUE or DIFFERENT_VALUES
 * marker. It then rebuilds the option lists in a fixed order. Setting RodDiameterUnit regenerates
 * the anchor, hanger-to-hanger and coupler lists, and the AnchorsList setter can then reassign
 * RodAnchor, so diameter, anchor and hardware form one chain of updates. Some members guard
 * against a null Model.Rod, but most dereference it directly and need it to be present.
 */
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Hardware.HangerWashers.Management;
using DirectShapeControl.Model.RuleManagement.Condition;
using DirectShapeControl.Model.RuleManagement.RuleProperty;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using DirectShapeControl.UI.ViewModel.Dialogs;
using DirectShapeControl.UI.ViewModel.SelectLists;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors;
using BradeLia.Extensions;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;
using EvteRex.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using static DirectShapeConstants.BeamClampConstants;
using static BradeLia.ExceptionHelper;

namespace DirectShapeControl.UI.ViewModel
{
    /// <summary>
    /// Values with no place in Model (HangerSizeDisplayValue, WasherStyle and the Possible* option
    /// collections) are held in the base class property bag through Get and SetNotify. The new()
    /// constraint lets the parameterless constructor create its own settings object.
    /// </summary>
    public class MonoRodHangerViewModel<T> : ViewModel<T>, IViewModel, IHangerViewModel, ISizeableViewModel where T : MonoHangerSettings, new()
    {
        #region Fields

        /// <summary>
        /// Backing list for AnchorsList, which hands out a copy of it.
        /// </summary>
        private List<string> anchorsList;
        private List<string> hangerToHangerAttachmentList;
        private List<string> couplersList;

        /// <summary>
        /// Holds the Length object last assigned, while Model.Rod.Diameter keeps only its numeric
        /// Value.
        /// </summary>
        private Length rodDiameterUnit;
        private Length pipeSizeUnit;

        /// <summary>
        /// Null means no placement rule is attached, which is what HasRule reports.
        /// </summary>
        private DirectHangerPlacementRuleModel rule = null;
        #endregion

        #region Properties

        public T Model { get; }

        public ICommand OpenAttachmentCommand { get; private set; }

        public HangerTypes ViewModelType
        {
            get => Model.HangerShape;
        }

        public virtual bool IsMonoRodType => true;

        public virtual bool IsDuctStrapType => false;

        /// <summary>
        /// Each read returns a new clone, so changes made to the returned object never reach Model.
        /// </summary>
        public HangerSettings AllProperties { get => Model.Clone(); }

        public string HangerSizeDisplayValue
        {
            get { return Get<string>(nameof(HangerSizeDisplayValue)); }
            set { SetNotify(value); }
        }

        /// <summary>
        /// IsRotationInverted and IsRotationVisible are computed from Rotation, so both are
        /// notified together with it.
        /// </summary>
        public HangerFittingRotation Rotation
        {
            get { return this.Model.Rotation; }
            set
            {
                Model.Rotation = value;
                NotifyPropertyChanged(nameof(Rotation));
                NotifyPropertyChanged(nameof(IsRotationInverted));
                NotifyPropertyChanged(nameof(IsRotationVisible));

            }
        }

        /// <summary>
        /// Any other rotation value, such as a merged varies value, hides the rotation control.
        /// </summary>
        public bool IsRotationVisible
        {
            get
            {
                return Rotation == HangerFittingRotation.DEFAULT || Rotation == HangerFittingRotation.INVERTED;
            }
        }

        public bool IsRotationInverted
        {
            get { return Rotation == HangerFittingRotation.INVERTED; }
            set
            {
                // Setting false always stores DEFAULT, so unchecking turns any other rotation into
                // DEFAULT.
                Rotation = value ? HangerFittingRotation.INVERTED : HangerFittingRotation.DEFAULT;
            }
        }

        public bool? IsRodLengthOverridden
        {
            get { return Model.Rod?.IsLengthOverridden; }
            // When Rod is null the assignment is dropped and no notification is raised.
            set
            {
                if (Model.Rod != null)
                {
                    Model.Rod.IsLengthOverridden = value;
                    NotifyPropertyChanged(nameof(IsRodLengthOverridden));
                }
            }
        }

        public Length MonoRodLength
        {
            // A missing rod reads as length 0. The value is always labelled FractionalFootInches
            // for display.
            get => new Length(Model.Rod?.Length ?? 0, LengthUnits.FractionalFootInches);
            set
            {
                if (Model.Rod != null)
                {
                    // NaN, for example from an empty or unparsable input, is stored as 0. The
                    // notifications below are raised even when there is no rod.
                    Model.Rod.Length = double.IsNaN(value.Value) ? 0d : value.Value;

                }
                NotifyPropertyChanged(nameof(MonoRodLength));
                NotifyPropertyChanged(nameof(IsRodLengthVaries));
            }
        }

        /// <summary>
        /// Exact comparison with the sentinel that marks lengths differing across a
        /// multi-selection.
        /// </summary>
        public bool IsRodLengthVaries => Model.Rod?.Length == Constants.VARIES_VALUE;

        public List<DefaultItem> RodDiameters { get; private set; }

        /// <summary>
        /// Current hanger supported anchors
        /// </summary>
        public List<string> AnchorsList
        {
            // Returns a copy, so callers cannot change the backing list. Returns null until a list
            // has been assigned.
            get => anchorsList?.ToList();
            set
            {
                this.anchorsList = value;
                NotifyPropertyChanged(nameof(AnchorsList));

                // Needs a non-null list and a non-null Model.Rod. If the current anchor is missing
                // from the new list, or is the mixed-values marker, the first entry is chosen. An
                // empty list sets the anchor to null.
                if (!anchorsList.Contains(this.Model.Rod.Anchor) || this.Model.Rod.Anchor == Constants.DIFFERENT_VALUES)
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
                NotifyPropertyChanged(nameof(Level));
            }
        }

        public bool? IsRodAnchorOverridden
        {
            get { return this.Model.Rod?.IsAnchorOverridden; }
            set
            {
                if (Model.Rod != null)
                {
                    this.Model.Rod.IsAnchorOverridden = value;
                    NotifyPropertyChanged(nameof(IsRodAnchorOverridden));
                }
            }
        }

        public string RodAnchor
        {
            get => Model.Rod.Anchor;
            set
            {
                // The diameter is rounded to E_DIGIT places before it is compared with the varies
                // sentinel, so a near-sentinel double still counts as varies. In that case the
                // incoming value is ignored and DIFFERENT_VALUES is stored.
                Model.Rod.Anchor = Math.Round(this.Model.Rod.Diameter, Constants.Geometry.E_DIGIT) == Constants.VARIES_VALUE
                    ? Constants.DIFFERENT_VALUES : value;

                // When the helper accepts the rod, RodTopHardware is derived again from the stored
                // anchor string, so the hardware follows the anchor.
                if (Utils.HangerViewModelUtils.IsDifferentValuesAnchor(Model.Rod))
                {
                    this.Model.Rod.RodTopHardware = this.Model.Rod.Anchor.GetHardwareType();
                }

                NotifyPropertyChanged(nameof(RodAnchor));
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
                    NotifyPropertyChanged(nameof(IsRodDiameterOverridden));
                }
            }
        }

        public Length RodDiameterUnit
        {
            get => rodDiameterUnit;
            set
            {
                this.rodDiameterUnit = value;
                // The diameter is written before the lists are rebuilt, because CouplersList reads
                // Model.Rod.Diameter and a possible RodAnchor reassignment from AnchorsList reads
                // it too.
                this.Model.Rod.Diameter = value.Value;
                AnchorsList = HangerViewModelUtils.GetAnchorsList(value);
                HangerToHangerAttachmentList = HangerViewModelUtils.GetHangerToHangerAttachments();
                CouplersList = HangerViewModelUtils.GetCouplerProductsNames(this.Model.Rod.Diameter);

                // Each property named here reads rod diameter, anchor or top hardware, and any of
                // these may have changed in this chain.
                NotifyPropertyChanged(nameof(RodDiameterUnit));
                NotifyPropertyChanged(nameof(IsRodDiameterVaries));
                NotifyPropertyChanged(nameof(IsRodClamp));
                NotifyPropertyChanged(nameof(ClampTopOfBeam));
                NotifyPropertyChanged(nameof(ClampSide));
                NotifyPropertyChanged(nameof(IsTopConnectionVisible));
                NotifyPropertyChanged(nameof(BeamAttachmentSideMode));
                NotifyPropertyChanged(nameof(IsEnableTopConnection));
                NotifyPropertyChanged(nameof(IsHangerToHangerAttachment));
                NotifyPropertyChanged(nameof(IsRodToRodAttachment));
                NotifyPropertyChanged(nameof(IsAnchorAttachment));
            }
        }

        /// <summary>
        /// Exact comparison with the sentinel; unlike RodAnchor, no rounding is applied.
        /// </summary>
        public bool IsRodDiameterVaries => this.Model.Rod.Diameter == Constants.VARIES_VALUE;

        public Length PipeSizeUnit
        {
            get => pipeSizeUnit;
            set
            {
                this.pipeSizeUnit = value;
                this.Model.MepSize = value.Value;
                NotifyPropertyChanged(nameof(PipeSizeUnit));
                NotifyPropertyChanged(nameof(IsPipeSizeVaries));
            }
        }

        public bool IsPipeSizeVaries => this.Model.MepSize == Constants.VARIES_VALUE;

        public double Diameter
        {
            get => Model.Rod.Diameter;
            set
            {
                // The diameter itself raises no notification here. The dependent properties are
                // refreshed through RodDiameterUnit below.
                Model.Rod.Diameter = value;

                // Looks up an anchor that fits both the current anchor and the new diameter,
                // expressed in DecimalFeet.
                var rodForNewAnchor = new Length(Model.Rod.Diameter, LengthUnits.DecimalFeet);
                var newAnchor = Utils.HangerViewModelUtils.GetNewAnchor(Model.Rod.Anchor, rodForNewAnchor);

                // When such an anchor exists and lists an equal diameter, its own Length entry is
                // used. Otherwise the Length built above is kept.
                var rodForUnit = newAnchor?.Diameters.FirstOrDefault(d => d == rodForNewAnchor);
                if (rodForUnit == null)
                {
                    rodForUnit = rodForNewAnchor;
                }

                // The RodDiameterUnit setter rebuilds the lists and may reassign the anchor, so
                // the assignment on the next line must come after it.
                RodDiameterUnit = rodForUnit;
                // Replaces whatever anchor the AnchorsList setter chose. With no matching anchor
                // the field becomes DIFFERENT_VALUES.
                Model.Rod.Anchor = newAnchor?.Number ?? Constants.DIFFERENT_VALUES;
            }
        }

        public double MepSize
        {
            get => Model.MepSize;
            set
            {
                Model.MepSize = value;
                var mepSizeUnit = new Length(value, LengthUnits.FractionalFootInches);
                // PipeSizeUnit writes the same value to Model.MepSize again and refreshes
                // IsPipeSizeVaries.
                PipeSizeUnit = mepSizeUnit;
                NotifyPropertyChanged(nameof(MepSize));
            }
        }

        public bool? IncludeInsulation
        {
            get => Model.IncludeInsulation;
            set
            {
                Model.IncludeInsulation = value;
                NotifyPropertyChanged(nameof(IncludeInsulation));
            }
        }

        public bool? IsHangerTypeOverriden
        {
            get => Model.IsHangerTypeOverriden;
            set
            {
                Model.IsHangerTypeOverriden = value;
                NotifyPropertyChanged(nameof(IsHangerTypeOverriden));
            }
        }

        public string OverridenHangerType
        {
            get
            {
                // A null or empty override falls back to the class hanger type, so assigning an
                // empty string shows the class type again.
                if (!String.IsNullOrEmpty(Model.OverridenHangerType))
                {
                    return Model.OverridenHangerType;
                }

                return Model.ClassHangerType;
            }

            set
            {
                Model.OverridenHangerType = value;
                NotifyPropertyChanged(nameof(OverridenHangerType));
            }
        }

        public ObservableCollection<string> PossibleOverridenHangerTypes
        {
            get
            {
                // Every read appends DIFFERENT_VALUES so a mixed selection can be shown, and
                // returns a new collection.
                var typesNames = Model.PossibleOverridens;
                typesNames.Add(Constants.DIFFERENT_VALUES);
                return new ObservableCollection<string>(typesNames);
            }
        }

        public DirectHangerPlacementRuleModel Rule
        {
            get => rule;
            set
            {
                rule = value;
                NotifyPropertyChanged(nameof(Rule));
                NotifyPropertyChanged(nameof(HasRule));
            }
        }
        public bool HasRule { get => rule != null; }

        public RodAttachmentSettings RodAttachmentSettings
        {
            get => Model.RodAttachmentSettings;
            set
            {
                Model.RodAttachmentSettings = value;
                NotifyPropertyChanged(nameof(RodAttachmentSettings));
                NotifyPropertyChanged(nameof(AttachmentName));
            }
        }

        /// <summary>
        /// With no attachment settings, INVALID_GUID is passed to the singleton controller's name
        /// lookup.
        /// </summary>
        public string AttachmentName => RodAttachmentSettingsController.GetInstance().GetNameByAttachedTo(Model.RodAttachmentSettings?.AttachedToUniqueId ?? Constants.INVALID_GUID);

        public bool IsRodClamp => HangerViewModelUtils.IsBeamAttachment(Model.Rod);

        public bool ClampTopOfBeam
        {
            // A null flag reads as false.
            get{ return Model.Rod.ClampTopOfBeam.GetValueOrDefault(); }
            set
            {
                Model.Rod.ClampTopOfBeam = value;
                NotifyPropertyChanged(nameof(ClampTopOfBeam));
            }
        }

        public SideTopClampAttachment ClampSide
        {
            get => Model.Rod.CloseClampAttachment;
            set
            {
                Model.Rod.CloseClampAttachment = value;

                // A center clamp cannot connect on top of the beam, so the flag is cleared and its
                // binding refreshed.
                if(Model.Rod.CloseClampAttachment == SideTopClampAttachment.Center)
                {
                    Model.Rod.ClampTopOfBeam = false;
                    NotifyPropertyChanged(nameof(ClampTopOfBeam));
                }

                NotifyPropertyChanged(nameof(IsEnableTopConnection));
                NotifyPropertyChanged(nameof(ClampSide));
            }
        }

        public BeamAttachmentSideModes BeamAttachmentSideMode => HangerViewModelUtils.GetBeamAttachmentSideMode(Model.Rod);

        public bool IsEnableTopConnection
            => IsTopConnectionVisible && Model.Rod?.CloseClampAttachment != SideTopClampAttachment.Center;

        public bool IsTopConnectionVisible => HangerViewModelUtils.IsTopConnectionVisible(Model.Rod);

        /// <summary>
        /// Bolt and StrutNut top hardware both count as a hanger-to-hanger attachment.
        /// </summary>
        public bool IsHangerToHangerAttachment => ((MonoHangerSettings)Model)?.Rod?.RodTopHardware == RodTopHardware.Bolt
            || ((MonoHangerSettings)Model)?.Rod?.RodTopHardware == RodTopHardware.StrutNut;

        public List<string> HangerToHangerAttachmentList
        {
            get => hangerToHangerAttachmentList;
            set
            {
                hangerToHangerAttachmentList = value;
                NotifyPropertyChanged(nameof(HangerToHangerAttachmentList));
                // The displayed attachment text depends on the list, so it is refreshed too.
                NotifyPropertyChanged(nameof(HangerToHangerAttachment));
            }
        }

        public string HangerToHangerAttachment
        {
            get
            {
                if(!IsHangerToHangerAttachment)
                {
                    return string.Empty;
                }

                // Shows the description text of the current top hardware enum value.
                return Model.Rod.RodTopHardware.GetDescription();
            }
            set
            {
                // Maps the chosen text back to hardware. A None result leaves the current hardware
                // unchanged, so unrecognised text never clears it.
                var rodTopHardware = HangerViewModelUtils.GetHangerToHangerAttachment(value);
                if (rodTopHardware != RodTopHardware.None)
                {
                    this.Model.Rod.RodTopHardware = rodTopHardware;
                }
        
                NotifyPropertyChanged(nameof(HangerToHangerAttachment));
            }
        }

        /// <summary>
        /// Coupling hardware selects the rod-to-rod branch, which CouplerName depends on.
        /// </summary>
        public bool IsRodToRodAttachment => ((MonoHangerSettings)Model)?.Rod?.RodTopHardware == RodTopHardware.Coupling;

        public bool IsAnchorAttachment => ((MonoHangerSettings)Model)?.Rod?.RodTopHardware == RodTopHardware.Anchor;

        public string CouplerName
        {
            get
            {
                // The stored coupler name is hidden unless the hardware is a coupling.
                if(!IsRodToRodAttachment)
                {
                    return string.Empty;
                }

                return Model.Rod.CouplingRodToRodAttachment;
            }
            set
            {
                Model.Rod.CouplingRodToRodAttachment = value;
                NotifyPropertyChanged(nameof(CouplerName));
            }
        }

        public List<string> CouplersList 
        { 
            get => couplersList;
            set 
            {
                couplersList = value;
                NotifyPropertyChanged(nameof(CouplersList));
                // A new coupler list can change which name is shown, so CouplerName is refreshed.
                NotifyPropertyChanged(nameof(CouplerName));
            }
        }

        public bool? IsHangerWasherOverriden
        {
            // Models that are not washer-styled report false, and their setter ignores the value.
            get => (Model as WasherStyledMonoHangerSettings)?.IsHangerWasherOverriden ?? false;

            set
            {
                if (Model is WasherStyledMonoHangerSettings model)
                {
                    model.IsHangerWasherOverriden = value;
                    NotifyPropertyChanged(nameof(IsHangerWasherOverriden));
                }
            }
        }

        public string HangerWasher
        {
            // An empty string stands for a model without washer support.
            get => (Model as WasherStyledMonoHangerSettings)?.HangerWasher ?? string.Empty;

            set
            {
                if (Model is WasherStyledMonoHangerSettings model)
                {
                    model.HangerWasher = value;
                    NotifyPropertyChanged(nameof(HangerWasher));
                }
            }
        }

        public WasherTypes WasherStyle
        {
            // Lives in the property bag, with Round as the default until a style is set.
            get => Get<WasherTypes>(nameof(WasherStyle), null, WasherTypes.Round);
            set
            {
                // VARIES maps to DIFFERENT_VALUES. Any other type is resolved to a washer name
                // through the singleton manager. For a model that is not washer-styled the
                // HangerWasher write is ignored.
                HangerWasher = value != WasherTypes.VARIES ?
                    HangerWasherManager.GetInstance().GetHangerWasherByType(value).Name : Constants.DIFFERENT_VALUES;
                SetNotify(value, nameof(HangerWasher));
            }
        }

        public ObservableCollection<WasherTypes> PossibleWasherStyles
        {
            get => Get<ObservableCollection<WasherTypes>>();
            set => SetNotify(value, nameof(HasPossibleWasherStyles));
        }

        /// <summary>
        /// VARIES is always appended to the list, so one entry means only VARIES and the chooser
        /// stays hidden. For example, a model that is not washer-styled gets [VARIES] with Count 1,
        /// which gives false.
        /// </summary>
        public bool HasPossibleWasherStyles => (PossibleWasherStyles?.Count ?? 0) > 1;


        public InsulationInsertsTypes InsulationInsert
        {
            get => Model.InsulationInsert;
            set
            {
                Model.InsulationInsert = value;
                NotifyPropertyChanged(nameof(InsulationInsert));
            }
        }

        public bool? IsInsulationInsertOverriden
        {
            get => Model.IsInsulationInsertOverriden;
            set
            {
                Model.IsInsulationInsertOverriden = value;
                NotifyPropertyChanged(nameof(IsInsulationInsertOverriden));
            }
        }

        public ObservableCollection<InsulationInsertsTypes> PossibleInsulationInserts
        {
            get => Get<ObservableCollection<InsulationInsertsTypes>>();
            set => SetNotify(value);
        }

        public RodTopHardware SideBeamClamp
        {
            get => Model.Rod.SideBeamAttachment;
            set
            {
                Model.Rod.SideBeamAttachment = value;
                NotifyPropertyChanged(nameof(SideBeamClamp));
            }
        }

        public RodTopHardware CenterBeamClamp
        {
            get => Model.Rod.CenterBeamAttachment;
            set
            {
                Model.Rod.CenterBeamAttachment = value;
                NotifyPropertyChanged(nameof(CenterBeamClamp));
            }
        }

        public bool? IsSideBeamClampOverriden
        {
            get => Model.Rod.IsSideBeamClampOverriden;
            set
            {
                Model.Rod.IsSideBeamClampOverriden = value;
                NotifyPropertyChanged(nameof(IsSideBeamClampOverriden));
            }
        }

        public bool? IsCenterBeamClampOverriden
        {
            get => Model.Rod.IsCenterBeamClampOverriden;
            set
            {
                Model.Rod.IsCenterBeamClampOverriden = value;
                NotifyPropertyChanged(nameof(IsCenterBeamClampOverriden));
            }
        }


        public ObservableCollection<RodTopHardware> PossibleSideBeamClamp 
        { 
            get => Get<ObservableCollection<RodTopHardware>>();
            set => SetNotify(value, nameof(HasSideBeamClamp));
        }

        public ObservableCollection<RodTopHardware> PossibleCenterBeamClamp
        {
            get => Get<ObservableCollection<RodTopHardware>>();
            set => SetNotify(value, nameof(HasCenterBeamClamp));
        }

        /// <summary>
        /// Same rule as washer styles: each list carries VARIES, so a real choice needs at least
        /// two entries.
        /// </summary>
        public bool HasSideBeamClamp => (PossibleSideBeamClamp?.Count ?? 0) > 1;

        public bool HasCenterBeamClamp => (PossibleCenterBeamClamp?.Count ?? 0) > 1;

        #endregion

        #region Constructor

        /// <summary>
        /// Builds a fresh default settings object of type T.
        /// </summary>
        public MonoRodHangerViewModel() : this(new T()) { }
        
        public MonoRodHangerViewModel(T model) : base()
        {
            // A null model is rejected at once, because nearly every property dereferences Model.
            this.Model = model ?? throw new ArgumentNullException(nameof(model));

            // The diameter choices are loaded once and never refreshed.
            RodDiameters = HangerViewModelUtils.GetDiametersList();

            OpenAttachmentCommand = new Command(obj => 
            {
                // Opens the controller's dialog with the current settings. The callback assigns
                // the result through the RodAttachmentSettings property, so AttachmentName is
                // refreshed as well.
                RodAttachmentSettingsController.GetInstance().OpenAttachmentSettings((settings) => 
                {
                    RodAttachmentSettings = settings;
                }, Model.RodAttachmentSettings);
            });
        }

        #endregion

        #region Methods

        /// <summary>
        /// Blanks the settings, for example to show an unknown state. MepSize and
        /// RodAttachmentSettings go through their properties and raise notifications. The rod
        /// fields are written directly, so no notifications fire for them, and the rodDiameterUnit
        /// field keeps its old Length. The top hardware resets to Anchor.
        /// </summary>
        public virtual void SetToUknown()
        {
            this.MepSize = 0;
            this.Model.Rod.Length = 0;
            this.Model.Rod.Diameter = 0;
            this.Model.Rod.Anchor = string.Empty;
            this.RodAttachmentSettings = new RodAttachmentSettings(RodAttachment.NONE, Constants.INVALID_GUID);
            this.Model.Rod.ClampTopOfBeam = false;
            this.Model.Rod.CloseClampAttachment = SideTopClampAttachment.None;
            this.Model.Rod.RodTopHardware = RodTopHardware.Anchor;
            this.Model.Rod.BeamType = BeamTypes.None;
            this.Model.Rod.CouplingRodToRodAttachment = string.Empty;
        }

        public virtual void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // Cast is deferred. An element that is not MonoHangerSettings throws
            // InvalidCastException only when ProcessMonoRodProperties enumerates it.
            var monoHangerSettings = hangerSettings.Cast<MonoHangerSettings>();

            // Collapses the rotations of all inputs into one value, or into a varies value when
            // they differ.
            this.Rotation = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(properties => properties.Rotation));

            // Copies the shared simple parameters onto Model for the concrete settings type T.
            // This comes before the rod step, which reads MepSize back from Model.
            DirectShapeVariesParameterUtils.SetSimpleParametersToViewModel(hangerSettings, Model, typeof(T));

            this.RodAttachmentSettings =  DirectShapeVariesParameterUtils.GetVariesValue(
                hangerSettings.Select(properties => properties.RodAttachmentSettings));

            // Rod merging must finish before washer processing, although that step depends only on
            // Model.HangerWasher.
            ProcessMonoRodProperties(monoHangerSettings);

            ProcessWasherStyledProperties();
        }

        protected void ProcessMonoRodProperties(IEnumerable<MonoHangerSettings> monoHangerSettings)
        {
            // Rebuilds the pipe size display from the MepSize already on Model.
            PipeSizeUnit = new Length(MepSize, LengthUnits.FractionalFootInches);

            var rodModels = monoHangerSettings.Select(properties => properties.Rod);
            var rodModel = new RodModel();
            // Merges the rods of all inputs into a temporary RodModel, which then gives its fields
            // to the current rod one by one.
            DirectShapeVariesParameterUtils.SetSimpleParametersToRodModel(rodModels, rodModel);

            // The hardware, clamp and beam fields are copied before Diameter. The Diameter
            // setter's notification chain reads these fields, so the UI sees the merged values.
            this.Model.Rod.RodTopHardware = rodModel.RodTopHardware;
            this.Model.Rod.CloseClampAttachment = rodModel.CloseClampAttachment;
            this.Model.Rod.ClampTopOfBeam = rodModel.ClampTopOfBeam;
            this.Model.Rod.BeamType = rodModel.BeamType;
            this.Model.Rod.CenterBeamAttachment = rodModel.CenterBeamAttachment;
            this.Model.Rod.SideBeamAttachment = rodModel.SideBeamAttachment;
            this.Model.Rod.IsCenterBeamClampOverriden = rodModel.IsCenterBeamClampOverriden;
            this.Model.Rod.IsSideBeamClampOverriden = rodModel.IsSideBeamClampOverriden;
            // Goes through the property, so the lists are rebuilt and an anchor may be computed.
            // The merged anchor is then written over it on the next line.
            this.Diameter = rodModel.Diameter;
            this.Model.Rod.Anchor = rodModel.Anchor;
            // The anchor was written directly to the model, so its binding is refreshed by hand.
            NotifyPropertyChanged(nameof(RodAnchor));

            // Assigned through properties so that each raises its change notification.
            this.MonoRodLength = new Length(rodModel.Length, LengthUnits.FractionalFootInches);
            this.IsRodLengthOverridden = rodModel.IsLengthOverridden;
            this.IsRodDiameterOverridden = rodModel.IsDiameterOverridden;
            this.IsRodAnchorOverridden = rodModel.IsAnchorOverridden;
            this.CouplerName = rodModel.CouplingRodToRodAttachment;

            // Options for the class hanger type, plus VARIES so a mixed selection can be shown.
            var intertsInertsTypes = HangerSettings.GetPossibleInsulationInserts(Model.ClassHangerType);
            intertsInertsTypes.Add(InsulationInsertsTypes.VARIES);
            PossibleInsulationInserts = new ObservableCollection<InsulationInsertsTypes>(intertsInertsTypes);
            // Takes the common insert of all inputs, or VARIES when they differ.
            InsulationInsert = DirectShapeVariesParameterUtils.GetVariesValue(
                monoHangerSettings.Select(properties => properties.InsulationInsert));

            // The constant clamp lists are copied before VARIES is appended, so the shared
            // constants stay unchanged.
            var sideBeamClamp = SideBeamClamps.ToList();
            sideBeamClamp.Add(RodTopHardware.VARIES);
            this.PossibleSideBeamClamp = new ObservableCollection<RodTopHardware>(sideBeamClamp);
            NotifyPropertyChanged(nameof(IsSideBeamClampOverriden));
            NotifyPropertyChanged(nameof(SideBeamClamp));

            var centerBeamClamp = CenterBeamClamps.ToList();
            centerBeamClamp.Add(RodTopHardware.VARIES);
            this.PossibleCenterBeamClamp = new ObservableCollection<RodTopHardware>(centerBeamClamp);
            NotifyPropertyChanged(nameof(IsCenterBeamClampOverriden));
            NotifyPropertyChanged(nameof(CenterBeamClamp));

            // These properties read Model values filled by the simple-parameter pass and had not
            // yet been notified.
            NotifyPropertyChanged(nameof(PossibleOverridenHangerTypes));
            NotifyPropertyChanged(nameof(IsHangerTypeOverriden));

            NotifyPropertyChanged(nameof(IsInsulationInsertOverriden));
            NotifyPropertyChanged(nameof(IncludeInsulation));
        }

        private void ProcessWasherStyledProperties()
        {
            List<WasherTypes> washerTypes = new List<WasherTypes>();

            // Only washer-styled models get a washer style and their own style options. Every
            // other model ends up with only VARIES.
            if (Model is WasherStyledMonoHangerSettings model)
            {
                // A mixed washer selection maps to the integer varies sentinel cast to
                // WasherTypes. Any other name is resolved to its washer type through the manager.
                // Setting WasherStyle writes the matching name back to HangerWasher.
                WasherStyle = HangerWasher == Constants.DIFFERENT_VALUES ? (WasherTypes)Constants.VARIES_INT_VALUE :
                    HangerWasherManager.GetInstance().GetHangerWasherByName(model.HangerWasher).Type;
                washerTypes = HangerSettings.GetPossibleWasherStyles(Model.ClassHangerType).ToList();
            }

            washerTypes.Add(WasherTypes.VARIES);
            PossibleWasherStyles = new ObservableCollection<WasherTypes>(washerTypes);
            NotifyPropertyChanged(nameof(IsHangerWasherOverriden));
        }

        #endregion
    }
}
