/*
 * Wraps a PropertyKey for binding. Type and Name read and write straight through to the wrapped
 * object, Data exposes its list as a view-model collection, and object equality is delegated to
 * the wrapped PropertyKey.
 */
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;

namespace CydeVio
{
    public class PropertyKey_VM : IViewModel, IEqualityComparer<PropertyKey_VM>, IEquatable<PropertyKey_VM>
    {
        public PropertyKey Settings { get; }
        /// <summary>
        /// The write to Settings is handed to NotifyPropertyChanged as a callback, so the change
        /// and its notification go through one call.
        /// </summary>
        public string Type { get => Settings.Type; set => NotifyPropertyChanged(() => { Settings.Type = value; }); }
        public string Name { get => Settings.Name; set => NotifyPropertyChanged(() => { Settings.Name = value; }); }
        public ViewModelCollection<string> Data { get; set; }

        public PropertyKey_VM(PropertyKey settings)
        {
            // A null settings gets a fresh PropertyKey and a null Data list gets an empty one, so
            // the getters always have an object to read.
            Settings = settings ?? new PropertyKey();
            Data = new ViewModelCollection<string>(Settings.Data ?? new List<string>());
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PropertyKey_VM);
        }

        public bool Equals(PropertyKey_VM other)
        {
            return other != null && EqualityComparer<PropertyKey>.Default.Equals(Settings, other.Settings);
        }

        public override int GetHashCode()
        {
            return -2113213080 + EqualityComparer<PropertyKey>.Default.GetHashCode(Settings);
        }

        /// <summary>
        /// This class declares no == operator, so x == y compares references, unlike
        /// Equals(PropertyKey_VM) above, which compares Settings.
        /// </summary>
        public bool Equals(PropertyKey_VM x, PropertyKey_VM y)
        {
            return x == y;
        }

        public int GetHashCode(PropertyKey_VM obj)
        {
            return obj.GetHashCode();
        }
    }
}
