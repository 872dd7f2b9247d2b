/*
 * A single entry for a multi-search combo box that carries an id, a name, an optional prefix and a
 * Selected flag for checkbox binding. Equality and hashing use only the id, name and prefix.
 */
using BradeLia.Common.Enumerations;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CydeVio.UserControls.MultiSearchComboBoxItems
{
    public class MultiSearchComboBoxItem : IViewModel
    {
        #region Properties

        /// <summary>
        /// The Selected actually used for the checkbox binding. This should only be use for the UI.
        /// </summary>
        public bool Selected
        {
            // Stored through the view-model base, so a change raises notification for the bound
            // checkbox; it reads false until set.
            get => Get<bool>(defaultValue: false);
            set => SetNotify(value);
        }

        public object Id { get; set; }
        public string Name { get; set; }

        public string DisplayName
        {
            // Name "Wall" with Prefix "A" shows as "Wall (A)"; a null or empty prefix shows only
            // the name.
            get 
            {
                if (!string.IsNullOrEmpty(Prefix))
                {
                    return $"{Name} ({Prefix})";
                }
                return Name;
            }
        }

        public string Prefix { get; set; }
        #endregion

        #region Ctor
        public MultiSearchComboBoxItem(object id, string name, string prefix)
        {
            Id = id;
            Name = name;
            Prefix = prefix;
        }
        #endregion

        #region Equals Override

        /// <summary>
        /// Selected takes no part in the comparison, so a checked and an unchecked item with the
        /// same id, name and prefix are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is MultiSearchComboBoxItem otherItem)
            {
                return
                    EqualityComparer<object>.Default.Equals(this.Id, otherItem.Id) &&
                    this.Name == otherItem.Name &&
                    this.Prefix == otherItem.Prefix;
            }
            return false;
        }

        /// <summary>
        /// Combines the same three fields that Equals compares, so equal items hash alike; null
        /// fields hash through the default comparers.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -695792417;
            hashCode = hashCode * -1521134295 + EqualityComparer<object>.Default.GetHashCode(Id);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Prefix);
            return hashCode;
        }
        #endregion
    }
}
