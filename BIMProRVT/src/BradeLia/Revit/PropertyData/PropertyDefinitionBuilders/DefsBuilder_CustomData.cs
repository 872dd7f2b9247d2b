/*
 * Turns the custom data ids of a fabrication configuration into one property definition per id,
 * for fabrication parts only. The id list is read lazily on the first build for a FabricationPart
 * and kept for the builder's lifetime. The name of each id is looked up again on every build.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

using BradeLia.Logging;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Data;
using BradeLia.Revit.PropertyData.PropertyDefinitions;

namespace BradeLia.Revit.PropertyData.PropertyDefinitionBuilders
{
    internal class DefsBuilder_CustomData : PropDefsBuilder<FabPartCustomData_PropDefiniton>
    {
        public DefsBuilder_CustomData(FabricationConfiguration fabConfig)
        {
            this.fabConfig = fabConfig;
            _fabCustomDataIds = new Lazy<List<int>>(()=>fabConfig?.GetAllPartCustomData_Safe()); // Need to wait until Config is set - could also assign it later
        }
        FabricationConfiguration fabConfig { get; }
        Lazy<List<int>> _fabCustomDataIds { get; }
        List<int> fabCustomDataIds { get => _fabCustomDataIds.Value; }
        public override List<FabPartCustomData_PropDefiniton> BuildDefintions(Element element)
        {
            var result = new List<FabPartCustomData_PropDefiniton>();
            // Non-fabrication elements return before the lazy list is touched. A null
            // configuration makes the list null, so the result is then empty.
            if (element is not FabricationPart || fabCustomDataIds == null)
                return result;
            foreach (var item in fabCustomDataIds)
            {
                string name = null;
                FabPartCustomData_PropDefiniton definition;
                try
                {
                    // An id the configuration reports as missing still yields a definition, with
                    // an empty name. An id whose lookup throws is logged and skipped.
                    name = fabConfig.CustomDataExists(item)? fabConfig.GetPartCustomDataName(item): String.Empty;
                }
                catch (Exception e)
                {
                    BradeLia.Logging.Log.Instance.Error(e);
                    continue;
                }
                definition = new FabPartCustomData_PropDefiniton(name, item);
                if (definition != null)
                    result.Add(definition);
            }
            return result;
        }
    }



}
