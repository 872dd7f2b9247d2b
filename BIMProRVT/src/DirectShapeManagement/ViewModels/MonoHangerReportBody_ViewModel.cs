/*
 * Extends the shared report body with mono-hanger sections, stored and announced through Get and
 * SetNotify. The copy constructor duplicates these lists, and HangerType selects the rendered
 * image. GetValues adds only the Wires, Hanger and Construction rows after the base rows. Equals
 * and GetHashCode take the base state plus the Wires and Hanger lists into account, and no other
 * section.
 */
using DirectShapeManagement.Models.MonoSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using DirectShapeManagement.Utils;
using HangerWorksPro_Revit.Settings;
using ZalraVel.Excel;
using BradeLia.Net.Extensions.System_Classes;
using DirectShapeParameters.Services;
using BradeLia.UI.Extensions;
using System.Windows.Media;

namespace DirectShapeManagement.ViewModels
{
    public class MonoHangerReportBody_ViewModel : HangerReportBody_ViewModel, IPropertiesParsable
    {
        public List<BillOfMaterial_WiresMonoSettings> Wires { get => Get<List<BillOfMaterial_WiresMonoSettings>>(); set => SetNotify(value); }
        public List<BillOfMaterial_HangerMonoSettings> Hanger { get => Get<List<BillOfMaterial_HangerMonoSettings>>(); set => SetNotify(value); }
        public List<BillOfMaterial_WireLockingDeviceSettings> WireLockingDevice { get => Get<List<BillOfMaterial_WireLockingDeviceSettings>>(); set => SetNotify(value); }
        public List<BillOfMaterial_WireComponentSettings> WireComponent { get => Get<List<BillOfMaterial_WireComponentSettings>>(); set => SetNotify(value); }
        
        public List<Construction_MonoSettings> Construction { get => Get<List<Construction_MonoSettings>>(); set => SetNotify(value); }

        /// <summary>
        /// This is false when IsNullOrEmpty reports Wires as null or empty, and true when it holds
        /// at least one entry.
        /// </summary>
        public bool IsWired => !Wires.IsNullOrEmpty();

        /// <summary>
        /// Key for the rendered hanger image. It stays empty unless the string or copy constructor
        /// sets it.
        /// </summary>
        private string HangerType = string.Empty;

        public MonoHangerReportBody_ViewModel()
        {
        }

        public MonoHangerReportBody_ViewModel(string hangerType)
        {
            HangerType = hangerType;

        }

        /// <summary>
        /// ToList creates new list objects, so adding or removing items in the copy leaves the
        /// source unchanged, but both share the same item objects. A null list in the source stays
        /// null through ?.
        /// </summary>
        public MonoHangerReportBody_ViewModel(MonoHangerReportBody_ViewModel viewModel) : base(viewModel)
        {
            HangerType = viewModel.HangerType;
            Wires = viewModel.Wires?.ToList();
            Hanger = viewModel.Hanger?.ToList();
            WireLockingDevice = viewModel.WireLockingDevice?.ToList();
            WireComponent = viewModel.WireComponent?.ToList();
            Construction = viewModel.Construction?.ToList();
        }

        public ImageSource ImageSource
        {
            get
            {
                // An unknown key, such as the empty default, returns null, so a bound image shows
                // nothing.
                if (!RenderedHangerRetriever.TryGetResource(HangerType, out var resource))
                    return null;
                return resource.BitmapImage;
            }
        }

        /// <summary>
        /// Rows come out in this order: base rows, then Wires, Hanger and Construction.
        /// WireLockingDevice and WireComponent are not part of the output.
        /// </summary>
        public IEnumerable<ZalraVel.Excel.TabItem> GetValues()
        {
            return base.GetValues()
                .Concat(Wires.GetListOfValues())
                .Concat(Hanger.GetListOfValues())
                .Concat(Construction.GetListOfValues());
        }

        public override bool Equals(object obj)
        {
            if (!(obj is MonoHangerReportBody_ViewModel other))
                return false;

            // A null Wires or Hanger on either side gives false, even when both sides are null.
            return base.Equals(obj)
                && other.Wires != null && Wires?.SequenceEqual(other.Wires) == true
                && other.Hanger != null && Hanger?.SequenceEqual(other.Hanger) == true;
        }

        /// <summary>
        /// The hash uses the base hash and the same two lists that Equals compares, so objects that
        /// are equal also hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode()
                ^ Wires.GetListHashCode()
                ^ Hanger.GetListHashCode();
        }
    }
}
