using System;

namespace Dimensions.Common.Attributes
{
    /// <summary>
    /// The value a dimension rule option starts with.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AttributeDefaultValueAttribute : Attribute
    {
        public object Value { get; }

        public AttributeDefaultValueAttribute(object value)
        {
            Value = value;
        }
    }
}
