/*
 * Two view models edit cable trapeze hanger settings, one for square-lock hangers and one for
 * unistrut hangers, and each is exported to the composition container as an IHangerViewModel. Each
 * wraps a settings object in Model, and most of its properties read and write that object directly
 * and then raise change notifications. UpdateBySettings merges the settings of one or more hangers
 * into Model through DirectShapeVariesParameterUtils, rebuilds a left and a right wire model, and
 * creates AnchorsViewModel over those wires. AllProperties then returns a clone of Model that
 * carries the wires as edited in AnchorsViewModel, so AnchorsViewModel must be set before
 * AllProperties is read.
 */
namespace DirectShapeUI.ViewModel
{
    using DirectShapeControl.Model;
    using DirectShapeControl.Model.Enums;
    using DirectShapeControl.Model.Hangers.Rods;
    using DirectShapeControl.Model.Utils;
    using DirectShapeControl.Static;
    using Constants = DirectShapeControl.Static.Constants;
    using DirectShapeControl.UI;
    using DirectShapeControl.UI.ViewModel.Dialogs;
    using DirectShapeModel;
    using DirectShapeModel.Enums;
    using DirectShapeModel.Hangers.Settings;
    using DirectShapeUI.ViewModel.CableHangers;
    using BradeLia.Maths;
    using BradeLia.ViewModels;
    using EvteRex.Commands;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows.Input;

    /// <summary>
    /// View model for square-lock cable hangers. The hanger kind is reported as
    /// HangerTypes.SQUARELOCK, and the mono-rod and duct-strap flags are always false.
    /// </summary>
    [Export(typeof(IHangerViewModel))]
    internal class CableSquareLockHangerViewModel : IViewModel, ViewModel<CableSquareLockHangerSettings>, IHangerViewModel
    {
        #region Fields

        /// <summary>
        /// Backing store for Rule. It lives in this view model rather than in Model, so the clone
        /// returned by AllProperties does not include it.
        /// </summary>
        private DirectHangerPlacementRuleModel _rule;

        #endregion Fields

        #region Constructors

        public CableSquareLockHangerViewModel()
        {
            Model = new CableSquareLockHangerSettings();
            // Opens the attachment dialog with the current settings. The callback assigns the
            // result through the RodAttachmentSettings property so that AttachmentName is
            // re-notified as well.
            OpenAttachmentCommand = new Command((obj) =>
            {
                RodAttachmentSettingsController.GetInstance().OpenAttachmentSettings(settings =>
                {
                    RodAttachmentSettings = settings;
                    return;
                }, RodAttachmentSettings);
            });
        }

        #endregion Constructors

        #region Properties

        public CableSquareLockHangerSettings Model { get; }
        public ICommand OpenAttachmentCommand { get; private set; }

        // HangerSetup
        public string Level { get => Model.Level; set { Model.Level = value; NotifyPropertyChanged(nameof(Level)); } }

        /// <summary>
        /// Clones Model, then replaces the clone's wire list with a copy of AnchorsViewModel.Wires,
        /// so edits made in the anchors view reach the caller while Model itself stays unchanged.
        /// </summary>
        public DirectShapeControl.Model.Hangers.HangerSettings AllProperties
        {
            get
            {
                CableSquareLockHangerSettings hanger = Model.Clone() as CableSquareLockHangerSettings;
                hanger.TrapezeWireModels = AnchorsViewModel.Wires.ToList();
                return hanger;
            }
        }

        public HangerTypes ViewModelType => HangerTypes.SQUARELOCK;
        public bool IsMonoRodType => false;
        public bool IsDuctStrapType => false;

        // Cable specific
        public bool? IncludeInsulation { get => Model.IncludeInsulation; set { Model.IncludeInsulation = value; NotifyPropertyChanged(nameof(IncludeInsulation)); } }

        // Override
        public CableSquareLockHangerTypes SquareLockHangerType { get => Model.SquareLockHangerType; set { Model.SquareLockHangerType = value; NotifyPropertyChanged(nameof(SquareLockHangerType)); } }

        public DirectHangerPlacementRuleModel Rule
        {
            get => _rule; set
            {
                _rule = value;
                NotifyPropertyChanged(nameof(Rule));
                // HasRule is derived from _rule, so it must be re-notified whenever Rule changes.
                NotifyPropertyChanged(nameof(HasRule));
            }
        }

        public bool HasRule => !(_rule == null);

        public double ElbowEvaluation
        {
            get => Model.ElbowEvaluation; set
            {
                // Values outside 0 to 1 are dropped without changing the model or raising a
                // notification. For example, 1.2 is ignored and 0.5 is stored.
                if (ScalarMath.IsLessThan(value, 0.0) || ScalarMath.IsGreaterThan(value, 1.0))
                {
                    return;
                }

                Model.ElbowEvaluation = value;
                NotifyPropertyChanged(nameof(ElbowEvaluation));
            }
        }

        public bool? IsRadius => Model.IsRadius;
        /// <summary>
        /// False while the merged elbow value equals the Constants.VARIES_VALUE marker.
        /// </summary>
        public bool IsElbowEvaluationEnabled => Model.ElbowEvaluation != Constants.VARIES_VALUE;

        public bool? IsPositionEvaluated
        {
            get => Model.IsPositionEvaluated; set
            {
                Model.IsPositionEvaluated = value;
                NotifyPropertyChanged(nameof(IsPositionEvaluated));
            }
        }

        // Instance specific
        public RodAttachmentSettings RodAttachmentSettings
        {
            get => Model.RodAttachmentSettings;
            set
            {
                Model.RodAttachmentSettings = value;
                NotifyPropertyChanged(nameof(RodAttachmentSettings));
                // AttachmentName is computed from these settings, so it is notified together with
                // them.
                NotifyPropertyChanged(nameof(AttachmentName));
            }
        }

        /// <summary>
        /// When no attachment settings are present, the lookup falls back to
        /// Constants.INVALID_GUID.
        /// </summary>
        public string AttachmentName => RodAttachmentSettingsController.GetInstance().GetNameByAttachedTo(RodAttachmentSettings?.AttachedToUniqueId ?? Constants.INVALID_GUID);

        public CableAnchorsViewModel AnchorsViewModel { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Clears the duct height and each wire in Model.TrapezeWireModels. Lengths and texts are
        /// emptied and the secondary anchor is set to LOOP_END.
        /// </summary>
        public void SetToUknown()
        {
            Model.DuctHeight = 0;
            Model.TrapezeWireModels.ForEach(wire =>
            {
                wire.Length = 0;
                wire.WireSize = string.Empty;
                wire.WireSecondaryAnchorType = WireSecondaryAnchorTypes.LOOP_END;
                wire.WireLockingDeviceSKU = string.Empty;
            });

            // Assigned through the property rather than on Model, so that AttachmentName is
            // refreshed.
            RodAttachmentSettings = new(RodAttachment.NONE, Constants.INVALID_GUID);
        }

        /// <summary>
        /// Merges the settings of the given hangers into Model and rebuilds the wire models and the
        /// anchors view.
        /// </summary>
        public void UpdateBySettings(IEnumerable<DirectShapeControl.Model.Hangers.HangerSettings> hangerSettings)
        {
            DirectShapeVariesParameterUtils.SetSimpleParametersToViewModel(hangerSettings, Model, typeof(CableSquareLockHangerSettings));
            // Cast requires every item to be CableSquareLockHangerSettings and throws otherwise,
            // unlike the OfType filter in the unistrut view model.
            IEnumerable<CableSquareLockHangerSettings> properties = hangerSettings.Cast<CableSquareLockHangerSettings>();

            // Both values are assigned through their properties, so they raise their own
            // notifications.
            SquareLockHangerType = DirectShapeVariesParameterUtils.GetVariesValue(properties.Select(properties => properties.SquareLockHangerType));
            RodAttachmentSettings = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(properties => properties.RodAttachmentSettings));

            // The left and right wires are each merged across all hangers into one new model, and
            // Model then holds exactly two wires, left first.
            IEnumerable<TrapezeWireModel> leftWires = properties.Select(properties => properties.LeftWire);
            TrapezeWireModel leftWire = new();
            DirectShapeVariesParameterUtils.SetSimpleParametersToTrapezeWireModel(leftWires, leftWire);

            IEnumerable<TrapezeWireModel> rightWires = properties.Select(properties => properties.RightWire);
            TrapezeWireModel rightWire = new();
            DirectShapeVariesParameterUtils.SetSimpleParametersToTrapezeWireModel(rightWires, rightWire);
            Model.TrapezeWireModels = new List<TrapezeWireModel>() { leftWire, rightWire };

            // A new anchors view is created over the rebuilt wires, with the square-lock type enum
            // passed in, and it replaces any earlier one.
            this.AnchorsViewModel = new(typeof(CableSquareLockHangerTypes), Model.TrapezeWireModels);
            NotifyPropertyChanged(nameof(AnchorsViewModel));

            // These values were written straight to Model by the merge above rather than through
            // their setters, so their bindings are refreshed by hand.
            NotifyPropertyChanged(nameof(Level));
            NotifyPropertyChanged(nameof(IncludeInsulation));
            NotifyPropertyChanged(nameof(ElbowEvaluation));
            NotifyPropertyChanged(nameof(IsRadius));
            NotifyPropertyChanged(nameof(IsElbowEvaluationEnabled));
            NotifyPropertyChanged(nameof(IsPositionEvaluated));
        }

        #endregion Methods
    }

    /// <summary>
    /// View model for unistrut cable hangers. It differs from the square-lock one mainly in fitting
    /// rotation, in keeping Rule inside Model, and in merging per-tier trapeze models.
    /// </summary>
    [Export(typeof(IHangerViewModel))]
    internal class CableUnistrutHangerViewModel : IViewModel, ViewModel<CableUnistrutHangerSettings>, IHangerViewModel
    {
        #region Constructors

        public CableUnistrutHangerViewModel()
        {
            Model = new CableUnistrutHangerSettings();
            OpenAttachmentCommand = new Command((obj) =>
            {
                RodAttachmentSettingsController.GetInstance().OpenAttachmentSettings(settings =>
                {
                    RodAttachmentSettings = settings;
                    return;
                }, RodAttachmentSettings);
            });
        }

        #endregion Constructors

        #region Properties

        public CableUnistrutHangerSettings Model { get; }
        public ICommand OpenAttachmentCommand { get; private set; }

        // HangerSetup
        public string Level { get => Model.Level; set { Model.Level = value; NotifyPropertyChanged(nameof(Level)); } }

        /// <summary>
        /// Same clone-and-copy as the square-lock view model, and AnchorsViewModel must be set
        /// before this is read.
        /// </summary>
        public DirectShapeControl.Model.Hangers.HangerSettings AllProperties
        {
            get
            {
                CableUnistrutHangerSettings hanger = Model.Clone() as CableUnistrutHangerSettings;
                hanger.TrapezeWireModels = AnchorsViewModel.Wires.ToList();
                return hanger;
            }
        }

        public HangerTypes ViewModelType => HangerTypes.CABLE_UNISTRUT;

        /// <summary>
        /// Setting the rotation also notifies both rotation properties derived from it.
        /// </summary>
        public HangerFittingRotation Rotation { get => Model.Rotation; set { Model.Rotation = value; NotifyPropertyChanged(nameof(Rotation)); NotifyPropertyChanged(nameof(IsRotationInverted)); NotifyPropertyChanged(nameof(IsRotationVisible)); } }
        /// <summary>
        /// Shown only when IsRadius is null or false and the rotation is DEFAULT or INVERTED. Any
        /// other rotation value, including one produced by a merge, hides it.
        /// </summary>
        public bool IsRotationVisible => IsRadius != true && (Rotation == HangerFittingRotation.DEFAULT || Rotation == HangerFittingRotation.INVERTED);

        public bool IsRotationInverted
        {
            get => Rotation == HangerFittingRotation.INVERTED;
            // Maps the check box onto the enum. True gives INVERTED and false gives DEFAULT,
            // replacing whatever rotation was set before.
            set => Rotation = (value ? HangerFittingRotation.INVERTED : HangerFittingRotation.DEFAULT);
        }

        public double ElbowEvaluation
        {
            get => Model.ElbowEvaluation; set
            {
                if (ScalarMath.IsLessThan(value, 0.0) || ScalarMath.IsGreaterThan(value, 1.0))
                {
                    return;
                }

                Model.ElbowEvaluation = value;
                NotifyPropertyChanged(nameof(ElbowEvaluation));
            }
        }

        public bool? IsRadius => Model.IsRadius;
        public bool IsElbowEvaluationEnabled => Model.ElbowEvaluation != Constants.VARIES_VALUE;

        public bool? IsPositionEvaluated
        {
            get => Model.IsPositionEvaluated; set
            {
                Model.IsPositionEvaluated = value;
                NotifyPropertyChanged(nameof(IsPositionEvaluated));
            }
        }

        public bool IsMonoRodType => false;
        public bool IsDuctStrapType => false;

        // Instance specific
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

        public string AttachmentName => RodAttachmentSettingsController.GetInstance().GetNameByAttachedTo(RodAttachmentSettings?.AttachedToUniqueId ?? Constants.INVALID_GUID);

        // Cable specific
        public bool? IncludeInsulation { get => Model.IncludeInsulation; set { Model.IncludeInsulation = value; NotifyPropertyChanged(nameof(IncludeInsulation)); } }
        /// <summary>
        /// Unlike the square-lock view model, the rule is stored in Model, so it travels with the
        /// clone in AllProperties.
        /// </summary>
        public DirectHangerPlacementRuleModel Rule { get => Model.Rule; set { Model.Rule = value; NotifyPropertyChanged(nameof(Rule)); NotifyPropertyChanged(nameof(HasRule)); } }
        public bool HasRule => Model.Rule != null;

        public CableAnchorsViewModel AnchorsViewModel { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Clears each wire like the square-lock version, but it leaves the duct height alone.
        /// </summary>
        public void SetToUknown()
        {
            Model.TrapezeWireModels.ForEach(wire =>
            {
                wire.Length = 0;
                wire.WireSize = string.Empty;
                wire.WireSecondaryAnchorType = WireSecondaryAnchorTypes.LOOP_END;
                wire.WireLockingDeviceSKU = string.Empty;
            });

            RodAttachmentSettings = new(RodAttachment.NONE, Constants.INVALID_GUID);
        }

        public void UpdateBySettings(IEnumerable<DirectShapeControl.Model.Hangers.HangerSettings> hangerSettings)
        {
            DirectShapeVariesParameterUtils.SetSimpleParametersToViewModel(hangerSettings, Model, typeof(CableUnistrutHangerSettings));

            // OfType skips any settings of another hanger type, so they add nothing to the wire
            // and trapeze merges. Rotation and attachment below still read every item.
            IEnumerable<CableUnistrutHangerSettings> cableUnistrutHangers = hangerSettings.OfType<CableUnistrutHangerSettings>();

            Rotation = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(settings => settings.Rotation));
            RodAttachmentSettings = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(settings => settings.RodAttachmentSettings));

            // The wire list is rebuilt from scratch and always ends with two entries, left then
            // right.
            Model.TrapezeWireModels = new List<TrapezeWireModel>();

            IEnumerable<TrapezeWireModel> generalSettingsLeftWire = cableUnistrutHangers.Select(settings => settings.LeftWire);
            TrapezeWireModel leftWire = new();
            // When every hanger's left wire is null, the merge is skipped and leftWire keeps its
            // default values.
            if (generalSettingsLeftWire.Any(wire => wire != null))
            {
                DirectShapeVariesParameterUtils.SetSimpleParametersToTrapezeWireModel(generalSettingsLeftWire, leftWire);
            }

            Model.TrapezeWireModels.Add(leftWire);

            IEnumerable<TrapezeWireModel> generalSettingsRightWire = cableUnistrutHangers.Select(settings => settings.RightWire);
            TrapezeWireModel rightWire = new();
            if (generalSettingsRightWire.Any(wire => wire != null))
            {
                DirectShapeVariesParameterUtils.SetSimpleParametersToTrapezeWireModel(generalSettingsRightWire, rightWire);
            }

            Model.TrapezeWireModels.Add(rightWire);
            // Collects the trapezes of all hangers and groups them by tier name, in order of first
            // appearance. For example, two hangers with tiers "A" and "B" give two groups of two
            // trapezes each.
            IEnumerable<List<TrapezeModel>> generalModels =
                cableUnistrutHangers
                .SelectMany(settings => settings.Trapezes)
                .GroupBy(
                    tier => tier.TierName,
                    tier => tier,
                    (name, tiers) => tiers.ToList()
                    );

            // Each tier group is merged into a single trapeze model, so Model holds one trapeze
            // per distinct tier name.
            Model.Trapezes = generalModels.Select(DirectShapeVariesParameterUtils.SetSimpleParametersToTrapezeModel).ToList();

            // The anchors view is created with the multi-tier hanger type enum and replaces any
            // earlier instance.
            this.AnchorsViewModel = new(typeof(CableMultiTierHangerTypes), Model.TrapezeWireModels);
            NotifyPropertyChanged(nameof(AnchorsViewModel));

            // These values were written straight to Model by the merge, so they are notified here.
            // IsRotationVisible is included because IsRadius may have changed.
            NotifyPropertyChanged(nameof(Level));
            NotifyPropertyChanged(nameof(IncludeInsulation));
            NotifyPropertyChanged(nameof(ElbowEvaluation));
            NotifyPropertyChanged(nameof(IsRadius));
            NotifyPropertyChanged(nameof(IsRotationVisible));
            NotifyPropertyChanged(nameof(IsElbowEvaluationEnabled));
            NotifyPropertyChanged(nameof(IsPositionEvaluated));
        }

        #endregion Methods
    }
}
