/*
 * Holds the bill of material lists behind a two-rods single-pipe hanger report body, each stored
 * through the base class's Get and SetNotify. The copy constructor duplicates the list containers
 * but shares their items. GetValues appends tab items for wires, hanger and construction after the
 * base values. Equals and GetHashCode compare list contents, using the inherited BillOfMaterial_
 * lists for rods, hardware, upper attachment, wire locking device and wire component plus this
 * class's Wires, Hanger and Construction. The Rods, Hardware, UpperAttachment, WireLockingDevice
 * and WireComponent properties declared here play no part in equality.
 */
using DirectShapeManagement.Models.MonoSettings;
using ZalraVel.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using DirectShapeManagement.Utils;
using HangerManager_Revit;
using HangerWorksPro_Revit.Settings;

namespace DirectShapeManagement.ViewModels
{
    public class TwoRodsSinglePipeHangerReportBody_ViewModel : HangerReportBody_ViewModel
    {
        public List<BillOfMaterial_RodsSettings> Rods
        {
            get => Get<List<BillOfMaterial_RodsSettings>>();
            set => SetNotify(value);
        }

        public List<BillOfMaterial_WiresMonoSettings> Wires
        {
            get => Get<List<BillOfMaterial_WiresMonoSettings>>();
            set => SetNotify(value);
        }

        public List<BillOfMaterial_HangerMonoSettings> Hanger
        {
            get => Get<List<BillOfMaterial_HangerMonoSettings>>();
            set => SetNotify(value);
        }

        public List<BillOfMaterial_HardwareSettings> Hardware
        {
            get => Get<List<BillOfMaterial_HardwareSettings>>();
            set => SetNotify(value);
        }

        public List<BillOfMaterial_UpperAttachmentSettings> UpperAttachment
        {
            get => Get<List<BillOfMaterial_UpperAttachmentSettings>>();
            set => SetNotify(value);
        }

        public List<BillOfMaterial_WireLockingDeviceSettings> WireLockingDevice
        {
            get => Get<List<BillOfMaterial_WireLockingDeviceSettings>>();
            set => SetNotify(value);
        }

        public List<BillOfMaterial_WireComponentSettings> WireComponent
        {
            get => Get<List<BillOfMaterial_WireComponentSettings>>();
            set => SetNotify(value);
        }

        public List<Construction_MonoSettings> Construction
        {
            get => Get<List<Construction_MonoSettings>>();
            set => SetNotify(value);
        }

        public TwoRodsSinglePipeHangerReportBody_ViewModel() { }

        /// <summary>
        /// The copy takes fresh lists for the base report and every list here, so adding or
        /// removing items in the copy leaves the source lists untouched, while the items themselves
        /// are shared.
        /// </summary>
        public TwoRodsSinglePipeHangerReportBody_ViewModel(TwoRodsSinglePipeHangerReportBody_ViewModel viewModel) : base(viewModel)
        {
            // These five stay null when the source's list is null.
            this.Rods = viewModel.Rods?.ToList();
            this.Hardware = viewModel.Hardware?.ToList();
            this.UpperAttachment = viewModel.UpperAttachment?.ToList();
            this.WireLockingDevice = viewModel.WireLockingDevice?.ToList();
            this.WireComponent = viewModel.WireComponent?.ToList();
            // The List constructor throws ArgumentNullException on null, so the source's Wires,
            // Hanger and Construction must be set before copying.
            this.Wires = new List<BillOfMaterial_WiresMonoSettings>(viewModel.Wires);
            this.Hanger = new List<BillOfMaterial_HangerMonoSettings>(viewModel.Hanger);
            this.Construction = new List<Construction_MonoSettings>(viewModel.Construction);
        }

        /// <summary>
        /// Order is base values, then wires, hanger and construction. A list with several entries
        /// has its keys numbered per entry, such as "Size 1" and "Size 2".
        /// </summary>
        public IEnumerable<TabItem> GetValues()
            => base.GetValues()
                        .Concat(this.Wires.GetListOfValues())
                        .Concat(this.Hanger.GetListOfValues())
                        .Concat(this.Construction.GetListOfValues());

        /// <summary>
        /// True only when every compared list on this side is non-null and matches the other's
        /// element by element in order, using each element's Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as TwoRodsSinglePipeHangerReportBody_ViewModel;

            if (other == null)
            {
                return false;
            }

            if (this.BillOfMaterial_Rods is not null && this.BillOfMaterial_Rods.SequenceEqual(other.BillOfMaterial_Rods))
            {
                if (this.Wires is not null && this.Wires.SequenceEqual(other.Wires))
                {
                    if (this.Hanger is not null && this.Hanger.SequenceEqual(other.Hanger))
                    {
                        if (this.BillOfMaterial_Hardware is not null && this.BillOfMaterial_Hardware.SequenceEqual(other.BillOfMaterial_Hardware))
                        {
                            if (this.BillOfMaterial_UpperAttachment is not null && this.BillOfMaterial_UpperAttachment.SequenceEqual(other.BillOfMaterial_UpperAttachment))
                            {
                                if (this.BillOfMaterial_WireLockingDevice is not null && this.BillOfMaterial_WireLockingDevice.SequenceEqual(other.BillOfMaterial_WireLockingDevice))
                                {
                                    if (this.BillOfMaterial_WireComponent is not null && this.BillOfMaterial_WireComponent.SequenceEqual(other.BillOfMaterial_WireComponent))
                                    {
                                        return this.Construction is not null && this.Construction.SequenceEqual(other.Construction);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Combines per-list hashes with XOR. Lists equal under Equals give equal element hashes in
        /// the same order, so equal objects hash alike.
        /// </summary>
        public override int GetHashCode()
            => this.GetListHashCode(this.BillOfMaterial_Rods)
                ^ this.GetListHashCode(this.Wires) ^ this.GetListHashCode(this.Hanger) ^ this.GetListHashCode(this.BillOfMaterial_Hardware)
                ^ this.GetListHashCode(this.BillOfMaterial_UpperAttachment) ^ this.GetListHashCode(this.BillOfMaterial_WireLockingDevice)
                ^ this.GetListHashCode(this.BillOfMaterial_WireComponent) ^ this.GetListHashCode(this.Construction);

        /// <summary>
        /// Folds element hashes in sequence, so the result depends on item order as well as on the
        /// items.
        /// </summary>
        private int GetListHashCode(IEnumerable<object> objects)
        {
            int hash = 5;

            // Enumerates the list directly; a null list is treated as empty and hashes to a
            // fixed value.
            foreach (var o in objects ?? Enumerable.Empty<object>())
            {
                // Each step XORs hash*23 plus the element's hash into the running value. A null
                // element gives a null sum, read as 0, so it leaves the hash unchanged. Example:
                // one element hashing to 0 gives 5 ^ 115 = 118.
                hash ^= (unchecked(hash) * 23 + o?.GetHashCode()).GetValueOrDefault();
            }

            return hash;
        }
    }
}
