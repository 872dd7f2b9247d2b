/*
 * Tags a field or property with a delimiter string; the private setter means only the constructor
 * assigns it.
 */
using System;

namespace BradeLia.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Property
                    | AttributeTargets.Field)]
    public class DelimiterAttribute
        : Attribute
    {
        public string Delimiter { get; private set; }

        public DelimiterAttribute(string delimiter)
        {
            Delimiter = delimiter;
        }
    }
}
