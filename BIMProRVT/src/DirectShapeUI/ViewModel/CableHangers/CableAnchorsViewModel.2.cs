/*
 * Edits the anchor settings of a group of trapeze wires as one unit. Getters read from the first
 * wire, and setters write the new value to every wire and then raise notifications for the
 * properties that depend on it. The primary anchor options depend on the wire size. The secondary
 * options depend on the primary anchor looked up from the selected SKU and the first wire's
 * Length. Each read of SupportedSecondaryAnchors re-runs validation and refreshes the warning
 * text. UpdateAnchor copies the group's current values onto another wire.
 */
namespace DirectShapeUI.ViewModel.CableHangers
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using BradeLia.Maths.Units;
    using BradeLia.Net.Extensions.Primitives;
    using BradeLia.ViewModels;

    using DirectShapeModel;
    using DirectShapeModel.Catalogs;
    using DirectShapeModel.Enums;
    using DirectShapeModel.PrimaryAnchors;
    using DirectShapeModel.PrimaryAnchors.Models;

    using DirectShapeControl.Static;
    using DirectShapeControl.Model;
    using DirectShapeControl.Model.CableHangerSystems;
    using DirectShapeControl.Model.DirectShapes;
    using DirectShapeControl.UI.ViewModel.SelectLists;
    using DirectShapeControl.UI.ViewModel.Utils;

    public class CableAnchorsViewModel : IViewModel
    {
        /// <summary>
        /// Fixed wire/rod type passed to the primary-anchor lookup, so the listed options are
        /// always for wire.
        /// </summary>
        public const Rules.Enums.WireRodTypes WireRodType = Rules.Enums.WireRodTypes.WIRE;

        private Type _cableHangerType;

        /// <summary>
        /// Null when Wires is empty, because there is no wire Length to look the anchor up by.
        /// </summary>
        public PrimaryAnchor PrimaryAnchor => LeftWire == null ? null : PrimaryAnchorManager.GetInstance().GetAnchorByDescription(SelectedPrimaryAnchor, LeftWire.Length);

        /// <summary>
        /// Yields null when Wires is empty. The setter does nothing, and raises no notification,
        /// when Wires is null or empty; the same guard applies to the other group setters.
        /// </summary>
        public bool? AreAnchorsOverridden
        {
            get => LeftWire?.AreAnchorsOverridden;
            set
            {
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

        /// <summary>
        /// Yields an empty string when Wires is empty. After the SKU is written, the secondary list
        /// and the warning flags are re-announced because they are derived from the primary anchor.
        /// </summary>
        public string SelectedPrimaryAnchor
        {
            get => LeftWire?.WirePrimaryAnchorSKU ?? string.Empty;
            set
            {
                if (Wires?.Any() == true)
                {
                    foreach (var wire in Wires)
                    {
                        wire.WirePrimaryAnchorSKU = value;
                    }

                    NotifyPropertyChanged(nameof(SelectedPrimaryAnchor));
                    NotifyPropertyChanged(nameof(SupportedSecondaryAnchors));

                    // The list is empty when no primary anchor is found; otherwise it holds at
                    // least the DIFFERENT_VALUES placeholder. The LOOP_END reset therefore runs
                    // whenever no real secondary option remains.
                    if (SupportedSecondaryAnchors.Any(a => a.Name != Static.Constants.DIFFERENT_VALUES) == false)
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
            get => LeftWire?.WireSecondaryAnchorType ?? WireSecondaryAnchorTypes.LOOP_END;
            set
            {
                // LOOP_END is ignored while the secondary list has any entry, the placeholder
                // included. As a result, the reset from SelectedPrimaryAnchor is stored only when
                // PrimaryAnchor is null and the list is empty.
                if (value == WireSecondaryAnchorTypes.LOOP_END && SupportedSecondaryAnchors.Any())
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

        /// <summary>
        /// Changing the size re-announces both anchor lists because their contents are computed
        /// from the size.
        /// </summary>
        public string WireSize
        {
            get => LeftWire?.WireSize;
            set
            {
                if (Wires?.Any() == true)
                {
                    foreach (var wire in Wires)
                    {
                        wire.WireSize = value;
                    }

                    NotifyPropertyChanged(nameof(WireSize));
                    NotifyPropertyChanged(nameof(SupportedPrimaryAnchors));
                    NotifyPropertyChanged(nameof(SupportedSecondaryAnchors));
                }
            }
        }

        /// <summary>
        /// Converts the size name into a diameter Length through the catalog, for the
        /// primary-anchor lookup.
        /// </summary>
        public Length WireSizeLength => CatalogRegister.Instance.GetWireDiameterBySizeName(WireSize);

        /// <summary>
        /// A new collection is built on every read. The DIFFERENT_VALUES placeholder is appended
        /// last by the collection initializer.
        /// </summary>
        public ObservableCollection<string> SupportedPrimaryAnchors => new ObservableCollection<string>(HangerViewModelUtils.GetPossiblePrimaryAnchors(WireRodType, WireSizeLength, WireSize)) { Static.Constants.DIFFERENT_VALUES };

        public ObservableCollection<DefaultItem> SupportedSecondaryAnchors
        {
            get
            {
                // Held in a local because PrimaryAnchor runs a manager lookup on every read.
                var primaryAnchor = PrimaryAnchor;

                if (primaryAnchor == null)
                {
                    return new ObservableCollection<DefaultItem>();
                }
                else
                {
                    // The looked-up anchor's Description is overwritten with the selected SKU
                    // before validation.
                    primaryAnchor.Description = SelectedPrimaryAnchor;
                    var validationResult = HangerViewModelUtils.GetValidatedSecondaryAnchors(primaryAnchor, LeftWire?.WireSize);
                    // Reading this property has side effects: the warning text and its flags are
                    // updated and notified each time.
                    UpdateWarningDetails(validationResult.WarningDetails);
                    UpdateWarningMessage(validationResult.WarningMessage);
                    // The placeholder is appended after validation, so it is always the last entry
                    // of a non-empty result.
                    validationResult.SecondaryAnchor.Add(new DefaultItem(Static.Constants.DIFFERENT_VALUES, Static.Constants.DIFFERENT_VALUES));
                    return validationResult.SecondaryAnchor;
                }
            }
        }

        /// <summary>
        /// Requires _cableHangerType to be non-null; sizes are listed by the description of that
        /// type.
        /// </summary>
        public List<DefaultItem> WireSizes => HangerViewModelUtils.GetDiameterDefaultItemsByHangerType(_cableHangerType.GetDescription(), true);

        public string WarningMessage { get; set; }
        public string WarningDetails { get; set; }
        /// <summary>
        /// Warnings are shown only when the primary anchor requires a secondary anchor, even if
        /// warning text is present.
        /// </summary>
        public bool HasWarningMessage => HasSecondaryAnchor && !string.IsNullOrEmpty(WarningMessage);
        public bool HasWarningDetails => HasSecondaryAnchor && !string.IsNullOrEmpty(WarningDetails);
        public bool HasSecondaryAnchor => PrimaryAnchor?.DimensionBase?.RequireSecondary == true;
        public IEnumerable<TrapezeWireModel> Wires { get; set; }
        /// <summary>
        /// Wires must be non-null before any getter here is read, because FirstOrDefault is called
        /// on it directly; an empty sequence gives null.
        /// </summary>
        private TrapezeWireModel LeftWire => Wires.FirstOrDefault();

        public CableAnchorsViewModel(Type cableHangerType, IEnumerable<TrapezeWireModel> wires)
        {
            _cableHangerType = cableHangerType;
            Wires = wires;
        }

        /// <summary>
        /// Copies the group's values, as read from the first wire, onto the given wire.
        /// </summary>
        public void UpdateAnchor(WireModel wire)
        {
            wire.AreAnchorsOverridden = AreAnchorsOverridden;
            wire.WireSize = WireSize;
            wire.WirePrimaryAnchorSKU = SelectedPrimaryAnchor;
            wire.WireSecondaryAnchorType = SelectedSecondaryAnchor;
        }

        /// <summary>
        /// Stores the text and notifies both the message and its visibility flag.
        /// </summary>
        private void UpdateWarningMessage(string newMessage)
        {
            this.WarningMessage = newMessage;
            this.NotifyPropertyChanged(nameof(this.WarningMessage));
            this.NotifyPropertyChanged(nameof(this.HasWarningMessage));
        }

        /// <summary>
        /// Same pattern as UpdateWarningMessage, applied to the detail text.
        /// </summary>
        private void UpdateWarningDetails(string newDetails)
        {
            this.WarningDetails = newDetails;
            this.NotifyPropertyChanged(nameof(this.WarningDetails));
            this.NotifyPropertyChanged(nameof(this.HasWarningDetails));
        }
    }
}
