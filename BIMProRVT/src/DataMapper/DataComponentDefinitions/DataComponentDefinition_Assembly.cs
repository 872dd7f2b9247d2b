/*
 * Abstract base giving each derived definition the Assembly component and the name "Assembly".
 */
using BradeLia.Data;

namespace DataMapper.DataComponentDefinitions
{
	abstract class DataComponentDefinition_Assembly
		: DataComponentDefinition
	{
		public override DataComponent Component { get; } = DataComponent.Assembly;
		public override string Name { get; } = "Assembly";
	}
}
