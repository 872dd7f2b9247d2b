/*
 * Builds the Revit-side data mapper model by turning an element pool into source and target
 * property lists. The constructor first inverts the pool into a map from each property to the set
 * of item data sets that carry it. It then adds, for each distinct property, one PropertyView with
 * the distinct data components of those items as a target, and the same view wrapped in a
 * PropertyOrTextView as a source. A progress form tracks both passes, and cancelling during the
 * second pass sets WasCanceled and stops early. MapTypeToComponentMapping fixes which component
 * definitions each map type draws on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using ObroLix.HELPERS;
using BradeLia.XMLSettings;
using ObroLix.HELPERS.Creation;
using BradeLia.Data;
using ObroLix.HELPERS.Views;
using ObroLix.DrawingAndProductivity.UI;
using ObroLix.BRADELIA.WPF;
using SelectAllLike_Revit;

namespace ObroLix.DrawingAndProductivity.DataModel
{
	class DataMapperDataModel_Revit : DataMapperDataModel
	{
		/// <summary>
		/// Recomputed on every read, so it is a new list holding the rules marked selected at that
		/// moment; adding to or removing from it does not change DataMapperRules.
		/// </summary>
		public List<DataMapperRule> SelectedRules
		{ get { return DataMapperRules.Where(x => x.IsSelected).ToList(); } }

		#region Sources
		/// <summary>
		/// Kept from the constructor so AddSelectAllLikeSearch can hand the same form data to the
		/// search dialog.
		/// </summary>
		SelectAllLike_FormData_Revit sal_FormData { get; set; }
		/// <summary>
		/// Each map type lists the component definitions it combines; for example, Hanger brings
		/// together four definitions: hanger, hanger attachments, field points and supported
		/// straights.
		/// </summary>
		internal override Dictionary<DataMapperMapTypes, List<DataMapper.DataComponentDefinition>> MapTypeToComponentMapping { get; } =
			new Dictionary<DataMapperMapTypes, List<DataMapper.DataComponentDefinition>>()
			{
				{DataMapperMapTypes.Assemblies, new List<DataMapper.DataComponentDefinition>
					{ new DataMapper_Revit.DataComponentDefinitions.DataComponentDefinition_Assembly_Revit(),
						new DataMapper_Revit.DataComponentDefinitions.DataComponentDefinition_AssemblyElements_Revit() } },
				{DataMapperMapTypes.Hanger, new List<DataMapper.DataComponentDefinition>
					{ new DataMapper_Revit.DataComponentDefinitions.DataComponentDefinition_Hanger_Revit(),
						new DataMapper_Revit.DataComponentDefinitions.DataComponentDefinition_HangerAttachments_Revit(),
						new DataMapper_Revit.DataComponentDefinitions.DataComponentDefinition_FieldPoints_Revit(),
						new DataMapper_Revit.DataComponentDefinitions.DataComponentDefinition_SupportedStraights_Revit() } },
			};
		public override ObservableCollection<PropertyOrTextView> AllSourceItems
		{
			get
			{
				// The getter gives Get a factory that builds the collection with
				// SourceItems_CollectionChanged attached, so each add or remove raises a
				// notification.
				return this.Get(() => InitializeCollection<PropertyOrTextView>(new NotifyCollectionChangedEventHandler(SourceItems_CollectionChanged)));
			}
			set
			{
				this.SetNotify(value);
			}
		}
		private void SourceItems_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
		{
			// The notification carries the handler's name rather than a property name, so
			// listeners have to match on that exact string.
			NotifyPropertyChanged("SourceItems_CollectionChanged");
		}
		public override ObservableCollection<PropertyView> AllTargetItems
		{
			get
			{
				return this.Get(() => InitializeCollection<PropertyView>(new NotifyCollectionChangedEventHandler(TargetItems_CollectionChanged)));
			}
			set
			{
				this.SetNotify(value);
			}
		}
		private void TargetItems_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
		{
			NotifyPropertyChanged("TargetItems_CollectionChanged");
		}

		public override void AddSelectAllLikeSearch()
		{
			// Single selection mode limits the dialog to one row at a time; ShowDialog blocks
			// until the dialog closes.
			SelectAllLike.View.SelectAllLikeDlg win = new SelectAllLike.View.SelectAllLikeDlg(sal_FormData, Search_Settings, null, System.Windows.Controls.SelectionMode.Single);
			win.ShowDialog();
		}

		/// <summary>
		/// True only when the user cancels during the component-assignment pass, in which case both
		/// item lists hold just the properties processed before the cancel.
		/// </summary>
		internal Boolean WasCanceled { get; private set; }
		#endregion
		internal DataMapperDataModel_Revit(ElementDataPool elementPool, SelectAllLike_FormData_Revit sal_FormData, SettingsXML<DataMapperSettings> settings, SettingsXML<SelectAllLike.Model.SelectAllLikeSettings> searchSettings) :
			base(settings, searchSettings)
		{
			this.sal_FormData = sal_FormData;
			var componentAssigner = new DataComponentRetriever_Revit();
			// Key equality follows ItemProperty's own Equals and GetHashCode, so a property
			// carried by many items becomes a single entry.
			Dictionary<ItemProperty, HashSet<ItemDataSet>> dictItemProperty_SetOfItemDataSets = new Dictionary<ItemProperty, HashSet<ItemDataSet>>();

			// The progress total starts at the element count for the first pass and is reset to
			// the property count for the second.
			using (ProgressForm pf = new ProgressForm("Data Mapper", "Collecting properties from model/selection.  This may take some time...", "Gathering data.", elementPool.Objects.Count, true, false, true))
			{
				foreach (ItemDataSet ids in elementPool.Objects)
				{
					foreach (ItemProperty revitParam in ids.ItemProperties)
					{
						// The HashSet ignores an item that lists the same property twice, so each
						// item is counted once per property.
						if (dictItemProperty_SetOfItemDataSets.ContainsKey(revitParam))
						{
							dictItemProperty_SetOfItemDataSets[revitParam].Add(ids);
						}
						else
						{
							dictItemProperty_SetOfItemDataSets.Add(revitParam, new HashSet<ItemDataSet>() { ids });
						}
					}
					pf.Increment();
				}

				pf.SetMessage("Assigning Components...");
				pf.SetValue(0);
				pf.SetNewTotal(dictItemProperty_SetOfItemDataSets.Count);

				foreach (var kvp in dictItemProperty_SetOfItemDataSets)
				{
					// Cancellation is checked only in this pass; returning here leaves everything
					// already added in AllTargetItems and AllSourceItems.
					if (pf.IsCancelled) { WasCanceled = true; return; }

					// Example: if items A and B both carry property P and each yields the same two
					// components, SelectMany gives four entries and Distinct reduces them to two.
					List<DataComponent> componentset =
						kvp.Value.SelectMany(x => componentAssigner.GetItemDataComponents(x)).Distinct().ToList();
					PropertyView pv = new PropertyView(kvp.Key, componentset);

					// The target list and the source wrapper refer to the same PropertyView, so
					// there is one view object per property.
					AllTargetItems.Add(pv);
					AllSourceItems.Add(new PropertyOrTextView(pv));

					pf.Increment();
				}
			}
		}
	}
}
