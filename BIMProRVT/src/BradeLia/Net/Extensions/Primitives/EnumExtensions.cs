using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace BradeLia.Net.Extensions.Primitives
{
    /// <summary>
    /// Reads the attributes placed on enum members (mainly <see cref="DescriptionAttribute"/>) and
    /// lists or looks up enum values by their descriptions.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the <see cref="DescriptionAttribute"/> on the enum member, or the member name
        /// when it has none. An enum type gives the description of its default value (the cable hanger
        /// type enums name their hanger type there); any other value gives its ToString.
        /// </summary>
        public static string GetDescription<T>(this T value)
        {
            if (value is Type { IsEnum: true } enumType)
            {
                return ((Enum)Activator.CreateInstance(enumType)).GetDescription();
            }

            if (value is not Enum enumValue)
            {
                return value?.ToString();
            }

            return enumValue.GetAttribute<DescriptionAttribute, string>(x => x.Description) ?? value.ToString();
        }

        /// <summary>
        /// Finds the attribute of type <typeparamref name="TAttribute"/> on the enum member and
        /// returns what <paramref name="selector"/> reads from it; the default of
        /// <typeparamref name="TResult"/> when the value is not a named member or has no such attribute.
        /// </summary>
        public static TResult GetAttribute<TAttribute, TResult>(this IConvertible value, Func<TAttribute, TResult> selector)
            where TAttribute : Attribute
        {
            if (value is not Enum enumValue)
            {
                return default;
            }

            var member = enumValue.GetType().GetField(enumValue.ToString(), BindingFlags.Public | BindingFlags.Static);
            var attribute = member?.GetCustomAttribute<TAttribute>(false);

            return attribute == null ? default : selector(attribute);
        }

        /// <summary>
        /// Reads an enum value from its member name (any case) or, failing that, from its description.
        /// Null when the text matches neither.
        /// </summary>
        public static T? GetEnum<T>(this string value) where T : struct, Enum
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            var text = value.Trim();
            foreach (var item in GetEnumValues<T>())
            {
                if (string.Equals(item.ToString(), text, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
            }

            return text.GetByDescription<T>();
        }

        /// <summary>
        /// Reads an enum value from its description (any case). Null when no member has that description.
        /// </summary>
        public static T? GetByDescription<T>(this string description) where T : struct, Enum
        {
            if (description == null)
            {
                return null;
            }

            foreach (var item in GetEnumValues<T>())
            {
                if (string.Equals(item.GetDescription(), description, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// All the values of the enum, in the order <see cref="Enum.GetValues(Type)"/> gives them.
        /// </summary>
        public static IEnumerable<T> GetEnumValues<T>() where T : struct, Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>().ToList();
        }

        /// <summary>
        /// All the values of the given enum type.
        /// </summary>
        public static IEnumerable<Enum> GetEnumValues(Type enumType)
        {
            return Enum.GetValues(enumType).Cast<Enum>().ToList();
        }

        /// <summary>
        /// The values of the enum type that are not negative; negative values mark states such as
        /// "varies" or "invalid", which are not choices of their own.
        /// </summary>
        public static List<Enum> GetValidEnumValues(this Type enumType)
        {
            return GetEnumValues(enumType).Where(x => Convert.ToInt64(x) >= 0).ToList();
        }

        /// <summary>
        /// Each value of the enum with its description, optionally only the values that pass <paramref name="filter"/>.
        /// </summary>
        public static Dictionary<T, string> GetDescriptionMap<T>(Func<T, bool> filter = null) where T : struct, Enum
        {
            return GetEnumValues<T>()
                .Where(x => filter == null || filter(x))
                .ToDictionary(x => x, x => x.GetDescription());
        }

        /// <summary>
        /// Same as <see cref="GetDescriptionMap{T}(Func{T, bool})"/>, keyed by <see cref="Enum"/> for
        /// bindings that hold values of several enum types.
        /// </summary>
        public static Dictionary<Enum, string> GetEnumDescriptionMap<T>(Func<T, bool> filter = null) where T : struct, Enum
        {
            return GetEnumValues<T>()
                .Where(x => filter == null || filter(x))
                .ToDictionary(x => (Enum)x, x => x.GetDescription());
        }

        /// <summary>
        /// Each value of the given enum type with its description.
        /// </summary>
        public static Dictionary<Enum, string> GetEnumDescriptionMap(this Type enumType)
        {
            return GetEnumValues(enumType).ToDictionary(x => x, x => x.GetDescription());
        }

        /// <summary>
        /// The descriptions of the valid values (see <see cref="GetValidEnumValues(Type)"/>) of all the
        /// given enum types, in order.
        /// </summary>
        public static List<string> GetDescriptionsList(this List<Type> enumTypes)
        {
            return enumTypes.SelectMany(x => x.GetValidEnumValues()).Select(x => x.GetDescription()).ToList();
        }

        /// <summary>
        /// The named values of a flags enum that are set in <paramref name="value"/>; the zero value
        /// (None) is never among them, so None gives an empty list.
        /// </summary>
        public static IEnumerable<Enum> GetFlags(this Enum value)
        {
            return GetEnumValues(value.GetType()).Where(x => Convert.ToInt64(x) != 0 && value.HasFlag(x)).ToList();
        }
    }
}
