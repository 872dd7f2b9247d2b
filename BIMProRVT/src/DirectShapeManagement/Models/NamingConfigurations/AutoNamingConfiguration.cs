/*
 * Holds a tooltip string and a boolean, both set by the constructor and writable afterwards.
 */
namespace DirectShapeManagement.Models.NamingConfigurations
{
    public class AutoNamingConfiguration
    {
        public string Tooltip { get; set; }
        public bool Value { get; set; }

        public AutoNamingConfiguration(string tooltip, bool value)
        {
            Tooltip = tooltip;
            Value = value;
        }
    }
}
