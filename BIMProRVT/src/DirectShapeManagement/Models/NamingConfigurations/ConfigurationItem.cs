/*
 * Pairs a value of any type with a tooltip string; `NamingConfiguration` uses it as
 * `ConfigurationItem<int>` for the starting value of the number increment.
 */
namespace DirectShapeManagement.Models.NamingConfigurations
{
    public class ConfigurationItem<T>
    {
        public T Value { get; set; }
        public string Tooltip { get; set; }

        public ConfigurationItem()
        {
        }

        public ConfigurationItem(T value, string tooltip)
        {
            Value = value;
            Tooltip = tooltip;
        }
    }
}
