/*
 * Abstract definition pinned to the AssemblyElements component, shown as "Assembly Members";
 * subclasses still supply the filter.
 */
using BradeLia.Data;

namespace DataMapper.DataComponentDefinitions
{
	abstract class DataComponentDefinition_AssemblyElements
		: DataComponentDefinition
	{
		public override DataComponent Component { get; } = DataComponent.AssemblyElements;
		public override string Name { get; } = "Assembly Members";
	}
}
