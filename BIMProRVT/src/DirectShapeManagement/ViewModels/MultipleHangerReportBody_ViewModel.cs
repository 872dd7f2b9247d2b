/*
 * Extends the report body with construction lists for channels, wires and rods, more
 * bill-of-material lists, optional trapeze-hanger settings and an image picked by a hanger-type
 * string. GetValues, Equals and GetHashCode each run the base version first and then add the extra
 * lists. The hanger type is set at construction and carried across copies.
 */
using DirectShapeManagement.Models.Settings;
using DirectShapeManagement.Utils;
using DirectShapeParameters.Services;
using DirectShapeControl.UI.ViewModel;
using HangerWorksPro_Revit.Settings;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.UI.Extensions;
using ZalraVel.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace DirectShapeManagement.ViewModels
{
    public class MultipleHangerReportBody_ViewModel : HangerReportBody_ViewModel
    {

        public List<Construction_ChannelsSettings> Channels
        {
            get => Get<List<Construction_ChannelsSettings>>(nameof(Channels));
            set => SetNotify(value, nameof(Channels));
        }

        public List<Construction_WiresSettings> Wires
        {
            get => Get<List<Construction_WiresSettings>>(nameof(Wires));
            set => SetNotify(value, nameof(Wires));
        }

        public List<Construction_RodsSettings> Rods
        {
            get => Get<List<Construction_RodsSettings>>(nameof(Rods));
            set => SetNotify(value, nameof(Rods));
        }

        public List<BillOfMaterial_ChannelsSettings> BillOfMaterial_Channels
        {
            get => Get<List<BillOfMaterial_ChannelsSettings>>(nameof(BillOfMaterial_Channels));
            set => SetNotify(value, nameof(BillOfMaterial_Channels));
        }

        public List<BillOfMaterial_WiresSettings> BillOfMaterial_Wires
        {
            get => Get<List<BillOfMaterial_WiresSettings>>(nameof(BillOfMaterial_Wires));
            set => SetNotify(value, nameof(BillOfMaterial_Wires));
        }

        public List<BillOfMaterial_ClampSettings> BillOfMaterial_Clamps
        {
            get => Get<List<BillOfMaterial_ClampSettings>>(nameof(BillOfMaterial_Clamps));
            set => SetNotify(value, nameof(BillOfMaterial_Clamps));
        }

        private TrapezeHangerSettingsViewModel _trapezeHangerSettingsViewModel = null;
        /// <summary>
        /// Assigning any value, null included, also turns IsTrapezeHangerVisible on, and change
        /// notifications go out for both names.
        /// </summary>
        public TrapezeHangerSettingsViewModel TrapezeHangerSettingsViewModel
        {
            get { return _trapezeHangerSettingsViewModel; }
            set
            {
                _trapezeHangerSettingsViewModel = value;
                IsTrapezeHangerVisible = true;
                NotifyPropertyChanged(nameof(this.TrapezeHangerSettingsViewModel));
                NotifyPropertyChanged(nameof(this.IsTrapezeHangerVisible));
            }
        }

        public bool IsTrapezeHangerVisible { get; set; } = false;

        /// <summary>
        /// Determines if table will be shown in view.
        /// </summary>
        public bool IsWired => !Wires.IsNullOrEmpty();

        /// <summary>
        /// The embedded image for HangerType is looked up on every read, and the getter returns
        /// null when no resource matches.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                if (!RenderedHangerRetriever.TryGetResource(HangerType, out EmbeddedResource resource))
                    return null;
                return resource.BitmapImage;
            }
        }

        string HangerType = string.Empty;

        /// <summary>
        /// The base parameterless constructor runs first, so the shared groups it creates are
        /// already empty containers here.
        /// </summary>
        public MultipleHangerReportBody_ViewModel(string hangerType)
        {
            this.HangerType = hangerType;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="viewModel">View model to copy</param>
        public MultipleHangerReportBody_ViewModel(MultipleHangerReportBody_ViewModel viewModel) : base(viewModel)
        {
            // As in the base copy, each list below is a new List built from the source's elements,
            // so later changes to the copy's lists do not reach the source.
            HangerType = viewModel.HangerType;
            Channels = new List<Construction_ChannelsSettings>(viewModel.Channels);
            Rods = new List<Construction_RodsSettings>(viewModel.Rods);
            Wires = new List<Construction_WiresSettings>(viewModel.Wires);
            BillOfMaterial_Channels = new List<BillOfMaterial_ChannelsSettings>(viewModel.BillOfMaterial_Channels);
            BillOfMaterial_Clamps = new List<BillOfMaterial_ClampSettings>(viewModel.BillOfMaterial_Clamps);
            IsTrapezeHangerVisible = viewModel.IsTrapezeHangerVisible;
            // This setter sets IsTrapezeHangerVisible to true, replacing the value copied on the
            // line above, and the settings object itself is shared with the source.
            TrapezeHangerSettingsViewModel = viewModel.TrapezeHangerSettingsViewModel;
        }

        /// <summary>
        /// Declared with new, so it hides the base method rather than overriding it: a caller
        /// holding this object as HangerReportBody_ViewModel gets only the base groups. Here the
        /// base groups come first, then channels, rods, wires, channel bill of material and clamps.
        /// </summary>
        public new IEnumerable<TabItem> GetValues()
        {
            return base.GetValues()
                .Concat(Channels.GetListOfValues())
                .Concat(Rods.GetListOfValues())
                .Concat(Wires.GetListOfValues())
                .Concat(BillOfMaterial_Channels.GetListOfValues())
                .Concat(BillOfMaterial_Clamps.GetListOfValues());

        }

        public override bool Equals(object obj)
        {
            var otherModel = obj as MultipleHangerReportBody_ViewModel;
            if (otherModel == null)
                return false;
            else
            {
                // A null list on this side makes the result false through ?? false.
                return base.Equals(obj)
              && (BillOfMaterial_Channels?.SequenceEqual(otherModel.BillOfMaterial_Channels) ?? false)
              && (Channels?.SequenceEqual(otherModel.Channels) ?? false)
              && (Rods?.SequenceEqual(otherModel.Rods) ?? false)
              && (Wires?.SequenceEqual(otherModel.Wires) ?? false);
            }


        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^
                BillOfMaterial_Channels.GetListHashCode() ^
                Channels.GetListHashCode() ^
                Rods.GetListHashCode() ^
                Wires.GetListHashCode();
        }

        /// <summary>
        /// Builds an order-sensitive hash. Each step multiplies the running value by 23, adds the
        /// element's hash and XORs that sum into the previous value. A null element makes the sum
        /// null, which GetValueOrDefault turns into 0, leaving the hash unchanged. For one element
        /// hashing to 1: 5 * 23 + 1 = 116, then 5 ^ 116 = 113.
        /// </summary>
        private int GetListHashCode(IEnumerable<object> objects)
        {
            int hash = 5;
            foreach (object obj in objects)
            {
                int previous = hash;
                int? combined = ((hash * 23) + ((obj == null) ? default(int?) : obj.GetHashCode()));
                hash = previous ^ combined.GetValueOrDefault();
            }
            return hash;
        }
    }
}
