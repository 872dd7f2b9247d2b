/*
 * Supplies the list of BradeLiaFab property definitions to collect for an element.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitionBuilders;
using System.Collections.Generic;
using System.Linq;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    internal class DefsBuilder_BradeLiaFab : PropDefsBuilder<IMSuiteFab_PropertyDefintion>
    {
        #region Methods

        public override List<IMSuiteFab_PropertyDefintion> BuildDefintions(Element element)
        {
            // The element is not consulted, so every element gets the same definitions; ToList
            // builds a new list on each call.
            return PropDefs.Groupings.BradeLiaFab_PropDefintions.ToList();
        }

        #endregion
    }
}
