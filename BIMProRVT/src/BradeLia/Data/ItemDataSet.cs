/*
 * Pairs a model object with a key and a PropertyDirector, builds the object's ItemProperty list
 * only when it is first read, and looks properties up in that list by key.
 */
using BradeLia.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Data
{
    public class ItemDataSet
    {
        private protected string _key;
        private protected PropertyDirector _propertyDirector;

        /// <summary>
        /// Deferred so that GetProperties runs once, on the first read of ItemProperties, and not
        /// at construction.
        /// </summary>
        private Lazy<List<ItemProperty>> _itemProperties;

        public string Key => _key;

        internal object Item { get; private protected set; }

        internal List<ItemProperty> ItemProperties
        {
            get
            {
                // Stays null when the protected parameterless constructor is used. In that case,
                // or when the director returned null, each call hands back a new empty list, so
                // items added to it are not kept.
                if (_itemProperties == null || _itemProperties.Value == null) return new List<ItemProperty>();
                return _itemProperties.Value;
            }
        }

        internal ItemDataSet(
            PropertyDirector propertyDirector,
            object element,
            string key) : this()
        {
            _key = key;
            _propertyDirector = propertyDirector;

            Item = element;

            _itemProperties = new Lazy<List<ItemProperty>>(() =>
            {
                return propertyDirector.GetProperties(Item);
            });
        }

        private protected ItemDataSet() { }

        internal ItemProperty GetProperty(string key) => ItemProperties.FirstOrDefault(x => x.Key == key);
        internal ItemProperty GetProperty(KeyDefinition keyDefinition) => GetProperty(keyDefinition.Key);
        /// <summary>
        /// Returns the first property whose key matches and whose IsInstance equals the flag, or
        /// null if there is none.
        /// </summary>
        internal ItemProperty GetProperty(KeyDefinition keyDefinition, bool isInstanceProperty) => ItemProperties.FirstOrDefault(x => x.IsInstance == isInstanceProperty && x.Key == keyDefinition.Key);

        /// <summary>
        /// Builds a fresh lazy list, so the clone asks the director again instead of sharing the
        /// cached properties.
        /// </summary>
        internal ItemDataSet Clone() => new ItemDataSet(_propertyDirector, Item, Key);
    }

    internal class itemDataSet_SyntaxExample
    {
        private itemDataSet_SyntaxExample()
        {
            ((ItemDataSet)null).GetProperty("key");
            ((ItemDataSet)null).GetProperty(KeyDefs.BIMPro.FpOwnerId);
            ((ItemDataSet)null).GetProperty((KeyDefinition)KeyDefs.HangerWorks.Anchor1);

            var x = ((ItemDataSet)null).ItemProperties;
        }
    }
}
