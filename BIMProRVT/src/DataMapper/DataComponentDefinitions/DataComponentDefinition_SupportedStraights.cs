/*
 * Abstract base giving each derived definition the SupportedStraights component and the display
 * name "Supported Straights".
 */
using BradeLia.Data;

namespace DataMapper.DataComponentDefinitions
{
	abstract class DataComponentDefinition_SupportedStraights
		: DataComponentDefinition
	{
		public override DataComponent Component { get; } = DataComponent.SupportedStraights;
		public override string Name { get; } = "Supported Straights";
	}
}
