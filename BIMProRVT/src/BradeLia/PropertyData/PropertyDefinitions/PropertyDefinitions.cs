/*
 * Builds a property definition out of small capability interfaces. These retrieve the property
 * from a source, read its value or display text, and write a value. Each comes as an untyped
 * object method and then as a generic TSource/TProp overload. IPropertyDefinition joins the
 * untyped four and adds a PropertyKey, and its generic form adds the typed overloads. Class
 * definitions expose the reflected PropertyInfo, and function definitions compute a TValue from
 * source and property.
 */
using BradeLia.PropertyData.PropertyDefinitions;
using System.Reflection;

namespace BradeLia.PropertyData.PropertyDefinitions
{
    public interface IPropertyDefinition : IPropertyRetrievable, IPropertyDisplayValueReadable, IPropertyValueReadable, IPropertyValueWritable
    {
        PropertyKey PropertyKey { get; }
    }

    /// <summary>
    /// The typed form, for a property of type TProp found on a TSource.
    /// </summary>
    public interface IPropertyDefinition<in TSource, in TProp> : IPropertyDefinition, IPropertyDisplayValueReadable<TSource, TProp>, IPropertyValueReadable<TSource, TProp>, IPropertyValueWritable<TSource, TProp>
    {
    }

    public interface IClass_PropertyDefintion : IPropertyDefinition
    {
        PropertyInfo PropertyInfo { get; }
    }

    public interface IClass_PropertyDefintion<in TSource, in TProp> : IClass_PropertyDefintion, IPropertyDefinition<TSource, TProp>
    {
    }

    /// <summary>
    /// A definition whose value is computed rather than stored.
    /// </summary>
    public interface IFunctionPropertyDefinition : IPropertyDefinition
    {
    }

    /// <summary>
    /// in on TSource and TProp makes this contravariant, so a definition for a base source type can
    /// stand where a derived source is expected. out on TValue makes it covariant in its result.
    /// </summary>
    public interface IFunctionPropertyDefinition<in TSource, in TProp, out TValue> : IPropertyDefinition<TSource, TProp>, IFunctionPropertyDefinition
    {
        TValue ReadPropertyValue(TSource source, TProp prop);
    }

    public interface IPropertyDisplayValueReadable
    {
        string ReadDisplayValue(object source, object prop);
    }

    public interface IPropertyDisplayValueReadable<in TSource, in TProp> : IPropertyDisplayValueReadable
    {
        string ReadDisplayValue(TSource source, TProp prop);
    }

    public interface IPropertyRetrievable
    {
        object RetrieveProperty(object sourceObject);
    }

    public interface IPropertyRetrievable<in TSource, out TProp> : IPropertyRetrievable
    {
        /// <summary>
        /// new hides the object-returning RetrieveProperty; callers holding this interface get
        /// TProp, while an implementer must still supply the untyped base method.
        /// </summary>
        new TProp RetrieveProperty(TSource source);
    }

    public interface IPropertyValueReadable
    {
        object ReadValue(object source, object prop);
    }

    public interface IPropertyValueReadable<in TSource, in TProp> : IPropertyValueReadable
    {
        /// <summary>
        /// ReadValue still returns object in its typed overload, unlike ReadPropertyValue, which
        /// returns TValue.
        /// </summary>
        object ReadValue(TSource source, TProp prop);
    }

    public interface IPropertyValueWritable
    {
        void WriteValue(object source, object prop, object value);
    }

    public interface IPropertyValueWritable<in TSource, in TProp> : IPropertyValueWritable
    {
        void WriteValue(TSource source, TProp prop, object value);
    }
}
