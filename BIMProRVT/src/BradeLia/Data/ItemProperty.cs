/*
 * Abstract property of a model item whose value and display text are read from the model lazily
 * and cached, while subclasses supply the actual read, write, key and type tests. Value and
 * DisplayValue each call the subclass reader once and keep the result until it is set or
 * refreshed. GetModelValue and GetModelDisplayValue always read anew, and SetModelValue pushes a
 * value back through the subclass writer. Identity is the Key string, taken from a preset _key or
 * else from the subclass KeyDefinition, and equality and hashing use only that key.
 */
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Data
{
    public abstract class ItemProperty: IEquatable<ItemProperty>
    {

        #region Fields - Initialized

        /// <summary>
        /// Set directly by subclasses that already know the key; when it is null, Key fills it from
        /// the key definition on first use.
        /// </summary>
        private protected string _key;

        /// <summary>
        /// Created lazily so that GetKeyDefinition, a virtual call, runs after the subclass
        /// constructor has set its fields.
        /// </summary>
        private Lazy<KeyDefinition> _keyDefinitionInitializer;

        #endregion


        public string PropertyName { get; }
        protected internal PropertySource PropertySource { get; private protected set; }

        private object elementValue;
        public bool ValueInitialized { get; private set; }
        public object Value
        {
            get
            {
                // The first read pulls from the model. Later reads return the cached value, even a
                // null, until the setter, GetModelValue(true) or RefreshData replaces it.
                if (!ValueInitialized)
                {
                    elementValue = ReadModelValue();
                    ValueInitialized = true;
                }
                return elementValue;
            }
            set
            {
                elementValue = value;
                ValueInitialized = true;
            }
        }

        private string elementDisplayValue;
        public bool DisplayValueInitialized { get; private set; }
        public string DisplayValue
        {
            get
            {
                if (!DisplayValueInitialized)
                {
                    elementDisplayValue = ReadModelDisplayValue();
                    DisplayValueInitialized = true;
                }
                return elementDisplayValue;
            }
            private set
            {
                elementDisplayValue = value;
                DisplayValueInitialized = true;
            }
        }

        public object GetModelValue(bool updateElementProperty_Value = false)
        {
            var modelValue = ReadModelValue();
            if (updateElementProperty_Value) Value = modelValue;
            return modelValue;
        }

        public string GetModelDisplayValue(bool updateElementProperty_DisplayValue = false)
        {
            var modelDisplayValue = ReadModelDisplayValue();
            if (updateElementProperty_DisplayValue) DisplayValue = modelDisplayValue;
            return modelDisplayValue;
        }

        protected internal abstract object Clone();
        private protected abstract object ReadModelValue();//return new object stored in model
        private protected abstract string ReadModelDisplayValue(); //return new display string
        private protected abstract void WriteValueToModel(object value);

        protected internal abstract string Source { get; }
        protected internal abstract object SourceObject { get; }
        protected internal abstract bool IsNumber { get; }
        protected internal abstract bool IsString { get; }
        public abstract bool IsInstance { get; }

        /// <summary>
        /// Writes the cached Value. If nothing was cached yet, the getter first reads it from the
        /// model, so the model receives its own value back.
        /// </summary>
        public void SetModelValue() => WriteValueToModel(Value);

        //Updates Model Property value
        public void SetModelValue(object value, bool updateElementProperty_Value = false)
        {
            if (updateElementProperty_Value) Value = value;
            WriteValueToModel(value);
        }

        public void RefreshData()
        {
            GetModelValue(true);
            GetModelDisplayValue(true);
        }

        /// <summary>
        /// Changes the display text of the given property, not this one; the private setter is
        /// reachable because both are ItemProperty instances.
        /// </summary>
        public void UpdateDisplayValue(ItemProperty property, string newValue)
        {
            property.DisplayValue = newValue;
        }

        #region Dependencies

        private KeyDefinition KeyDefinition => _keyDefinitionInitializer.Value;
        protected internal abstract KeyDefinition GetKeyDefinition();

        public string Key
        {
            get
            {
                if (_key == null)
                {
                    // Cached after the first computation, so the key definition is consulted at
                    // most once per instance.
                    _key = KeyDefinition.Key;
                }
                return _key;
            }
        }

        internal ItemProperty(string name, PropertySource propertySource) : this()
        {
            PropertyName = name;
            PropertySource = propertySource;
        }
        public ItemProperty()
        {
            _keyDefinitionInitializer = new Lazy<KeyDefinition>(() => GetKeyDefinition());
        }

        #endregion

        private protected void CloneValuesFrom(ItemProperty elementProperty)
        {
            // Checks each flag first so that copying never triggers a model read; values that were
            // not cached stay unread on the copy.
            if (elementProperty.ValueInitialized) Value = elementProperty.Value;
            if (elementProperty.DisplayValueInitialized) DisplayValue = elementProperty.DisplayValue;
        }

        #region Equals

        public virtual bool  IsFabProProperty { get; }

        /// <summary>
        /// These are the sources counted as Revit parameters. IsRevitParameter tests membership,
        /// and the instance/type split then follows IsInstance.
        /// </summary>
        private static HashSet<PropertySource> revitParameterSourceTypes = new HashSet<PropertySource>()
        {
            PropertySource.BIMProSharedParameter,
            PropertySource.BIMProFamilyParameter,
            PropertySource.HangerWorksSharedParameter,
            PropertySource.HangerWorksFamilyParameter,
            PropertySource.RevitBuiltInParameter,
            PropertySource.RevitFamilyParameter,
            PropertySource.RevitSharedParameter,
            PropertySource.SysQueSharedParameter,
            PropertySource.QuaretixSharedParameter
        };

        public bool IsRevitParameter => revitParameterSourceTypes.Contains(PropertySource);
        public bool IsRevitInstanceParameter => IsRevitParameter && IsInstance;
        public bool IsRevitTypeParameter => IsRevitParameter && !IsInstance;

        public override bool Equals(object obj) => Equals(obj as ItemProperty);
        /// <summary>
        /// Two properties with the same Key are equal whatever their source, name or value.
        /// </summary>
        public bool Equals(ItemProperty other) => other != null &&
                                                  Key == other.Key;
        public override int GetHashCode() => 990326508 + EqualityComparer<string>.Default.GetHashCode(Key);
        /// <summary>
        /// EqualityComparer handles nulls: two nulls are equal and one null is not; otherwise
        /// Equals(ItemProperty) decides.
        /// </summary>
        public static bool operator ==(ItemProperty left, ItemProperty right) => EqualityComparer<ItemProperty>.Default.Equals(left, right);
        public static bool operator !=(ItemProperty left, ItemProperty right) => !(left == right);

        #endregion
    }

    internal class ItemPropertyNameAndSourceEqualityComparer : IEqualityComparer<ItemProperty>
    {
        public bool Equals(ItemProperty x, ItemProperty y)
        {
            // Unlike ItemProperty equality, this compares PropertyName and the Source text instead
            // of Key.
            return (x.PropertyName == y.PropertyName &&
                    x.Source    == y.Source);
        }

        public int GetHashCode(ItemProperty obj)
        {
            int hashCode = 910178488;
            hashCode = hashCode + EqualityComparer<ItemProperty>.Default.GetHashCode();
            return hashCode;
        }
    }
}
