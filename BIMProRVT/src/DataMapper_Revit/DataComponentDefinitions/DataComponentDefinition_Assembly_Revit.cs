/*
 * Acts as the assembly filter: a data set passes only when its item is itself a Revit assembly
 * instance, so any other item, including null, fails.
 */
using BradeLia.Data;
using System;
using DataMapper.DataComponentDefinitions;
using Autodesk.Revit.DB;
using BradeLia.Revit.ElementDistillation;

namespace DataMapper_Revit.DataComponentDefinitions
{
    class DataComponentDefinition_Assembly_Revit: DataComponentDefinition_Assembly
    {
        public override Func<ItemDataSet, bool> ComponentFilterPasses { get; } = x =>
        {
            return x.Item as AssemblyInstance != null;  
        };
    }
}
