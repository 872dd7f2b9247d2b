/*
 * Attribute that tags a property or field with a parameter name and a GUID string, both exposed
 * read-only.
 */
using System;
using Autodesk.Revit.DB;

namespace BradeLia.Revit.Attributes
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    class EvolveParameterAttribute : Attribute
    {
        /// <summary>
        /// Name comes first and GUID second, and neither can change after construction.
        /// </summary>
        public EvolveParameterAttribute(string evloveParamName, string guid)
        {
            Guid = guid;
            EvolveParameterName = evloveParamName;
        }
        public string EvolveParameterName { get; }
        public string Guid { get; }
    }
}
