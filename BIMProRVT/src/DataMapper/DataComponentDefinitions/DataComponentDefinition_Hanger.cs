/*
 * Abstract definition pinned to the Hanger component, shown as "Hanger"; subclasses still supply
 * the filter.
 */
using BradeLia.Data;

namespace DataMapper.DataComponentDefinitions
{
	abstract class DataComponentDefinition_Hanger
		: DataComponentDefinition
	{
		public override DataComponent Component { get; } = DataComponent.Hanger;
		public override string Name { get; } = "Hanger";
	}
}
