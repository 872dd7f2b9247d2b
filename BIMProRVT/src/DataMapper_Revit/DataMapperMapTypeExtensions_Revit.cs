/*
 * Maps a data-mapper map type to the update set that processes its item data sets; assembly,
 * hanger and self-updating types get concrete sets, with only the assembly set also receiving the
 * element data pool.
 */
using System.Collections.Generic;
using ObroLix.DrawingAndProductivity;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using BradeLia.Data;

namespace DataMapper_Revit
{
    internal static class DataMapperMapTypeExtensions_Revit
    {
        internal static UpdateSet GetUpdateSets(this DataMapperMapTypes mapType, List<ItemDataSet> itemDataSets, ElementDataPool pool)
        {
            // Field-point, spatial and any unlisted map type leave this null, so callers must
            // handle a null update set.
            UpdateSet set = null;
            if (mapType == DataMapperMapTypes.Assemblies)
                set = new UpdateSet_Assembly(itemDataSets, pool);
            else if (mapType == DataMapperMapTypes.FieldPoints)
                set = null;
            else if (mapType == DataMapperMapTypes.Hanger)
                set = new UpdateSet_Hanger(itemDataSets);
            else if (mapType == DataMapperMapTypes.SelfUpdating)
                set = new UpdateSet_Self(itemDataSets);
            else if (mapType == DataMapperMapTypes.Spatial)
                set = null;
            return set;
        }
    }
}
