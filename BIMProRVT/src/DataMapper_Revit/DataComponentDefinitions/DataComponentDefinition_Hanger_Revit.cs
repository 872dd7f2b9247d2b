/*
 * Acts as the hanger filter: a data set passes when its item is a fabrication part and IsAHanger
 * returns true for it.
 */
using BradeLia.Data;
using System;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Extensions;
using DataMapper.DataComponentDefinitions;
using BradeLia.Revit.Utilities;

namespace DataMapper_Revit.DataComponentDefinitions
{
    class DataComponentDefinition_Hanger_Revit : DataComponentDefinition_Hanger
    {
        public override Func<ItemDataSet, bool> ComponentFilterPasses { get; } = x =>
        {
            var fabricationPart = x.Item as FabricationPart;
            // Short-circuiting keeps IsAHanger from running on a null cast result.
            return fabricationPart != null && fabricationPart.IsAHanger();
        };
    }
}
