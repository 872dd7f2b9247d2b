/*
 * Revit hanger naming configuration over DraggableRevitSetting, serialized through
 * SafeJsonConverter with DefaultHangerRevitNamingSettings.
 */
using DirectShapeRevitManagement.Settings;
using Newtonsoft.Json;

namespace DirectShapeManagement.Models.NamingConfigurations
{
    [JsonConverter(typeof(SafeJsonConverter<DefaultHangerRevitNamingSettings>))]
    public class HangerNamingRevitConfiguration : HangerNamingConfiguration<DraggableRevitSetting>
    {
        public HangerNamingRevitConfiguration() { }
    }
}
