/*
 * Wraps a model list in an observable collection and passes every change made to the collection on
 * to that list through SyncWith.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Collections.Specialized;
using BradeLia.Net.Extensions.System_Classes;

namespace BradeLia.ViewModels
{
	public class ViewModelCollection<T> : ObservableCollection<T>
	{
		public IList<T> ModelCollection { get; }

		private ViewModelCollection() : base() { }
		/// <summary>
		/// The base constructor copies the items into this collection, while ModelCollection keeps
		/// a reference to the caller's list itself.
		/// </summary>
		public ViewModelCollection(IList<T> collection) : base(collection)
		{
			collection = collection ?? new List<T>();

			ModelCollection = collection;

			CollectionChanged += UpdateBaseCollection; //Used when this collection changes to update base collection
		}
		private void UpdateBaseCollection(object sender, NotifyCollectionChangedEventArgs e)
		{
			this.SyncWith(ModelCollection, e, x => x);
		}

	}
	public static class ViewModelCollection_Extensions
	{
		public static ViewModelCollection<T> AsViewModelCollection<T>(this IList<T> collection)
		{
			return new ViewModelCollection<T>(collection);
		}
	}
}
