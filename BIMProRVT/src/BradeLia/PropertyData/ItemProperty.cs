using System;
using System.Linq;

using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.PropertyData
{
    /// <summary>
    /// Wraps one property of a source object. The property handle, the key, the value and the
    /// display value are each read on first use and then cached.
    /// </summary>
    public class ItemProperty<TSource> : IItemProperty
    {
        private Lazy<object> _propertyInitializer;

        /// <summary>
        /// The type used to break the element down as a set of properties
        /// </summary>
        public TSource SourceObject { get; }

        /// <summary>
        /// Defines how to read the multiple element properties to be stored into this singular property
        /// </summary>        
        public IPropertyDefinition PropertyDefinition { get;  } 


        private Lazy<string> _keyInitializer;

        /// <summary>
        /// The Internal unique key for this element property
        /// </summary>
        public string Key { get { return _keyInitializer.Value; } }

        
        /// <summary>
        /// Name of the property as intrinsic from the element model
        /// </summary>        
        public string PropertyName
        {
            get
            {
                return PropertyDefinition.PropertyKey.Name;
            }
        }


        /// <summary>
        /// Actual Revit or Tekla element source object
        /// </summary>
        object IItemProperty.SourceObject
        {
            get
            {
                return SourceObject;
            }
        }

        /// <summary>
        /// Resolved once on first access; every later read or write reuses that handle.
        /// </summary>
        internal object Property { get { return _propertyInitializer.Value; } }

        object value;

        private bool _valueInitialized { get; set; }

        /// <summary>
        /// This returns the current value
        /// </summary>
        public object Value
        {
            get
            {
                if (!_valueInitialized)
                {
                    // A null result is still cached, so the definition is not asked again.
                    value = PropertyDefinition.ReadValue(SourceObject, Property);
                    _valueInitialized = true;
                }
                return value;
            }
            set
            {
                this.value = value;
                _valueInitialized = true;
            }
        }

        string displayValue;
        public bool _displayValueInitialized { get; private set; }

        public string DisplayValue
        {
            get
            {
                if (!_displayValueInitialized)
                {
                    displayValue = PropertyDefinition.ReadDisplayValue(SourceObject, Property);
                    _displayValueInitialized = true;
                }
                return displayValue;
            }
            private set
            {
                displayValue = value;
                _displayValueInitialized = true;
            }
        }

        /// <summary>
        /// Nothing is read from the source here; all lookups wait for first access.
        /// </summary>
        public ItemProperty(TSource sourceObject, IPropertyDefinition propertyDefinition)
        {
            SourceObject = sourceObject; ;
            PropertyDefinition = propertyDefinition;
            
            _propertyInitializer = new Lazy<object>(() => PropertyDefinition.RetrieveProperty(SourceObject));

            _keyInitializer = new Lazy<string>(() => PropertyDefinition.PropertyKey.Key);
        }

        /// <summary>
        /// Returns value without updating this instrance
        /// </summary>
        /// <param name="updateElementProperty_Value"></param>
        /// <returns></returns>
        public object ReadValue(bool updateElementProperty_Value = false)
        {
            var read = PropertyDefinition.ReadValue(SourceObject, Property);
            if (updateElementProperty_Value)
            {
                Value = read;
            }
            return read;
        }

        /// <summary>
        /// Returns display value without updating this instrance
        /// </summary>
        /// <param name="updateElementProperty_DisplayValue"></param>
        /// <returns></returns>
        public string ReadDisplayValue(bool updateElementProperty_DisplayValue = false)
        {

            var readDisplayValue = PropertyDefinition.ReadDisplayValue(SourceObject, Property);
            if (updateElementProperty_DisplayValue)
            {
                DisplayValue = readDisplayValue;
            }
            return readDisplayValue;
        }

        /// <summary>
        /// Write the stored value from this element property into the actual source property
        /// </summary>
        public void WriteValue()        {
            PropertyDefinition.WriteValue(SourceObject, Property, value);
        }

        /// <summary>
        /// Write the value into the actual source property
        /// </summary>
        public void WriteValue(object value, bool updateItemProperty_Value = false)
        {
            if (updateItemProperty_Value)
            {
                Value = value;
            }
            PropertyDefinition.WriteValue(SourceObject, Property, value);
        }

    }
}
