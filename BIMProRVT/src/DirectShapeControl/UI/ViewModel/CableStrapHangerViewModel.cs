/*
 * View model behind the cable strap hanger editor. It implements the hanger view model interfaces
 * directly instead of deriving from the mono-rod base, and it holds a CableStrapHangerSettings
 * model. UpdateBySettings fills that model from one or more selected hangers through the varies
 * helpers and merges all of their wires into a single wire. Property setters write through to the
 * model and raise change notifications. The wire diameter, the supported device list and the
 * locking device setter together keep the wire locking device SKU in line with the diameter. A
 * command opens the rod attachment settings and stores what comes back.
 */
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using DirectShapeControl.Model;
using DirectShapeControl.Model.CableHangerSystems;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using DirectShapeControl.UI.ViewModel.Dialogs;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeModel;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Enums;
using DirectShapeUI.ViewModel.CableHangers;
using EvteRex.Commands;

namespace DirectShapeControl.UI.ViewModel
{
    [Export(typeof(IHangerViewModel))]
    internal class CableStrapHangerViewModel : IViewModel,
        ViewModel<CableStrapHangerSettings>, IHangerViewModel, ISizeableViewModel 
    {
        /// <summary>
        /// Locking device names allowed for the current wire diameter, loaded from the catalog in
        /// UpdateBySettings.
        /// </summary>
        private List<string> _wireLockingDevices;
        private Length _pipeSizeUnit;
        /// <summary>
        /// Placement rule for the hanger; HasRule reports whether it is set.
        /// </summary>
        private DirectHangerPlacementRuleModel _rule;

        public CableStrapHangerSettings Model { get; }
        public ICommand OpenAttachmentCommand { get; private set; }

        /// <summary>
        /// Fixed values, so this view model always reports the cable strap kind and is never
        /// treated as mono-rod or duct strap.
        /// </summary>
        public HangerTypes ViewModelType => HangerTypes.CABLE_STRAP;
        public bool IsMonoRodType => false;

        public bool IsDuctStrapType => false;

        public double ElbowEvaluation
        {
            get => Model.ElbowEvaluation;
            set
            {
                // Values outside 0 to 1 are dropped with no model change and no notification.
                if (ScalarMath.IsLessThan(value, 0) || ScalarMath.IsGreaterThan(value, 1))
                    return;

                Model.ElbowEvaluation = value;
                NotifyPropertyChanged(nameof(ElbowEvaluation));
            }
        }

        public bool? IsRadius => Model.IsRadius;

        /// <summary>
        /// Editing is disabled while the merged elbow evaluation holds the varies marker.
        /// </summary>
        public bool IsElbowEvaluationEnabled => !(Model.ElbowEvaluation == Constants.VARIES_VALUE);

        public bool? IsPositionEvaluated
        {
            get => Model.IsPositionEvaluated;
            set
            {
                Model.IsPositionEvaluated = value;
                NotifyPropertyChanged(nameof(IsPositionEvaluated));
            }
        }

        /// <summary>
        /// Hands out the result of Model.Clone() instead of the model instance itself.
        /// </summary>
        public HangerSettings AllProperties => Model.Clone();

        public string HangerSizeDisplayValue
        {
            // Held in the view model's own Get/SetNotify storage, not in Model.
            get => Get<string>();
            set => SetNotify(value);
        }


        public string Level
        {
            get => Model.Level;
            set
            {
                Model.Level = value;

                NotifyPropertyChanged(nameof(Level));
            }
        }

        public List<string> SupportedWireLockingDevices 
        {
            get => _wireLockingDevices;
            set
            {
                _wireLockingDevices = value;
                NotifyPropertyChanged(nameof(SupportedWireLockingDevices));
                // Once the list changes, the current SKU is replaced by the first entry if the
                // list lacks it or if it is the different-values marker; an empty list gives null.
                // The value must not be null, because Contains is called on it.
                var itemIsNotConsistentType = !_wireLockingDevices.Contains(Model.Wire.WireLockingDeviceSKU) ||
                                              Model.Wire.WireLockingDeviceSKU == Constants.DIFFERENT_VALUES;
                if (itemIsNotConsistentType)
                {
                    WireLockingDevice = _wireLockingDevices.FirstOrDefault();
                }
            }
        }

        public string WireLockingDevice
        {
            get => Model.Wire.WireLockingDeviceSKU;
            set
            {
                // When the wire diameter, rounded to E_DIGIT places, equals the varies marker, the
                // SKU becomes the different-values marker whatever value is passed in.
                Model.Wire.WireLockingDeviceSKU = Math.Round(Model.Wire.Diameter, Constants.Geometry.E_DIGIT) == Constants.VARIES_VALUE
                    ? Constants.DIFFERENT_VALUES
                    : value;
                NotifyPropertyChanged(nameof(WireLockingDevice));
            }
        }

        public double WireDiameter
        {
            get => Model.Wire.Diameter;
            set
            {
                Model.Wire.Diameter = value;
                // The diameter is wrapped as a fractional feet-inch length at 1/64 inch
                // resolution. A TOUGHLOCK SKU for that size is derived from it and the current
                // SKU, and an empty result stores the different-values marker. This setter raises
                // no notification and does not refresh SupportedWireLockingDevices.
                var wireLockingDeviceDimension = new Length(Model.Wire.Diameter, LengthUnits.FractionalFootInches)
                {
                    FractionalInchDenominator = 64
                };
                string wireLockingDeviceSKU = HangerViewModelUtils.GetNewWireLockingDeviceSKU(Model.Wire.WireLockingDeviceSKU,
                    wireLockingDeviceDimension, WireLockingDeviceTypes.TOUGHLOCK);
                Model.Wire.WireLockingDeviceSKU = string.IsNullOrEmpty(wireLockingDeviceSKU) ? Constants.DIFFERENT_VALUES : wireLockingDeviceSKU;
            }
        }

        public bool IsWireDiameterVaries => Model.Wire.Diameter == Constants.VARIES_VALUE;

        public double MepSize
        {
            get => Model.MepSize;
            set
            {
                Model.MepSize = value;
                // Rebuilding PipeSizeUnit writes the same value back to Model.MepSize and notifies
                // IsPipeSizeVaries.
                PipeSizeUnit = new Length(Model.MepSize, LengthUnits.FractionalFootInches);
                NotifyPropertyChanged(nameof(MepSize));
                
            }
        }

        public Length PipeSizeUnit
        {
            get => _pipeSizeUnit;
            set
            {
                _pipeSizeUnit = value;
                // Writes the model field directly rather than through MepSize, so the two setters
                // do not call each other in a loop.
                Model.MepSize = value.Value;
                NotifyPropertyChanged(nameof(PipeSizeUnit));
                NotifyPropertyChanged(nameof(IsPipeSizeVaries));
            }
        }

        public bool IsPipeSizeVaries => Model.MepSize == Constants.VARIES_VALUE;

        public bool HasRule => _rule != null;

        public RodAttachmentSettings RodAttachmentSettings
        {
            get => Model.RodAttachmentSettings;
            set
            {
                Model.RodAttachmentSettings = value;

                NotifyPropertyChanged(nameof(RodAttachmentSettings));
                // AttachmentName is derived from these settings, so it is announced as well.
                NotifyPropertyChanged(nameof(AttachmentName));
            }
        }

        public string AttachmentName
        {
            get
            {
                // The name is looked up by the id of the attached element; without settings,
                // INVALID_GUID is looked up instead.
                var attachment = RodAttachmentSettingsController.GetInstance()
                    .GetNameByAttachedTo(Model.RodAttachmentSettings?.AttachedToUniqueId ?? Constants.INVALID_GUID);

                return attachment;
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

        public DirectHangerPlacementRuleModel Rule
        {
            get => _rule;
            set
            {
                _rule = value;
                NotifyPropertyChanged(nameof(Rule));
                NotifyPropertyChanged(nameof(HasRule));
            }
        }

        public CableAnchorsViewModel AnchorsViewModel { get; set; }

        public CableStrapHangerViewModel()
        {
            Model = new CableStrapHangerSettings();
            // The command parameter is ignored. The callback assigns through the property, so
            // RodAttachmentSettings and AttachmentName notifications fire.
            OpenAttachmentCommand = new Command(obj =>
            {
                RodAttachmentSettingsController.GetInstance().OpenAttachmentSettings(settings =>
                {
                    RodAttachmentSettings = settings;
                }, RodAttachmentSettings);
            });
        }

        /// <summary>
        /// Resets sizes, wire values, attachment and type to blank or default values. MepSize goes
        /// through its property so PipeSizeUnit is rebuilt too. Level, insulation and the
        /// evaluation flags are left unchanged.
        /// </summary>
        public void SetToUknown()
        {
            MepSize = 0;
            Model.Wire.Length = 0;
            Model.Wire.WireSize = string.Empty;
            Model.Wire.WireSecondaryAnchorType = WireSecondaryAnchorTypes.LOOP_END;
            Model.Wire.WireLockingDeviceSKU = string.Empty;
            RodAttachmentSettings = new RodAttachmentSettings(RodAttachment.NONE, Constants.INVALID_GUID);
            Model.CableStrapHangerType = CableStrapHangerTypes.DEFAULT;
        }

        public void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // The shared helper fills Model's plain values from the whole selection; the type,
            // attachment and wire values are then set separately below.
            DirectShapeVariesParameterUtils.SetSimpleParametersToViewModel(hangerSettings, Model, typeof(CableStrapHangerSettings));

            // Rebuilt from the merged size so the size field and IsPipeSizeVaries update.
            PipeSizeUnit = new Length(MepSize, LengthUnits.FractionalFootInches);
            // Cast throws when enumerated if any item is not a CableStrapHangerSettings.
            var specificSettings = hangerSettings.Cast<CableStrapHangerSettings>();
            Model.CableStrapHangerType = DirectShapeVariesParameterUtils.GetVariesValue(
                specificSettings.Select(properties => properties.CableStrapHangerType));
            // Goes through the property so AttachmentName is refreshed for the merged attachment.
            RodAttachmentSettings = DirectShapeVariesParameterUtils.GetVariesValue(hangerSettings.Select(properties => properties.RodAttachmentSettings)); 

            // Every wire of every selected hanger is combined into one wire. The model then keeps only
            // that single wire.
            var trapezeWireModels = specificSettings.SelectMany(properties => properties.TrapezeWireModels);
            var combinedWire = new TrapezeWireModel();
            DirectShapeVariesParameterUtils.SetSimpleParametersToTrapezeWireModel(trapezeWireModels, combinedWire);
            Model.TrapezeWireModels = new List<TrapezeWireModel> { combinedWire };

            // Diameter, device list, device and length are recalculated only when the merged wire
            // size is not the different-values marker.
            if (combinedWire.WireSize != Constants.DIFFERENT_VALUES)
            {
                WireDiameter = combinedWire.Diameter;
                // The catalog query reads Model.Wire.Diameter, so it has to follow the diameter
                // assignment.
                SupportedWireLockingDevices = CatalogCableHangerSystemExtensions
                    .GetWireLockingDevicesByTypeAndWireDiameter(CatalogRegister.Instance,
                    WireLockingDeviceTypes.TOUGHLOCK, Model.Wire.Diameter)
                    .Select(model => model.Name).ToList();
                // Set after the list so the merged SKU overrides the first-entry fallback chosen
                // when the list was assigned.
                WireLockingDevice = combinedWire.WireLockingDeviceSKU;
                Model.Wire.Length = combinedWire.Length;
            }


            // Rebuilt on every update over the model's single-wire list. Its auto setter raises
            // nothing, so the notification below is needed.
            AnchorsViewModel = new CableAnchorsViewModel(typeof(CableStrapHangerTypes), Model.TrapezeWireModels);

            NotifyPropertyChanged(nameof(AnchorsViewModel));
            // These getters read Model directly, so after the bulk fill they must be announced
            // explicitly.
            NotifyPropertyChanged(nameof(Level));
            NotifyPropertyChanged(nameof(IncludeInsulation));
            NotifyPropertyChanged(nameof(ElbowEvaluation));
            NotifyPropertyChanged(nameof(IsRadius));
            NotifyPropertyChanged(nameof(IsElbowEvaluationEnabled));
            NotifyPropertyChanged(nameof(IsPositionEvaluated));
        }
    }
}
