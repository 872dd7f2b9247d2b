/*
 * Adds a model-backed layer to the view-model base, writing a same-named property on Model by
 * reflection and then raising change events through the base class.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using BradeLia.Logging;

namespace BradeLia.ViewModels
{
	public abstract class IViewModel<TModel> : IViewModel, ViewModel<TModel>
	{
		public abstract TModel Model { get; }

		public T GetModel<T>(ref T prop)
		{
			return prop;
		}

		[Obsolete("Needs to be further developed and tested")]
		public void SetModel<T>(T newValue, [CanBeNull] Action action = null, [CallerMemberName] string propertyName = "", [CanBeNull] params string[] alsoNotify)
		{
			try
			{
				// The lookup uses the caller's property name; if TModel has none, nothing is set,
				// no event fires and action does not run.
				var prop = typeof(TModel).GetProperty(propertyName);

				if (prop == null)
				{
					return;
				}
				action?.Invoke();
				prop.SetValue(Model, newValue);
				NotifyPropertyChanged(propertyName);
				if (alsoNotify != null)
				{
					foreach (var name in alsoNotify)
					{
						NotifyPropertyChanged(name);
					}
				}
			}
			catch (Exception e)
			{
				Log.Instance.Error(e);
			}
		}
	}
}
