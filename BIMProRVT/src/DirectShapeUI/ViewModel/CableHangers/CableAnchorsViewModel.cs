/*
 * Edits the anchor settings of a group of trapeze wires together. Each getter reads the first wire
 * in Wires, and each setter writes the value to every wire and then raises change notifications
 * for the lists and flags that depend on it. The primary anchor is looked up from the selected SKU
 * and the first wire's length, and the secondary anchor list and its warning text are derived from
 * that anchor. Reading SupportedSecondaryAnchors also refreshes WarningMessage and WarningDetails,
 * so the warning flags are only current after that list has been read. UpdateAnchor copies the
 * current selections onto another wire.
 */
using DirectShapeControl.Model;
using DirectShapeControl.Model.CableHangerSystems;
using DirectShapeControl.Static;
using DirectShapeControl.UI.ViewModel.SelectLists;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeModel;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors;
using DirectShapeModel.PrimaryAnchors.Models;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Rules.Enums;
namespace DirectShapeUI.ViewModel.CableHangers
{
    public class CableAnchorsViewModel : IViewModel
    {
        #region property


        /// <summary>
        /// Null when Wires is empty, because there is no wire Length to look the anchor up by.
        /// </summary>
        public PrimaryAnchor PrimaryAnchor => LeftWire == null ? null : PrimaryAnchorManager.GetInstance().GetAnchorByDescription(SelectedPrimaryAnchor, LeftWire.Length);

        public bool? AreAnchorsOverridden
        {
            // Shows only the first wire's value, and is null when Wires is empty.
            get { return LeftWire?.AreAnchorsOverridden; }
            set
            {
                // When Wires is null or empty, the setter does nothing and raises no notification.
                if (Wires?.Any() == true)
                {
                    foreach (var wire in Wires)
                    {
                        wire.AreAnchorsOverridden = value;
                    }
                    NotifyPropertyChanged(nameof(AreAnchorsOverridden));
                }
            }
        }

        public string SelectedPrimaryAnchor
        {
            get { return LeftWire?.WirePrimaryAnchorSKU ?? string.Empty; }
            set
            {
                if (Wires?.Any() == true)
                {
                    foreach (var wire in Wires)
                    {
                        wire.WirePrimaryAnchorSKU = value;
                    }

                    NotifyPropertyChanged(nameof(SelectedPrimaryAnchor));
                    // Secondary anchors depend on the primary anchor, so this list is announced
                    // before it is read below.
                    NotifyPropertyChanged(nameof(SupportedSecondaryAnchors));

                    // The secondary anchor falls back to LOOP_END when the new primary anchor
                    // offers nothing besides the DIFFERENT_VALUES placeholder, or when no anchor
                    // is found and the list is empty.
                    if (!SupportedSecondaryAnchors.Any(a => a.Name != Constants.DIFFERENT_VALUES))
                    {
                        SelectedSecondaryAnchor = WireSecondaryAnchorTypes.LOOP_END;
                    }
                    NotifyPropertyChanged(nameof(HasSecondaryAnchor));
                    NotifyPropertyChanged(nameof(HasWarningMessage));
                    NotifyPropertyChanged(nameof(HasWarningDetails));
                }
            }
        }

        public WireSecondaryAnchorTypes SelectedSecondaryAnchor
        {
            get { return LeftWire?.WireSecondaryAnchorType ?? WireSecondaryAnchorTypes.LOOP_END; }
            set
            {
                // The enum's default value is refused while any secondary anchor is offered. Once
                // a primary anchor is found, the list always holds the DIFFERENT_VALUES entry, so
                // default can only be stored when PrimaryAnchor is null.
                if (value == default(WireSecondaryAnchorTypes) && SupportedSecondaryAnchors.Any())
                {
                    return;
                }
                if (Wires?.Any() == true)
                {
                    foreach (var wire in Wires)
                    {
                        wire.WireSecondaryAnchorType = value;
                    }
                    NotifyPropertyChanged(nameof(SelectedSecondaryAnchor));
                }
            }
        }

        public string WireSize
        {
            get { return LeftWire?.WireSize; }
            set
            {
                if (Wires?.Any() == true)
                {
                    foreach (var wire in Wires)
                    {
                        wire.WireSize = value;
                    }
                    NotifyPropertyChanged(nameof(WireSize));
                    // A new size changes which anchors fit, so both candidate lists are announced
                    // again.
                    NotifyPropertyChanged(nameof(SupportedPrimaryAnchors));
                    NotifyPropertyChanged(nameof(SupportedSecondaryAnchors));
                }
            }
        }

        /// <summary>
        /// Converts the size name to a diameter through the catalog, on every read.
        /// </summary>
        public Length WireSizeLength => CatalogRegister.Instance.GetWireDiameterBySizeName(WireSize);

        /// <summary>
        /// Builds a fresh collection on each read and appends the DIFFERENT_VALUES placeholder
        /// after the candidates, so three catalog anchors give four entries.
        /// </summary>
        public ObservableCollection<string> SupportedPrimaryAnchors
            => new ObservableCollection<string>(HangerViewModelUtils.GetPossiblePrimaryAnchors(WireRodTypes.WIRE, WireSizeLength, WireSize)) { Constants.DIFFERENT_VALUES };

        public ObservableCollection<DefaultItem> SupportedSecondaryAnchors
        {
            get
            {
                // Read once, so that the lookup runs a single time per call.
                var anchor = PrimaryAnchor;

                if (anchor == null)
                {
                    return new ObservableCollection<DefaultItem>();
                }

                // Writes the selected SKU onto the anchor object returned by the manager before it
                // is validated.
                anchor.Description = SelectedPrimaryAnchor;

                var result = HangerViewModelUtils.GetValidatedSecondaryAnchors(anchor, LeftWire?.WireSize);
                // Every read of this list updates the warning text and raises the warning
                // notifications.
                UpdateWarningDetails(result.WarningDetails);
                UpdateWarningMessage(result.WarningMessage);
                // The placeholder is added last, so it appears after the validated anchors.
                result.SecondaryAnchor.Add(new DefaultItem(Constants.DIFFERENT_VALUES, Constants.DIFFERENT_VALUES));
                return result.SecondaryAnchor;
            }
        }
        /// <summary>
        /// The options depend on the description of the hanger Type passed to the constructor.
        /// </summary>
        public List<DefaultItem> WireSizes => HangerViewModelUtils.GetDiameterDefaultItemsByHangerType(_cableHangerType.GetDescription(), true);

        public string WarningMessage { get; set; }

        public string WarningDetails { get; set; }

        /// <summary>
        /// Warnings show only when the primary anchor needs a secondary anchor.
        /// </summary>
        public bool HasWarningMessage => HasSecondaryAnchor && !string.IsNullOrEmpty(WarningMessage);

        public bool HasWarningDetails => HasSecondaryAnchor && !string.IsNullOrEmpty(WarningDetails);

        /// <summary>
        /// False when no anchor is found or the anchor has no DimensionBase.
        /// </summary>
        public bool HasSecondaryAnchor => PrimaryAnchor?.DimensionBase?.RequireSecondary == true;

        public IEnumerable<TrapezeWireModel> Wires { get; set; }

        /// <summary>
        /// The reference wire for every getter; null when Wires is empty.
        /// </summary>
        private TrapezeWireModel LeftWire => Wires.FirstOrDefault();

        #endregion

        public const WireRodTypes WireRodType = WireRodTypes.WIRE;
        #region fields
        private Type _cableHangerType;
        #endregion
        #region constructor
        public CableAnchorsViewModel(Type cableHangerType, IEnumerable<TrapezeWireModel> wires)
        {
            _cableHangerType = cableHangerType;
            Wires = wires;
        }
        #endregion
        #region method public
        /// <summary>
        /// Copies the group's current values, taken from the first wire, onto wire. With no wires
        /// this writes null for AreAnchorsOverridden and WireSize, an empty SKU, and LOOP_END.
        /// </summary>
        public void UpdateAnchor(WireModel wire)
        {
            wire.AreAnchorsOverridden = AreAnchorsOverridden;
            wire.WireSize = WireSize;
            wire.WirePrimaryAnchorSKU = SelectedPrimaryAnchor;
            wire.WireSecondaryAnchorType = SelectedSecondaryAnchor;
        }
        #endregion
        #region method private
        /// <summary>
        /// Called from the SupportedSecondaryAnchors getter, so these notifications fire during a
        /// property read.
        /// </summary>
        private void UpdateWarningMessage(string newMessage)
        {
            WarningMessage = newMessage;
            NotifyPropertyChanged(nameof(WarningMessage));
            NotifyPropertyChanged(nameof(HasWarningMessage));
        }

        private void UpdateWarningDetails(string newDetails)
        {
            WarningDetails = newDetails;
            NotifyPropertyChanged(nameof(WarningDetails));
            NotifyPropertyChanged(nameof(HasWarningDetails));
        }
        #endregion
    }
}
