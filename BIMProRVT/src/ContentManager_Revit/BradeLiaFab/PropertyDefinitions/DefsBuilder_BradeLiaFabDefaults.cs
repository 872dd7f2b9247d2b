/*
 * Supplies the same fixed set of fabrication property definitions for any element, taken from the
 * shared grouping. ToList gives each caller its own list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData.PropertyDefinitionBuilders;
using static BradeLia.Revit.PropertyData.PropDefs;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
	public class DefsBuilder_BradeLiaFabDefaults : PropDefsBuilder<IMSuiteFab_PropertyDefintion>
	{
		public override List<IMSuiteFab_PropertyDefintion> BuildDefintions( Element element )
		{
			return BradeLia.Revit.PropertyData.PropDefs.Groupings.BradeLiaFab_PropDefintions.ToList();
		}
	}
}
