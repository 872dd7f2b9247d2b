/*
 * View model for round strap hanger settings, exported through MEF as an IHangerViewModel. It
 * wraps a RoundStrapHangerSettings Model created in the constructor. Properties read and write
 * Model directly and notify themselves together with any derived flags. Depth, top extension and
 * bottom extension each exist both as a double on Model and as a cached Length in fractional
 * feet-inches. Each form's setter updates the other, so both stay in step. UpdateBySettings merges
 * several selected settings into Model. SetToUknown resets it to defaults.
 */
namespace DirectShapeUI.ViewModel
{
    using System.Linq;
    using System.Windows.Input;
    using System.ComponentModel.Composition;
    using System.Collections.Generic;

    using BradeLia.ViewModels;
    using BradeLia.Maths.Units;
    using EvteRex.Commands;

    using DirectShapeModel;
    using DirectShapeModel.Hangers.Settings;
    using DirectShapeControl.Model;
    using DirectShapeControl.Model.Utils;
    using DirectShapeControl.Model.Enums;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeControl.Static;
    using DirectShapeControl.DirectShapeUtils;
    using DirectShapeControl.UI;
    using DirectShapeControl.Model.Hangers.Rods;
    using DirectShapeControl.UI.ViewModel.Dialogs;
    using DirectShapeControl.UI.ViewModel.Utils;
    using DirectShapeModel.Enums;

    [Export(typeof(IHangerViewModel))]
    public class RoundStrapHangerViewModel : ViewModel<RoundStrapHangerSettings>, IHangerViewModel
    {
        /// <summary>
        /// Placement rule shown by the view; null means no rule, as reported by HasRule.
        /// </summary>
        private DirectHangerPlacementRuleModel _rule;
        /// <summary>
        /// The Length wrappers are set only by their own setters, either directly or through the
        /// matching double setters and UpdateBySettings.
        /// </summary>
        private Length _depthUnit;
        private Length _topExtensionUnit;
        private Length _bottomExtensionUnit;

        public ICommand OpenAttachmentCommand { get; private set; }

        public RoundStrapHangerViewModel()
            : base()
        {
            Model = new RoundStrapHangerSettings();

            // Opens the attachment dialog with the current settings. The chosen settings are
            // stored through the property, so AttachmentName is also notified.
            this.OpenAttachmentCommand = new Command((obj) =>
            {
                RodAttachmentSettingsController.GetInstance().OpenAttachmentSettings((settings) =>
                {
                    this.RodAttachmentSettings = settings;
                }, this.RodAttachmentSettings);
            });
        }

        public RoundStrapHangerSettings Model { get; }

        /// <summary>
        /// Returns a fresh Model.Clone() on every read instead of Model itself.
        /// </summary>
        public HangerSettings AllProperties => Model.Clone();

        public HangerTypes ViewModelType => HangerTypes.ROUND_STRAP;

        /// <summary>
        /// Fixed answers for this hanger type: it is neither a mono-rod nor a duct strap view
        /// model.
        /// </summary>
        public bool IsMonoRodType => false;

        public bool IsDuctStrapType => false;

        public string Level
        {
            get { return Model.Level; }
            set
            {
                this.Model.Level = value;
                this.NotifyPropertyChanged(nameof(this.Level));
            }
        }

        public HangerFittingRotation Rotation
        {
            get { return Model.Rotation; }
            set
            {
                this.Model.Rotation = value;
                this.NotifyPropertyChanged(nameof(this.Rotation));
                this.NotifyPropertyChanged(nameof(this.IsRotationInverted));
                this.NotifyPropertyChanged(nameof(this.IsRotationVisible));
            }
        }

        /// <summary>
        /// The rotation toggle is visible only for DEFAULT or INVERTED; any other rotation value
        /// hides it.
        /// </summary>
        public bool IsRotationVisible => Rotation == HangerFittingRotation.DEFAULT || Rotation == HangerFittingRotation.INVERTED;

        public bool IsRotationInverted
        {
            get { return Rotation == HangerFittingRotation.INVERTED; }
            // True maps to INVERTED and false to DEFAULT. The value goes through Rotation, so the
            // visibility and inversion notifications fire.
            set { this.Rotation = (value ? HangerFittingRotation.INVERTED : HangerFittingRotation.DEFAULT); }
        }

        public DirectHangerPlacementRuleModel Rule
        {
            get => _rule;
            set
            {
                this._rule = value;
                this.NotifyPropertyChanged(nameof(this.Rule));
                this.NotifyPropertyChanged(nameof(this.HasRule));
            }
        }

        public bool HasRule => _rule != null;

        public bool? IncludeInsulation
        {
            get { return Model.IncludeInsulation; }
            set
            {
                this.Model.IncludeInsulation = value;
                this.NotifyPropertyChanged(nameof(this.IncludeInsulation));
            }
        }

        public bool? IsDepthOverridden
        {
            get { return Model.IsDepthOverridden; }
            set
            {
                this.Model.IsDepthOverridden = value;
                this.NotifyPropertyChanged(nameof(this.IsDepthOverridden));
            }
        }

        public double Depth
        {
            get { return Model.Depth; }
            set
            {
                // Model is written first. The DepthUnit setter then writes Model.Depth again from
                // the Length's Value and raises the DepthUnit and IsDepthVaries notifications.
                Model.Depth = value;
                DepthUnit = new Length(Model.Depth, LengthUnits.FractionalFootInches);

                this.NotifyPropertyChanged(nameof(this.Depth));
            }
        }

        public Length DepthUnit
        {
            get => _depthUnit;
            set
            {
                this._depthUnit = value;
                // Writes back to Model so that Model stays the value read by Depth and
                // IsDepthVaries.
                this.Model.Depth = value.Value;

                this.NotifyPropertyChanged(nameof(this.DepthUnit));
                this.NotifyPropertyChanged(nameof(this.IsDepthVaries));
            }
        }

        /// <summary>
        /// Exact equality against Constants.VARIES_VALUE. Only a value stored as that constant
        /// counts as varying.
        /// </summary>
        public bool IsDepthVaries => this.Model.Depth == Constants.VARIES_VALUE;

        public double TopExtension
        {
            get { return Model.TopExtension; }
            set
            {
                Model.TopExtension = value;
                // Same round trip as Depth: the Length setter rewrites Model.TopExtension and
                // notifies IsTopExtensionVaries.
                TopExtensionUnit = new Length(Model.TopExtension, LengthUnits.FractionalFootInches);

                this.NotifyPropertyChanged(nameof(this.TopExtension));
            }
        }

        public Length TopExtensionUnit
        {
            get => _topExtensionUnit;
            set
            {
                this._topExtensionUnit = value;
                this.Model.TopExtension = value.Value;

                this.NotifyPropertyChanged(nameof(this.TopExtensionUnit));
                this.NotifyPropertyChanged(nameof(this.IsTopExtensionVaries));
            }
        }
        public bool IsTopExtensionVaries => this.Model.TopExtension == Constants.VARIES_VALUE;

        public double BottomExtension
        {
            get { return Model.BottomExtension; }
            set
            {
                Model.BottomExtension = value;
                // Same round trip as Depth: the Length setter rewrites Model.BottomExtension and
                // notifies IsBottomExtensionVaries.
                BottomExtensionUnit = new Length(Model.BottomExtension, LengthUnits.FractionalFootInches);

                this.NotifyPropertyChanged(nameof(this.BottomExtension));
            }
        }

        /// <summary>
        /// Unlike the other dimensions, this one has no Length wrapper and no varies flag.
        /// </summary>
        public double MetalGaugeThickness
        {
            get { return Model.MetalGaugeThickness; }
            set
            {
                Model.MetalGaugeThickness = value;

                this.NotifyPropertyChanged(nameof(this.MetalGaugeThickness));
            }
        }

        public Length BottomExtensionUnit
        {
            get => _bottomExtensionUnit;
            set
            {
                this._bottomExtensionUnit = value;
                this.Model.BottomExtension = value.Value;

                this.NotifyPropertyChanged(nameof(this.BottomExtensionUnit));
                this.NotifyPropertyChanged(nameof(this.IsBottomExtensionVaries));
            }
        }

        public bool IsBottomExtensionVaries => this.Model.BottomExtension == Constants.VARIES_VALUE;

        public RodAttachmentSettings RodAttachmentSettings
        {
            get { return Model.RodAttachmentSettings; }
            set
            {
                Model.RodAttachmentSettings = value;

                this.NotifyPropertyChanged(nameof(this.RodAttachmentSettings));
                this.NotifyPropertyChanged(nameof(this.AttachmentName));
            }
        }

        /// <summary>
        /// When the settings or their target id are null, the controller is asked for the name of
        /// Constants.INVALID_GUID.
        /// </summary>
        public string AttachmentName => RodAttachmentSettingsController.GetInstance().GetNameByAttachedTo(RodAttachmentSettings?.AttachedToUniqueId ?? Constants.INVALID_GUID);

        public StrapUpperAttachmentSettings UpperAttachmentSettings
        {
            get { return Model.UpperAttachmentSettings; }
            set
            {
                Model.UpperAttachmentSettings = value;
                this.NotifyPropertyChanged(nameof(this.UpperAttachmentSettings));
                // The clamp flag, side mode and ClampSide are all derived from the upper
                // attachment, so they are re-announced together.
                this.NotifyPropertyChanged(nameof(this.IsClampAttachment));
                this.NotifyPropertyChanged(nameof(this.BeamAttachmentSideMode));
                this.NotifyPropertyChanged(nameof(this.ClampSide));
            }
        }

        public bool IsClampAttachment => BeamAttachmentUtils.IsClamp(Model.UpperAttachmentSettings);

        public BeamAttachmentSideModes BeamAttachmentSideMode => HangerViewModelUtils.GetBeamAttachmentSideMode(Model.UpperAttachmentSettings);

        /// <summary>
        /// Reads and writes the current UpperAttachmentSettings object in place, so that object
        /// must be non-null. The setter notifies only ClampSide.
        /// </summary>
        public SideTopClampAttachment ClampSide
        {
            get { return Model.UpperAttachmentSettings.CloseClampAttachment; }
            set
            {
                Model.UpperAttachmentSettings.CloseClampAttachment = value;
                this.NotifyPropertyChanged(nameof(this.ClampSide));
            }
        }

        /// <summary>
        /// Dimensions are reset through their setters so that the Length wrappers and notifications
        /// follow. The thickness is written straight to Model with a fixed default and raises no
        /// notification. Level, Rotation and insulation are left unchanged.
        /// </summary>
        public void SetToUknown()
        {
            Depth = 0;
            TopExtension = 0;
            BottomExtension = 0;
            Model.MetalGaugeThickness = 0.0019916666666666668;
            Model.RoundStrapHangerType = RoundStrapHangerTypes.DEFAULT;
            RodAttachmentSettings = new RodAttachmentSettings(RodAttachment.NONE, Constants.INVALID_GUID);
            UpperAttachmentSettings = new StrapUpperAttachmentSettings();
        }

        public void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // Fills Model's simple parameters from all the given settings. The dimensions read
            // back from Model below come from this step.
            DirectShapeVariesParameterUtils.SetSimpleParametersToViewModel(hangerSettings, this.Model, typeof(RoundStrapHangerSettings));

            // Deferred Cast throws when enumerated if any item is not a RoundStrapHangerSettings.
            // The upper-attachment merge instead uses OfType, which skips such items.
            var roundStrapHangerSettings = hangerSettings.Cast<RoundStrapHangerSettings>();

            this.Rotation = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(properties => properties.Rotation));
            Model.RoundStrapHangerType = DirectShapeVariesParameterUtils.GetVariesValue(roundStrapHangerSettings.Select(properties => properties.RoundStrapHangerType));
            RodAttachmentSettings = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(properties => properties.RodAttachmentSettings));

            // The wrappers are rebuilt only after the merge so that they carry the merged Model
            // values.
            DepthUnit = new Length(Model.Depth, LengthUnits.FractionalFootInches);
            TopExtensionUnit = new Length(Model.TopExtension, LengthUnits.FractionalFootInches);
            BottomExtensionUnit = new Length(Model.BottomExtension, LengthUnits.FractionalFootInches);
            UpdateUpperAttachmentSettings(hangerSettings.OfType<RoundStrapHangerSettings>());

            // These properties are not assigned through their setters in this method, so they are
            // announced explicitly.
            NotifyPropertyChanged(nameof(IsDepthOverridden));
            NotifyPropertyChanged(nameof(Level));
            NotifyPropertyChanged(nameof(IncludeInsulation));
        }

        /// <summary>
        /// Merges the upper attachments of all the given settings into a new object. It is assigned
        /// through the property so that the clamp-related flags are notified.
        /// </summary>
        private void UpdateUpperAttachmentSettings(IEnumerable<RoundStrapHangerSettings> roundStrapHangerSettings)
        {
            var upperAttachments = roundStrapHangerSettings.Select(properties => properties.UpperAttachmentSettings);
            var newAttachmentSettings = new StrapUpperAttachmentSettings();
            DirectShapeVariesParameterUtils.SetSimpleParametersToStrapUpperAttachmentSettings(upperAttachments, newAttachmentSettings);
            UpperAttachmentSettings = newAttachmentSettings;
        }
    }
}
