/*
 * Marks a field or property with the name of a static EmbeddedResource property, and keeps that
 * resource's Name as the preview image path.
 */
using System;
using System.Reflection;

namespace BradeLia.UI.Extensions
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class EmbeddedResourceImageAttribute : Attribute
    {
        public string PreviewImagePath
        {
            get;
        }

        public EmbeddedResourceImageAttribute(string propertyName)
        {
            var realProperty = typeof(EmbeddedResource).GetProperty(propertyName);
            // An unknown property name makes GetProperty return null, so construction of the
            // attribute throws.
            PreviewImagePath = (realProperty.GetValue(null) as EmbeddedResource).Name;
        }
    }
}
