/*
 * Holds the bill-of-material groups for a hanger report body. Some groups are plain lists and some
 * are BillOfMaterialItem groups, and each is stored in the view-model store under its property
 * name. A body is built empty or copied from another body, and the copy gets new containers built
 * from the source's groups. GetValues flattens the groups into one TabItem sequence in a fixed
 * order. Equals and GetHashCode compare two bodies group by group, so bodies match by contents
 * rather than by reference.
 */
using DirectShapeManagement.Models;
using DirectShapeManagement.Models.Settings;
using DirectShapeManagement.Utils;
using ZalraVel.Excel;
using BradeLia.ViewModels;
using HangerWorksPro_Revit.Settings;
using System.Collections.Generic;
using System.Linq;
using DirectShapeParameters.Services;
using BradeLia.UI.Extensions;
using BradeLia.Net.Extensions.System_Classes;

namespace DirectShapeManagement.ViewModels
{
    public class HangerReportBody_ViewModel : IViewModel
    {

        /// <summary>
        /// Every property reads and writes through Get and SetNotify keyed by nameof, so a
        /// property's store key follows any rename and no string literal can drift from it.
        /// </summary>
        public List<BillOfMaterial_RodsSettings> BillOfMaterial_Rods
        {
            get => Get<List<BillOfMaterial_RodsSettings>>(nameof(BillOfMaterial_Rods));
            set => SetNotify(value, nameof(BillOfMaterial_Rods));
        }

        public List<BillOfMaterial_InsulationSettings> BillOfMaterial_Insulation
        {
            get => Get<List<BillOfMaterial_InsulationSettings>>(nameof(BillOfMaterial_Insulation));
            set => SetNotify(value, nameof(BillOfMaterial_Insulation));
        }

        /// <summary>
        /// From here the groups are BillOfMaterialItem wrappers rather than List instances, yet
        /// both kinds go through GetListOfValues, SequenceEqual and GetListHashCode alike below.
        /// </summary>
        public BillOfMaterialItem<BillOfMaterial_HardwareSettings> BillOfMaterial_Hardware
        {
            get => Get<BillOfMaterialItem<BillOfMaterial_HardwareSettings>>(nameof(BillOfMaterial_Hardware));
            set => SetNotify(value, nameof(BillOfMaterial_Hardware));
        }
        public BillOfMaterialItem<BillOfMaterial_JamNutsSettings> BillOfMaterial_JamNuts
        {
            get => Get<BillOfMaterialItem<BillOfMaterial_JamNutsSettings>>(nameof(BillOfMaterial_JamNuts));
            set => SetNotify(value, nameof(BillOfMaterial_JamNuts));
        }
        public BillOfMaterialItem<BillOfMaterial_RodCouplingSettings> BillOfMaterial_RodCoupling
        {
            get => Get<BillOfMaterialItem<BillOfMaterial_RodCouplingSettings>>(nameof(BillOfMaterial_RodCoupling));
            set => SetNotify(value, nameof(BillOfMaterial_RodCoupling));
        }
        public BillOfMaterialItem<BillOfMaterial_UpperAttachmentSettings> BillOfMaterial_UpperAttachment
        {
            get => Get<BillOfMaterialItem<BillOfMaterial_UpperAttachmentSettings>>(nameof(BillOfMaterial_UpperAttachment));
            set => SetNotify(value, nameof(BillOfMaterial_UpperAttachment));
        }

        public BillOfMaterialItem<BillOfMaterial_WireLockingDeviceSettings> BillOfMaterial_WireLockingDevice
        {
            get => Get<BillOfMaterialItem<BillOfMaterial_WireLockingDeviceSettings>>(nameof(BillOfMaterial_WireLockingDevice));
            set => SetNotify(value, nameof(BillOfMaterial_WireLockingDevice));
        }
        public BillOfMaterialItem<BillOfMaterial_WireComponentSettings> BillOfMaterial_WireComponent
        {
            get => Get<BillOfMaterialItem<BillOfMaterial_WireComponentSettings>>(nameof(BillOfMaterial_WireComponent));
            set => SetNotify(value, nameof(BillOfMaterial_WireComponent));
        }

        public List<BillOfMaterial_BeamClampSettings> BillOfMaterial_BeamClamps
        {
            get => Get<List<BillOfMaterial_BeamClampSettings>>(nameof(BillOfMaterial_BeamClamps));
            set => SetNotify(value, nameof(BillOfMaterial_BeamClamps));
        }

        /// <summary>
        /// Determines if table will be shown in view.
        /// </summary>
        public bool IsClamped => !BillOfMaterial_BeamClamps.IsNullOrEmpty();

        /// <summary>
        /// Created because report body should contain comparible body.
        /// included the default constructor
        /// </summary>
        public HangerReportBody_ViewModel()
        {
            // The groups set here start as fresh empty containers, so IsClamped on a new body sees
            // an empty beam-clamp list and returns false.
            this.BillOfMaterial_Rods = new List<BillOfMaterial_RodsSettings>();
            this.BillOfMaterial_Hardware = new BillOfMaterialItem<BillOfMaterial_HardwareSettings>();
            this.BillOfMaterial_Insulation = new List<BillOfMaterial_InsulationSettings>();
            this.BillOfMaterial_UpperAttachment = new BillOfMaterialItem<BillOfMaterial_UpperAttachmentSettings>();
            this.BillOfMaterial_WireLockingDevice = new BillOfMaterialItem<BillOfMaterial_WireLockingDeviceSettings>();
            this.BillOfMaterial_WireComponent = new BillOfMaterialItem<BillOfMaterial_WireComponentSettings>();
            this.BillOfMaterial_BeamClamps = new List<BillOfMaterial_BeamClampSettings>();
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="viewModel">View model to copy</param>
        public HangerReportBody_ViewModel(HangerReportBody_ViewModel viewModel)
        {
            // Each List group is rebuilt as a new List from the source's elements, so adding or
            // removing items in the copy leaves the source list as it was, while the element
            // objects are shared. A source whose list is null makes the List constructor throw
            // ArgumentNullException.
            BillOfMaterial_Rods = new List<BillOfMaterial_RodsSettings>(viewModel.BillOfMaterial_Rods);
            BillOfMaterial_Hardware = new BillOfMaterialItem<BillOfMaterial_HardwareSettings>(viewModel.BillOfMaterial_Hardware);
            BillOfMaterial_JamNuts = new BillOfMaterialItem<BillOfMaterial_JamNutsSettings>(viewModel.BillOfMaterial_JamNuts);
            BillOfMaterial_RodCoupling = new BillOfMaterialItem<BillOfMaterial_RodCouplingSettings>(viewModel.BillOfMaterial_RodCoupling);
            BillOfMaterial_Insulation = new List<BillOfMaterial_InsulationSettings>(viewModel.BillOfMaterial_Insulation);
            BillOfMaterial_UpperAttachment = new BillOfMaterialItem<BillOfMaterial_UpperAttachmentSettings>(viewModel.BillOfMaterial_UpperAttachment);
            BillOfMaterial_WireLockingDevice = new BillOfMaterialItem<BillOfMaterial_WireLockingDeviceSettings>(viewModel.BillOfMaterial_WireLockingDevice);
            BillOfMaterial_WireComponent = new BillOfMaterialItem<BillOfMaterial_WireComponentSettings>(viewModel.BillOfMaterial_WireComponent);
            BillOfMaterial_BeamClamps = new List<BillOfMaterial_BeamClampSettings>(viewModel.BillOfMaterial_BeamClamps);
        }

        /// <summary>
        /// The result lists rods first, then hardware, jam nuts, rod coupling, insulation, upper
        /// attachment, wire locking device and wire component, with beam clamps last.
        /// </summary>
        public IEnumerable<TabItem> GetValues()
        {
            // GetListOfValues is called on each group while the chain is built, but Concat walks
            // the parts one after another only when the result is enumerated.
            return BillOfMaterial_Rods.GetListOfValues()
                .Concat(BillOfMaterial_Hardware.GetListOfValues())
                .Concat(BillOfMaterial_JamNuts.GetListOfValues())
                .Concat(BillOfMaterial_RodCoupling.GetListOfValues())
                .Concat(BillOfMaterial_Insulation.GetListOfValues())
                .Concat(BillOfMaterial_UpperAttachment.GetListOfValues())
                .Concat(BillOfMaterial_WireLockingDevice.GetListOfValues())
                .Concat(BillOfMaterial_WireComponent.GetListOfValues())
                .Concat(BillOfMaterial_BeamClamps.GetListOfValues());

        }

        /// <summary>
        /// Jam nuts, rod coupling, insulation and beam clamps treat two nulls as equal; every other
        /// group returns false when this side is null, even when the other side is null too.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The as cast yields null for a null argument or an unrelated type, which gives false;
            // a MultipleHangerReportBody_ViewModel passes this cast, and then only the shared
            // groups are compared.
            var otherModel = obj as HangerReportBody_ViewModel;
            // Groups are compared item by item in order, so the same items in another order make
            // two bodies unequal, and && stops at the first group that differs. For the
            // ?.SequenceEqual groups, a non-null group here against a null one in the other body
            // throws ArgumentNullException instead of returning false.
            if (otherModel == null)
                return false;
            else
                return (BillOfMaterial_Rods?.SequenceEqual(otherModel.BillOfMaterial_Rods) ?? false) &&
               (BillOfMaterial_Hardware?.SequenceEqual(otherModel.BillOfMaterial_Hardware) ?? false) &&
               BillOfMaterial_JamNuts.NullOfSequenceEqual(otherModel.BillOfMaterial_JamNuts) &&
               BillOfMaterial_RodCoupling.NullOfSequenceEqual(otherModel.BillOfMaterial_RodCoupling) &&
               BillOfMaterial_Insulation.NullOfSequenceEqual(otherModel.BillOfMaterial_Insulation) &&
               (BillOfMaterial_UpperAttachment?.SequenceEqual(otherModel.BillOfMaterial_UpperAttachment) ?? false) &&
               (BillOfMaterial_WireLockingDevice?.SequenceEqual(otherModel.BillOfMaterial_WireLockingDevice) ?? false) &&
               (BillOfMaterial_WireComponent?.SequenceEqual(otherModel.BillOfMaterial_WireComponent) ?? false) &&
               BillOfMaterial_BeamClamps.NullOfSequenceEqual(otherModel.BillOfMaterial_BeamClamps);
        }

        /// <summary>
        /// Insulation is not included in GetHashCode, so two bodies that differ only in insulation
        /// hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            // XOR joins the per-group hashes, so the order of combining does not change the
            // result: group hashes 6 and 3 give 6 ^ 3 = 5 either way.
            return BillOfMaterial_Rods.GetListHashCode() ^
               BillOfMaterial_Hardware.GetListHashCode() ^
               BillOfMaterial_JamNuts.GetListHashCode() ^
               BillOfMaterial_RodCoupling.GetListHashCode() ^
               BillOfMaterial_UpperAttachment.GetListHashCode()^ 
               BillOfMaterial_WireLockingDevice.GetListHashCode() ^
               BillOfMaterial_WireComponent.GetListHashCode() ^
               BillOfMaterial_BeamClamps.GetListHashCode();
        }
    }
}
