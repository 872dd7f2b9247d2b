/*
 * Generic view model for duct strap hangers, where T is the concrete strap settings type; it
 * either creates a blank T or wraps a given one. Most properties write straight to Model. Each
 * length is also mirrored in a Length field in fractional feet-inches, and whichever side is set
 * writes the number back to Model. UpdateBySettings merges several HangerSettings into Model,
 * rebuilds the Length mirrors from the merged numbers, and replaces both upper attachment objects.
 * It then re-notifies properties whose setters never ran. Bottom extension exists only on
 * HalfStrapHangerSettings: for any other T it reads as 0 and writes are dropped.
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
using DirectShapeControl.UI;
using DirectShapeControl.UI.ViewModel.Dialogs;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;
using BradeLia.Maths.Units;
using BradeLia.ViewModels;
using Command = EvteRex.Commands.Command;

namespace DirectShapeUI.ViewModel
{
    /// <summary>
    /// SetToUknown and UpdateBySettings are virtual, so subclasses can extend the reset and the
    /// merge. The new() constraint lets the parameterless constructor make a blank T.
    /// </summary>
    public class DuctStrapHangerViewModel<T> : IViewModel, BradeLia.ViewModels.ViewModel<T>, IHangerViewModel where T : DuctStrapHangerSettings, new ()
    {
        #region Fields

        /// <summary>
        /// Rule is kept only in this field; its setter never writes it to Model.
        /// </summary>
        private DirectHangerPlacementRuleModel _rule;        
        
        //Units
        private Length _widthUnit, _depthUnit, _rightDepthUnit, _topExtensionUnit, _bottomExtensionUnit; 
        #endregion
        #region Properties
       
        public T Model { get; }

        public ICommand OpenAttachmentCommand { get; private set; }

        public HangerSettings AllProperties => Model.Clone();
        /// <summary>
        /// The type reported comes from the model's HangerShape, so one generic class serves
        /// several strap shapes.
        /// </summary>
        public HangerTypes ViewModelType => Model.HangerShape;
        public bool IsMonoRodType => false;
        public bool IsDuctStrapType => true;
        
        #region property Level

        public string Level
        {
            get => Model.Level;
            set { Model.Level = value; NotifyPropertyChanged(nameof(Level)); }
        }

        #endregion
        
        #region property Rotation

        public HangerFittingRotation Rotation
        {
            get => Model.Rotation;
            set { Model.Rotation = value; NotifyPropertyChanged(nameof(Rotation)); NotifyPropertyChanged(nameof(IsRotationInverted)); NotifyPropertyChanged(nameof(IsRotationVisible)); }
        }
        
        public bool IsRotationVisible => Rotation == HangerFittingRotation.DEFAULT || Rotation == HangerFittingRotation.INVERTED;
        
        public bool IsRotationInverted
        {
            get => Rotation == HangerFittingRotation.INVERTED;
            set => Rotation = value ? HangerFittingRotation.INVERTED : HangerFittingRotation.DEFAULT;
        }

        #endregion
        
        #region property Rule

        public DirectHangerPlacementRuleModel Rule
        {
            get => _rule;
            set { _rule = value; NotifyPropertyChanged(nameof(Rule)); NotifyPropertyChanged( nameof(HasRule)); }
        }

        public bool HasRule => _rule != null;

        #endregion
        
        #region property IncludeInsulation

        public bool? IncludeInsulation
        {
            get => Model.IncludeInsulation;
            set { Model.IncludeInsulation = value; NotifyPropertyChanged(nameof(IncludeInsulation)); }
        }

        #endregion
        
        #region property Width

        public double Width
        {
            get => Model.Width;
            set
            {
                Model.Width = value;
                // Rebuilding WidthUnit runs its setter, which writes Model.Width again from the
                // new Length's Value and raises IsWidthVaries, keeping both bindings in step.
                WidthUnit = new Length(Model.Width, LengthUnits.FractionalFootInches); 
                NotifyPropertyChanged(nameof(Width));
                // For half-strap models, MaxBottomExtension and the bottom extension bindings are
                // also re-notified whenever width changes.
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
            // The Length side writes its Value back to Model.Width but does not raise Width.
            set { _widthUnit = value; Model.Width = value.Value; NotifyPropertyChanged(nameof(WidthUnit)); NotifyPropertyChanged(nameof(IsWidthVaries)); }
        }

        /// <summary>
        /// Width counts as varying only when Model.Width equals Constants.VARIES_VALUE exactly; the
        /// depth, right depth and extension flags use the same test.
        /// </summary>
        public bool IsWidthVaries => Model.Width == Constants.VARIES_VALUE;

        #endregion
        
        #region property Depth

        public double Depth
        {
            get => Model.Depth;
            set { Model.Depth = value; DepthUnit = new Length(Model.Depth, LengthUnits.FractionalFootInches); NotifyPropertyChanged(nameof(Depth)); }
        }
        
        public Length DepthUnit
        {
            get => _depthUnit;
            set { _depthUnit = value; Model.Depth = value.Value; NotifyPropertyChanged(nameof(DepthUnit)); NotifyPropertyChanged(nameof(IsDepthVaries)); }
        }

        public bool IsDepthVaries => Model.Depth == Constants.VARIES_VALUE;
        
        #endregion
        
        #region property IsDepthOverridden

        public bool? IsDepthOverridden
        {
            get => Model.IsDepthOverridden;
            set { Model.IsDepthOverridden = value; NotifyPropertyChanged(nameof(IsDepthOverridden)); }
        }
        
        #endregion
        
        #region property RightPartDepth

        public double RightPartDepth
        {
            get => Model.RightDepth;
            set { Model.RightDepth = value; DepthUnitRight = new Length(Model.RightDepth, LengthUnits.FractionalFootInches); NotifyPropertyChanged(nameof(RightPartDepth)); }
        }
        
        public Length DepthUnitRight
        {
            get => _rightDepthUnit;
            set { _rightDepthUnit = value; Model.RightDepth = value.Value; NotifyPropertyChanged(nameof(DepthUnitRight)); NotifyPropertyChanged(nameof(IsRightPartDepthVaries)); }
        }

        public bool IsRightPartDepthVaries => Model.RightDepth == Constants.VARIES_VALUE;
        
        #endregion
        
        #region property IsDepthOverriddenRight

        public bool? IsDepthOverriddenRight
        {
            get => Model.IsDepthOverriddenRight;
            set { Model.IsDepthOverriddenRight = value; NotifyPropertyChanged(nameof(IsDepthOverriddenRight)); }
        }
        
        #endregion
        
        #region property TopExtension

        public double TopExtension
        {
            get => Model.TopExtension;
            set { Model.TopExtension = value; TopExtensionUnit = new Length(Model.TopExtension, LengthUnits.FractionalFootInches); NotifyPropertyChanged(nameof(TopExtension)); }
        }
        
        public Length TopExtensionUnit
        {
            get => _topExtensionUnit;
            set { _topExtensionUnit = value; Model.TopExtension = value.Value; NotifyPropertyChanged(nameof(TopExtensionUnit)); NotifyPropertyChanged(nameof(IsTopExtensionVaries)); }
        }

        public bool IsTopExtensionVaries => Model.TopExtension == Constants.VARIES_VALUE;
        
        #endregion
        
        #region property BottomExtension

        public double BottomExtension
        {
            // For models that are not half straps, the getter returns 0 and the setter does
            // nothing, not even a notification.
            get => (Model as HalfStrapHangerSettings)?.BottomExtension ?? 0;
            set
            {
                if (Model is HalfStrapHangerSettings hl)
                {
                    hl.BottomExtension = value;
                    BottomExtensionUnit = new Length(hl.BottomExtension, LengthUnits.FractionalFootInches); NotifyPropertyChanged(nameof(BottomExtension));
                }
            }
        }
        
        public Length BottomExtensionUnit
        {
            get => _bottomExtensionUnit;
            set
            {
                // The Length field is stored for every T, but Model is written and the view
                // notified only for half straps.
                _bottomExtensionUnit = value;
                if (Model is HalfStrapHangerSettings hl)
                {
                    hl.BottomExtension = value.Value;  NotifyPropertyChanged(nameof(BottomExtensionUnit)); NotifyPropertyChanged(nameof(IsBottomExtensionVaries));
                }
            }
        }

        /// <summary>
        /// False for any model that is not a half strap, whatever the Length field holds.
        /// </summary>
        public bool IsBottomExtensionVaries => Model is HalfStrapHangerSettings hl && hl.BottomExtension == Constants.VARIES_VALUE;
        
        #endregion
        
        #region property MaxBottomExtension

        public double MaxBottomExtension => (Model as HalfStrapHangerSettings)?.MaxBottomExtension ?? 0;
        
        #endregion
        
        #region property MetalGaugeThickness

        public double MetalGaugeThickness
        {
            get => Model.MetalGaugeThickness;
            set { Model.MetalGaugeThickness = value; NotifyPropertyChanged(nameof(MetalGaugeThickness)); }
        }

        #endregion

        #region property RodAttachmentSettings

        public RodAttachmentSettings RodAttachmentSettings
        {
            get => Model.RodAttachmentSettings;
            set { Model.RodAttachmentSettings = value; NotifyPropertyChanged(nameof(RodAttachmentSettings)); NotifyPropertyChanged(nameof(AttachmentName)); }
        }

        public string AttachmentName => RodAttachmentSettingsController.GetInstance().GetNameByAttachedTo(RodAttachmentSettings?.AttachedToUniqueId ?? Constants.INVALID_GUID);

        #endregion
        
        #region property LeftUpperAttachmentSettings 

        public StrapUpperAttachmentSettings LeftUpperAttachmentSettings
        {
            get => Model.LeftUpperAttachmentSettings;
            // The clamp flag, side mode and clamp side are all read from this object, so replacing
            // it re-notifies all three.
            set { Model.LeftUpperAttachmentSettings = value; NotifyPropertyChanged(nameof(LeftUpperAttachmentSettings)); NotifyPropertyChanged(nameof(IsClampAttachmentLeft)); NotifyPropertyChanged(nameof(BeamAttachmentSideModeLeft)); NotifyPropertyChanged(nameof(ClampSideLeft)); }
        }

        #endregion

        #region property RightUpperAttachmentSettings

        public StrapUpperAttachmentSettings RightUpperAttachmentSettings
        {
            get => Model.RightUpperAttachmentSettings;
            set { Model.RightUpperAttachmentSettings = value; NotifyPropertyChanged(nameof(RightUpperAttachmentSettings)); NotifyPropertyChanged(nameof(IsClampAttachmentRight)); NotifyPropertyChanged(nameof(BeamAttachmentSideModeRight)); NotifyPropertyChanged(nameof(ClampSideRight)); }
        }
        #endregion
        
        #region property BeamAttachmentSideMode

        public BeamAttachmentSideModes BeamAttachmentSideModeLeft => HangerViewModelUtils.GetBeamAttachmentSideMode(LeftUpperAttachmentSettings);
        public BeamAttachmentSideModes BeamAttachmentSideModeRight => HangerViewModelUtils.GetBeamAttachmentSideMode(RightUpperAttachmentSettings);

        #endregion
        #region property ClampSideLeft

        public SideTopClampAttachment ClampSideLeft
        {
            get => LeftUpperAttachmentSettings.CloseClampAttachment;
            // Edits the current attachment object in place rather than replacing it, so only
            // ClampSideLeft is notified, not the attachment or the clamp flags.
            set { LeftUpperAttachmentSettings.CloseClampAttachment = value; NotifyPropertyChanged(nameof(ClampSideLeft)); }
        }

        #endregion
        
        #region property ClampSideRight

        public SideTopClampAttachment ClampSideRight
        {
            get => RightUpperAttachmentSettings.CloseClampAttachment;
            // Same in-place edit as on the left side, applied to the right attachment.
            set { RightUpperAttachmentSettings.CloseClampAttachment = value; NotifyPropertyChanged(nameof(ClampSideRight)); }
        }

        #endregion
        #region property IsClampAttachment
        
        /// <summary>
        /// True when either side uses a clamp. The attachment setters do not raise it, so
        /// UpdateBySettings raises it explicitly.
        /// </summary>
        public bool IsClampAttachment => IsClampAttachmentLeft || IsClampAttachmentRight;
        public bool IsClampAttachmentLeft => BeamAttachmentUtils.IsClamp(Model.LeftUpperAttachmentSettings);
        public bool IsClampAttachmentRight => BeamAttachmentUtils.IsClamp(Model.RightUpperAttachmentSettings);

        #endregion
        
        #endregion
        #region Constructor

        /// <summary>
        /// Chains to the model constructor with a new T, so Model is always set.
        /// </summary>
        public DuctStrapHangerViewModel() : this(new T())
        {
        }
        public DuctStrapHangerViewModel(T model)
        {
            Model = model;
            
            OpenAttachmentCommand = new Command(obj =>
                                                {
                                                    // The dialog starts from the current settings and
                                                    // returns its choice through the setter, which also
                                                    // refreshes AttachmentName.
                                                    RodAttachmentSettingsController.GetInstance().OpenAttachmentSettings(settings => { RodAttachmentSettings = settings; },
                                                                                                                         RodAttachmentSettings);
                                                });
        }
        #endregion


        #region Functions

        public virtual void SetToUknown()
        {
            // Each dimension is zeroed through its property setter, so the matching Length field
            // and Varies flag are rebuilt too. On models that are not half straps, the
            // BottomExtension line has no effect.
            Width 					                = 0;
            Depth 					                = 0;
            RightPartDepth 			                = 0;
            TopExtension			                = 0;
            BottomExtension 		                = 0;
            // Metal gauge thickness is reset to this fixed value rather than to 0.
            MetalGaugeThickness 	                = 0.0019916666666666668;
            RodAttachmentSettings 	                = new RodAttachmentSettings(RodAttachment.NONE, Constants.INVALID_GUID);
            // Both upper attachments get new default objects, replacing any merged ones and
            // re-notifying the clamp properties.
            LeftUpperAttachmentSettings 	        = new StrapUpperAttachmentSettings();
            RightUpperAttachmentSettings 	        = new StrapUpperAttachmentSettings();
        }

        public virtual void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // Copies the plain properties of the selected hangers into Model, using T as the
            // property source; the steps below handle the members that need their own merging.
            DirectShapeVariesParameterUtils.SetSimpleParametersToViewModel(hangerSettings, Model, typeof(T));

            // Rotation and rod attachment go through their setters so their derived properties are
            // notified.
            Rotation = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(p => p.Rotation));
            RodAttachmentSettings 	 = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(p => p.RodAttachmentSettings));

            // The Length mirrors are rebuilt from the numbers just merged into Model, so this must
            // follow the copy above. Each setter writes Value back and raises its Varies flag.
            WidthUnit       = new Length(Width, LengthUnits.FractionalFootInches);
            DepthUnit       = new Length(Depth, LengthUnits.FractionalFootInches);
            DepthUnitRight  = new Length(RightPartDepth, LengthUnits.FractionalFootInches);
            TopExtensionUnit = new Length(TopExtension, LengthUnits.FractionalFootInches);
            BottomExtensionUnit = new Length(BottomExtension, LengthUnits.FractionalFootInches);
            // Only DuctStrapHangerSettings items are merged for the attachments; other hanger
            // types in the selection are ignored here.
            UpdateLeftUpperAttachmentSettings(hangerSettings.OfType<DuctStrapHangerSettings>());
            UpdateRighttUpperAttachmentSettings(hangerSettings.OfType<DuctStrapHangerSettings>());
            
            //UI display issue
            NotifyPropertyChanged(nameof(IsClampAttachment));
            // These were written straight into Model by the copy, so their setters never ran and
            // the view is told to re-read them.
            NotifyPropertyChanged(nameof(IsDepthOverridden));
            NotifyPropertyChanged(nameof(IsDepthOverriddenRight));
            NotifyPropertyChanged(nameof(Level));
            NotifyPropertyChanged(nameof(IncludeInsulation));
        }

        private void UpdateLeftUpperAttachmentSettings(IEnumerable<DuctStrapHangerSettings> hangerSettings)
        {
            // Merges the left attachments of all given hangers into a fresh object, then assigns
            // it through the property so the clamp flags and side mode refresh.
            IEnumerable<StrapUpperAttachmentSettings> leftSettings = hangerSettings.Select(properties => properties.LeftUpperAttachmentSettings);
            StrapUpperAttachmentSettings strapLeftUpperAttachment = new StrapUpperAttachmentSettings();
            DirectShapeVariesParameterUtils.SetSimpleParametersToStrapUpperAttachmentSettings(leftSettings, strapLeftUpperAttachment);

            LeftUpperAttachmentSettings = strapLeftUpperAttachment;
        }

        private void UpdateRighttUpperAttachmentSettings(IEnumerable<DuctStrapHangerSettings> hangerSettings)
        {
            // Same merge as the left side, applied to the right attachments, and assigned through
            // RightUpperAttachmentSettings.
            IEnumerable<StrapUpperAttachmentSettings> rightSettings = hangerSettings.Select(properties => properties.RightUpperAttachmentSettings);
            StrapUpperAttachmentSettings strapRightUpperAttachment = new StrapUpperAttachmentSettings();
            DirectShapeVariesParameterUtils.SetSimpleParametersToStrapUpperAttachmentSettings(rightSettings, strapRightUpperAttachment);

            RightUpperAttachmentSettings = strapRightUpperAttachment;
        }
        
        #endregion
    }
}
