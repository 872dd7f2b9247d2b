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
            Type[] types = Assembly.GetExecutingAssembly().GetLoadableTypes();

            //get the type with the same name as the elementTypeName and return it
            return types.FirstOrDefault(type => type.Name == elementTypeName);
        }

        /// <summary>
        /// The assembly's types that load: where the Windows desktop runtime is missing, the types built
        /// on it (the WPF views) do not, and GetTypes throws for them.
        /// </summary>
        internal static Type[] GetLoadableTypes(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(type => type != null).ToArray();
            }
        }
    }
}
