/*
 * Base for definitions that read and write one property of a source object, identified by a
 * PropertyKey. The non-generic interface members cast their object arguments with "as" and forward
 * them to the typed abstract members. A wrongly typed argument therefore reaches the subclass as
 * null instead of throwing. Equality, both operators and hashing depend only on PropertyKey, so
 * definitions of the same generic type with equal keys act as one in sets and dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.PropertyData.PropertyDefinitions
{
    public abstract class PropertyDefinition<TSource, TProp>
        : IPropertyDefinition<TSource, TProp>,
          IEqualityComparer<PropertyDefinition<TSource, TProp>>,
          IEquatable<PropertyDefinition<TSource, TProp>>
        where TSource : class
        where TProp : class
    {
        public PropertyKey PropertyKey { get; }

        /// <summary>
        /// PropertyName is copied from the key here; a later change to the key's settable Name does
        /// not update it.
        /// </summary>
        public PropertyDefinition(PropertyKey propertyKey)
        {
            PropertyKey = propertyKey;
            PropertyName = propertyKey.Name;
        }


        /// <summary>
        /// Name of the property as intrinsic from the element model
        /// </summary>
        public string PropertyName { get; }


        object IPropertyRetrievable.RetrieveProperty(object sourceObject)
        {
            // A source of another type becomes null, and the subclass receives null.
            return RetrieveProperty(sourceObject as TSource);
        }

        string IPropertyDisplayValueReadable.ReadDisplayValue(object source, object prop)
        {
            return ReadDisplayValue(source as TSource, prop as TProp);
        }

        object IPropertyValueReadable.ReadValue(object source, object prop)
        {
            return ReadValue(source as TSource, prop as TProp);
        }

        void IPropertyValueWritable.WriteValue(object source, object prop, object value)
        {
            WriteValue(source as TSource, prop as TProp, value);
        }

        public override bool Equals(object obj)
        {
            // A definition of a different generic instantiation is never equal, even with the same
            // key.
            return obj is PropertyDefinition<TSource, TProp> definition &&
                   EqualityComparer<PropertyKey>.Default.Equals(PropertyKey, definition.PropertyKey);
        }

        public bool Equals(PropertyDefinition<TSource, TProp> other)
        {
            return other != null &&
                   EqualityComparer<PropertyKey>.Default.Equals(PropertyKey, other.PropertyKey);
        }

        public override int GetHashCode()
        {
            // The hash depends only on PropertyKey, matching Equals, so equal definitions hash
            // alike.
            return -1811062449 + EqualityComparer<PropertyKey>.Default.GetHashCode(PropertyKey);
        }

        public static bool operator ==(PropertyDefinition<TSource, TProp> left, PropertyDefinition<TSource, TProp> right)
        {
            // EqualityComparer.Default treats two nulls as equal and one null as unequal;
            // otherwise it calls the typed Equals.
            return EqualityComparer<PropertyDefinition<TSource, TProp>>.Default.Equals(left, right);
        }

        public static bool operator !=(PropertyDefinition<TSource, TProp> left, PropertyDefinition<TSource, TProp> right)
        {
            return !(left == right);
        }

        public bool Equals(PropertyDefinition<TSource, TProp> x, PropertyDefinition<TSource, TProp> y)
        {
            // Defers to the == operator, so it agrees with the instance Equals and handles nulls
            // the same way.
            return x == y;
        }

        public int GetHashCode(PropertyDefinition<TSource, TProp> obj)
        {
            // A null obj throws here.
            return obj.GetHashCode();
        }

        /// <summary>
        /// Returns the property object taken from the source; ItemProperty caches it lazily and
        /// passes it back to the read and write members.
        /// </summary>
        public abstract TProp RetrieveProperty(TSource source);

        public abstract string ReadDisplayValue(TSource source, TProp prop);
        

        public abstract object ReadValue(TSource source, TProp prop);
       

        public abstract void WriteValue(TSource source, TProp prop, object value);
        
    }
}
