/*
 * Report body for a hanger with two rods on a single pipe, adding bill-of-material and
 * construction lists to HangerReportBody_ViewModel. Each list is read and written through the
 * base's Get and SetNotify. The copy constructor duplicates the lists. GetValues adds tabs for
 * Wires, Hanger and Construction after the base's tabs. Equality and hashing look at the base plus
 * Wires and Hanger only, so Rods, Hardware, UpperAttachment, WireLockingDevice, WireComponent and
 * Construction don't affect them.
 */
using System.Collections.Generic;
using System.Linq;
using DirectShapeManagement.Models.MonoSettings;
using DirectShapeManagement.Utils;
using HangerWorksPro_Revit.Settings;
using ZalraVel.Excel;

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
        
        public TwoRodsSinglePipeHangerReportBody_ViewModel()
        {
        }

        /// <summary>
        /// Copies the base report's lists and these lists, not the items, so adding to or removing
        /// from one view model's list leaves the other's alone. A null Wires, Hanger or
        /// Construction list on the source throws.
        /// </summary>
        public TwoRodsSinglePipeHangerReportBody_ViewModel(TwoRodsSinglePipeHangerReportBody_ViewModel viewModel) :
            base(viewModel)
        {
            // The null-conditional copy keeps a null source list null for these five lists.
            this.Rods = viewModel.Rods?.ToList();
            this.Hardware = viewModel.Hardware?.ToList();
            this.UpperAttachment = viewModel.UpperAttachment?.ToList();
            this.WireLockingDevice = viewModel.WireLockingDevice?.ToList();
            this.WireComponent = viewModel.WireComponent?.ToList();
            this.Wires = new List<BillOfMaterial_WiresMonoSettings>(viewModel.Wires);
            this.Hanger = new List<BillOfMaterial_HangerMonoSettings>(viewModel.Hanger);
            this.Construction = new List<Construction_MonoSettings>(viewModel.Construction);
        }
        
        /// <summary>
        /// This hides the base method with new rather than overriding it, so a call made through a
        /// HangerReportBody_ViewModel reference returns only the base tabs.
        /// </summary>
        public new IEnumerable<TabItem> GetValues() => 
            base.GetValues().Concat(Wires.GetListOfValues()).Concat(Hanger.GetListOfValues()).Concat(Construction.GetListOfValues());

        public override bool Equals(object obj)
        {
            // A null or differently typed object is never equal.
            if (!(obj is TwoRodsSinglePipeHangerReportBody_ViewModel old)) return false;

            // The comparison against true makes a null Wires or Hanger on this instance yield
            // false, even when the other instance's list is also null.
            return base.Equals(obj)
                   && this.Wires?.SequenceEqual(old.Wires) == true
                   && this.Hanger?.SequenceEqual(old.Hanger) == true;
        }

        /// <summary>
        /// The hash combines, with XOR, the base hash and the hashes of the same two lists that
        /// Equals compares.
        /// </summary>
        public override int GetHashCode() => base.GetHashCode() ^ Wires.GetListHashCode() ^ Hanger.GetListHashCode();
    }
}
