/*
 * View model over an ItemProperty_Settings whose Key and PropertyName setters write straight
 * through to the settings object; equality and hash follow Key.
 */
using BradeLia.Data;
using BradeLia.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;

namespace BradeLia.Data
{
    public class ItemProperty_ViewModel : IViewModel
    {
        internal ItemProperty_Settings Settings { get; }

        public ItemProperty_ViewModel(ItemProperty_Settings settings)
        {
            // A null argument is replaced with an empty settings object, so Settings is never
            // null.
            settings = (settings ?? new ItemProperty_Settings());
            Settings = settings;
        }

        public string Key
        {
            get { return Settings.Key; }
            set { NotifyPropertyChanged(() => Settings.Key = value); }
        }

        public string PropertyName
        {
            get { return Settings.PropertyName; }
            set { NotifyPropertyChanged(() => Settings.PropertyName = value); }
        }

        public override bool Equals(object obj)
        {
            var other = obj as ItemProperty_ViewModel;
            return other != null && Key == other.Key;
        }

        /// <summary>
        /// The hash depends on the mutable Key, so changing Key while the object sits in a hashed
        /// collection leaves it filed under the old hash.
        /// </summary>
        public override int GetHashCode() => 990326508 + EqualityComparer<string>.Default.GetHashCode(Key);
    }
}
