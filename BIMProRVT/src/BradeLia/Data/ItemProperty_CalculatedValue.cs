/*
 * A property whose value is either fixed at construction or produced by a supplied function. It is
 * never written back to a model and is keyed by its name with the CalculatedValue source.
 */
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Extensions.Primitives;
using System;

namespace BradeLia.Data
{
    public class ItemProperty_CalculatedValue : ItemProperty
    {
        Func<object> readModelValue;
        object _value;

        private protected override string ReadModelDisplayValue() => ReadModelValue()?.ToString();

        private protected override object ReadModelValue()
        {
            // The function runs only while _value is null. For example, if it first returns 5,
            // that 5 is stored and later reads skip the function, while a null result lets the
            // next read call it again.
            if (!functionDriven) return _value;
            return _value = readModelValue(); 
        }
        private bool functionDriven => readModelValue != null && _value == null;

        /// <summary>
        /// Empty, so SetModelValue changes nothing beyond the cached Value, and only when asked to
        /// update it.
        /// </summary>
        private protected override void WriteValueToModel(object value)
        {
        
        }

        protected internal override object Clone()
        {
            // The current _value and the function are both copied, so a clone made before the
            // first read can still run the function.
            return new ItemProperty_CalculatedValue(PropertyName, _value)
            {
                readModelValue = readModelValue,
                _key = _key
            };
        }

        /// <summary>
        /// Tests the stored _value, not the cached Value, so a function-driven property reports
        /// false until its first read.
        /// </summary>
        protected internal override bool IsString => _value is string;
        /// <summary>
        /// False while _value is null.
        /// </summary>
        protected internal override bool IsNumber => _value != null && _value.GetType().IsNumeric();
        protected internal override string Source => PropertySource.GetDescription();
        public override bool IsInstance => false;
        protected internal override KeyDefinition GetKeyDefinition() => new KeyDefinition_CalculatedValueProperty(PropertyName);
        protected internal override object SourceObject => null;

        public ItemProperty_CalculatedValue()
        {

        }
        public ItemProperty_CalculatedValue(string name, object value) : base(name, PropertySource.CalculatedValue)
        {
            _value = value;
        }
        public ItemProperty_CalculatedValue(string name, Func<object> getValueFunc) : base(name, PropertySource.CalculatedValue)
        {
            readModelValue = getValueFunc;
        }
    }
}
