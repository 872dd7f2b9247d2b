using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using Elements;

namespace ObroLix.DrawingAndProductivity.DataModel
{
	/// <summary>
	/// Base data model for the Form Type Mapper dialog: the rows, the filterable views over them,
	/// the filter choices and selections, and the write-back of the overrides to settings.
	/// </summary>
	public abstract class FormTypeMapperDataModel : IViewModel
	{
		public abstract ObservableCollection<FabPartView> FabParts { get; set; }

		public abstract ObservableCollection<FamilyView> Families { get; set; }

		internal SettingsXML<FormTypeMapperSettings> Settings { get; set; }

		public FormTypeMapperDataModel(SettingsXML<FormTypeMapperSettings> settings)
		{
			Settings = settings;
		}

		#region Views
		/// <summary> The dialog sets its Filter; built on first read, over the rows as they are then. </summary>
		public ListCollectionView FabPartsCollectionView => Get(() => new ListCollectionView(FabParts));

		public ListCollectionView FamiliesCollectionView => Get(() => new ListCollectionView(Families));
		#endregion

		#region Filters
		public List<FormTypeGroup> FabPartsCalculatedFormTypeFilters { get => Get(() => new List<FormTypeGroup>()); set => SetNotify(value); }

		public List<FormTypeGroup> FamiliesCalculatedFormTypeFilters { get => Get(() => new List<FormTypeGroup>()); set => SetNotify(value); }

		public ObservableCollection<FormTypeGroup> SelectedCalculatedFormTypeFilters_FabParts { get => Get(() => new ObservableCollection<FormTypeGroup>()); set => SetNotify(value); }

		public ObservableCollection<FormTypeMapOptions> SelectedFormTypeOverridFilters_FabParts { get => Get(() => new ObservableCollection<FormTypeMapOptions>()); set => SetNotify(value); }

		public ObservableCollection<FormTypeGroup> SelectedCalculatedFormTypeFilters_Families { get => Get(() => new ObservableCollection<FormTypeGroup>()); set => SetNotify(value); }

		public ObservableCollection<FormTypeMapOptions> SelectedFormTypeOverridFilters_Fabmilies { get => Get(() => new ObservableCollection<FormTypeMapOptions>()); set => SetNotify(value); }
		#endregion

		/// <summary>
		/// Writes the rows shown back into the settings and saves them. A stored row counts as an
		/// override wherever it is found, so only rows with an override other than
		/// &lt;Calculated&gt; are kept; rows set back to &lt;Calculated&gt; are taken out. Stored rows of
		/// parts not shown stay as they are.
		/// </summary>
		public void UpdateSettingsAndSerialize()
		{
			var xmlSettings = Settings.XMLSettings;

			xmlSettings.FabParts.RemoveAll(x => FabParts.Contains(x));
			xmlSettings.FabParts.AddRange(FabParts.Where(x => x.FormTypeOverride != FormTypeMapOptions.None).Select(x => x.CloneFabPartView()));

			xmlSettings.Families.RemoveAll(x => Families.Contains(x));
			xmlSettings.Families.AddRange(Families.Where(x => x.FormTypeOverride != FormTypeMapOptions.None).Select(x => x.CloneFamilyView()));

			Settings.SerializeToXML();
		}
	}
}
