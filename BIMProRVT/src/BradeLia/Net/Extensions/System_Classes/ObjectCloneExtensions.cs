using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace BradeLia.Net.Extensions.System_Classes
{
    /// <summary>
    /// Deep copies through reflection, for objects that have no Clone of their own.
    /// </summary>
    public static class ObjectCloneExtensions
    {
        private static readonly MethodInfo memberwiseClone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// A copy of <paramref name="source"/> that shares no mutable object with it: a type with a
        /// copy constructor (T(T)) is copied through it; otherwise every field, public or private, of
        /// the type and its base types is copied, and objects it refers to are copied in turn.
        /// Strings, primitives, enums and delegates are shared, since they are immutable or not data.
        /// An object reached twice is copied once, so cycles are kept as cycles.
        /// </summary>
        public static T DeepCloneWithReflection<T>(this T source)
        {
            return (T)clone(source, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
        }

        private static object clone(object source, Dictionary<object, object> copies)
        {
            if (source == null)
                return null;
            var type = source.GetType();
            if (isShared(type))
                return source;
            if (copies.TryGetValue(source, out var existing))
                return existing;

            if (type.IsArray)
            {
                var array = (Array)source;
                var arrayCopy = (Array)array.Clone();
                copies[source] = arrayCopy;
                var elementType = type.GetElementType();
                if (!isShared(elementType))
                {
                    var indices = new int[array.Rank];
                    copyElements(array, arrayCopy, 0, indices, copies);
                }
                return arrayCopy;
            }

            var copyConstructor = type.IsValueType ? null : type.GetConstructor(new[] { type });
            if (copyConstructor != null)
            {
                var constructed = copyConstructor.Invoke(new[] { source });
                copies[source] = constructed;
                return constructed;
            }

            var copy = memberwiseClone.Invoke(source, null);
            copies[source] = copy;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (isShared(field.FieldType) && field.FieldType != typeof(object))
                        continue;
                    var value = field.GetValue(source);
                    field.SetValue(copy, clone(value, copies));
                }
            }
            return copy;
        }

        private static void copyElements(Array source, Array target, int dimension, int[] indices, Dictionary<object, object> copies)
        {
            for (int i = source.GetLowerBound(dimension); i <= source.GetUpperBound(dimension); i++)
            {
                indices[dimension] = i;
                if (dimension == source.Rank - 1)
                    target.SetValue(clone(source.GetValue(indices), copies), indices);
                else
                    copyElements(source, target, dimension + 1, indices, copies);
            }
        }

        private static bool isShared(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid)
                || typeof(Delegate).IsAssignableFrom(type) || typeof(Type).IsAssignableFrom(type)
                || type.IsPointer || type == typeof(IntPtr) || type == typeof(UIntPtr);
        }
    }
}
