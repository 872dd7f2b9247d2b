/*
 * Acts as the assembly-elements filter: a data set passes only when its item is a Revit element
 * that belongs to an assembly instance.
 */
using BradeLia.Data;
using System;
using DataMapper.DataComponentDefinitions;
using Autodesk.Revit.DB;

namespace DataMapper_Revit.DataComponentDefinitions
{
    class DataComponentDefinition_AssemblyElements_Revit : DataComponentDefinition_AssemblyElements
    {
        public override Func<ItemDataSet, bool> ComponentFilterPasses { get; } = x =>
        {
            var element = x.Item as Element;
            // Both a null id and the invalid-id sentinel count as not belonging to an assembly.
            return element != null && element.AssemblyInstanceId != null && element.AssemblyInstanceId != ElementId.InvalidElementId;
        };
    }
}
