/*
 * Reflection helpers that let a view model read and write the same-named property on its Model and
 * raise change events through a handler the caller passes in.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using BradeLia.Logging;

namespace BradeLia.ViewModels
{
	public static class ViewModelExtensions
	{
		public static T Get<T, TModel>(this ViewModel<TModel> viewModel, [CallerMemberName] string propertyName = "", [CanBeNull] T defaultValue = default(T))
		{
			try
			{
				var prop = typeof(TModel).GetProperty(propertyName);

				if (prop == null)
				{
					return defaultValue;
				}
				var val = prop.GetValue(viewModel.Model);
				// A null value, or one that is not a T, gives defaultValue, as do a missing
				// property and any logged exception.
				return val is T ? (T)val : defaultValue;
			}
			catch (Exception e)
			{
				Log.Instance.Error(e);
			}
			return defaultValue;
		}
		public static void Notify(this INotifyPropertyChanged viewModel, PropertyChangedEventHandler propertyChanged, string propertyName)
		{
			propertyChanged?.Invoke(viewModel, new PropertyChangedEventArgs(propertyName));
		}

		public static void Set<T, TModel>(this ViewModel<TModel> viewModel, PropertyChangedEventHandler propertyChanged, T newValue, [CanBeNull] Action action = null, [CallerMemberName] string propertyName = "", [CanBeNull] params string[] alsoNotify)
		{
			try
			{
				var prop = typeof(TModel).GetProperty(propertyName);

				if (prop == null)
				{
					return;
				}
				prop.SetValue(viewModel.Model, newValue);
				// Unlike SetModel, only the alsoNotify names are raised, not propertyName itself,
				// and action runs after the write and notifications.
				if (alsoNotify != null)
				{
					foreach (var name in alsoNotify)
					{
						propertyChanged?.Invoke(viewModel, new PropertyChangedEventArgs(name));
					}
				}
				action?.Invoke();
			}
			catch (Exception e)
			{
				Log.Instance.Error(e);
			}
		}
	}
}
