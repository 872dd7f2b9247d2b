/*
 * Holds one view model per model, built by a caller-supplied conversion, and passes changes to the
 * view models on to the model list through SyncWith, mapping each view model to its Model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using BradeLia.Net.Extensions.System_Classes;

namespace BradeLia.ViewModels
{
	public class ViewModelCollection<TViewModel, TModel> : ObservableCollection<TViewModel> where TViewModel : ViewModel<TModel>
	{
		public IList<TModel> ModelCollection { get; }

		private ViewModelCollection() : base() { }
		private Func<TModel, TViewModel> convertToViewModelFunction { get; }
		public ViewModelCollection(IList<TModel> collection, Func<TModel, TViewModel> convertToViewModel) : this()
		{
			collection = collection ?? new List<TModel>();

			convertToViewModelFunction = convertToViewModel;
			ModelCollection = collection;
			// The initial view models are added before the handler is attached, so filling the
			// collection sends nothing back to ModelCollection.
			foreach (var m in ModelCollection)
			{
				Add(convertToViewModelFunction(m));
			}
			CollectionChanged += UpdateBaseCollection; //Used when this collection changes to update base collection
		}
		private void UpdateBaseCollection(object sender, NotifyCollectionChangedEventArgs e)
		{
			this.SyncWith(ModelCollection, e, x => x.Model);
		}

		/// <summary>
		/// Accepts a model, converts it and adds the view model, whose change event then reaches
		/// the sync.
		/// </summary>
		public new void Add(TModel item)
		{
			base.Add(convertToViewModelFunction(item));
		}
	}
	public static class ViewModelCollection_TModel_Extensions
	{
		public static ViewModelCollection<TViewModel, TModel> AsViewModelCollection<TViewModel, TModel>(this IList<TModel> collection, Func<TModel,TViewModel> convertToViewModel) where TViewModel : ViewModel<TModel>
		{
			return new ViewModelCollection<TViewModel, TModel>(collection, convertToViewModel);
		}
	}
}
