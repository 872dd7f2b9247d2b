/*
 * Supplies the list of property definitions offered for fabrication hangers.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.PropertyData.PropertyDefinitionBuilders;
using System.Collections.Generic;
using System.Linq;

namespace HangerWorksPro_Revit.PropertyDefinitions
{
    #region ------ Advanced Builder ------

    #region FabHanger

    internal class DefsBuilder_FabHanger
    : PropDefsBuilder<IFabHanger_PropDefinition>
    {
        /// <summary>
        /// Returns a new list built from the shared fabrication-hanger grouping, so callers may
        /// change it without altering the grouping; every element gets the same definitions.
        /// </summary>
        public override List<IFabHanger_PropDefinition> BuildDefintions(Element element)
        {
            return BradeLia.Revit.PropertyData.PropDefs.Groupings.FabHangerFunction_PropDefintions.ToList();
        }
    }


    #endregion FabHanger

    #endregion ------ Advanced Builder ------
}
