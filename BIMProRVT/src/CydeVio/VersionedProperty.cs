/*
 * Tracks an edited value against a baseline so views can flag changes. IsValueChanged compares
 * CurrentValue with PreviousValue using the type's default equality, and the non-generic base lets
 * values of mixed types be checked together.
 */
using BradeLia.ViewModels;
using System.Collections.Generic;

namespace CydeVio
{
    public abstract class VersionedProperty : IViewModel
    {
        public abstract bool IsValueChanged { get; }
    }

    public class VersionedProperty<T> : VersionedProperty
    {
        public T CurrentValue
        {
            get => Get<T>();
            set
            {
                SetNotify(value);
                NotifyPropertyChanged(nameof(IsValueChanged));
            }
        }
        /// <summary>
        /// Setting PreviousValue raises no notification, so a bound IsValueChanged updates only on
        /// the next CurrentValue change.
        /// </summary>
        public T PreviousValue { get; set; }
        public override bool IsValueChanged => !EqualityComparer<T>.Default.Equals(CurrentValue, PreviousValue);

        public VersionedProperty(T currentValue, T previousValue)
        {
            CurrentValue = currentValue;
            PreviousValue = previousValue;
        }

        /// <summary>
        /// Both values start equal, so IsValueChanged is false; new VersionedProperty&lt;int&gt;(5)
        /// followed by CurrentValue = 7 gives true, and setting 5 again gives false.
        /// </summary>
        public VersionedProperty(T propertyValue) : this(propertyValue, propertyValue) { }
    }
}
