/*
 * Edits one or more cable unistrut hangers at once. UpdateBySettings merges a set of
 * HangerSettings into a fresh CableUnistrutHangerSettings Model, builds a left and a right trapeze
 * wire and one trapeze per tier, and hands the wires to a nested CableAnchorsViewModel. Property
 * setters write straight into Model and re-notify the properties derived from them. AllProperties
 * returns a cloned model whose wires come from the anchors view model, so UpdateBySettings has to
 * run before it is read.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using DirectShapeControl.UI;
using DirectShapeControl.UI.ViewModel.Dialogs;
using DirectShapeModel;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;
using DirectShapeUI.ViewModel.CableHangers;
using BradeLia.ViewModels;
using Command = EvteRex.Commands.Command;

namespace DirectShapeUI.ViewModel
{
    /// <summary>
    /// Exported through MEF as an IHangerViewModel, so it is found by import; ViewModelType reports
    /// it as CABLE_UNISTRUT.
    /// </summary>
    [Export(typeof(IHangerViewModel))]
    internal class CableUnistrutHangerViewModel : IViewModel, BradeLia.ViewModels.ViewModel<CableUnistrutHangerSettings>, IHangerViewModel
    {
        #region Fields

        #endregion
        #region Properties

        public CableUnistrutHangerSettings Model { get; }

        public ICommand OpenAttachmentCommand { get; private set; }

        #region property Level

        public string Level
        {
            get => Model.Level;
            set { Model.Level = value; NotifyPropertyChanged(nameof(Level)); }
        }

        #endregion
        
        #region property ViewModelType

        public HangerSettings AllProperties
        {
            get
            {
                // The returned object is a clone, and its wire list is a new list built from
                // AnchorsViewModel.Wires, which is assigned only in UpdateBySettings.
                CableUnistrutHangerSettings result = Model.Clone() as CableUnistrutHangerSettings;
                result.TrapezeWireModels = AnchorsViewModel.Wires.ToList();
                return result;
            }
        }

        public HangerTypes ViewModelType => HangerTypes.CABLE_UNISTRUT;

        #endregion

        #region property Rotation

        public HangerFittingRotation Rotation
        {
            get => Model.Rotation;
            // IsRotationInverted and IsRotationVisible are both computed from Rotation, so they
            // are re-raised here.
            set { Model.Rotation = value; NotifyPropertyChanged(nameof(Rotation)); NotifyPropertyChanged(nameof(IsRotationInverted)); NotifyPropertyChanged(nameof(IsRotationVisible)); }
        }
        
        /// <summary>
        /// The inverted toggle is shown only when Rotation is exactly DEFAULT or INVERTED; any
        /// other value hides it.
        /// </summary>
        public bool IsRotationVisible => Rotation == HangerFittingRotation.DEFAULT || Rotation == HangerFittingRotation.INVERTED;
        
        public bool IsRotationInverted
        {
            get => Rotation == HangerFittingRotation.INVERTED;
            // Clearing the toggle always writes DEFAULT, so any rotation other than INVERTED is
            // overwritten.
            set => Rotation = value ? HangerFittingRotation.INVERTED : HangerFittingRotation.DEFAULT;
        }
        
        #endregion
        
        #region property IsCableHanger
        
        public bool IsMonoRodType => false;
        public bool IsDuctStrapType => false;

        #endregion

        #region property RodAttachmentSettings

        public RodAttachmentSettings RodAttachmentSettings
        {
            get => Model.RodAttachmentSettings;
            set { Model.RodAttachmentSettings = value; NotifyPropertyChanged(nameof(RodAttachmentSettings)); NotifyPropertyChanged(nameof(AttachmentName)); }
        }

        /// <summary>
        /// Uses INVALID_GUID when no attachment settings are set, so the name lookup always gets an
        /// id.
        /// </summary>
        public string AttachmentName => RodAttachmentSettingsController.GetInstance().GetNameByAttachedTo(RodAttachmentSettings?.AttachedToUniqueId ?? Constants.INVALID_GUID);

        #endregion
        
        #region property IncludeInsulation

        public bool? IncludeInsulation
        {
            get => Model.IncludeInsulation;
            set { Model.IncludeInsulation = value; NotifyPropertyChanged(nameof(IncludeInsulation)); }
        }

        #endregion
        
        #region property Rule

        public DirectHangerPlacementRuleModel Rule
        {
            get => Model.Rule;
            set { Model.Rule = value; NotifyPropertyChanged(nameof(Rule)); NotifyPropertyChanged( nameof(HasRule)); }
        }

        public bool HasRule => Model.Rule != null;

        #endregion
        
        #region Properties for nested viewmodels

        public CableAnchorsViewModel AnchorsViewModel { get; set; }

        #endregion

        #endregion
        #region Constructor
        
        public CableUnistrutHangerViewModel()
        {
            Model = new CableUnistrutHangerSettings();
            
            //InitCommands
            OpenAttachmentCommand = new Command(obj =>
                                                {
                                                    // The dialog starts from the current settings and
                                                    // returns its choice through the callback, which
                                                    // goes through the setter so AttachmentName is
                                                    // refreshed.
                                                    RodAttachmentSettingsController.GetInstance().OpenAttachmentSettings(settings => { RodAttachmentSettings = settings; },
                                                                                                                         RodAttachmentSettings);
                                                });

        }
        #endregion


        #region Functions

        public void SetToUknown()
        {
            // Blanks each wire now in Model.TrapezeWireModels: zero length, empty size and locking
            // SKU, and LOOP_END as the secondary anchor. Level, Rotation and the trapezes are left
            // unchanged.
            Model.TrapezeWireModels.ForEach(wire =>
                                            {
                                                wire.Length = 0;
                                                wire.WireSize = string.Empty;
                                                wire.WireSecondaryAnchorType = WireSecondaryAnchorTypes.LOOP_END;
                                                wire.WireLockingDeviceSKU = string.Empty;
                                            });
            RodAttachmentSettings 	 = new RodAttachmentSettings(RodAttachment.NONE, Constants.INVALID_GUID);
        }

        public void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // Copies the plain properties of the selected hangers into Model first. Rotation and
            // RodAttachmentSettings then go through their setters so their derived properties are
            // notified.
            DirectShapeVariesParameterUtils.SetSimpleParametersToViewModel(hangerSettings, Model, typeof(CableUnistrutHangerSettings));

            Rotation = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(properties => properties.Rotation));
            RodAttachmentSettings 	= DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(properties => properties.RodAttachmentSettings));
            
            // Always builds exactly two wire models, left at index 0 and right at index 1. From
            // here on, hangers that are not CableUnistrutHangerSettings are skipped.
            Model.TrapezeWireModels = new List<TrapezeWireModel>();
            IEnumerable<CableUnistrutHangerSettings> hangers = hangerSettings.OfType<CableUnistrutHangerSettings>();

            IEnumerable<TrapezeWireModel> leftWires = hangers.Select(properties => properties.LeftWire);
            TrapezeWireModel trapezeLeft = new TrapezeWireModel();
            // If no hanger has a left wire, the entry stays a default TrapezeWireModel rather than
            // being dropped, which keeps the two-entry layout.
            if (leftWires.Any(wire => wire != null)) DirectShapeVariesParameterUtils.SetSimpleParametersToTrapezeWireModel(leftWires, trapezeLeft);
            Model.TrapezeWireModels.Add(trapezeLeft);
            
            IEnumerable<TrapezeWireModel> rightWires = hangers.Select(properties => properties.RightWire);
            TrapezeWireModel trapezeRight = new TrapezeWireModel();
            if (rightWires.Any(wire => wire != null)) DirectShapeVariesParameterUtils.SetSimpleParametersToTrapezeWireModel(rightWires, trapezeRight);
            Model.TrapezeWireModels.Add(trapezeRight);

            // Gathers the tiers of all hangers and groups them by TierName. For example, two
            // hangers that each have tiers A and B give two groups of two, and each group is
            // merged into one trapeze model.
            var sample = hangers.SelectMany(settings => settings.Trapezes).GroupBy(tier => tier.TierName, tier => tier, (name, tiers) => tiers.ToList());
            Model.Trapezes = sample.Select(DirectShapeVariesParameterUtils.SetSimpleParametersToTrapezeModel).ToList();
            
            // A new anchors view model replaces the old one on every call. Its property setter
            // raises nothing, so it is notified explicitly.
            AnchorsViewModel = new CableAnchorsViewModel(typeof(CableMultiTierHangerTypes), Model.TrapezeWireModels);
            
            NotifyPropertyChanged(nameof(AnchorsViewModel));
            
            // Level and IncludeInsulation were written straight into Model by the copy, so the
            // view is told to re-read them.
            NotifyPropertyChanged(nameof(Level));
            NotifyPropertyChanged(nameof(IncludeInsulation));
        }
        #endregion
    }
}
