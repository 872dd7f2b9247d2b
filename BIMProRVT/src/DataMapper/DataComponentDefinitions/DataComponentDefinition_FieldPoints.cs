/*
 * Abstract definition pinned to the FieldPoints component, shown as "Hanger Field Points";
 * subclasses still supply the filter.
 */
using BradeLia.Data;

namespace DataMapper.DataComponentDefinitions
{
	abstract class DataComponentDefinition_FieldPoints
		: DataComponentDefinition
	{
		public override DataComponent Component { get; } = DataComponent.FieldPoints;
		public override string Name { get; } = "Hanger Field Points";
	}
}
