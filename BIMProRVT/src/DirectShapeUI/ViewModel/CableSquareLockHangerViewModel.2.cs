/*
 * Backs the editing panel for square-lock cable hangers. It wraps one
 * CableSquareLockHangerSettings as Model and exposes its fields as bindable properties that write
 * through to Model and raise change notices. UpdateBySettings folds the settings of several
 * selected hangers into Model and rebuilds AnchorsViewModel from their left and right wires.
 * AllProperties then returns a copy of Model that carries the wires as edited in AnchorsViewModel.
 * SetToUknown blanks the wire and attachment data, and the MEF export lets the class be discovered
 * as an IHangerViewModel.
 */
using System.Collections;
using Autodesk.Revit.DB;
using DirectShape;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using DirectShapeControl.UI;
using DirectShapeControl.UI.ViewModel;
using DirectShapeControl.UI.ViewModel.Dialogs;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;
using DirectShapeUI.ViewModel.CableHangers;
using DirectShapeUI.ViewModel.Utils;
using EvteRex.Commands;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows.Input;
using BradeLia.ViewModels;

namespace DirectShapeUI.ViewModel
{
    [Export(typeof(IHangerViewModel))]
    class CableSquareLockHangerViewModel : IViewModel, ViewModel<CableSquareLockHangerSettings>, IHangerViewModel
    {
        private DirectHangerPlacementRuleModel _rule;
        public CableSquareLockHangerSettings Model { get; }

        public ICommand OpenAttachmentCommand { get; private set; }

        public string Level
        {
            get => Model.Level;
            set { Model.Level = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// This works on a clone of Model and replaces the clone's wire list with
        /// AnchorsViewModel.Wires at read time. AnchorsViewModel must already be set
        /// (UpdateBySettings sets it), because it is dereferenced without a null check.
        /// </summary>
        public HangerSettings AllProperties
        {
            get
            {
                CableSquareLockHangerSettings properties = Model.Clone() as CableSquareLockHangerSettings;
                properties.TrapezeWireModels = AnchorsViewModel.Wires.ToList();
                return properties;
            }
        }

        public HangerTypes ViewModelType => HangerTypes.SQUARELOCK;

        public bool IsMonoRodType => false;

        public bool IsDuctStrapType => false;

        public bool? IncludeInsulation
        {
            get => Model.IncludeInsulation;
            set { Model.IncludeInsulation = value; NotifyPropertyChanged(); }
        }

        public CableSquareLockHangerTypes SquareLockHangerType
        {
            get => Model.SquareLockHangerType;
            set { Model.SquareLockHangerType = value;  NotifyPropertyChanged(); }
        }


        public DirectHangerPlacementRuleModel Rule
        {
            get => _rule;
            // HasRule is derived from _rule, so its change is raised here too; without it, a
            // binding on HasRule would keep a stale value.
            set
            {
                _rule = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(HasRule));
            }
        }

        public bool HasRule => _rule != null;

        public HangerFittingRotation Rotation
        {
            get => Model.Rotation;
            // IsRotationInverted and IsRotationVisible both read Rotation, so both are
            // re-announced on every set.
            set
            {
                Model.Rotation = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(IsRotationInverted));
                NotifyPropertyChanged(nameof(IsRotationVisible));
            }
        }

        /// <summary>
        /// Only DEFAULT and INVERTED show the toggle; any other HangerFittingRotation value hides
        /// it.
        /// </summary>
        public bool IsRotationVisible => Rotation == HangerFittingRotation.DEFAULT || Rotation == HangerFittingRotation.INVERTED;
        public bool IsRotationInverted
        {
            get => Rotation == HangerFittingRotation.INVERTED;
            // False always maps to DEFAULT, so setting false replaces any other current value with
            // DEFAULT.
            set => Rotation = value ? HangerFittingRotation.INVERTED : HangerFittingRotation.DEFAULT;
        }

        public RodAttachmentSettings RodAttachmentSettings
        {
            get => Model.RodAttachmentSettings;
            // AttachmentName is computed from these settings, so it is re-announced here.
            set
            {
                Model.RodAttachmentSettings = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(AttachmentName));
            }
        }

        /// <summary>
        /// When no settings are present, the lookup is done with Constants.INVALID_GUID rather than
        /// with null.
        /// </summary>
        public string AttachmentName => RodAttachmentSettingsController.GetInstance().
            GetNameByAttachedTo(RodAttachmentSettings?.AttachedToUniqueId ?? Constants.INVALID_GUID);

        public CableAnchorsViewModel AnchorsViewModel { get; set; }

        public CableSquareLockHangerViewModel() 
        {
            Model = new CableSquareLockHangerSettings();

            // The dialog receives the current settings, and its callback assigns through the
            // property, so AttachmentName is re-announced as well.
            OpenAttachmentCommand = new Command((object obj) =>
            {
                RodAttachmentSettingsController.GetInstance().
                OpenAttachmentSettings((settings) => RodAttachmentSettings = settings, RodAttachmentSettings);
            });
        }

        /// <summary>
        /// Clears the duct height and each wire's length, size, locking SKU and anchor type. It
        /// then resets the attachment to NONE through the property so its notices fire; no notice
        /// is raised for the wire changes.
        /// </summary>
        public void SetToUknown()
        {
            Model.DuctHeight = 0;
            Model.TrapezeWireModels.ForEach(wire => { wire.Length = 0; wire.WireSize = string.Empty; wire.WireSecondaryAnchorType = WireSecondaryAnchorTypes.LOOP_END; wire.WireLockingDeviceSKU = string.Empty;  });
            RodAttachmentSettings = new RodAttachmentSettings(RodAttachment.NONE, Constants.INVALID_GUID);
        }

        public void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // Simple parameters are copied generically first; the typed and wire values below are
            // then set explicitly.
            DirectShapeVariesParameterUtils.SetSimpleParametersToViewModel(hangerSettings, Model, typeof(CableSquareLockHangerSettings));

            // Cast is lazy and is enumerated again by each Select below, so an item that is not
            // CableSquareLockHangerSettings throws InvalidCastException at that point.
            IEnumerable<CableSquareLockHangerSettings> castedHangerSettings = hangerSettings.Cast<CableSquareLockHangerSettings>();
            SquareLockHangerType = DirectShapeVariesParameterUtils.GetVariesValue(castedHangerSettings.Select(properties => properties.SquareLockHangerType));

            Rotation = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(properties => properties.Rotation));
            RodAttachmentSettings = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(properties => properties.RodAttachmentSettings));

            // Anchor Wires
            IEnumerable<TrapezeWireModel> leftTrapezeWireModels = castedHangerSettings.Select(properties => properties.LeftWire);
            // Each side's wires from all hangers are merged into one fresh model, so the list
            // built below always holds exactly two wires, left then right.
            TrapezeWireModel combinedLeftTrapezeWireModel = new TrapezeWireModel();
            DirectShapeVariesParameterUtils.SetSimpleParametersToTrapezeWireModel(leftTrapezeWireModels, combinedLeftTrapezeWireModel);

            IEnumerable<TrapezeWireModel> rightTrapezeWireModels = castedHangerSettings.Select(properties => properties.RightWire);
            TrapezeWireModel combinedRightTrapezeWireModel = new TrapezeWireModel();
            DirectShapeVariesParameterUtils.SetSimpleParametersToTrapezeWireModel(rightTrapezeWireModels, combinedRightTrapezeWireModel);

            Model.TrapezeWireModels = new List<TrapezeWireModel> { combinedLeftTrapezeWireModel, combinedRightTrapezeWireModel };
            // A new anchors view model is built on the merged list and announced by hand, since
            // the property's own setter raises nothing.
            AnchorsViewModel = new CableAnchorsViewModel(typeof(CableSquareLockHangerTypes), Model.TrapezeWireModels);
            NotifyPropertyChanged(nameof(AnchorsViewModel));

            // Level and IncludeInsulation read from Model and their setters were not used in this
            // method, so they are announced explicitly.
            NotifyPropertyChanged(nameof(Level));
            NotifyPropertyChanged(nameof(IncludeInsulation));
        }
    }
}
