using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using Brimeto.FieldLink.Data;

namespace BradeLia.ViewModels
{
	/// <summary>
	/// A class used to support observable collections that notify after a property in a member has changed
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <example>
	///	the following will update the file everytime the collection changes, or an item in the collection changes:
	/// var manager = new ObservableCollection_PropertyChangedEventHandler(() => { SomeObject.Save(); });
	///collection.CollectionChanged += manager.CollectionChangedEventHandler;
	///foreach (var item in collection)
	///{
	///    (item as INotifyPropertyChanged).PropertyChanged += manager.PropertyChangedEventHandler;
	///}
	///</example>
	public class ObservableCollection_PropertyChangedEventHandler<T>
	{

		public NotifyCollectionChangedEventHandler CollectionChangedEventHandler { get; }
		public PropertyChangedEventHandler PropertyChangedEventHandler { get; }

		/// <summary>
		/// Both constructors route into the same handlers; this overload drops the event arguments
		/// so callers can pass a plain Action.
		/// </summary>
		public ObservableCollection_PropertyChangedEventHandler(Action actionToPerform)
		{
			CollectionChangedEventHandler =
				(s, e) => 
				{   
					collectionChangedEvent(s, e, p => { actionToPerform(); });
				};

			PropertyChangedEventHandler =
				(s, e) => 
				{
					item_PropertyChangedEvent(s, e, p => { actionToPerform(); });
				};
		}

		public ObservableCollection_PropertyChangedEventHandler(Action<PropertyChangedEventArgs> actionToPerform)
		{
			CollectionChangedEventHandler =
				(s, e) => 
				{
					collectionChangedEvent(s, e, actionToPerform);
				};

			PropertyChangedEventHandler =
				(s, e) => 
				{
					item_PropertyChangedEvent(s, e, actionToPerform);
				};
		}

		/// <summary>
		/// used to update code based on collection level changes
		/// </summary>
		/// <param name="sender">the collection</param>
		/// <param name="e">the collection change event arguments</param>
		/// <param name="actionToPerform">the action (using PropertyChangedEventArgs) so that the action knows what collection had the change that set off this event</param>
		private void collectionChangedEvent(object sender, NotifyCollectionChangedEventArgs e, Action<PropertyChangedEventArgs> actionToPerform)
		{
			// Handlers are moved off removed items and onto added ones, so property changes are
			// heard only from current members. Items that do not implement
			// INotifyPropertyChanged are skipped.
			if (e.OldItems != null)
			{
				foreach (var oldItem in e.OldItems)
				{
					var item = oldItem as INotifyPropertyChanged;
					if (item != null)
					{
						item.PropertyChanged -= PropertyChangedEventHandler;
					}
				}
			}

			if (e.NewItems != null)
			{
				foreach (var newItem in e.NewItems)
				{
					var item = newItem as INotifyPropertyChanged;
					if (item != null)
					{
						item.PropertyChanged += PropertyChangedEventHandler;
					}
				}
			}

			// Collection-level changes pass null, which lets the action tell them apart from an
			// item property change.
			actionToPerform(null);
		}

		/// <summary>
		/// used to update code based on collection level changes
		/// </summary>
		/// <param name="sender">the collection</param>
		/// <param name="e">the collection change event arguments</param>
		/// <param name="actionToPerform">the action </param>
		private void item_PropertyChangedEvent(object sender, PropertyChangedEventArgs e, Action<PropertyChangedEventArgs> actionToPerform)
		{
			actionToPerform(e);
		}
	}

	public static class ObservableCollection_PropertyChangedEventHandler_Extensions
	{
		///
		///<example>
		///WidgetLibraryObj.TemplateCollection.AddPropertyChangedEvent(() => { WidgetLibraryObj.Save(); });
		///</example>
		public static void AddPropertyChangedEvent<T>(this ObservableCollection<T> collection, Action actionToPerform)
		{
			AddPropertyChangedEvent(collection, _ => actionToPerform());
		}

		///
		///<example>
		///WidgetLibraryObj.TemplateCollection.AddPropertyChangedEvent((PropertyChangedEventArgs args) => { WidgetLibraryObj.TemplateCollection.UpdateTemplateCollection(args); });
		///</example>
		public static void AddPropertyChangedEvent<T>(this ObservableCollection<T> collection, Action<PropertyChangedEventArgs> actionToPerform)
		{
			// Handlers are attached to the items present now; items added later get theirs through
			// the CollectionChanged handler. Each call creates a new manager, so calling twice
			// runs the action twice.
			var manager = new ObservableCollection_PropertyChangedEventHandler<T>(actionToPerform);
			collection.CollectionChanged += manager.CollectionChangedEventHandler;
			foreach(var item in collection)
			{
				var notifier = item as INotifyPropertyChanged;
				if (notifier != null)
				{
					notifier.PropertyChanged += manager.PropertyChangedEventHandler;
				}
			}
		}
	}
}
