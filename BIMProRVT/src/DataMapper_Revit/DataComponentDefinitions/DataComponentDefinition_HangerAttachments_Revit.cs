/*
 * Acts as the hanger-attachment filter: the item must be a family instance whose family name
 * equals the literal below, so anything else, including a null item, fails.
 */
using BradeLia.Data;
using System;
using Autodesk.Revit.DB;
using DataMapper.DataComponentDefinitions;
using ObroLix.HELPERS.Extensions;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;

namespace DataMapper_Revit.DataComponentDefinitions
{
    class DataComponentDefinition_HangerAttachments_Revit : DataComponentDefinition_HangerAttachments
    {
        public override Func<ItemDataSet, bool> ComponentFilterPasses { get; } = x =>
        {
            var element = x.Item as FamilyInstance;
            
            // Same shape as the field-point filter, with only the family name differing.
            return element != null && element.Symbol.FamilyName == "FabPro_Attachment";
        };
    }
}
