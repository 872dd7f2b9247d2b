/*
 * Extends the hanger report body with construction lists and bill-of-material lists, stored
 * through the base Get/SetNotify property store. It also offers a copy constructor, tab-value
 * export, and value equality over ten of those lists. The hanger type string picks the rendered
 * preview image. Setting the trapeze settings view model also switches the trapeze section on.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.UI.ViewModel;
using DirectShapeManagement.Models;
using DirectShapeManagement.Models.Settings;
using DirectShapeManagement.Serializers.Settings;
using DirectShapeManagement.Services;
using DirectShapeManagement.Utils;
using HangerWorksPro_Revit.Settings;
using BradeLia.ViewModels;
using BradeLia.UI.Extensions;
using ZalraVel.Excel;
using BradeLia.Net.Extensions.System_Classes;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DirectShapeParameters.Services;

namespace DirectShapeManagement.ViewModels
{
    public class MultipleHangerReportBody_ViewModel : HangerReportBody_ViewModel
    {
        public List<Construction_ChannelsSettings> Channels
        {
            get { return Get<List<Construction_ChannelsSettings>>(); }
            set { SetNotify(value); }
        }
        
		public 	List<Construction_WiresSettings> Wires
		{
			 get { return Get<List<Construction_WiresSettings>>(); }
			 set { SetNotify(value); }
		}

		public 	List<Construction_RodsSettings> Rods
		{
			get { return Get<List<Construction_RodsSettings>>(); }
			set { SetNotify(value); }
		}


		public 	List<BillOfMaterial_ChannelsSettings> BillOfMaterial_Channels
		{
			 get { return Get<List<BillOfMaterial_ChannelsSettings>>(); }
			 set { SetNotify(value); }
		}

		public	List<BillOfMaterial_WiresSettings> BillOfMaterial_Wires
		{
			get { return Get<List<BillOfMaterial_WiresSettings>>(); }
			set { SetNotify(value); }
		}

		public 	List<BillOfMaterial_ClampSettings> BillOfMaterial_Clamps
		{
			 get { return Get<List<BillOfMaterial_ClampSettings>>(); }
			set { SetNotify(value); }
		}

		private TrapezeHangerSettingsViewModel _trapezeHangerSettingsViewModel;
		public TrapezeHangerSettingsViewModel TrapezeHangerSettingsViewModel
        {
            get
            {
				return _trapezeHangerSettingsViewModel;
			}
			// Any assignment, including null, sets IsTrapezeHangerVisible to true and raises
			// notifications for both properties.
			set
			{
				_trapezeHangerSettingsViewModel = value;
				IsTrapezeHangerVisible = true;
				NotifyPropertyChanged(() => TrapezeHangerSettingsViewModel);
				NotifyPropertyChanged(() => IsTrapezeHangerVisible);
			}
		}

		/// <summary>
		/// This plain auto-property raises no change notification of its own. Bindings learn of its
		/// changes only through the trapeze setter.
		/// </summary>
		public bool IsTrapezeHangerVisible
        {
			get;
			set;
        }

        /// <summary>
        /// Starts empty so that the image lookup gets a non-null key until a type is supplied.
        /// </summary>
        private string HangerType = string.Empty;
		public MultipleHangerReportBody_ViewModel(string hangerType) 
		{
			HangerType = hangerType;
		}

		/// <summary>
		/// IsWired and IsClamped recompute on every read from their lists. No notification is
		/// raised when those lists change.
		/// </summary>
		public bool IsWired
		{
			get { return !Wires.IsNullOrEmpty(); }
		}

        public bool IsClamped
        {
            get { return !BillOfMaterial_BeamClamps.IsNullOrEmpty(); }
        }

        /// <summary>
        /// Looks up the rendered image for HangerType on each read and returns null when no
        /// resource matches, so the image binding shows nothing.
        /// </summary>
        public ImageSource ImageSource
        {
			get
			{
				if(!RenderedHangerRetriever.TryGetResource(HangerType, out var resource))
				{
					return null;
				}

				return resource.BitmapImage;
			}
        }

		/// <summary>
		/// Each list is copied into a new List, so adding to or removing from the copy leaves the
		/// source untouched. The elements themselves are shared. A null source list makes the List
		/// constructor throw ArgumentNullException.
		/// </summary>
		public MultipleHangerReportBody_ViewModel(MultipleHangerReportBody_ViewModel viewModel) : base(viewModel)
        {
			Channels = new List<Construction_ChannelsSettings>(viewModel.Channels);
			Rods = new List<Construction_RodsSettings>(viewModel.Rods);
			Wires = new List<Construction_WiresSettings>(viewModel.Wires);
			BillOfMaterial_Channels = new List<BillOfMaterial_ChannelsSettings>(viewModel.BillOfMaterial_Channels);
			BillOfMaterial_Clamps = new List<BillOfMaterial_ClampSettings>(viewModel.BillOfMaterial_Clamps);
            IsTrapezeHangerVisible = viewModel.IsTrapezeHangerVisible;
			HangerType = viewModel.HangerType;
			// Going through the setter sets IsTrapezeHangerVisible to true, which overrides the
			// flag copied just above.
			TrapezeHangerSettingsViewModel = viewModel.TrapezeHangerSettingsViewModel;
        }

		/// <summary>
		/// Appends channels, rods, wires, channel BOM and clamp BOM values after the base values,
		/// in that fixed order.
		/// </summary>
		public IEnumerable<TabItem> GetValues()
		{
			return base.GetValues().Concat(Channels.GetListOfValues()).Concat(Rods.GetListOfValues()).Concat(Wires.GetListOfValues()).Concat(BillOfMaterial_Channels.GetListOfValues()).Concat(BillOfMaterial_Clamps.GetListOfValues());
		}

		/// <summary>
		/// Compares ten lists element by element. A null list on this side fails the ?. check and
		/// makes the objects unequal, even when the other side's list is also null.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is MultipleHangerReportBody_ViewModel other))
            {
				return false;
            }

			if (BillOfMaterial_Channels?.SequenceEqual(other.BillOfMaterial_Channels) == true &&
				BillOfMaterial_Hardware?.SequenceEqual(other.BillOfMaterial_Hardware) == true &&
				BillOfMaterial_Rods?.SequenceEqual(other.BillOfMaterial_Rods) == true &&
				BillOfMaterial_UpperAttachment?.SequenceEqual(other.BillOfMaterial_UpperAttachment) == true &&
				BillOfMaterial_WireLockingDevice?.SequenceEqual(other.BillOfMaterial_WireLockingDevice) == true &&
				BillOfMaterial_WireComponent?.SequenceEqual(other.BillOfMaterial_WireComponent) == true &&
				BillOfMaterial_Clamps?.SequenceEqual(other.BillOfMaterial_Clamps) == true &&
				Channels?.SequenceEqual(other.Channels) == true &&
				Rods?.SequenceEqual(other.Rods) == true &&
				Wires?.SequenceEqual(other.Wires) == true)
            {
				return true;
            }

			return false;
		}

		/// <summary>
		/// XORs the per-list hashes, so equal objects, whose lists are all sequence-equal, get
		/// equal hash codes.
		/// </summary>
		public override int GetHashCode()=> 
			GetListHashCode(BillOfMaterial_Channels) ^ 
			GetListHashCode(BillOfMaterial_Hardware) ^ 
			GetListHashCode(BillOfMaterial_Rods) ^ 
			GetListHashCode(BillOfMaterial_UpperAttachment) ^ 
			GetListHashCode(BillOfMaterial_WireLockingDevice) ^ 
			GetListHashCode(BillOfMaterial_WireComponent) ^
			GetListHashCode(BillOfMaterial_Clamps) ^ 
			GetListHashCode(Channels) ^ 
			GetListHashCode(Rods) ^ 
			GetListHashCode(Wires);

		/// <summary>
		/// Folds elements in order. For example, starting from hash 5 with an element hashing to 2
		/// gives 5*23+2 = 117, then 5 ^ 117 = 112. Because ?? binds looser than +, a null element
		/// turns the whole sum into 0 and leaves the hash unchanged. A null list throws when
		/// enumerated.
		/// </summary>
		private int GetListHashCode(IEnumerable<object> objects)
        {
			int hash = 5;
			foreach (var obj in objects)
			{
				hash = hash ^ (hash * 23 + obj?.GetHashCode() ?? 0);
			}
			return hash;
		}
    }
}
