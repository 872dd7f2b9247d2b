/*
 * Stores view-model property values in a dictionary keyed by property name and raises
 * PropertyChanged when they are set. Getters call Get, which fills an entry on first read from an
 * initializer or a default. Setters call SetNotify or SetNotifyValidate, which both go through
 * set: store the value, notify the property, notify dependent names, then optionally run Validate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using BradeLia.Logging;

namespace BradeLia.ViewModels
{
	public abstract class IViewModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		internal void NotifyPropertyChanged([CallerMemberName] string propertyName = "", [CanBeNull] Action action = null)
		{
			// action runs before the event is raised, so handlers see any state it changes.
			action?.Invoke();
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
		internal void NotifyPropertyChanged([NotNull] Action action, [CallerMemberName] string propertyName = "")
		{
			NotifyPropertyChanged(propertyName, action);
		}

		protected ObservableCollection<T> InitializeCollection<T>(NotifyCollectionChangedEventHandler collectionChangedEventHandler, List<T> initialListToObserve = null)
		{
			var collection = initialListToObserve == null ? new ObservableCollection<T>() : new ObservableCollection<T>(initialListToObserve);
			// The handler is attached after the collection is filled, so the initial items raise
			// no change events.
			collection.CollectionChanged += collectionChangedEventHandler;
			return collection;
		}
		/// <summary>
		/// The same for the rules of a settings list: an empty collection that reports its changes to the handler.
		/// </summary>
		protected UI.Extensions.BIMProSettingsCollection<T> InitializeSettingsCollection<T>(NotifyCollectionChangedEventHandler collectionChangedEventHandler)
			where T : class, UI.Extensions.IBIMProSettingsRuleBase
		{
			var collection = new UI.Extensions.BIMProSettingsCollection<T>();
			collection.CollectionChanged += collectionChangedEventHandler;
			return collection;
		}


		/// <summary>
		/// Shared by every Get, set and CloneFields; values are boxed, so a stored value of the
		/// wrong type for T fails the cast in Get.
		/// </summary>
		protected Dictionary<string, object> fields = new Dictionary<string, object>();
		[OverloadResolutionPriority(1)]
		protected T Get<T>([CallerMemberName] string propertyName = "", [CanBeNull] Func<T> initializer = null, [CanBeNull] T defaultValue = default(T))
		{
			try
			{
				// The first read fixes the value: the initializer's result, or else defaultValue,
				// is stored, and later reads return it even if a different default is passed. For
				// example, Get<double>(defaultValue: 190) stores 190 on its first read.
				if (!fields.ContainsKey(propertyName) && initializer != null)
				{
					fields[propertyName] = initializer();
				}
				if (!fields.ContainsKey(propertyName))
				{
					fields[propertyName] = defaultValue;
				}
				// A failed cast, such as a null entry read as a value type, is caught and logged,
				// and default(T) is returned.
				return (T)fields[propertyName];
			}
			catch (Exception e)
			{
				Log.Instance.Error(e);
			}
			return default(T);
		}
		/// <summary>
		/// Get(false), Get("H-"): the property's value, or the given default until it is set.
		/// </summary>
		protected T Get<T>([CanBeNull] T defaultValue, [CallerMemberName] string propertyName = "")
		{
			return Get(propertyName, null, defaultValue);
		}
		private readonly HashSet<string> initializing = new HashSet<string>();
		/// <summary>
		/// Get(() => new List&lt;string&gt;()): initialValue runs on the first read only, as in the
		/// initializer above. Get(() => Prop) or Get(() => Prop, true) in Prop's own getter only names
		/// the property: the lambda's read of Prop, nested in that first read, gives defaultValue
		/// instead of recursing, so defaultValue is stored.
		/// </summary>
		protected T Get<T>([NotNull] Func<T> initialValue, [CanBeNull] T defaultValue = default(T), [CallerMemberName] string propertyName = "")
		{
			if (!initializing.Add(propertyName))
			{
				return defaultValue;
			}
			try
			{
				return Get(propertyName, initialValue, defaultValue);
			}
			finally
			{
				// Clearing the name in finally lets later reads of the property pass the guard
				// again.
				initializing.Remove(propertyName);
			}
		}
		protected void SetNotify(object value, string alsoNotify, [CallerMemberName] string propertyName = "")
		{
			set(value, false, new List<string> { alsoNotify }, propertyName);
		}
		protected void SetNotify(object value, string[] alsoNotify, [CallerMemberName] string propertyName = "")
		{
			set(value, false, alsoNotify.ToList(), propertyName);
		}
		[OverloadResolutionPriority(1)]
		protected void SetNotify(object value, List<string> alsoNotify = null, [CallerMemberName] string propertyName = "")
		{
			set(value, false, alsoNotify, propertyName);
		}
		protected void SetNotifyValidate(object value, string alsoNotify, [CallerMemberName] string propertyName = "")
		{
			set(value, true, new List<string> { alsoNotify }, propertyName);
		}
		protected void SetNotifyValidate(object value, List<string> alsoNotify = null, [CallerMemberName] string propertyName = "")
		{
			set(value, true, alsoNotify, propertyName);
		}
		private void set(object value, bool validate, List<string> alsoNotify = null, [CallerMemberName] string propertyName = "")
		{
			try
			{
				// There is no equality check, so every call stores the value and raises the
				// notifications, even when it is unchanged.
				fields[propertyName] = value;
				NotifyPropertyChanged(propertyName);
				alsoNotify?.ForEach(x => NotifyPropertyChanged(x));
				if (validate)
				{
					Validate();
				}
			}
			catch (Exception e)
			{
				Log.Instance.Error(e);
			}
		}
		/// <summary>
		/// Runs only through SetNotifyValidate, after all notifications; a no-op here for derived
		/// classes to override.
		/// </summary>
		protected virtual void Validate() { }

		public virtual T CloneFields<T>() where T : IViewModel, new()
		{
			var newVm = new T();
			// Only value-type and ICloneable entries are copied; null entries and other
			// references, such as lists, are left out, so the new instance falls back to its own
			// initializer or default on first read.
			var primitives = fields.Where(x => {
				var type = x.Value?.GetType();
				return type != null && (type.IsPrimitive || type.IsValueType); });
			var clonable = fields.Where(x => x.Value is ICloneable);
			foreach (var val in primitives)
			{
				newVm.fields[val.Key] = val.Value;
			}
			foreach(var val in clonable)
			{
				newVm.fields[val.Key] = (val.Value as ICloneable).Clone();
			}

			return newVm;
		}
	}
}
