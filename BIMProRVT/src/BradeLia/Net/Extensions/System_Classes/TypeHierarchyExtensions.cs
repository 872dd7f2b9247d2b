using System;
using System.Collections.Generic;

namespace BradeLia.Net.Extensions.System_Classes
{
    public static class TypeHierarchyExtensions
    {
        /// <summary>
        /// The base classes of <paramref name="type"/>, nearest first, then the interfaces it implements.
        /// </summary>
        public static IEnumerable<Type> GetParentTypes(this Type type)
        {
            if (type == null)
            {
                yield break;
            }

            for (var baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
            {
                yield return baseType;
            }

            foreach (var interfaceType in type.GetInterfaces())
            {
                yield return interfaceType;
            }
        }
    }
}
