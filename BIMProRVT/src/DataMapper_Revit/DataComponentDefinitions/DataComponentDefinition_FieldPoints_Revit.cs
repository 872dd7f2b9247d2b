/*
 * Acts as the field-point filter: a data set passes only when its item is a family instance whose
 * type belongs to the family named below.
 */
using BradeLia.Data;
using System;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Extensions;
using DataMapper.DataComponentDefinitions;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;

namespace DataMapper_Revit.DataComponentDefinitions
{
    class DataComponentDefinition_FieldPoints_Revit : DataComponentDefinition_FieldPoints
    {
        public override Func<ItemDataSet, bool> ComponentFilterPasses { get; } = x =>
        {
            var element = x.Item as FamilyInstance;

            // The family-name comparison is exact and case-sensitive, and the null test runs first
            // so Symbol is never read on a non-instance.
            return element != null && element.Symbol.FamilyName == "FabPro_FieldPoint";
        };
    }
}
