/*
 * Binds the generic hanger naming configuration to Revit draggable settings and gives it a custom
 * JSON converter.
 */
using DirectShapeManagement.Models;
using DirectShapeManagement.Models.NamingConfigurations;
using DirectShapeRevitManagement.Settings;
using Newtonsoft.Json;

namespace DirectShapeRevitManagement.Models.NamingConfigurations
{
	/// <summary>
	/// JSON reads and writes of this type go through SafeJsonConverter with
	/// DefaultHangerRevitNamingSettings as its type argument.
	/// </summary>
	[JsonConverter(typeof(SafeJsonConverter<DefaultHangerRevitNamingSettings>))]
	public class HangerNamingRevitConfiguration : HangerNamingConfiguration<DraggableRevitSetting>
	{
	}
}
