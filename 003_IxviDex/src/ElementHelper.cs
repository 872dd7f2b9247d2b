using System;
using System.Linq;
using System.Reflection;

namespace IxviDex
{
    /// <summary>
    /// Looks up types by simple name only in the assembly that holds this class.
    /// </summary>
    public static class ElementHelper
    {
        /// <summary>
        /// Returns null when no type matches. If several types in different namespaces share the
        /// name, the first one GetTypes yields wins.
        /// </summary>
        public static Type GetElementType(this string elementTypeName)
        {
            
            //get all the types in the assembly
            Type[] types = Assembly.GetExecutingAssembly().GetTypes();

            //get the type with the same name as the elementTypeName and return it
            return types.FirstOrDefault(type => type.Name == elementTypeName);
        }
    }
}
