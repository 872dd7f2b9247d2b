/*
 * Backs the settings panel for round strap hangers and is exported through MEF as an
 * IHangerViewModel. Each property passes through to a RoundStrapHangerSettings Model and raises
 * change notifications, including for the flags derived from it. Depth and the two extensions are
 * held twice: as a raw double in Model and as a Length field for display. Setting either side
 * rewrites the Model value. UpdateBySettings merges several hangers' settings into Model, then
 * rebuilds the Length fields and announces the changed properties again, while SetToUknown resets
 * the values to blanks.
 */
using DirectShapeControl.DirectShapeUtils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using DirectShapeControl.UI;
using DirectShapeControl.UI.ViewModel.Dialogs;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.ViewModels;
using EvteRex.Commands;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;

namespace DirectShapeUI.ViewModel
{
    [Export(typeof(IHangerViewModel))]
    public class RoundStrapHangerViewModel : IViewModel, ViewModel<RoundStrapHangerSettings>, IHangerViewModel
    {
        public ICommand OpenAttachmentCommand { get; private set; }

        public RoundStrapHangerSettings Model { get; }

        /// <summary>
        /// The placement rule lives in the view model rather than in Model, so it is not part of
        /// AllProperties.
        /// </summary>
        private DirectHangerPlacementRuleModel _rule;

        /// <summary>
        /// These Length fields change only through their unit setters, which UpdateBySettings calls
        /// after copying values into Model.
        /// </summary>
        private Length _depthUnit;
        private Length _topExtensionUnit;
        private Length _bottomExtensionUnit;

        /// <summary>
        /// Builds a new clone on each read.
        /// </summary>
        public HangerSettings AllProperties => Model.Clone();

        public HangerTypes ViewModelType => HangerTypes.ROUND_STRAP;

        /// <summary>
        /// Fixed answers for the IHangerViewModel checks: a round strap hanger is neither a
        /// mono-rod type nor a duct strap type.
        /// </summary>
        public bool IsMonoRodType
        {
            get { return false; }
        }

        public bool IsDuctStrapType
        {
            get { return false; }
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

        public HangerFittingRotation Rotation
        {
            get { return Model.Rotation; }
            set
            {
                Model.Rotation = value;
                NotifyPropertyChanged(nameof(Rotation));
                // Both flags are derived from Rotation, so they are announced together with it.
                NotifyPropertyChanged(nameof(IsRotationInverted));
                NotifyPropertyChanged(nameof(IsRotationVisible));
            }
        }


        public bool IsRotationVisible
        {
            // Hidden for radius hangers, but a null IsRadius passes the check. Also hidden when
            // Rotation is any value other than DEFAULT or INVERTED.
            get { return IsRadius != true && (Rotation == HangerFittingRotation.DEFAULT || Rotation == HangerFittingRotation.INVERTED); }
        }

        public bool IsRotationInverted
        {
            get { return Rotation == HangerFittingRotation.INVERTED; }
            set
            {
                // Setting false always gives DEFAULT, whatever Rotation held before. The
                // assignment goes through Rotation so that its notifications fire.
                Rotation = value ? HangerFittingRotation.INVERTED : HangerFittingRotation.DEFAULT;
            }
        }
        public double ElbowEvaluation
        {
            get { return Model.ElbowEvaluation; }
            set
            {
                // Values outside 0..1 are dropped with no notification; for example, 1.5 leaves
                // Model.ElbowEvaluation unchanged.
                if (value.IsLessThan(0) || value.IsGreaterThan(1))
                {
                    return;
                }
                Model.ElbowEvaluation = value;
                NotifyPropertyChanged(nameof(ElbowEvaluation));
            }
        }
        public bool? IsRadius => Model.IsRadius;

        /// <summary>
        /// Disabled while Model holds the VARIES_VALUE marker.
        /// </summary>
        public bool IsElbowEvaluationEnabled => Model.ElbowEvaluation != Constants.VARIES_VALUE;

        public bool? IsPositionEvaluated
        {
            get { return Model.IsPositionEvaluated; }
            set
            {
                Model.IsPositionEvaluated = value;
                NotifyPropertyChanged(nameof(IsPositionEvaluated));
            }
        }

        public DirectHangerPlacementRuleModel Rule
        {
            get { return _rule; }
            set
            {
                _rule = value;
                NotifyPropertyChanged(nameof(Rule));
                // HasRule is derived from _rule, so it is announced with it.
                NotifyPropertyChanged(nameof(HasRule));
            }
        }
        public bool HasRule => _rule != null;


        public bool? IncludeInsulation
        {
            get { return Model.IncludeInsulation; }
            set
            {
                Model.IncludeInsulation = value;
                NotifyPropertyChanged(nameof(IncludeInsulation));
            }
        }

        public bool? IsDepthOverridden
        {
            get { return Model.IsDepthOverridden; }
            set
            {
                Model.IsDepthOverridden = value;
                NotifyPropertyChanged(nameof(IsDepthOverridden));
            }
        }

        public double Depth
        {
            get { return Model.Depth; }
            set
            {
                Model.Depth = value;
                // Keeps the Length field in step. Its setter writes value.Value back to
                // Model.Depth and announces IsDepthVaries, so this setter does not notify that
                // flag itself.
                DepthUnit = new Length(Model.Depth, LengthUnits.FractionalFootInches);
                NotifyPropertyChanged(nameof(Depth));
            }
        }

        public Length DepthUnit
        {
            get { return _depthUnit; }
            set
            {
                _depthUnit = value;
                // Stores the Length's Value as the raw double, the reverse of what Depth's setter
                // does.
                Model.Depth = value.Value;
                NotifyPropertyChanged(nameof(DepthUnit));
                NotifyPropertyChanged(nameof(IsDepthVaries));
            }
        }

        /// <summary>
        /// True when Model.Depth holds the VARIES_VALUE marker.
        /// </summary>
        public bool IsDepthVaries => Model.Depth == Constants.VARIES_VALUE;

        public double TopExtension
        {
            get { return Model.TopExtension; }
            set
            {
                Model.TopExtension = value;
                // Same pairing as Depth: TopExtensionUnit's setter rewrites Model.TopExtension and
                // announces IsTopExtensionVaries.
                TopExtensionUnit = new Length(Model.TopExtension, LengthUnits.FractionalFootInches);
                NotifyPropertyChanged(nameof(TopExtension));
            }
        }


      
        public Length TopExtensionUnit
        {
            get { return _topExtensionUnit; }
            set
            {
                _topExtensionUnit = value;
                Model.TopExtension = value.Value;
                NotifyPropertyChanged(nameof(TopExtensionUnit));
                NotifyPropertyChanged(nameof(IsTopExtensionVaries));
            }
        }

        public bool IsTopExtensionVaries => Model.TopExtension == Constants.VARIES_VALUE;

        public double BottomExtension
        {
            get { return Model.BottomExtension; }
            set
            {
                Model.BottomExtension = value;
                // Same pairing: BottomExtensionUnit's setter rewrites Model.BottomExtension and
                // announces IsBottomExtensionVaries.
                BottomExtensionUnit = new Length(Model.BottomExtension, LengthUnits.FractionalFootInches);
                NotifyPropertyChanged(nameof(BottomExtension));
            }
        }

        public double MetalGaugeThickness
        {
            get { return Model.MetalGaugeThickness; }

            set
            {
                // Has no Length pair and no derived flag, so only this notification is needed.
                Model.MetalGaugeThickness = value;
                NotifyPropertyChanged(nameof(MetalGaugeThickness));
            }
        }

        public Length BottomExtensionUnit
        {
            get { return _bottomExtensionUnit; }
            set
            {
                _bottomExtensionUnit = value;
                Model.BottomExtension = value.Value;
                NotifyPropertyChanged(nameof(BottomExtensionUnit));
                NotifyPropertyChanged(nameof(IsBottomExtensionVaries));
            }
        }

        public bool IsBottomExtensionVaries => Model.BottomExtension == Constants.VARIES_VALUE;

        public RodAttachmentSettings RodAttachmentSettings
        {
            get
            {
                return Model.RodAttachmentSettings;
            }
            set
            {
                Model.RodAttachmentSettings = value;
                NotifyPropertyChanged(nameof(RodAttachmentSettings));
                // AttachmentName is looked up from these settings, so it is announced as well.
                NotifyPropertyChanged(nameof(AttachmentName));
            }
        }
        /// <summary>
        /// When there are no settings, INVALID_GUID is passed to the lookup.
        /// </summary>
        public string AttachmentName => RodAttachmentSettingsController.GetInstance().GetNameByAttachedTo(RodAttachmentSettings?.AttachedToUniqueId ?? Constants.INVALID_GUID);

        public StrapUpperAttachmentSettings UpperAttachmentSettings
        {
            get
            {
                return Model.UpperAttachmentSettings;
            }
            set
            {
                Model.UpperAttachmentSettings = value;
                NotifyPropertyChanged(nameof(UpperAttachmentSettings));
                // All three derived values read UpperAttachmentSettings.
                NotifyPropertyChanged(nameof(IsClampAttachment));
                NotifyPropertyChanged(nameof(BeamAttachmentSideMode));
                NotifyPropertyChanged(nameof(ClampSide));
            }
        }

        public bool IsClampAttachment => BeamAttachmentUtils.IsClamp(Model.UpperAttachmentSettings);

        public BeamAttachmentSideModes BeamAttachmentSideMode => HangerViewModelUtils.GetBeamAttachmentSideMode(Model.UpperAttachmentSettings);

        public SideTopClampAttachment ClampSide
        {
            get
            {
                // Reads and writes the clamp choice in place on the current
                // UpperAttachmentSettings object, so that object must not be null.
                return Model.UpperAttachmentSettings.CloseClampAttachment;
            }
            set
            {
                Model.UpperAttachmentSettings.CloseClampAttachment = value;
                NotifyPropertyChanged(nameof(ClampSide));
            }
        }


        public RoundStrapHangerViewModel()
        {
            Model = new RoundStrapHangerSettings();
            // The command calls OpenAttachmentSettings with the current settings. The callback
            // assigns the result through RodAttachmentSettings, which refreshes AttachmentName.
            OpenAttachmentCommand = new Command((obj) =>
            {
                RodAttachmentSettingsController.GetInstance().OpenAttachmentSettings(settings =>
                {
                    RodAttachmentSettings = settings;
                }, RodAttachmentSettings);
            }, null);
        }

        /// <inheritdoc />
        public void SetToUknown()
        {
            // Goes through the property setters so that the Length fields and notifications
            // follow.
            Depth = 0;
            TopExtension = 0;
            BottomExtension = 0;
            // Written straight to Model, so neither of these two values raises a notification
            // here.
            Model.MetalGaugeThickness = 0.0019916666666666668;
            Model.RoundStrapHangerType = RoundStrapHangerTypes.DEFAULT;
            // Assigned through the setters so that AttachmentName and the clamp-related properties
            // are announced again.
            RodAttachmentSettings = new RodAttachmentSettings(RodAttachment.NONE, Constants.INVALID_GUID);
            UpperAttachmentSettings = new StrapUpperAttachmentSettings();
        }

        /// <inheritdoc />
        public void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // Copies the simple parameters from all hangerSettings into Model first; the steps
            // below read or override these values.
            DirectShapeVariesParameterUtils.SetSimpleParametersToViewModel(hangerSettings, Model, typeof(RoundStrapHangerSettings));

            // Each GetVariesValue call combines one property from all the given settings into a
            // single value.
            Rotation = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(properties => properties.Rotation));

            // Cast requires every element to be a RoundStrapHangerSettings; otherwise enumeration
            // throws InvalidCastException.
            Model.RoundStrapHangerType = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Cast<RoundStrapHangerSettings>().Select(properties => properties.RoundStrapHangerType));

            RodAttachmentSettings = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(properties => properties.RodAttachmentSettings));

            // Rebuilt from Model after the copy, so the displayed lengths and Varies flags match
            // the merged values. The unit setters then write the values back into Model.
            DepthUnit = new Length(Model.Depth, LengthUnits.FractionalFootInches);
            TopExtensionUnit = new Length(Model.TopExtension, LengthUnits.FractionalFootInches);
            BottomExtensionUnit = new Length(Model.BottomExtension, LengthUnits.FractionalFootInches);

            // OfType skips elements of other types instead of throwing.
            UpdateUpperAttachmentSettings(hangerSettings.OfType<RoundStrapHangerSettings>());

            // The copy above wrote these properties straight into Model, bypassing their setters,
            // so they are announced here.
            NotifyPropertyChanged(nameof(IsDepthOverridden));
            NotifyPropertyChanged(nameof(Level));
            NotifyPropertyChanged(nameof(IncludeInsulation));
            NotifyPropertyChanged(nameof(ElbowEvaluation));
            NotifyPropertyChanged(nameof(IsRadius));
            NotifyPropertyChanged(nameof(IsRotationVisible));
            NotifyPropertyChanged(nameof(IsElbowEvaluationEnabled));
            NotifyPropertyChanged(nameof(IsPositionEvaluated));
        }

        /// <summary>
        /// Builds a fresh StrapUpperAttachmentSettings, fills it from every hanger's upper
        /// attachment settings, and assigns it through the setter so the clamp-related properties
        /// are announced again.
        /// </summary>
        private void UpdateUpperAttachmentSettings(IEnumerable<RoundStrapHangerSettings> roundStrapHangerSettings)
        {
            var attachmentSettings = roundStrapHangerSettings.Select(properties => properties.UpperAttachmentSettings);

            var stsatr = new StrapUpperAttachmentSettings();

            DirectShapeVariesParameterUtils.SetSimpleParametersToStrapUpperAttachmentSettings(attachmentSettings, stsatr);
            UpperAttachmentSettings = stsatr;
        }
    }
}
