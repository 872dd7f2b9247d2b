/*
 * Presents duct strap hanger settings to a data-bound UI by wrapping one settings model of type T
 * and writing every edit straight through to it. Each dimension has a raw double property and a
 * Length property in fractional foot-inches, and the two setters keep each other and the model in
 * step. Setters raise change notifications for the computed Is… and attachment properties that
 * read the same model data. UpdateBySettings merges a selection of hanger settings into the single
 * model through DirectShapeVariesParameterUtils and then refreshes the bindings. The full- and
 * half-strap subclasses set their own hanger type before handing off to the shared merge.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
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

namespace DirectShapeUI.ViewModel
{
    /// <summary>
    /// The new() constraint lets the parameterless constructor create a fresh model. IsMonoRodType
    /// and IsDuctStrapType are fixed for every closed type of this class.
    /// </summary>
    public class DuctStrapHangerViewModel<T> : IViewModel, ViewModel<T>, IHangerViewModel where T : DuctStrapHangerSettings, new()
    {
        /// <summary>
        /// The placement rule is held only in the view model and is never written to Model.
        /// </summary>
        private DirectHangerPlacementRuleModel _rule;
        /// <summary>
        /// These Length fields cache the unit-wrapped form of values that Model stores as doubles.
        /// Only the paired setters below update them.
        /// </summary>
        private Length _widthUnit;
        private Length _depthUnit;
        private Length _rightDepthUnit;
        private Length _topExtensionUnit;
        private Length _topExtensionUnitRight;
        private Length _bottomExtensionUnit;
        public T Model { get; }
        public ICommand OpenAttachmentCommand { get; private set; }
        /// <summary>
        /// Each read calls Model.Clone() again, so every access builds a new object from the
        /// model's current state.
        /// </summary>
        public HangerSettings AllProperties => Model.Clone();
        public HangerTypes ViewModelType => Model.HangerShape;
        public bool IsMonoRodType => false;
        public bool IsDuctStrapType => true;
        public string Level
        {
            get => Model.Level;
            set
            {
                Model.Level = value;
                NotifyPropertyChanged();
            }
        }
        public HangerFittingRotation Rotation
        {
            get => Model.Rotation;
            set
            {
                Model.Rotation = value;
                NotifyPropertyChanged();
                // IsRotationInverted and IsRotationVisible both read Rotation, so bindings on them
                // must be refreshed here as well.
                NotifyPropertyChanged(nameof(IsRotationInverted));
                NotifyPropertyChanged(nameof(IsRotationVisible));
            }
        }
        /// <summary>
        /// A null IsRadius counts as not radius, so the toggle shows. Any rotation other than
        /// DEFAULT or INVERTED hides it. IsRadius is read-only here, so this is only re-raised by
        /// the Rotation setter and by UpdateBySettings.
        /// </summary>
        public bool IsRotationVisible => IsRadius != true && (Rotation == HangerFittingRotation.DEFAULT || Rotation == HangerFittingRotation.INVERTED);

        public bool IsRotationInverted
        {
            get => Rotation == HangerFittingRotation.INVERTED;
            // Setting false always stores DEFAULT, which replaces any other rotation value that
            // was present.
            set => Rotation = value ? HangerFittingRotation.INVERTED : HangerFittingRotation.DEFAULT;
        }

        /// <summary>
        /// Each reset goes through a property setter rather than the model, so the cached Length
        /// fields and the notifications update too. BottomExtension = 0 only has an effect on
        /// half-strap models. The gauge thickness gets a fixed nonzero default instead of zero.
        /// </summary>
        public virtual void SetToUknown()
        {
            Width = 0;
            Depth = 0;
            RightPartDepth = 0;
            TopExtension = 0;
            TopExtensionRight = 0;
            BottomExtension = 0;
            MetalGaugeThickness = 0.0019916666666666668;
            RodAttachmentSettings = new RodAttachmentSettings(RodAttachment.NONE, Constants.INVALID_GUID);
            LeftUpperAttachmentSettings = new StrapUpperAttachmentSettings();
            RightUpperAttachmentSettings = new StrapUpperAttachmentSettings();
        }

        public double ElbowEvaluation
        {
            get => Model.ElbowEvaluation;
            set
            {
                // Values outside 0 to 1 are dropped without notification. For example, 1.2 leaves
                // the old value in place and the binding keeps showing it.
                if (ScalarMath.IsLessThan(value, 0) || ScalarMath.IsGreaterThan(value, 1)) return;
                Model.ElbowEvaluation = value;
                NotifyPropertyChanged();
            }
        }

        public bool? IsRadius => Model.IsRadius;

        /// <summary>
        /// The slider is disabled when the merged elbow value equals the varies marker.
        /// </summary>
        public bool IsElbowEvaluationEnabled => Model.ElbowEvaluation != Constants.VARIES_VALUE;

        public bool? IsPositionEvaluated
        {
            get => Model.IsPositionEvaluated;
            set
            {
                Model.IsPositionEvaluated = value;
                NotifyPropertyChanged();
            }
        }

        public DirectHangerPlacementRuleModel Rule
        {
            get => _rule;
            set
            {
                _rule = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(HasRule));
            }
        }

        public bool HasRule => _rule != null;

        public bool? IncludeInsulation
        {
            get => Model.IncludeInsulation;
            set
            {
                Model.IncludeInsulation = value;
                NotifyPropertyChanged();
            }
        }

        public double Width
        {
            get => Model.Width;
            set
            {
                // The raw value is stored first. The Length wrapper is then built from the stored
                // value and passed through WidthUnit, which writes Model.Width again and raises
                // IsWidthVaries.
                Model.Width = value;
                WidthUnit = new Length(Model.Width, LengthUnits.FractionalFootInches);
                NotifyPropertyChanged();
                // For half straps, the bottom-extension properties are re-raised so their bindings
                // re-read the model after a width change.
                if (Model is HalfStrapHangerSettings)
                {
                    NotifyPropertyChanged(nameof(MaxBottomExtension));
                    NotifyPropertyChanged(nameof(BottomExtension));
                    NotifyPropertyChanged(nameof(IsBottomExtensionVaries));
                }
            }
        }

        public Length WidthUnit
        {
            get => _widthUnit;
            set
            {
                _widthUnit = value;
                // Assigning WidthUnit directly raises WidthUnit and IsWidthVaries only, not Width.
                Model.Width = value.Value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(IsWidthVaries));
            }
        }

        /// <summary>
        /// This is an exact equality test against the varies marker, so only the marker itself
        /// counts as varying.
        /// </summary>
        public bool IsWidthVaries => Model.Width == Constants.VARIES_VALUE;
        public double Depth
        {
            get => Model.Depth;
            set
            {
                Model.Depth = value;
                // Same round trip as Width: the model is set, then DepthUnit rewrites it and
                // raises IsDepthVaries.
                DepthUnit = new Length(Model.Depth, LengthUnits.FractionalFootInches);
                NotifyPropertyChanged();
            }
        }

        public Length DepthUnit
        {
            get => _depthUnit;
            set
            {
                _depthUnit = value;
                Model.Depth = value.Value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(IsDepthVaries));
            }
        }
        public bool IsDepthVaries => Model.Depth == Constants.VARIES_VALUE;
        public bool? IsDepthOverridden
        {
            get => Model.IsDepthOverridden;
            set
            {
                Model.IsDepthOverridden = value;
                NotifyPropertyChanged();
            }
        }

        public double RightPartDepth
        {
            get => Model.RightDepth;
            set
            {
                Model.RightDepth = value;
                // The right depth follows the same pattern through DepthUnitRight, which raises
                // IsRightPartDepthVaries.
                DepthUnitRight = new Length(Model.RightDepth, LengthUnits.FractionalFootInches);
                NotifyPropertyChanged();
            }
        }

        public Length DepthUnitRight
        {
            get => _rightDepthUnit;
            set
            {
                _rightDepthUnit = value;
                Model.RightDepth = value.Value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(IsRightPartDepthVaries));
            }
        }
        public bool IsRightPartDepthVaries => Model.RightDepth == Constants.VARIES_VALUE;
        public bool? IsDepthOverriddenRight
        {
            get => Model.IsDepthOverriddenRight;
            set
            {
                Model.IsDepthOverriddenRight = value;
                NotifyPropertyChanged();
            }
        }

        public double TopExtension
        {
            get => Model.TopExtension;
            set
            {
                Model.TopExtension = value;
                // The pattern repeats for the top extensions. Both Length setters raise the same
                // IsTopExtensionVaries flag.
                TopExtensionUnit = new Length(Model.TopExtension, LengthUnits.FractionalFootInches);
                NotifyPropertyChanged();
            }
        }

        public double TopExtensionRight
        {
            get => Model.RightTopExtension;
            set
            {
                Model.RightTopExtension = value;
                TopExtensionUnitRight = new Length(Model.RightTopExtension, LengthUnits.FractionalFootInches);
                NotifyPropertyChanged();
            }
        }

        public Length TopExtensionUnit
        {
            get => _topExtensionUnit;
            set
            {
                _topExtensionUnit = value;
                Model.TopExtension = value.Value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(IsTopExtensionVaries));
            }
        }
        public Length TopExtensionUnitRight
        {
            get => _topExtensionUnitRight;
            set
            {
                _topExtensionUnitRight = value;
                Model.RightTopExtension = value.Value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(IsTopExtensionVaries));
            }
        }
        /// <summary>
        /// Only the left TopExtension is compared with the marker.
        /// </summary>
        public bool IsTopExtensionVaries => Model.TopExtension == Constants.VARIES_VALUE;

        public double BottomExtension
        {
            // Full-strap models have no bottom extension, so this reads 0 for them.
            get => (Model as HalfStrapHangerSettings)?.BottomExtension ?? 0;
            set
            {
                // On a full-strap model the setter does nothing at all, and no notification is
                // raised.
                if (Model is HalfStrapHangerSettings halfStrap)
                {
                    halfStrap.BottomExtension = value;
                    BottomExtensionUnit = new Length(halfStrap.BottomExtension, LengthUnits.FractionalFootInches);
                    NotifyPropertyChanged();
                }
            }
        }

        public Length BottomExtensionUnit
        {
            get => _bottomExtensionUnit;
            set
            {
                // The cached Length is stored even for full-strap models, but only a half-strap
                // model receives the value and raises notifications.
                _bottomExtensionUnit = value;
                if (Model is HalfStrapHangerSettings halfStrap)
                {
                    halfStrap.BottomExtension = value.Value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged(nameof(IsBottomExtensionVaries));
                }
            }
        }

        public bool IsBottomExtensionVaries => Model is HalfStrapHangerSettings halfStrap
                                               && halfStrap.BottomExtension == Constants.VARIES_VALUE;

        /// <summary>
        /// Reads 0 for any model that is not a half strap.
        /// </summary>
        public double MaxBottomExtension => (Model as HalfStrapHangerSettings)?.MaxBottomExtension ?? 0;

        public double MetalGaugeThickness
        {
            get => Model.MetalGaugeThickness;
            set
            {
                Model.MetalGaugeThickness = value;
                NotifyPropertyChanged();
            }
        }

        public RodAttachmentSettings RodAttachmentSettings
        {
            get => Model.RodAttachmentSettings;
            set
            {
                Model.RodAttachmentSettings = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(AttachmentName));
            }
        }
        
        /// <summary>
        /// A null attachment settings object looks up the name for Constants.INVALID_GUID.
        /// </summary>
        public string AttachmentName => RodAttachmentSettingsController.GetInstance().GetNameByAttachedTo(RodAttachmentSettings?.AttachedToUniqueId ?? Constants.INVALID_GUID);
        
        public StrapUpperAttachmentSettings LeftUpperAttachmentSettings
        {
            get => Model.LeftUpperAttachmentSettings;
            set
            {
                Model.LeftUpperAttachmentSettings = value;
                NotifyPropertyChanged();
                // Clamp state, side mode and clamp side all derive from this object, so replacing
                // it must refresh all three.
                NotifyPropertyChanged(nameof(IsClampAttachmentLeft));
                NotifyPropertyChanged(nameof(BeamAttachmentSideModeLeft));
                NotifyPropertyChanged(nameof(ClampSideLeft));
            }
        }

        public StrapUpperAttachmentSettings RightUpperAttachmentSettings
        {
            get => Model.RightUpperAttachmentSettings;
            set
            {
                Model.RightUpperAttachmentSettings = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(IsClampAttachmentRight));
                NotifyPropertyChanged(nameof(BeamAttachmentSideModeRight));
                NotifyPropertyChanged(nameof(ClampSideRight));
            }
        }

        /// <summary>
        /// These modes are recomputed on each read and are refreshed only when the whole attachment
        /// settings object is replaced.
        /// </summary>
        public BeamAttachmentSideModes BeamAttachmentSideModeLeft => HangerViewModelUtils.GetBeamAttachmentSideMode(LeftUpperAttachmentSettings);
        public BeamAttachmentSideModes BeamAttachmentSideModeRight => HangerViewModelUtils.GetBeamAttachmentSideMode(RightUpperAttachmentSettings);
        
        public SideTopClampAttachment ClampSideLeft
        {
            get => LeftUpperAttachmentSettings.CloseClampAttachment;
            set
            {
                // This mutates the shared settings object in place and raises only ClampSideLeft.
                // IsClampAttachmentLeft and the side mode are not re-raised here.
                LeftUpperAttachmentSettings.CloseClampAttachment = value;
                NotifyPropertyChanged();
            }
        }

        public SideTopClampAttachment ClampSideRight
        {
            get => RightUpperAttachmentSettings.CloseClampAttachment;
            set
            {
                RightUpperAttachmentSettings.CloseClampAttachment = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The attachment setters never raise this combined flag; UpdateBySettings raises it
        /// explicitly after both sides are rebuilt.
        /// </summary>
        public bool IsClampAttachment => IsClampAttachmentLeft || IsClampAttachmentRight;
        public bool IsClampAttachmentLeft => Model.LeftUpperAttachmentSettings.IsClamp();
        public bool IsClampAttachmentRight => Model.RightUpperAttachmentSettings.IsClamp();

        /// <summary>
        /// Creates a default model through the new() constraint.
        /// </summary>
        public DuctStrapHangerViewModel() : this(new T())
        { }

        public DuctStrapHangerViewModel(T model)
        {
            Model = model;
            // The command parameter is ignored. The controller receives the current settings and a
            // callback that assigns the result through the property, so AttachmentName refreshes
            // when a new attachment is chosen.
            OpenAttachmentCommand = new Command(obj => RodAttachmentSettingsController.GetInstance().OpenAttachmentSettings(settings => RodAttachmentSettings = settings, RodAttachmentSettings));
        }

        /// <summary>
        /// The order matters. Simple parameters are copied into the model first. The Length
        /// wrappers are then rebuilt from the double getters, which now read the merged values.
        /// Fields written straight into the model raise nothing, so the closing block notifies them
        /// explicitly.
        /// </summary>
        public virtual void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            DirectShapeVariesParameterUtils.SetSimpleParametersToViewModel(hangerSettings, Model, typeof(T));
            Rotation = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(p => p.Rotation));
            RodAttachmentSettings = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(p => p.RodAttachmentSettings));
            WidthUnit = new Length(Width, LengthUnits.FractionalFootInches);
            DepthUnit = new Length(Depth, LengthUnits.FractionalFootInches);
            DepthUnitRight = new Length(RightPartDepth, LengthUnits.FractionalFootInches);
            TopExtensionUnit = new Length(TopExtension, LengthUnits.FractionalFootInches);
            TopExtensionUnitRight = new Length(TopExtensionRight, LengthUnits.FractionalFootInches);
            // For a full strap this stores a zero Length but leaves the model untouched.
            BottomExtensionUnit = new Length(BottomExtension, LengthUnits.FractionalFootInches);
            // OfType skips any settings that are not duct strap settings, so those items do not
            // take part in the attachment merge.
            UpdateLeftUpperAttachmentSettings(hangerSettings.OfType<DuctStrapHangerSettings>());
            UpdateRightUpperAttachmentSettings(hangerSettings.OfType<DuctStrapHangerSettings>());

            NotifyPropertyChanged(nameof(IsClampAttachment));
            NotifyPropertyChanged(nameof(IsDepthOverridden));
            NotifyPropertyChanged(nameof(IsDepthOverriddenRight));
            NotifyPropertyChanged(nameof(Level));
            NotifyPropertyChanged(nameof(IncludeInsulation));
            NotifyPropertyChanged(nameof(ElbowEvaluation));
            NotifyPropertyChanged(nameof(IsRadius));
            NotifyPropertyChanged(nameof(IsRotationVisible));
            NotifyPropertyChanged(nameof(IsElbowEvaluationEnabled));
            NotifyPropertyChanged(nameof(IsPositionEvaluated));
        }

        /// <summary>
        /// A fresh settings object is filled and then assigned through the property. Assigning it
        /// this way is what raises the clamp, side-mode and clamp-side notifications.
        /// </summary>
        private void UpdateLeftUpperAttachmentSettings(IEnumerable<DuctStrapHangerSettings> hangerSettings)
        {
            var attachments = hangerSettings.Select(properties => properties.LeftUpperAttachmentSettings);
            StrapUpperAttachmentSettings settings = new StrapUpperAttachmentSettings();
            DirectShapeVariesParameterUtils.SetSimpleParametersToStrapUpperAttachmentSettings(attachments, settings);
            LeftUpperAttachmentSettings = settings;
        }

        private void UpdateRightUpperAttachmentSettings(IEnumerable<DuctStrapHangerSettings> hangerSettings)
        {
            var attachments = hangerSettings.Select(properties => properties.RightUpperAttachmentSettings);
            StrapUpperAttachmentSettings settings = new StrapUpperAttachmentSettings();
            DirectShapeVariesParameterUtils.SetSimpleParametersToStrapUpperAttachmentSettings(attachments, settings);
            RightUpperAttachmentSettings = settings;
        }
    }

    /// <summary>
    /// Exported as IHangerViewModel so a MEF composition container can discover it.
    /// </summary>
    [Export(typeof(IHangerViewModel))]
    public class FullStrapHangerViewModel : DuctStrapHangerViewModel<FullStrapHangerSettings>
    {
        public override void SetToUknown()
        {
            base.SetToUknown();
            Model.FullStrapHangerType = FullStrapHangerTypes.DEFAULT;
        }

        public override void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // Cast is lazy, so a non-full-strap item throws InvalidCastException only when the
            // Select below enumerates it.
            IEnumerable<FullStrapHangerSettings> casted = hangerSettings.Cast<FullStrapHangerSettings>();
            // The hanger type is written directly to the model before the base merge, and no
            // change notification is raised for it.
            Model.FullStrapHangerType = DirectShapeVariesParameterUtils.GetVariesValue(casted.Select(properties => properties.FullStrapHangerType));
            base.UpdateBySettings(hangerSettings);
        }
    }

    /// <summary>
    /// Exported as IHangerViewModel for MEF discovery, like the full-strap view model.
    /// </summary>
    [Export(typeof(IHangerViewModel))]
    public class HalfStrapHangerViewModel : DuctStrapHangerViewModel<HalfStrapHangerSettings>
    {
        public override void SetToUknown()
        {
            base.SetToUknown();
            // Restores the half-strap type after the shared reset, since the base reset does not
            // touch it.
            Model.HalfStrapHangerType = HalfStrapHangerTypes.DEFAULT;
        }

        public override void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            IEnumerable<HalfStrapHangerSettings> casted = hangerSettings.Cast<HalfStrapHangerSettings>();
            // Written directly to the model ahead of the base merge, so no notification is raised
            // for the hanger type.
            Model.HalfStrapHangerType = DirectShapeVariesParameterUtils.GetVariesValue(casted.Select(properties => properties.HalfStrapHangerType));
            base.UpdateBySettings(hangerSettings);
        }
    }
}
