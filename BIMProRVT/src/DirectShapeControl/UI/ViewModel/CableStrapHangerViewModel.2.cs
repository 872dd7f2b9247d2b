/*
 * View model for cable strap hanger settings, exported as an IHangerViewModel and wrapping a
 * single CableStrapHangerSettings instance. UpdateBySettings merges one or more selected hangers
 * into that model, and SetToUknown blanks it. The wire diameter, the list of supported locking
 * devices and the chosen locking device depend on each other. For that reason, UpdateBySettings
 * sets them in a fixed order: diameter, then list, then device. The anchors view model is rebuilt
 * over the merged wire list each time.
 */
using DirectShapeControl.Model;
using DirectShapeControl.Model.CableHangerSystems;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using DirectShapeControl.UI.ViewModel.Dialogs;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeModel;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Enums;
using DirectShapeUI.ViewModel.CableHangers;
using BradeLia.Maths.Units;
using BradeLia.ViewModels;
using EvteRex.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;

namespace DirectShapeControl.UI.ViewModel
{
    [Export(typeof(IHangerViewModel))]
    class CableStrapHangerViewModel : IViewModel, ViewModel<CableStrapHangerSettings>, IHangerViewModel, ISizeableViewModel
    {
        private List<string> _wireLockingDevices;
        private Length _pipeSizeUnit;
        private DirectHangerPlacementRuleModel _rule;

        public CableStrapHangerSettings Model { get; }

        public ICommand OpenAttachmentCommand { get; private set; }

        public HangerTypes ViewModelType => HangerTypes.CABLE_STRAP;

        public bool IsMonoRodType => false;

        public bool IsDuctStrapType => false;

        public HangerSettings AllProperties => Model.Clone();

        public string HangerSizeDisplayValue { get => Get<string>(); set => SetNotify(value); }

        public string Level
        {
            get => Model.Level;
            set
            {
                Model.Level = value;
                NotifyPropertyChanged("Level");
            }
        }
        public List<string> SupportedWireLockingDevices
        {
            get => _wireLockingDevices;
            set
            {
                _wireLockingDevices = value;
                NotifyPropertyChanged("SupportedWireLockingDevices");
                // The current device is replaced with the first supported one when it is missing
                // from the new list or holds the mixed-values marker. If the list is empty,
                // FirstOrDefault passes null on.
                if (!_wireLockingDevices.Contains(Model.Wire.WireLockingDeviceSKU) || Model.Wire.WireLockingDeviceSKU == Constants.DIFFERENT_VALUES)
                    WireLockingDevice = _wireLockingDevices.FirstOrDefault();
            }
        }
        public string WireLockingDevice
        {
            get => Model.Wire.WireLockingDeviceSKU;
            set
            {
                // The diameter is rounded to E_DIGIT places before it is compared with the varies
                // marker. While the diameter varies, the device is always stored as the
                // mixed-values marker, whatever was requested.
                Model.Wire.WireLockingDeviceSKU = Math.Round(Model.Wire.Diameter, Constants.Geometry.E_DIGIT) == Constants.VARIES_VALUE
                    ? Constants.DIFFERENT_VALUES
                    : value;

                NotifyPropertyChanged("WireLockingDevice");
            }
        }
        public double WireDiameter
        {
            get => Model.Wire.Diameter;
            set
            {
                Model.Wire.Diameter = value;

                // The diameter is expressed as a fractional feet-inches Length in 64ths, which is
                // the form HangerViewModelUtils uses to find a matching TOUGHLOCK device SKU.
                Length length = new Length(Model.Wire.Diameter, LengthUnits.FractionalFootInches) { FractionalInchDenominator = 64 };
                string newWireLockingDeviceSKU = HangerViewModelUtils.GetNewWireLockingDeviceSKU(Model.Wire.WireLockingDeviceSKU, length, WireLockingDeviceTypes.TOUGHLOCK);

                // When no SKU is returned as null or empty, the mixed-values marker is stored
                // instead of a blank.
                Model.Wire.WireLockingDeviceSKU = string.IsNullOrEmpty(newWireLockingDeviceSKU)
                    ? Constants.DIFFERENT_VALUES
                    : newWireLockingDeviceSKU;
            }
        }
        public bool IsWireDiameterVaries => Model.Wire.Diameter == Constants.VARIES_VALUE;

        public double MepSize
        {
            get => Model.MepSize;
            set
            {
                Model.MepSize = value;
                // Rebuilding PipeSizeUnit writes Model.MepSize again from the Length's Value and
                // raises the IsPipeSizeVaries notification, which keeps both views of the size
                // aligned.
                PipeSizeUnit = new Length(Model.MepSize, LengthUnits.FractionalFootInches);
                NotifyPropertyChanged("MepSize");
            }
        }
        public Length PipeSizeUnit
        {
            get => _pipeSizeUnit;
            set
            {
                _pipeSizeUnit = value;
                // Whatever the Length carries in Value becomes the model's MEP size.
                Model.MepSize = value.Value;
                NotifyPropertyChanged("PipeSizeUnit");
                NotifyPropertyChanged("IsPipeSizeVaries");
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
                NotifyPropertyChanged("RodAttachmentSettings");
                NotifyPropertyChanged("AttachmentName");
            }
        }
        /// <summary>
        /// With no attachment settings, the lookup uses INVALID_GUID, and the name comes from the
        /// controller singleton.
        /// </summary>
        public string AttachmentName => RodAttachmentSettingsController
            .GetInstance().GetNameByAttachedTo(Model.RodAttachmentSettings?.AttachedToUniqueId ?? Constants.INVALID_GUID);
        public bool? IncludeInsulation
        {
            get => Model.IncludeInsulation;
            set
            {
                Model.IncludeInsulation = value;
                NotifyPropertyChanged("IncludeInsulation");
            }
        }
        public DirectHangerPlacementRuleModel Rule
        {
            get => _rule;
            set
            {
                _rule = value;
                NotifyPropertyChanged("Rule");
                // HasRule is derived from _rule, so it is notified together with Rule.
                NotifyPropertyChanged("HasRule");
            }
        }
        public CableAnchorsViewModel AnchorsViewModel { get; set; }

        public CableStrapHangerViewModel()
        {
            Model = new CableStrapHangerSettings();
            OpenAttachmentCommand = new Command(obj =>
            {
                // The dialog is opened with the current attachment settings. Its callback goes
                // through the property setter, so AttachmentName is refreshed as well.
                RodAttachmentSettingsController.GetInstance().OpenAttachmentSettings(settings => { RodAttachmentSettings = settings; }, RodAttachmentSettings);
            });
        }

        public void SetToUknown()
        {
            // Going through the MepSize property also rebuilds PipeSizeUnit, so the size display
            // resets together with the model.
            MepSize = 0.0;
            Model.Wire.Length = 0.0;
            Model.Wire.WireSize = string.Empty;
            Model.Wire.WireSecondaryAnchorType = WireSecondaryAnchorTypes.LOOP_END;
            Model.Wire.WireLockingDeviceSKU = string.Empty;
            // An attachment of NONE with INVALID_GUID leaves AttachmentName looking up the invalid
            // id.
            RodAttachmentSettings = new RodAttachmentSettings(RodAttachment.NONE, Constants.INVALID_GUID);
            Model.CableStrapHangerType = CableStrapHangerTypes.DEFAULT;
        }

        public void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // The scalar fields common to all selected hangers are copied into Model first. The
            // steps below then handle the fields that need special merging.
            hangerSettings.SetSimpleParametersToViewModel(Model, typeof(CableStrapHangerSettings));

            // This is rebuilt from the MepSize just merged, so the size display matches the
            // combined value.
            PipeSizeUnit = new Length(MepSize, LengthUnits.FractionalFootInches);

            // Every element must be a CableStrapHangerSettings, or Cast throws when the sequence
            // is enumerated.
            IEnumerable<CableStrapHangerSettings> settings = hangerSettings.Cast<CableStrapHangerSettings>();

            Model.CableStrapHangerType = settings.Select(properties => properties.CableStrapHangerType).GetVariesValue();

            RodAttachmentSettings = hangerSettings.Select(properties => properties.RodAttachmentSettings).GetVariesValue();

            // The wires of every selected hanger are flattened into one sequence and merged into a
            // single TrapezeWireModel, so Model ends up holding exactly one wire.
            IEnumerable<TrapezeWireModel> wires = settings.SelectMany(properties => properties.TrapezeWireModels);

            var wireModel = new TrapezeWireModel();

            wires.SetSimpleParametersToTrapezeWireModel(wireModel);

            Model.TrapezeWireModels = new List<TrapezeWireModel>() { wireModel };

            // Diameter and device are resolved only when the merged wire size is not the
            // mixed-values marker. Otherwise the wire fields keep what the merge produced.
            if (wireModel.WireSize != Constants.DIFFERENT_VALUES)
            {
                // The order matters. The diameter setter first proposes a SKU, then the TOUGHLOCK
                // list for that diameter may replace it, and finally the merged SKU is applied,
                // which becomes the marker if the diameter varies.
                WireDiameter = wireModel.Diameter;
                SupportedWireLockingDevices = CatalogRegister.Instance.GetWireLockingDevicesByTypeAndWireDiameter(WireLockingDeviceTypes.TOUGHLOCK, Model.Wire.Diameter).Select(model => model.Name).ToList();
                WireLockingDevice = wireModel.WireLockingDeviceSKU;
                Model.Wire.Length = wireModel.Length;
            }

            // The anchors view model is recreated over the new one-wire list so it does not keep a
            // reference to the list that was replaced.
            AnchorsViewModel = new CableAnchorsViewModel(typeof(CableStrapHangerTypes), Model.TrapezeWireModels);

            // These properties were changed directly on Model or replaced, so their bindings are
            // refreshed by hand.
            NotifyPropertyChanged("AnchorsViewModel");
            NotifyPropertyChanged("Level");
            NotifyPropertyChanged("IncludeInsulation");
        }
    }
}
