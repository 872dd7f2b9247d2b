using System.Collections.Generic;
using System.Linq;
using BradeLia.Data;
using DataMapper_Revit.DataComponentDefinitions;

namespace ObroLix.DrawingAndProductivity.DataModel
{
	/// <summary>
	/// Tells which data components a model item belongs to (an assembly, an assembly's member, a
	/// hanger, ...), from the component definitions' filters.
	/// </summary>
	internal class DataComponentRetriever_Revit
	{
		private readonly List<DataMapper.DataComponentDefinition> componentDefinitions = new List<DataMapper.DataComponentDefinition>
		{
			new DataComponentDefinition_Assembly_Revit(),
			new DataComponentDefinition_AssemblyElements_Revit(),
			new DataComponentDefinition_Hanger_Revit(),
			new DataComponentDefinition_HangerAttachments_Revit(),
			new DataComponentDefinition_FieldPoints_Revit(),
			new DataComponentDefinition_SupportedStraights_Revit()
		};

		/// <summary>
		/// The components whose filter the item passes; an item of no component gives None.
		/// </summary>
		internal List<DataComponent> GetItemDataComponents(ItemDataSet itemDataSet)
		{
			var components = componentDefinitions
				.Where(x => x.ComponentFilterPasses(itemDataSet))
				.Select(x => x.Component)
				.ToList();

			if (components.Count == 0)
			{
				components.Add(DataComponent.None);
			}
			return components;
		}
	}
}
