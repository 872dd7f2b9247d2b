/*
 * Keeps an ObservableCollection of T and a second collection typed as the base TBase in step,
 * passing each one's changes to the other through SyncWith.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using BradeLia.Net.Extensions.System_Classes;

namespace BradeLia.ViewModels
{
	public class ObservableCollectionWithBase<T, TBase> : ObservableCollection<T> where T : class ,TBase
	{
		public ObservableCollection<TBase> BaseCollection { get; } = new ObservableCollection<TBase>();

		public ObservableCollectionWithBase()
		{
			CollectionChanged += UpdateBaseCollection; //Used when this collection changes to update base collection
			BaseCollection.CollectionChanged += UpdateCollection;//Used when base collection changes to update this collection
		}
		public ObservableCollectionWithBase(IEnumerable<T> collection) : this()
		{
			// Items are added after both handlers are attached, so any change events AddRange
			// raises reach the sync.
			this.AddRange(collection);
		}

		/// <summary>
		/// Each flag is set while one direction syncs, so the other handler returns at once and a
		/// change echoed back by the sync does not loop between the two collections.
		/// </summary>
		private bool BaseCollectionUpdating { get; set; }
		private bool CollectionUpdating { get; set; }

		private void UpdateCollection(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (CollectionUpdating)
			{
				return;
			}

			BaseCollectionUpdating = true;

			BaseCollection.SyncWith(this, e, x => x as T);

			BaseCollectionUpdating = false;
		}

		private void UpdateBaseCollection(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (BaseCollectionUpdating)
			{
				return;
			}

			CollectionUpdating = true;

			this.SyncWith(BaseCollection, e, x => x);

			CollectionUpdating = false;
		}
	}

	public static class ObservableCollectionWithBase_Extensions
	{
		internal static ObservableCollectionWithBase<T, TBase> ToObservableCollectionWithBase<T, TBase>(this IEnumerable<T> collection) where T : class, TBase
		{
			return new ObservableCollectionWithBase<T, TBase>(collection);
		}
	}
}
