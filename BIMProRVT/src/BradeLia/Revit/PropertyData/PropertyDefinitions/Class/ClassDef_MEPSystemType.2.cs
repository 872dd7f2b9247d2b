/*
 * Class property definition that yields the type element of an MEPCurve's system. It first takes
 * the curve's MEPSystem, then looks up that system's type id in the curve's document. The name
 * constructor builds a ClassDef_MEPSystemType key with empty data.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using System;
using System.Collections.Generic;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Class
{
    internal class ClassDef_MEPSystemType :
        ClassPropertyDefinition_Element<MEPSystemType>
    {
        public const string Type = "ClassDef_MEPSystemType";
        /// <summary>
        /// The pattern match binds mps only when the system exists. A non-curve, a curve without a
        /// system, or a type element that is not an MEPSystemType all give null.
        /// </summary>
        public override MEPSystemType RetrieveProperty(Element sourceObject) =>
            (sourceObject as MEPCurve)?.MEPSystem is MEPSystem mps ?
            sourceObject.Document.GetElement(mps.GetTypeId())
            as MEPSystemType : null;

        public ClassDef_MEPSystemType(PropertyKey key) : base(key)
        {
        }

        public ClassDef_MEPSystemType(string classPropertyName) : base(
            new PropertyKey(
                ClassDef_MEPSystemType.Type,
                classPropertyName,
                new List<string>()))
        {
        }
    }
}
