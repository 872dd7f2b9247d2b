/*
 * Holds the bill-of-material and construction lists of a hanger report body, each stored through
 * the base Get/SetNotify property store so that setting a list raises a change notification. The
 * rendered image is looked up by the hanger type given at construction. The copy constructor
 * duplicates this class's six lists, and GetValues flattens selected lists for Excel export.
 * Equals and GetHashCode compare bodies by their list contents.
 */
using DirectShapeManagement.Models;
using DirectShapeManagement.Models.MonoSettings;
using DirectShapeManagement.Models.Settings;
using DirectShapeManagement.Serializers.Settings;
using DirectShapeManagement.Services;
using DirectShapeManagement.Utils;
using DirectShapeParameters.Services;
using HangerWorksPro_Revit.Settings;
using BradeLia.Excel;
using BradeLia.Net.Extensions.System_Classes;
using ZalraVel.Excel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace DirectShapeManagement.ViewModels
{
    public class MonoHangerReportBody_ViewModel : HangerReportBody_ViewModel, IPropertiesParsable
    {
        public List<BillOfMaterial_WiresMonoSettings> Wires { get => Get<List<BillOfMaterial_WiresMonoSettings>>(); set => SetNotify(value); }
        public List<BillOfMaterial_HangerMonoSettings> Hanger { get => Get<List<BillOfMaterial_HangerMonoSettings>>(); set => SetNotify(value); }
        public List<BillOfMaterial_WireLockingDeviceSettings> WireLockingDevice { get => Get<List<BillOfMaterial_WireLockingDeviceSettings>>(); set => SetNotify(value); }
        public List<BillOfMaterial_WireComponentSettings> WireComponent { get => Get<List<BillOfMaterial_WireComponentSettings>>(); set => SetNotify(value); }
        public List<BillOfMaterial_BeamClampSettings> BillOfMaterial_BeamClamps { get => Get<List<BillOfMaterial_BeamClampSettings>>(); set => SetNotify(value); }
        public List<Construction_MonoSettings> Construction { get => Get<List<Construction_MonoSettings>>(); set => SetNotify(value); }

        /// <summary>
        /// True only when Wires has items. These flags are computed on each read rather than
        /// stored, so they reflect whichever list is currently set.
        /// </summary>
        public bool IsWired => !Wires.IsNullOrEmpty();
        public bool IsClamped => !BillOfMaterial_BeamClamps.IsNullOrEmpty();

        public ImageSource ImageSource
        {
            get
            {
                // Returns null when no resource is found for HangerType.
                if (!RenderedHangerRetriever.TryGetResource(HangerType, out var resource)) return null;
                return resource.BitmapImage;
            }
        }

        /// <summary>
        /// Only the string constructor assigns this, and it is the lookup key for ImageSource.
        /// </summary>
        private string HangerType = string.Empty;

        public MonoHangerReportBody_ViewModel() { }

        public MonoHangerReportBody_ViewModel(string hangerType)
        {
            HangerType = hangerType;
        }

        public MonoHangerReportBody_ViewModel(MonoHangerReportBody_ViewModel viewModel)
            : base(viewModel)
        {
            // ToList gives the copy its own list instances, so adding or removing items on one
            // body does not affect the other. The items themselves are shared, and a null list
            // stays null.
            Wires = viewModel.Wires?.ToList();
            Hanger = viewModel.Hanger?.ToList();
            WireLockingDevice = viewModel.WireLockingDevice?.ToList();
            WireComponent = viewModel.WireComponent?.ToList();
            BillOfMaterial_BeamClamps = viewModel.BillOfMaterial_BeamClamps?.ToList();
            Construction = viewModel.Construction?.ToList();
        }


        /// <summary>
        /// Gets the values as a list of tab items, used for exporting to Excel.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<TabItem> GetValues()
        {
            // Base values come first, then Wires, Hanger and Construction in that order, and the
            // other lists here are not exported. Concat is deferred, so the lists are read only
            // when the result is enumerated.
            return base.GetValues()
                    .Concat(Wires.GetListOfValues())
                    .Concat(Hanger.GetListOfValues())
                    .Concat(Construction.GetListOfValues());
        }


        public override bool Equals(object? obj)
        {
            // Any list that is null on either side makes the comparison false, even when both
            // sides are null.
            if (obj is not MonoHangerReportBody_ViewModel viewModel) return false;

            // Every list must match item by item, in order, using each item's Equals. The
            // comparison covers the base rod, hardware, upper attachment, wire locking device and
            // wire component lists, plus Wires, Hanger and Construction.
            if ((viewModel.BillOfMaterial_Rods != null && (BillOfMaterial_Rods?.SequenceEqual(viewModel.BillOfMaterial_Rods) ?? false))
                && (viewModel.Wires != null && (Wires?.SequenceEqual(viewModel.Wires) ?? false))
                && (viewModel.Hanger != null && (Hanger?.SequenceEqual(viewModel.Hanger) ?? false))
                && (viewModel.BillOfMaterial_Hardware != null && (BillOfMaterial_Hardware?.SequenceEqual(viewModel.BillOfMaterial_Hardware) ?? false))
                && (viewModel.BillOfMaterial_UpperAttachment != null && (BillOfMaterial_UpperAttachment?.SequenceEqual(viewModel.BillOfMaterial_UpperAttachment) ?? false))
                && (viewModel.BillOfMaterial_WireLockingDevice != null && (BillOfMaterial_WireLockingDevice?.SequenceEqual(viewModel.BillOfMaterial_WireLockingDevice) ?? false))
                && (viewModel.BillOfMaterial_WireComponent != null && (BillOfMaterial_WireComponent?.SequenceEqual(viewModel.BillOfMaterial_WireComponent) ?? false))
                && (viewModel.Construction != null && (Construction?.SequenceEqual(viewModel.Construction) ?? false)))
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // XORs the per-list hashes over the same lists that Equals compares, so equal bodies
            // get the same hash as long as the item types hash consistently with their Equals.
            return GetListHashCode(BillOfMaterial_Rods)
             ^ GetListHashCode(Wires)
             ^ GetListHashCode(Hanger)
             ^ GetListHashCode(BillOfMaterial_Hardware)
             ^ GetListHashCode(BillOfMaterial_UpperAttachment)
             ^ GetListHashCode(BillOfMaterial_WireLockingDevice)
             ^ GetListHashCode(BillOfMaterial_WireComponent)
             ^ GetListHashCode(Construction);
        }

        /// <summary>
        /// The lists are passed as IEnumerable&lt;object&gt;, which works through covariance
        /// because their item types are reference types.
        /// </summary>
        private int GetListHashCode(IEnumerable<object> objects)
        {
            int hash = 5;

            // A null list and an empty list both hash to the seed 5, so the two cases cannot be
            // told apart here.
            if (objects.IsNullOrEmpty()) return hash;

            foreach (var o in objects)
            {
                // Example: a seed of 5 and an item hash of 10 give 5 ^ (5*23 + 10) = 5 ^ 125 =
                // 120. A null item makes the sum null, which ?? turns into 0, leaving hash
                // unchanged. In the default unchecked context the arithmetic wraps on overflow.
                hash ^= (hash * 23 + o?.GetHashCode()) ?? 0;
            }
            return hash;
        }
    }
}
