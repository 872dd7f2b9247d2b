/*
 * Internal attribute that gives a field or property a default file extension string, set once in
 * the constructor and read through the get-only DefaultExtension.
 */
using System;

namespace BradeLia.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Property
                    | AttributeTargets.Field)]
    internal class DefaultExtensionAttribute
        : Attribute
    {
        public string DefaultExtension { get; }

        public DefaultExtensionAttribute(string extension)
        {
            DefaultExtension = extension;
        }
    }
}
