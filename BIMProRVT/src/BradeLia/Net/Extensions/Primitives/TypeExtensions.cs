/*
 * Tells whether a type, or a property's declared type, is one of the eleven built-in numeric
 * types, looking through Nullable<T> first.
 */
using System;
using System.Reflection;

namespace BradeLia.Net.Extensions.Primitives
{
    public static class TypeExtensions
    {
        /// <summary>
        /// True for the built-in integer and floating-point types, and for their nullable forms.
        /// </summary>
        public static bool IsNumeric(this Type type)
        {
            if (type == null)
            {
                return false;
            }

            type = Nullable.GetUnderlyingType(type) ?? type;
            // Enums are excluded on purpose, because Type.GetTypeCode reports an enum by its
            // underlying integer code, which would otherwise count as numeric.
            if (type.IsEnum)
            {
                return false;
            }

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsNumeric(this PropertyInfo property)
        {
            // A null property gives null from ?., and so false from the == true test.
            return property?.PropertyType.IsNumeric() == true;
        }
    }
}
