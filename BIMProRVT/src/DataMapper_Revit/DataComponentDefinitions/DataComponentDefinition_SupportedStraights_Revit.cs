/*
 * Acts as the supported-straights filter: a data set passes when its item is a straight element,
 * and each answer is memoized by the data set's key so the straightness test runs once per key.
 */
using BradeLia.Data;
using System;
using System.Collections.Generic;
using BradeLia.Revit.ElementDistillation;
using Autodesk.Revit.DB;
using DataMapper.DataComponentDefinitions;

namespace DataMapper_Revit.DataComponentDefinitions
{
    class DataComponentDefinition_SupportedStraights_Revit : DataComponentDefinition_SupportedStraights
    {
        /// <summary>
        /// Static, so every instance shares this cache for the life of the process, and a key keeps
        /// its first result even if its element later changes.
        /// </summary>
        static Dictionary<string, bool> _cache = new Dictionary<string, bool>();

        public override Func<ItemDataSet, bool> ComponentFilterPasses { get; } = x =>
        {
            bool result = false;
            
            if (_cache.ContainsKey(x.Key))
            {
                result = _cache[x.Key];
            }
            else
            {
                Element elem = x.Item as Element;

                result = (elem != null && elem.IsStraight());

                // Items that are not elements, or are not straight, are cached as false too.
                _cache.Add(x.Key, result);
            }
            
            return result;
        };
    }
}
