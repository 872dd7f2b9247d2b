/*
 * Turns a spool naming configuration plus a per-spool context into a name string. GenerateName
 * falls back to a prefix-and-number name when the configuration asks for default naming or holds
 * no settings. Otherwise it concatenates one resolved token per setting. Both paths number the
 * spool as the configured starting value (1 when unset) plus the caller's index, and
 * SpoolNamingContext carries the values that tokens read.
 */
using System.Text;
using DirectShapeManagement.Models.NamingConfigurations;
using DirectShapeManagement.Models.SettingsConfiguration;

namespace DirectShapeManagement.Services
{
    public class SpoolNameGenerator
    {
        /// <summary>
        /// Read on every call rather than copied, so changes made to the configuration after
        /// construction show up in later names.
        /// </summary>
        private readonly SpoolNamingConfiguration<DraggableSetting> _config;

        public SpoolNameGenerator(SpoolNamingConfiguration<DraggableSetting> config)
        {
            _config = config;
        }

        public string GenerateName(SpoolNamingContext context, int index)
        {
            // A null or empty settings list also takes the default path, so a custom name is never
            // built from zero tokens.
            if (_config.UseDefaultNaming || _config.SpoolSettings == null || _config.SpoolSettings.Count == 0)
            {
                return GenerateDefaultName(context, index);
            }

            return GenerateCustomName(_config.SpoolSettings, context, index);
        }

        private string GenerateDefaultName(SpoolNamingContext context, int index)
        {
            var startNumber = _config.NumberIncrementStarting?.Value ?? 1;
            // Example: no starting value, an empty prefix and index 2 give "SP-3".
            var prefix = !string.IsNullOrEmpty(context.Prefix) ? context.Prefix : "SP";
            return $"{prefix}-{startNumber + index}";
        }

        private string GenerateCustomName(System.Collections.ObjectModel.ObservableCollection<DraggableSetting> settings, SpoolNamingContext context, int index)
        {
            StringBuilder nameBuilder = new StringBuilder();
            var startNumber = _config.NumberIncrementStarting?.Value ?? 1;

            foreach (var draggableSetting in settings)
            {
                // Tokens are appended in collection order with no separator. For example, Prefix
                // "AB", "- Dash" and Number Increment with start 10 and index 0 give "AB-10".
                nameBuilder.Append(ResolveToken(draggableSetting, context, startNumber + index));
            }

            return nameBuilder.ToString();
        }

        private string ResolveToken(DraggableSetting setting, SpoolNamingContext context, int currentIndex)
        {
            // Matches on OriginalName, and unknown names fall back to SettingsExample. Null
            // context values become empty strings, so a missing field simply drops out of the
            // name.
            return setting.OriginalName switch
            {
                "Number Increment" => currentIndex.ToString(),
                "Level" => context.Level ?? string.Empty,
                "System Abbreviation" => context.SystemAbbreviation ?? string.Empty,
                "Package Name" => context.PackageName ?? string.Empty,
                "Pipe Size" => context.PipeSize ?? string.Empty,
                "Service Type" => context.ServiceType ?? string.Empty,
                "Material" => context.Material ?? string.Empty,
                "Prefix" => context.Prefix ?? string.Empty,
                "- Dash" => "-",
                "_ Underscore" => "_",
                "Text" => setting.SettingName ?? string.Empty,
                _ => setting.SettingsExample ?? string.Empty 
            };
        }
    }

    public class SpoolNamingContext
    {
        public string? Prefix { get; set; }
        public string? Level { get; set; }
        public string? SystemAbbreviation { get; set; }
        public string? PackageName { get; set; }
        public string? PipeSize { get; set; }
        public string? ServiceType { get; set; }
        public string? Material { get; set; }
    }
}
